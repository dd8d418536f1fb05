/*
 * Carries a product registration out to the server, and the same object receives the reply.
 */
using Jalvalia.Enums;

namespace Jalvalia.Models
{
    /// <summary>
    /// Product registration request; status and ErrDesc carry the reply.
    /// </summary>
    public class Product
    {
        public string Method { get; set; }

        public string CustomerGUID { get; set; }

        public string ProductSerialNumber { get; set; }

        public string ProductCategory { get; set; }

        public string ProductSubCategory { get; set; }

        public string ProductCode { get; set; }

        /// <summary>
        /// Holds the int code of the chosen ProductLocation, not its name.
        /// </summary>
        public int ProductLocation { get; set; }

        public string InvoiceNumber { get; set; }

        /// <summary>
        /// A string, so the caller fixes its format, unlike the DateTime values in the models that
        /// are read back.
        /// </summary>
        public string InvoiceDate { get; set; }

        public FileType FileType { get; set; }

        public string InvoiceAttachment { get; set; }

        /// <summary>
        /// Numeric, unlike the customer's PinCode, which is text.
        /// </summary>
        public int DealerPinCode { get; set; }

        public string PurchasedFrom { get; set; }

        public string PinCode { get; set; }

        public bool status { get; set; }

        public string ErrDesc { get; set; }
    }
}
