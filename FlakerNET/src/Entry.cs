using FlakerNET.Converters;
using Newtonsoft.Json;
using System;

namespace FlakerNET
{
    public class Entry
    {
        /// <summary>
        /// Ids come as numbers or strings; Int32Converter handles both forms.
        /// </summary>
        private int _id;
        private string _text;
        private string _source;
        /// <summary>
        /// Parsed by Json.NET's default date handling; the Timestamp member carries the same moment
        /// as Unix seconds.
        /// </summary>
        private DateTime _datetime;
        /// <summary>
        /// Unix seconds in an int, so dates after January 2038 overflow.
        /// </summary>
        private int _timestamp;
        private Uri _permalink;
        /// <summary>
        /// Plain string rather than Uri, so a missing or malformed link does not fail parsing.
        /// </summary>
        private string _link;
        /// <summary>
        /// The three has_ flags come as 0/1 and read false for any value other than "1".
        /// </summary>
        private bool _hasPhoto;
        private bool _hasLink;
        private bool _hasVideo;
        /// <summary>
        /// Null when the original author was removed; guard before reading Login.
        /// </summary>
        private User _user;
        /// <summary>
        /// Null when the entry carries no comments key.
        /// </summary>
        private Comment[] _comments;

        // Идентификатор записи.
        [JsonProperty("id")]
        [JsonConverter(typeof(Int32Converter))]
        public int Id { get => _id; set => _id = value; }

        // Текущий текст записи.
        [JsonProperty("text")]
        public string Text { get => _text; set => _text = value; }

        // Источник записи. Может содержать любой текст.
        // Этот параметр будет иметь значение 'null', если созданием записи занимался API.
        [JsonProperty("source")]
        public string Source { get => _source; set => _source = value; }

        // Дата и время создания записи.
        [JsonProperty("datetime")]
        public DateTime DateTime { get => _datetime; set => _datetime = value; }

        // Время создания записи (UNIX Timestamp).
        [JsonProperty("timestamp")]
        [JsonConverter(typeof(Int32Converter))]
        public int Timestamp { get => _timestamp; set => _timestamp = value; }

        // Полный путь к записи.
        [JsonProperty("permalink")]
        [JsonConverter(typeof(UriConverter))]
        public Uri Permalink { get => _permalink; set => _permalink = value; }

        // Адрес внешней страницы при наличии ссылки.
        [JsonProperty("link")]
        public string Link { get => _link; set => _link = value; }

        // Признак наличия изображения в записи (0 если не содержит или 1 если есть).
        [JsonProperty("has_photo")]
        [JsonConverter(typeof(BooleanConverter))]
        public bool HasPhoto { get => _hasPhoto; set => _hasPhoto = value; }

        // Признак наличия ссылки в записи (0 если ссылки нет или 1 если есть).
        [JsonConverter(typeof(BooleanConverter))]
        [JsonProperty("has_link")]
        public bool HasLink { get => _hasLink; set => _hasLink = value; }

        // Признак наличия видео в записи (0 если нет или 1 при наличии).
        [JsonProperty("has_video")]
        [JsonConverter(typeof(BooleanConverter))]
        public bool HasVideo { get => _hasVideo; set => _hasVideo = value; }

        // Информация о пользователе, владевшем, отправившим, создавшим запись.
        // Этот параметр будет иметь значение 'null', если оригинальное представление было удалено.
        [JsonProperty("user")]
        public User User { get => _user; set => _user = value; }

        // Массив комментариев.
        [JsonProperty("comments")]
        public Comment[] Comments { get => _comments; set => _comments = value; }
    }
}
