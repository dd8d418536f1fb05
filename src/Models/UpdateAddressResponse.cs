/*
 * Reply to an address edit, with a MESSAGE text and a string STATUS.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class UpdateAddressResponse
    {
        [JsonProperty("MESSAGE")]
        public string Message { get; set; }

        [JsonProperty("STATUS")]
        public string Status { get; set; }
    }
}
