/*
 * Login body carrying user name, password and method along with contact details, OTP, validation
 * flags and an integer error code.
 */
using Newtonsoft.Json;
namespace Jalvalia.Models
{
    public class Login
    {
        [JsonProperty("ContGuid")]
        public string ContGuid { get; set; }

        [JsonProperty("UName")]
        public string UName { get; set; }

        [JsonProperty("Pwd")]
        public string Pwd { get; set; }

        [JsonProperty("Method")]
        public string Method { get; set; }

        /// <summary>
        /// status, IfValidated and NewApk are non-nullable bools, so any of them missing from a
        /// reply reads as false, and a missing ERROR_CODE reads as 0.
        /// </summary>
        [JsonProperty("status")]
        public bool status { get; set; }

        [JsonProperty("IfValidated")]
        public bool IfValidated { get; set; }

        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("MobileNumber")]
        public string MobileNumber { get; set; }

        [JsonProperty("PinCode")]
        public string PinCode { get; set; }

        [JsonProperty("OTP")]
        public string OTP { get; set; }

        [JsonProperty("ERROR_CODE")]
        public int ErrorCode { get; set; }

        [JsonProperty("NewAPK")]
        public bool NewApk { get; set; }
    }
}
