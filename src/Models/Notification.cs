/*
 * One notification, with its date kept as the raw QueryDate string beside the message.
 */
using Newtonsoft.Json;
namespace Jalvalia.Models
{
    public class Notification
    {
        [JsonProperty("QueryDate")]
        public string QueryDate { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }
    }
}
