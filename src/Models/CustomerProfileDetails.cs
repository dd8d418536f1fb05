/*
 * Request body naming a contact by the ContactGuId key.
 */
using Jalvalia.Enums;
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class CustomerProfileDetails
    {
        [JsonProperty("ContactGuId")]
        public string ContGuid { get; set; }
    }
}
