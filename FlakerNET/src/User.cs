using FlakerNET.Converters;
using Newtonsoft.Json;
using System;

namespace FlakerNET
{
    // Интерфейс пользователя (в ответах API используется часто).
    // {"login":"...","avatar":"...","url":"...","sex":"f","action":"follow"}
    public class User
    {
        private string _login;
        /// <summary>
        /// Stays null when the user has no avatar, so check before use.
        /// </summary>
        private Uri _avatar;
        private Uri _url;
        /// <summary>
        /// Defaults to Female (the first enum member) if the sex key is absent, since the converter
        /// never runs.
        /// </summary>
        private Sex _sex;
        /// <summary>
        /// Raw action word such as "follow" or "unfollow"; it is not parsed into an enum.
        /// </summary>
        private string _action;

        // Электронная почта / Логин пользователя.
        // Используется при попытке авторизации.
        // Может содержать только буквы, цифры, знак подчёркивания и тире.
        [JsonProperty("login")]
        public string Login { get => _login; set => _login = value; }

        // Адрес аватара учётной записи.
        // Этот параметр будет иметь значение 'null', если у пользователя нет аватара.
        [JsonProperty("avatar")]
        [JsonConverter(typeof(UriConverter))]
        public Uri Avatar { get => _avatar; set => _avatar = value; }

        // Полный путь к профилю учётной записи.
        [JsonProperty("url")]
        [JsonConverter(typeof(UriConverter))]
        public Uri Url { get => _url; set => _url = value; }

        // Пол пользователя.
        // Этот параметр возвращается несколько в ином формате нежели указано в API: 'f', 'm', 'u'.
        [JsonProperty("sex")]
        [JsonConverter(typeof(SexConverter))]
        public Sex Sex { get => _sex; set => _sex = value; }

        // Последнее отправленное действие в адрес данного пользователя.
        // {"username":{"followedby":["follow"],"following":["unfollow"]}}
        // {"username":{"followedby":["follow"],"following":["unfollow"]},"another_username":{"followedby":["block"],"following":["unfollow"]}}
        [JsonProperty("action")]
        public string Action { get => _action; set => _action = value; }
    }
}
