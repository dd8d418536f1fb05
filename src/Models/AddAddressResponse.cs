/*
 * Reply to an address add, with the new ADDRESS_ID and a STATUS, both strings.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class AddAddressResponse
    {
        [JsonProperty("ADDRESS_ID")]
        public string AddId { get; set; }

        [JsonProperty("STATUS")]
        public string Status { get; set; }


    }
}
