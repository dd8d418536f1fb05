/*
 * Uses PinCode's keys without IsValid or the district fields, and keeps the id as a string, so any
 * PinCodeGuId text is accepted; text formatting shows Name.
 */
using Newtonsoft.Json;
namespace Jalvalia.Models
{
    public class PinCodeByCity
    {
        [JsonProperty("PinCodeGuId")]
        public string Id { get; set; }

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

        public override string ToString()
        {
            return Name;
        }

    }
}
