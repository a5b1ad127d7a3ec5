/*
 * Maps a JSON comment object onto its text, date and time, numeric timestamp, permalink and
 * author, keyed by the JSON names in the attributes.
 */
using Newtonsoft.Json;
using System;

namespace FlakerNET
{
    public class Comment
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("datetime")]
        public DateTime DateTime { get; set; }

        [JsonConverter(typeof(FlakerNET.Converters.Int32Converter))]
        [JsonProperty("timestamp")]
        public int Timestamp { get; set; }

        /// <summary>
        /// The permalink is parsed into a Uri by UriConverter, which writes it back in its absolute
        /// form.
        /// </summary>
        [JsonConverter(typeof(FlakerNET.Converters.UriConverter))]
        [JsonProperty("permalink")]
        public Uri Permalink { get; set; }

        [JsonProperty("user")]
        public User User { get; set; }
    }
}
