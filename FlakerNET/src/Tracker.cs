/*
 * Holds one parsed service response: the site record under "site" and the users under "users",
 * mapped by the JSON attributes below.
 */
using FlakerNET.Converters;
using Newtonsoft.Json;

namespace FlakerNET
{
    // Объект, содержащий список запрошенных сетей и пользователей.
    // {"site":{"site_id":33,"site_user_id":1,"site_url":"...","site_name":"...","site_deleted":"0","site_createdon":1364295422},
    //  "users":{"username":{"login":"username","avatar":"...","url":"...","sex":"f","action":"follow"}}}
    public class Tracker
    {
        private Site _site;
        private User[] _users;

        [JsonProperty("site")]
        public Site Site { get => _site; set => _site = value; }

        /// <summary>
        /// The sample above shows "users" as an object keyed by login rather than an array, so this
        /// member uses its own converter.
        /// </summary>
        [JsonProperty("users")]
        [JsonConverter(typeof(UsersConverter))]
        public User[] Users { get => _users; set => _users = value; }
    }
}
