/*
 * One district with a Guid id; anything that formats it as text shows the district name.
 */
using Newtonsoft.Json;
using System;

namespace Jalvalia.Models
{
    public class District
    {
        [JsonProperty("DISTRICT_ID")]
        public Guid Id { get; set; }

        [JsonProperty("DISTRICT_NAME")]
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }

    }
}
