using Newtonsoft.Json;
using System;
using System.Globalization;

namespace FlakerNET.Converters
{
    // Предназначен для декодирования JSON-значения в int32.
    internal class Int32Converter : JsonConverter
    {
        /// <summary>Сериализует целочисленное 32-битное значение.</summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The number is written as a JSON string, not a number, so output round-trips through
            // ReadJson.
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Accepts both numeric tokens and digit strings; a null token yields 0, and
            // non-numeric or out-of-range text throws.
            return Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Определяет, может ли данный конвертер выполнить преобразование из/в переданный тип.</summary>
        /// <param name="objectType">Тип для проверки.</param>
        /// <returns>Результат проверки.</returns>
        public override bool CanConvert(Type objectType)
        {
            // Only int passes, so the converter is not picked for long or nullable int members.
            return typeof(int).IsAssignableFrom(objectType);
        }
    }
}
