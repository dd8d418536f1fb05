/*
 * Loads the customer's products once, when the view model is built, into a bindable collection,
 * and tracks a selected product. The constructor stores the product service and then runs a
 * private command that calls FetchProducts. Because that command wraps an async lambda, the
 * constructor returns before the products arrive. A null result or an exception sends the user
 * through NavigationService.InitializeAsync. Either way, a FILTER_ON_LOAD message is then sent and
 * IsBusy is cleared.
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
    public class ProductSelectorViewModel : Base.ViewModelBase
    {
        private IProductService _productService;
        public ProductSelectorViewModel(IProductService productService)
        {
            // Starts with an empty product, so the selection is not null before anything is
            // chosen.
            SelectedProduct = new ExistingProducts();
            // The service must be stored before the command runs, because FetchProducts calls it
            // synchronously up to its first await.
            _productService = productService;
            FetchProductsCommand.Execute(null);
        }

        private async Task FetchProducts()
        {
            IsBusy = true;
            try
            {
                var prods = await _productService.GetCustomerProducts();
                // A null result stays null rather than becoming an empty collection, so the check
                // below reacts only to null; an empty list shows no alert.
                Products = prods == null ? null : new ObservableCollection<ExistingProducts>(prods);
                if (Products == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch Products.", "OK");
                    await NavigationService.InitializeAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
                IsBusy = false;
                await NavigationService.InitializeAsync();
            }
            MessagingCenter.Send<Object>(this, "FILTER_ON_LOAD");
            IsBusy = false;
        }

        private ObservableCollection<ExistingProducts> _products;
        public ObservableCollection<ExistingProducts> Products
        {
            get => _products;
            set
            {
                if (Equals(_products, value))
                {
                    return;
                }

                _products = value;
                OnPropertyChanged(nameof(Products));
            }
        }

        private ExistingProducts _selectedProduct;
        public ExistingProducts SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                if (Equals(_selectedProduct, value))
                {
                    return;
                }

                _selectedProduct = value;
                OnPropertyChanged(nameof(SelectedProduct));
            }
        }

        /// <summary>
        /// This property has no access modifier, so it is private and only the constructor runs it;
        /// each read builds a new Command.
        /// </summary>
        ICommand FetchProductsCommand => new Command(async () => await FetchProducts());
    }
}
