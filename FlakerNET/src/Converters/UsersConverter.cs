using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FlakerNET.Converters
{
    // Reads the users of a tracker, which the service keys by login in an object, into an array
    // in the order they arrive, and writes them back in that form.
    internal class UsersConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            foreach (User user in (User[])value) {
                writer.WritePropertyName(user.Login);
                serializer.Serialize(writer, user);
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return JObject.Load(reader).Properties().Select(property => property.Value.ToObject<User>(serializer)).ToArray();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(User[]).IsAssignableFrom(objectType);
        }
    }
}
