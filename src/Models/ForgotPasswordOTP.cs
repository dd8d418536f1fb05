/*
 * One-time-password body with an integer channel, the contact guid under CONT_GUID, the OTP text
 * and the NewAPK flag.
 */
using Newtonsoft.Json;
namespace Jalvalia.Models
{
    public class ForgotPasswordOTP
    {
        [JsonProperty("CHANNEL")]
        public int Channel { get; set; }

        [JsonProperty("CONT_GUID")]
        public string ContGuid { get; set; }

        [JsonProperty("OTP")]
        public string OTP { get; set; }

        [JsonProperty("NewAPK")]
        public bool NewApk { get; set; }

    }
}
