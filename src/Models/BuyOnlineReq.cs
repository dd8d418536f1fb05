/*
 * Customer identity for online buying; the JSON keys equal the property names, except that
 * MobileNumber is written under Mobile.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class BuyOnlineReq
    {
        [JsonProperty("CustomerGuid")]
        public string CustomerGuid { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Mobile")]
        public string MobileNumber { get; set; }
    }
}
