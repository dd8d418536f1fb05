/*
 * One saved address with an id, a type and its full display text.
 */
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class Address
    {
        [JsonProperty("ADDRESS_ID")]
        public string Id { get; set; }

        [JsonProperty("ADD_TYPE")]
        public string AddressType { get; set; }

        [JsonProperty("FULL_ADDRESS")]
        public string FullAddress { get; set; }

        /// <summary>
        /// Anything that formats the object as text shows FullAddress, which may be null.
        /// </summary>
        public override string ToString()
        {
            return FullAddress;
        }

    }
}
