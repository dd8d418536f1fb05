/*
 * Loads product categories for a page as soon as the view model is built. The constructor seeds an
 * empty selection, stores the product service and starts the fetch without awaiting it. The fetch
 * assigns the service result directly and broadcasts FILTER_ON_LOAD through MessagingCenter. If
 * the result is null it then shows an alert and pops back. An exception is logged and pops back
 * without an alert. IsBusy is set for the duration of the fetch.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// ProductCategoriesViewModel
    /// </summary>
    public class ProductCategoriesViewModel : ViewModelBase
    {
        #region Fields and Properties

        //Services
        private IProductService _productService;

        /// <summary>
        /// Assigned straight from the service result, so it can become null.
        /// </summary>
        private ObservableCollection<ProductCategory> _productCategories;

        /// <summary>
        /// ProductCategories
        /// </summary>
        public ObservableCollection<ProductCategory> ProductCategories
        {
            get
            {
                return _productCategories;
            }
            set
            {
                if (Equals(_productCategories, value)) return;
                _productCategories = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// SelectedProductCategory
        /// </summary>
        private ProductCategory _selectedProductCategory;

        /// <summary>
        /// The selection starts as an empty ProductCategory instance rather than null.
        /// </summary>
        public ProductCategory SelectedProductCategory
        {
            get
            {
                return _selectedProductCategory;
            }
            set
            {
                if (Equals(_selectedProductCategory, value)) return;
                _selectedProductCategory = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// FetchProductCategoriesCommand
        /// </summary>
        private ICommand FetchProductCategoriesCommand => new Command(async () => await FetchProductCategories());

        #endregion

        /// <summary>
        /// ProductCategoriesViewModel
        /// </summary>
        /// <param name="productService"></param>
        public ProductCategoriesViewModel(IProductService productService)
        {
            SelectedProductCategory = new ProductCategory();
            _productService = productService;
            // The command runs the async fetch and returns at its first await, so the constructor
            // does not wait for the categories.
            FetchProductCategoriesCommand.Execute(null);
        }

        #region Helper Methods

        /// <summary>
        /// FetchProductCategories
        /// </summary>
        /// <returns></returns>
        private async Task FetchProductCategories()
        {
            IsBusy = true;
            try
            {
                ProductCategories = await _productService.GetProductCategories();
                // Sent right after the assignment and before the null check, so listeners are
                // notified even when the result is null. It is skipped when the service call
                // throws.
                MessagingCenter.Send<object>(this, "FILTER_ON_LOAD");

                // A null result is treated as no connectivity: the user is alerted and the page is
                // popped.
                if (ProductCategories == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch product category!".ToUpper(), "OK");
                    await NavigationService.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with source, message and stack trace, then the page pops
                // without telling the user why.
                Logger.Error($"{ex.Source}" +
                             "\n\n" +
                             $"{ex.Message}" +
                             "\n" +
                             $"{ex.StackTrace}" +
                             "\n=====================================================\n\n");
                // Cleared before the pop, and cleared once more after the catch.
                IsBusy = false;
                await NavigationService.PopAsync();

            }
            IsBusy = false;
        }

        #endregion
    }
}
