/*
 * Converts Uri values to and from JSON strings for Newtonsoft.Json. Writing emits the absolute URI
 * text, and reading builds a Uri from the token's string.
 */
using Newtonsoft.Json;
using System;

namespace FlakerNET.Converters
{
    internal class UriConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Uri)value).AbsoluteUri);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token value makes the Uri constructor throw.
            return new Uri((string)reader.Value);
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Uri).IsAssignableFrom(objectType);
        }
    }
}
