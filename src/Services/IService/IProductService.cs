/*
 * Declares product calls: registering a product, listing the customer's products, reading the
 * category, sub-category and master catalogues, and checking whether a serial number is valid.
 */
using Jalvalia.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface IProductService
    {
        Task<Product> RegisterProduct(Product productDetails);
        Task<ObservableCollection<ProductCategorySubCategory>> GetProductCategoriesSubCategories();
        Task<ObservableCollection<ExistingProducts>> GetCustomerProducts();
        Task<ObservableCollection<ProductCategory>> GetProductCategories();
        /// <summary>
        /// The filter is passed as a model of the same type that the returned list holds, and the
        /// same is true of GetProductMasters.
        /// </summary>
        Task<ObservableCollection<ProductSubCategory>> GetProductSubCategories(ProductSubCategory productSubCategory);
        Task<ObservableCollection<ProductMaster>> GetProductMasters(ProductMaster productMaster);
        Task<SerialNumberValidity> GetProductSerialNumberValidity(string serialNumber);
    }
}
