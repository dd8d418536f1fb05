/*
 * Address edit body with AddAddressReq's keys, except that ADDRESS_ID names the address to change
 * and ADDRESS_TYPE and CUSTOMER_ID are left out.
 */
using Jalvalia.Models;
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class UpdateAddressReq
    {
        /// <summary>
        /// AddId takes the ADDRESS_ID value, the same key AddAddressResponse returns.
        /// </summary>
        [JsonProperty("ADDRESS_ID")]
        public string AddId { get; set; }

        [JsonProperty("CITY_ID")]
        public string CityId { get; set; }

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
