/*
 * Holds one registered product as read back from the server; nullable dates let a missing invoice
 * or warranty date stay null instead of DateTime.MinValue.
 */
using System;

namespace Jalvalia.Models
{
    /// <summary>
    /// A product the customer has registered; ToString supplies the display name.
    /// </summary>
    public class ExistingProducts
    {
        public string AssetId { get; set; }

        public string ProductCategory { get; set; }

        public string ProductSubCategory { get; set; }

        public string ProductSubcategoryId { get; set; }

        public string ProductItem { get; set; }

        public string SerialNumber { get; set; }

        public string InvoiceNumber { get; set; }

        public DateTime? InvoiceDate { get; set; }

        public string Description { get; set; }

        public DateTime? WarrantyDate { get; set; }

        public string Scheme { get; set; }

        public string ProductLocation { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// A picker or list without a display binding shows this sub-category name, which is null
        /// when the field is unset.
        /// </summary>
        public override string ToString()
        {
            return ProductSubCategory;
        }
    }
}
