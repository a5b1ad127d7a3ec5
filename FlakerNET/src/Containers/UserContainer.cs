using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    // Предназначен для внутреннего использования и может быть
    // необходим для разделения ответа, в котором содержится
    // информация о пользователях.
    internal class UserContainer
    {
        /// <summary>
        /// Unwraps a single-user response so the User can be deserialized alone.
        /// </summary>
        private User _user;

        // {"user":{...}}
        [JsonProperty("user")]
        public User User { get => _user; set => _user = value; }
    }
}
