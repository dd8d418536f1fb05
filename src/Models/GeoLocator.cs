/*
 * Serves as the store-locator request, where only State, City and PinCode are set, and as each
 * store in the reply list.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class GeoLocator
    {
        [JsonProperty("PinCode")]
        public string PinCode { get; set; }

        [JsonProperty("State")]
        public string State { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("AccountName")]
        public string AccountName { get; set; }

        [JsonProperty("Address")]
        public string Address { get; set; }

        /// <summary>
        /// AccountName and ACCOUNTNAME are separate keys; Newtonsoft.Json matches the exact case
        /// first, so each key fills its own property.
        /// </summary>
        [JsonProperty("ACCOUNTNAME")]
        public string OwnerName { get; set; }

        [JsonProperty("EMAIL")]
        public string Email { get; set; }

        [JsonProperty("MOB")]
        public string Mobile { get; set; }
    }
}
