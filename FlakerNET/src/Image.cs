/*
 * Describes image lists in responses. Data wraps the "images" array, and each Image holds the
 * original, big, small and alternate address of one picture.
 */
using Newtonsoft.Json;

namespace FlakerNET
{
    /// <summary>
    /// Root object whose only mapped key is "images". Json.NET ignores other keys by default.
    /// </summary>
    public class Data
    {
        private Image[] _images;

        // {"images":[{"original":"...","big":"...","small":"...","alt":""},...]}
        [JsonProperty("images")]
        public Image[] Images { get => _images; set => _images = value; }
    }

    public class Image
    {
        /// <summary>
        /// Addresses are kept as plain strings rather than Uri, so no UriConverter runs on them.
        /// </summary>
        private string _original;
        private string _big;
        private string _small;
        private string _alt;

        // {"original":"...","big":"...","small":"...","alt":""},
        // Источник (без шаблона)
        [JsonProperty("original")]
        public string Original { get => _original; set => _original = value; }

        // Крупный вариант изображения
        [JsonProperty("big")]
        public string Big { get => _big; set => _big = value; }

        // Маленький вариант изображения
        [JsonProperty("small")]
        public string Small { get => _small; set => _small = value; }

        // Альтернативный источник (зеркальный)
        [JsonProperty("alt")]
        public string Alt { get => _alt; set => _alt = value; }
    }
}
