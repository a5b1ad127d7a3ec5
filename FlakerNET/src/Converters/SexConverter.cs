/*
 * Maps the Sex enum to and from the one-letter strings "f", "m" and "u" used in user objects.
 * Writing picks the letter for each member. Reading is looser and turns every unrecognized string
 * into Undefined.
 */
using System;
using Newtonsoft.Json;

namespace FlakerNET.Converters
{
    // Серилизует значения пола, используя одиночные символы females / male / undefined, переданные строкой.
    internal class SexConverter : JsonConverter
    {
        /// <summary>Сериализует значение.</summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch ((Sex)value)
            {
                // Female and "f" round-trip: Female is written as "f", and "f" is read back as
                // Female.
                case Sex.Female: writer.WriteValue("f");
                    break;
                case Sex.Male: writer.WriteValue("m");
                    break;
                case Sex.Undefined: writer.WriteValue("u");
                    break;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string value = (string)reader.Value;

            // Comparison is exact and case-sensitive, so "F" does not match here.
            if (value == "f")
                return Sex.Female;
            if (value == "m")
                return Sex.Male;

            // Anything else lands here, including "u", "x" and a null token value, so Undefined is
            // the fallback.
            return Sex.Undefined;
        }

        /// <summary>Определяет, выполняет ли данный конвертер преобразования для переданного типа.</summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(Sex).IsAssignableFrom(objectType);
        }
    }
}
