/*
 * Installation or demo request for a contact, holding contact details, product category and
 * subcategory, incident type, address id and attachment, along with status, error and work order
 * fields.
 */
using Jalvalia.Enums;
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class InstallationDemoRequest
    {
        [JsonProperty("Method")]
        public string Method { get; set; }

        [JsonProperty("ContGuid")]
        public string ContGuid { get; set; }

        [JsonProperty("EmailID")]
        public string EmailID { get; set; }

        [JsonProperty("Mob")]
        public string Mob { get; set; }

        [JsonProperty("SPinCode")]
        public string SPinCode { get; set; }

        [JsonProperty("FName")]
        public string FName { get; set; }

        [JsonProperty("LName")]
        public string LName { get; set; }

        /// <summary>
        /// ProductCategory is written under StagingProductCategory, so that key string, not the
        /// property name, is what the endpoint receives.
        /// </summary>
        [JsonProperty("StagingProductCategory")]
        public string ProductCategory { get; set; }

        [JsonProperty("ProductSubCategory")]
        public string ProductSubCategory { get; set; }

        [JsonProperty("IncidentType")]
        public string IncidentType { get; set; }

        [JsonProperty("status")]
        public bool status { get; set; }

        [JsonProperty("ErrCode")]
        public string ErrCode { get; set; }

        [JsonProperty("ErrDesc")]
        public string ErrDesc { get; set; }

        [JsonProperty("WorkOrderID")]
        public string WorkOrderID { get; set; }

        [JsonProperty("CustomerId")]
        public string CustomerId { get; set; }

        [JsonProperty("ADDRESS_ID")]
        public string AddressId { get; set; }

        /// <summary>
        /// The attachment goes as a string under ServiceAttachment, the same key CustomerFeedback
        /// uses.
        /// </summary>
        [JsonProperty("ServiceAttachment")]
        public string Attachment { get; set; }
    }
}
