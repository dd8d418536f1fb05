/*
 * A data holder for a new service request: eight settable string properties with no logic of their
 * own, so ids, the request type and the attachment are all carried as text.
 */
namespace Jalvalia.Models
{
    /// <summary>
    /// Service request for a registered product.
    /// </summary>
    public class ServiceTicketNew
    {
        public string Method { get; set; }

        public string ContGuid { get; set; }

        public string Asset { get; set; }

        public string ProductSubCategory { get; set; }

        public string RequestType { get; set; }

        public string NatureOfComplaint { get; set; }

        public string AddressID { get; set; }

        public string Attachment { get; set; }
    }
}
