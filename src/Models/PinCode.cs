/*
 * One pincode with its city, state and district, plus a user-entered code under PinCode and an
 * IsValid bool that reads false when absent.
 */
using Newtonsoft.Json;
using System;

namespace Jalvalia.Models
{
    public class PinCode
    {
        /// <summary>
        /// Id is a Guid, so PinCodeGuId text that is not a Guid makes deserialization throw, while
        /// CityGuid and StateGuId stay plain strings.
        /// </summary>
        [JsonProperty("PinCodeGuId")]
        public Guid Id { get; set; }

        [JsonProperty("PinCodesName")]
        public string Name { get; set; }

        [JsonProperty("CityGuId")]
        public string CityGuid { get; set; }

        [JsonProperty("StateName")]
        public string StateName { get; set; }

        [JsonProperty("StateGuId")]
        public string StateGuId { get; set; }

        [JsonProperty("CityName")]
        public string CityName { get; set; }

        [JsonProperty("PinCode")]
        public string UserEnteredPinCode { get; set; }

        [JsonProperty("IsValid")]
        public bool UserEnteredPinCodeIsValid { get; set; }

        [JsonProperty("DISTRICT_ID")]
        public string DistrictId { get; set; }

        [JsonProperty("DISTRICT_NAME")]
        public string DistrictName { get; set; }

        public override string ToString()
        {
            return Name;
        }

    }
}
