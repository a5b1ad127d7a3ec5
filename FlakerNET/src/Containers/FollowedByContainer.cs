/*
 * Deserializes the top-level "followedby" key of a JSON response into a string array, and the
 * array stays null when the key is absent.
 */
using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    // Предназначен для внутреннего использования.
    internal class FollowedByContainer
    {
        private string[] _followedBy;

        // {"followedby":[...]}
        [JsonProperty("followedby")]
        public string[] FollowedBy { get => _followedBy; set => _followedBy = value; }
    }
}
