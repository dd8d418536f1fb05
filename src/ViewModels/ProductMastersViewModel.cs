/*
 * Loads product masters for a chosen sub-category into a bindable collection and notifies the view
 * when values change. The fetch command sends the filter to the injected product service and sets
 * IsBusy while the call runs. If the service returns null, the user gets an alert; if it throws,
 * the error is logged. Either way, the current page is then popped.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class ProductMastersViewModel : ViewModelBase
    {
        #region FIELDS
        private IProductService _productService;
        private ObservableCollection<ProductMaster> productMasters;
        private ProductMaster selectedProductMaster;
        private string productSubCategoryFilter;
        #endregion

        #region PROPERTIES
        public ObservableCollection<ProductMaster> ProductMasters
        {
            get { return productMasters; }
            set
            {
                // Equals skips the change notification when the same collection instance is
                // assigned again, or when both the old and new values are null.
                if (Equals(productMasters, value)) return;
                productMasters = value;
                OnPropertyChanged(nameof(ProductMasters));
            }
        }

        public ProductMaster SelectedProductMaster
        {
            get { return selectedProductMaster; }
            set
            {
                if (Equals(selectedProductMaster, value)) return;
                selectedProductMaster = value;
                OnPropertyChanged(nameof(SelectedProductMaster));
            }
        }

        public string ProductSubCategoryFilter
        {
            get { return productSubCategoryFilter; }
            set
            {
                if (productSubCategoryFilter == value) return;
                productSubCategoryFilter = value;
                OnPropertyChanged(nameof(ProductSubCategoryFilter));
            }
        }
        #endregion

        #region COMMAND_EVENTS
        /// <summary>
        /// The expression-bodied getter builds a new Command on every read, so each binding that
        /// reads the property gets its own instance.
        /// </summary>
        public ICommand FetchProductMastersCommand => new Command(async () => { await FetchProductMasters(); });
        #endregion

        #region CONSTRUCTOR
        public ProductMastersViewModel(IProductService productService)
        {
            // Starts with an empty ProductMaster instead of null, so bindings to its members have
            // an object to read.
            SelectedProductMaster = new ProductMaster();
            _productService = productService;
        }
        #endregion

        #region METHODS
        private async Task FetchProductMasters()
        {
            IsBusy = true;
            try
            {
                // The filter is carried in the Id field of a query ProductMaster; a null filter is
                // passed through unchanged.
                ProductMasters = await _productService.GetProductMasters(new ProductMaster { Id = ProductSubCategoryFilter });

                // A null result is treated as the no-connectivity case, so the page is left
                // because there is nothing to show.
                if (ProductMasters == null)
                {
                    await DialogService
                        .DisplayAlert("", "Need internet connectivity to fetch product code and description!".ToUpper(), "OK");
                    await NavigationService.PopAsync();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                IsBusy = false;
                await NavigationService.PopAsync();
            }

            // Reached after both the normal path and the catch block, so IsBusy always ends false.
            IsBusy = false;
        }
        #endregion
    }
}
