using System;
using Newtonsoft.Json;

namespace FlakerNET.Converters
{
    // Серилизует значения типа bool в 0/1, а также обратно, исходя из их значения.
    internal class BooleanConverter : JsonConverter
    {
        /// <summary>Сериализует значение.</summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Written as the strings "1" and "0", matching how the service sends flags such as
            // site_deleted.
            writer.WriteValue((bool)value ? "1" : "0");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Only "1" (number or string) reads as true; "0", "true", any other value is false,
            // and a null token throws.
            return reader.Value.ToString() == "1";
        }

        /// <summary>Определяет, выполняет ли данный конвертер преобразования для переданного типа.</summary>
        public override bool CanConvert(Type objectType)
        {
            // Only bool matches, not nullable bool.
            return typeof(bool).IsAssignableFrom(objectType);
        }
    }
}
