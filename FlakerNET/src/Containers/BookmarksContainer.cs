using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    // Предназначен для внутреннего использования.
    // Содержит массив идентификаторов объёктов.
    internal class BookmarksContainer
    {
        /// <summary>
        /// Holds object ids as plain ints; the array is null when the bookmarks key is missing.
        /// </summary>
        private int[] _ids;

        // {"bookmarks":[...]}
        [JsonProperty("bookmarks")]
        public int[] Bookmarks { get => _ids; set => _ids = value; }
    }
}
