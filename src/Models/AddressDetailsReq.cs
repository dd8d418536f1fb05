/*
 * Request body that names one address by its ADDRESS_ID key.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class AddressDetailsReq
    {
        [JsonProperty("ADDRESS_ID")]
        public string AddId { get; set; }
    }
}
