/*
 * Deserializes the top-level "entries" array of a JSON response into Entry objects, and a missing
 * key leaves the array null.
 */
using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    // Предназначен для внутреннего использования.
    internal class EntriesContainer
    {
        private Entry[] _entries;

        // {"entries":[...]}
        [JsonProperty("entries")]
        public Entry[] Entries { get => _entries; set => _entries = value; }
    }
}
