/*
 * Unwraps the top-level "status" key of a response into a Status object, which carries the numeric
 * code plus the text and info strings.
 */
using Newtonsoft.Json;

namespace FlakerNET.Containers
{
    // Предназначен для внутреннего использования.
    internal class StatusContainer
    {
        private Status _status;

        // {"status":{"code":200,"text":"OK","info":""}}
        [JsonProperty("status")]
        public Status Status { get => _status; set => _status = value; }
    }
}
