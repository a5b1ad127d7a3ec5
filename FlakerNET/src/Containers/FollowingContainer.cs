/*
 * Deserializes the top-level "following" key of a JSON response into a string array, and the array
 * stays null when the key is absent.
 */
using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    // Предназначен для внутреннего использования.
    internal class FollowingContainer
    {
        private string[] _following;

        // {"following":[...]}
        [JsonProperty("following")]
        public string[] Following { get => _following; set => _following = value; }
    }
}
