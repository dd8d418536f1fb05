/*
 * Request body for adding an address; Newtonsoft.Json writes each property under the upper-case
 * key in its JsonProperty attribute, so C# names can change freely but the key strings must stay
 * as they are.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class AddAddressReq
    {
        /// <summary>
        /// The address type goes out as an integer, while AddressDetails reads ADD_TYPE as a
        /// string.
        /// </summary>
        [JsonProperty("ADDRESS_TYPE")]
        public int TypeOfAddress { get; set; }

        [JsonProperty("CITY_ID")]
        public string CityId { get; set; }

        [JsonProperty("CUSTOMER_ID")]
        public string CustomerId { get; set; }

        [JsonProperty("DISTRICT_ID")]
        public string DistrictId { get; set; }

        [JsonProperty("PINCODE_ID")]
        public string PincodeId { get; set; }

        [JsonProperty("STATE_ID")]
        public string StateId { get; set; }

        [JsonProperty("STREET1")]
        public string Street1 { get; set; }

        [JsonProperty("STREET2")]
        public string Street2 { get; set; }

        [JsonProperty("STREET3")]
        public string Street3 { get; set; }
    }
}
