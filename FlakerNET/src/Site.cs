using FlakerNET.Converters;
using Newtonsoft.Json;
using System;

namespace FlakerNET
{
    // Сеть / Точка, которая была запрошена вместе с пользователями ({"site":{ ... }})
    // Для удобства моего понимания это будет именовано 'сеть', поскольку в дальнейшем может оказаться,
    // что существуют ресурсы на это API типа "другая сеть". На данный момент Flaker не относится к
    // блогам или прочим мелким сервисам, а именно полноценная социальная сеть хостящая свои сервисы.
    public class Site
    {
        private int _id;
        private int _userId;
        private Uri _url;
        private string _name;
        /// <summary>
        /// Sent as "0"/"1", so the BooleanConverter is required here.
        /// </summary>
        private bool _deleted;
        /// <summary>
        /// Seconds since the Unix epoch, for example 1364295422; an Int32 holds it only until early
        /// 2038.
        /// </summary>
        private int _createdOnTimestamp;

        // Идентификатор сети / точки.
        [JsonProperty("site_id")]
        [JsonConverter(typeof(Int32Converter))]
        public int Id { get => _id; set => _id = value; }

        /// <summary>
        /// Id of the user on this site; may arrive as a string, hence the converter.
        /// </summary>
        [JsonProperty("site_user_id")]
        [JsonConverter(typeof(Int32Converter))]
        public int UserId { get => _userId; set => _userId = value; }

        [JsonConverter(typeof(UriConverter))]
        [JsonProperty("site_url")]
        public Uri Url { get => _url; set => _url = value; }

        [JsonProperty("site_name")]
        public string Name { get => _name; set => _name = value; }

        [JsonConverter(typeof(BooleanConverter))] // требуется
        [JsonProperty("site_deleted")]
        public bool Deleted { get => _deleted; set => _deleted = value; }

        /// <summary>
        /// Kept as a raw int timestamp, not converted to DateTime.
        /// </summary>
        [JsonConverter(typeof(Int32Converter))]
        [JsonProperty("site_createdon")]
        public int CreatedOn { get => _createdOnTimestamp; set => _createdOnTimestamp = value; }
    }
}
