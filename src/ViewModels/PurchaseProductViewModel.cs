/*
 * Opens an online shop in an embedded browser, signing the customer in with a token when one is
 * available. The constructor stores the customer service and immediately runs OpenECommercePortal.
 * That method sends the customer details saved in Settings to the service. It then sets
 * BrowserSource to a login address carrying the token, or to a public shop address otherwise. Two
 * more commands set LoadingLabelVisible and BackButtonVisible to opposite values, so while one
 * shows the other is hidden.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class PurchaseProductViewModel : Base.ViewModelBase
    {
        #region Private Properties
        private ICustomerService _customerService;
        /// <summary>
        /// Null until OpenECommercePortal assigns an address.
        /// </summary>
        private String _browserSource;
        private Boolean _loadingLabelVisible;
        private Boolean _backButtonVisible;
        #endregion

        #region Page Properties
        public string BrowserSource
        {
            get => _browserSource;
            set
            {
                if (String.Equals(_browserSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                _browserSource = value;
                OnPropertyChanged(nameof(BrowserSource));
            }
        }

        public Boolean LoadingLabelVisible
        {
            get => _loadingLabelVisible;
            set
            {
                if (_loadingLabelVisible == value)
                {
                    return;
                }

                _loadingLabelVisible = value;
                OnPropertyChanged(nameof(LoadingLabelVisible));
            }
        }

        public Boolean BackButtonVisible
        {
            get => _backButtonVisible;
            set
            {
                if (_backButtonVisible == value)
                {
                    return;
                }

                _backButtonVisible = value;
                OnPropertyChanged(nameof(BackButtonVisible));
            }
        } 
        #endregion

        #region Command Bindings
        /// <summary>
        /// Each of these properties builds a new Command on every read.
        /// </summary>
        public ICommand OpenECommercePortalCommand => new Command(async () => await OpenECommercePortal());
        public ICommand OnBrowserNavigatingCommand => new Command(() => OnNavigating());
        public ICommand OnBrowserNavigatedCommand => new Command(() => OnNavigated());
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());
        #endregion

        #region Event Methods
        private async Task OpenECommercePortal()
        {
            IsBusy = true;
            try
            {
                // The request is built only from values saved in Settings; the Email field takes
                // Settings.UserName.
                BuyOnlineReq req = new BuyOnlineReq()
                {
                    FirstName = Settings.FirstName,
                    LastName = Settings.LastName,
                    Email = Settings.UserName,
                    CustomerGuid = Settings.CustomerId,
                    MobileNumber = Settings.MobileNumber
                };
                var tokenRes = await _customerService.GetCustomerValidationToken(req);

                // The token is used only when the response exists, its Status text parses to the
                // integer 1 and the token is not blank. So "1" or "01" pass and "ok" fails.
                // EscapeDataString percent-encodes the token, for example "a/b" becomes "a%2Fb",
                // so it stays a single path segment.
                if (tokenRes != null && int.TryParse(tokenRes.Status, out int status) && status == 1 && !String.IsNullOrWhiteSpace(tokenRes.Token))
                    BrowserSource = "https://shop-test.example/store/crm/customer_login_post/" + Uri.EscapeDataString(tokenRes.Token);
                else
                    BrowserSource = "http://www.shop.example";
            }
            catch (Exception ex)
            {
                // On an exception the browser falls back to the public shop page as well.
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
                BrowserSource = "http://www.shop.example";
            }
            // Reached after the success path and after the catch, so the busy flag clears
            // whichever address was chosen.
            IsBusy = false;
        }

        private void OnNavigating()
        {
            // Marks a page load as started: the loading label shows and the back button hides
            // until OnNavigated reverses both.
            LoadingLabelVisible = true;
            BackButtonVisible = false;
        }

        private void OnNavigated()
        {
            LoadingLabelVisible = false;
            BackButtonVisible = true;
        }
        #endregion

        public PurchaseProductViewModel(ICustomerService customerService)
        {
            // The service must be assigned before the command runs, since the token request is
            // made synchronously before the first await.
            _customerService = customerService;
            OpenECommercePortalCommand.Execute(null);
        }
    }
}
