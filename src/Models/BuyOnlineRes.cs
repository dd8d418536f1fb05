/*
 * Reply carrying the customer guid, a token, a Status and a Message, all as strings.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class BuyOnlineRes
    {
        [JsonProperty("CustomerGuid")]
        public string CustomerGuid { get; set; }

        [JsonProperty("Token")]
        public string Token { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }
    }
}
