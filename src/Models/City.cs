/*
 * One city from the server; Id must parse as a Guid, while StateGuid is nullable, so a null or
 * missing StateGuId still deserializes.
 */
using Newtonsoft.Json;
using System;

namespace Jalvalia.Models
{
    public class City
    {
        [JsonProperty("CityGuId")]
        public Guid Id { get; set; }

        [JsonProperty("CityNames")]
        public string Name { get; set; }

        [JsonProperty("StateGuId")]
        public Guid? StateGuid { get; set; }

        [JsonProperty("StateName")]
        public string StateNames { get; set; }

        [JsonProperty("DISTRICT_ID")]
        public string DistrictId { get; set; }

        [JsonProperty("DISTRICT_NAME")]
        public string DistrictName { get; set; }

        /// <summary>
        /// Anything that formats a City as text shows its Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

    }
}
