/*
 * Maps the status object that StatusContainer unwraps into a code with text and info strings.
 */
using Newtonsoft.Json;

namespace FlakerNET
{
    // Верификация / "Статус" в ответах.
    // {"status":{"code":200,"text":"OK","info":""}}
    public class Status
    {
        private int _code;
        private string _text;
        private string _info;

        /// <summary>
        /// Int32Converter reads both the string "200" and the number 200 as 200.
        /// </summary>
        [JsonConverter(typeof(Converters.Int32Converter))]
        [JsonProperty("code")]
        public int Code { get => _code; set => _code = value; }

        [JsonProperty("text")]
        public string Text { get => _text; set => _text = value; }

        [JsonProperty("info")]
        public string Info { get => _info; set => _info = value; }
    }
}
