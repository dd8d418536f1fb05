/*
 * Reply to an address delete; unlike other address replies, STATUS is a bool here.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class DeleteAddressResponse
    {
        [JsonProperty("DESC")]
        public string Message { get; set; }

        [JsonProperty("STATUS")]
        public bool Status { get; set; }
    }
}
