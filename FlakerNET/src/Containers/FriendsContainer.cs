using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    /// <summary>
    /// Holds information about the <see cref="User"/>
    /// </summary>
    class FriendsContainer
    {
        /// <summary>
        /// All Friends of the <see cref="User"/>
        /// </summary>
        [JsonProperty("friends")]
        public User[] Friends { get; set; }
    }
}
