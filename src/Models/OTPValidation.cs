/*
 * OTP check result for a contact and record id, with a boolean STATUS and its text description.
 */
using Newtonsoft.Json;
namespace Jalvalia.Models
{
    public class OTPValidation
    {
        [JsonProperty("CONT_ID")]
        public string ContId { get; set; }

        [JsonProperty("REC_ID")]
        public string RecId { get; set; }

        [JsonProperty("STATUS")]
        public bool Status { get; set; }

        [JsonProperty("STATUS_DESC")]
        public string StatusDesc { get; set; }
    }
}
