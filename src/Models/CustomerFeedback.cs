/*
 * Feedback for a contact; TYPE is an enum, which Newtonsoft.Json writes as its number unless a
 * converter applies, and EXCEPTION_DESC and STATUS share the class as result fields.
 */
using Jalvalia.Enums;
using Newtonsoft.Json;

namespace Jalvalia.Models
{
    public class CustomerFeedback
    {
        [JsonProperty("CONT_ID")]
        public string ContGuid { get; set; }

        [JsonProperty("TYPE")]
        public CustomerFeedbackType FeedbackType { get; set; }

        [JsonProperty("MESSAGE")]
        public string FeedbackMessage { get; set; }

        [JsonProperty("EXCEPTION_DESC")]
        public string ErrDesc { get; set; }

        [JsonProperty("STATUS")]
        public string status { get; set; }

        [JsonProperty("ServiceAttachment")]
        public string Attachment { get; set; }
    }

}
