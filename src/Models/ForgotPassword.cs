/*
 * Password-reset body holding a contact id and user name, with an integer error code and two
 * boolean flags that read as false when absent.
 */
using Newtonsoft.Json;
namespace Jalvalia.Models
{
    public class ForgotPassword
    {
        [JsonProperty("ContGuid")]
        public string ContGuid { get; set; }

        [JsonProperty("ERROR_CODE")]
        public int ErrorCode { get; set; }

        [JsonProperty("UName")]
        public string UName { get; set; }

        [JsonProperty("status")]
        public bool status { get; set; }

        [JsonProperty("IfValid")]
        public bool IfValid { get; set; }
    }
}
