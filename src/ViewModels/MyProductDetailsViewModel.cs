/*
 * Holds one product that is set from outside and lets the user start a service request for it or
 * open notifications.
 */
using System.Windows.Input;
using Jalvalia.Models;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// One registered product; MyProductDetailsView hands it over after the page is built.
    /// </summary>
    public class MyProductDetailsViewModel : Base.ViewModelBase
    {
        ExistingProducts selectedProduct;
        public ExistingProducts SelectedProduct
        {
            get { return selectedProduct; }
            set { SetProperty(ref selectedProduct, value); }
        }

        /// <summary>
        /// The selected product goes to ServiceRequestViewModel as its navigation parameter, so the
        /// request opens for this product.
        /// </summary>
        public ICommand CreateServiceRequestCommand => new Command(async () => await NavigationService.NavigateToAsync<ServiceRequestViewModel>(SelectedProduct));
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());
    }
}
