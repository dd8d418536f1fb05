/*
 * Request body holding a contact id under the CONT_ID key.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class AddressListReq
    {
        [JsonProperty("CONT_ID")]
        public string ContGuid { get; set; }
    }
}
