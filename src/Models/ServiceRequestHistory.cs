/*
 * Holds one row of the customer's request history: the work order and its progress, the complaint,
 * and the product and purchase details it concerns.
 */
using System;

namespace Jalvalia.Models
{
    /// <summary>
    /// One service or installation request of the customer.
    /// </summary>
    public class ServiceRequestHistory
    {
        public string WorkOrderId { get; set; }

        public string Status { get; set; }

        public DateTime? RaisedOn { get; set; }

        /// <summary>
        /// Nullable like the other dates here; the app's date converters show a null date as empty
        /// text, because null is not a DateTime.
        /// </summary>
        public DateTime? ClosedOn { get; set; }

        public string RequestType { get; set; }

        public string ComplaintDescription { get; set; }

        public string ProductCategory { get; set; }

        public string ProductSubCategory { get; set; }

        public string ProductItem { get; set; }

        public string SerialNumber { get; set; }

        public string InvoiceNumber { get; set; }

        public DateTime? InvoiceDate { get; set; }

        public string Description { get; set; }

        public DateTime? WarrantyDate { get; set; }

        public string Scheme { get; set; }

        public string Location { get; set; }

        public string Address { get; set; }
    }
}
