/*
 * Reads the top-level "tags" array of a JSON response as plain strings, and leaves it null when
 * the key is missing.
 */
using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    // Предназначен для внутреннего использования.
    internal class TagsContainer
    {
        private string[] _tags;

        // {"tags":[...]}
        [JsonProperty("tags")]
        public string[] Tags { get => _tags; set => _tags = value; }
    }
}
