/*
 * Full detail of one address: each level (state, district, city, pincode) comes as an id plus a
 * display name, along with three street lines.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class AddressDetails
    {
        [JsonProperty("ADD_TYPE")]
        public string TypeOfAddress { get; set; }

        /// <summary>
        /// These id keys are the same CITY_ID, DISTRICT_ID, PINCODE_ID and STATE_ID keys that
        /// AddAddressReq and UpdateAddressReq write, so the values can be copied into an edit
        /// request.
        /// </summary>
        [JsonProperty("CITY_ID")]
        public string CityId { get; set; }

        [JsonProperty("DISTRICT_ID")]
        public string DistrictId { get; set; }

        [JsonProperty("PINCODE_ID")]
        public string PincodeId { get; set; }

        [JsonProperty("STATE_ID")]
        public string StateId { get; set; }

        [JsonProperty("CITY_NAME")]
        public string CityName { get; set; }

        [JsonProperty("DISTRICT_NAME")]
        public string DistrictName { get; set; }

        [JsonProperty("PINCODE_NAME")]
        public string PincodeName { get; set; }

        [JsonProperty("STATE_NAME")]
        public string StateName { get; set; }

        [JsonProperty("STREET1")]
        public string Street1 { get; set; }

        [JsonProperty("STREET2")]
        public string Street2 { get; set; }

        [JsonProperty("STREET3")]
        public string Street3 { get; set; }
    }
}
