namespace Jalvalia.Models
{
    /// <summary>
    /// Serial-number check: the request carries ProductSerialNumber; a known serial comes back with
    /// its category, sub-category and product, a registered one with Message
    /// "SERIAL NUMBER ALREADY EXISTS".
    /// </summary>
    public class SerialNumberValidity
    {
        public string ProductSerialNumber { get; set; }

        public string Message { get; set; }

        public string ProductCategoryId { get; set; }

        public string ProductCategory { get; set; }

        public string ProductSubCategoryId { get; set; }

        public string ProductSubCategory { get; set; }

        public string ProductId { get; set; }

        public string ProductName { get; set; }
    }
}
