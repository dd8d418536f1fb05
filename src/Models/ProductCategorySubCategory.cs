/*
 * Holds one combined category and sub-category name as a single string.
 */
namespace Jalvalia.Models
{
    public class ProductCategorySubCategory
    {
        public string ProductCategorySubCategoryName { get; set; }
    }
}
