/*
 * Fetches the subcategories of one product category on demand and tracks a selected subcategory.
 * Nothing is fetched until a caller executes FetchProductSubCategoriesCommand.
 * ProductCategoryFilter must already hold the category id by then, because the fetch reads it at
 * that moment. A null result shows an alert and pops the page, and an exception is logged and also
 * pops it. After either path a FILTER_ON_LOAD message is sent and IsBusy is cleared.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class ProductSubCategoriesViewModel : Base.ViewModelBase
    {
        private IProductService _productService;
        public ProductSubCategoriesViewModel(IProductService productService)
        {
            // Starts with an empty subcategory, so the selection is not null before anything is
            // chosen.
            SelectedProductSubcategory = new ProductSubCategory();
            _productService = productService;
        }

        private async Task FetchProductSubCategories()
        {
            IsBusy = true;
            try
            {
                // The category id travels as the Id of a fresh ProductSubCategory; a null filter
                // becomes a null Id. The result is assigned directly, so a null from the service
                // replaces any earlier list with null.
                ProductSubCategories = await _productService.GetProductSubCategories(new ProductSubCategory { Id = ProductCategoryFilter });
                if (ProductSubCategories == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch Product Sub category!".ToUpper(), "OK");
                    // Leaves the page after the alert, but execution continues below, so the
                    // FILTER_ON_LOAD message is still sent.
                    await NavigationService.PopAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
                IsBusy = false;
                await NavigationService.PopAsync();
            }
            MessagingCenter.Send<Object>(this, "FILTER_ON_LOAD");
            IsBusy = false;
        }

        private ObservableCollection<ProductSubCategory> _productSubcategories;
        public ObservableCollection<ProductSubCategory> ProductSubCategories
        {
            get => _productSubcategories;
            set
            {
                if (Equals(_productSubcategories, value))
                {
                    return;
                }

                _productSubcategories = value;
                OnPropertyChanged(nameof(ProductSubCategories));
            }
        }

        private ProductSubCategory _selectedProductSubcategory;
        public ProductSubCategory SelectedProductSubcategory
        {
            get => _selectedProductSubcategory;
            set
            {
                if (Equals(_selectedProductSubcategory, value))
                {
                    return;
                }

                _selectedProductSubcategory = value;
                OnPropertyChanged(nameof(SelectedProductSubcategory));
            }
        }

        private String _productCategoryFilter;
        public String ProductCategoryFilter
        {
            get => _productCategoryFilter;
            
            set
            {
                // The comparison is ordinal, so a value differing only in letter case counts as a
                // change and raises the notification. Setting the filter does not start a fetch.
                if (String.Equals(_productCategoryFilter, value, StringComparison.Ordinal))
                {
                    return;
                }

                _productCategoryFilter = value;
                OnPropertyChanged(nameof(ProductCategoryFilter));
            }
        }

        /// <summary>
        /// Each read builds a new Command, so every execution runs FetchProductSubCategories again
        /// with the filter as it is at that time.
        /// </summary>
        public ICommand FetchProductSubCategoriesCommand => new Command(async () => await FetchProductSubCategories());
    }
}
