/*
 * Request body naming a state by its Guid under STATE_ID.
 */
using Newtonsoft.Json;
using System;

namespace Jalvalia.Models
{
    public class DistrictRequest
    {
        [JsonProperty("STATE_ID")]
        public Guid StateId { get; set; }
    }
}
