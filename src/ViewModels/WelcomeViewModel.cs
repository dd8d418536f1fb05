/*
 * Backs the home screen: it greets the user by stored first name and exposes one command per menu
 * tile, each of which opens another view model through NavigationService or launches an external
 * app through IOpenAppService. Most handlers first test CheckConnection and show an upper-cased
 * alert instead of navigating when offline, while loyalty points and service request history
 * navigate without that test. Every handler catches its own exceptions and writes them to Logger,
 * so a failing tile does not pass an error on to the view. The update check writes
 * Settings.ShouldCheckForUpdate only when the installed version is current.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Plugin.LatestVersion;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class WelcomeViewModel : ViewModelBase
    {
        IMasterService _masterService;
        
        public WelcomeViewModel(IMasterService masterService)
        {
            _masterService = masterService;
            // The greeting is built once from Settings.FirstName with a trailing comma, so a
            // stored name X shows as "X," and an empty name shows as a lone ","; later changes to
            // the setting are not picked up by this instance.
            WelcomeText = Settings.FirstName + ",";
        }
        
        string welcomeText;
        public string WelcomeText
        {
            get { return welcomeText; }
            // SetProperty raises the change notification, so a bound label updates if the greeting
            // is replaced later.
            set { SetProperty(ref welcomeText, value); }
        }

        #region COMMANDS

        /// <summary>
        /// Each of these properties is expression-bodied, so every read creates a new Command
        /// wrapping the handler; nothing awaits the async lambda it runs, which is why each handler
        /// catches and logs its own exceptions.
        /// </summary>
        public ICommand MyProductsCommand => new Command(async () => await OnMyProductsTapped());
        public ICommand ProductRegistrationCommand => new Command(async () => await OnProductRegistrationTapped());
        public ICommand ServiceRequestCommand => new Command(async () => await OnServiceRequestTapped());
        public ICommand ServiceRequestHistoryCommand => new Command(async () => await OnServiceRequestHistoryTapped());
        public ICommand StoreLocatorCommand => new Command(async () => await OnStoreLocatorTapped());
        public ICommand BuyOnlineCommand => new Command(async () => await OnBuyOnlineTapped());
        public ICommand ProductVideosCommand => new Command(async () => await OnProductVideosTapped());
        public ICommand MyWishlistCommand => new Command(async () => await OnMyWishlistTapped());
        public ICommand LoyaltyPointsCommand => new Command(async () => await OnLoyaltyPointsTapped());
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());
        /// <summary>
        /// The catalogue handler is synchronous, so this command calls it directly rather than
        /// through an async lambda.
        /// </summary>
        public ICommand OpenCatalogCommand => new Command(() => OnOpenProductCatalog());
        public ICommand FeedbackCommand => new Command(async () => await OnOpenFeedback());
        public ICommand OnVisitSmartAcCommand => new Command(async () => await OpenSmartAcApp());
        public ICommand CheckForUpdateCommand => new Command(async () => await OnCheckForUpdate());

        #region ON CHECK UPDATE

        /// <summary>
        /// Returns without any message when offline, unlike the navigation handlers, which alert
        /// the user.
        /// </summary>
        async Task OnCheckForUpdate()
        {
            if (CheckConnection.DoINotHaveInternet()) return;

            // The loading overlay is hidden on every path; a failed version check is logged and
            // leaves the update check for the next time.
            DialogService.ShowLoading("", Acr.UserDialogs.MaskType.Black);

            bool isLatest;
            try
            {
                isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();
            }
            catch (Exception ex)
            {
                // The log entry joins the exception's source, message and stack trace, followed by
                // a separator line; every catch block in this class uses the same layout.
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                return;
            }
            finally
            {
                DialogService.HideLoading();
            }
            
            // Only a confirmed up-to-date result clears the flag; an outdated app leaves it
            // unchanged, so the prompt can appear again when the flag is next read.
            if (!isLatest)
            {
                await DialogService.DisplayAlert("New Version!", "There is a new version of this app available! Please update to enjoy the latest features!".ToUpper(), "Update");

                // The alert is awaited first and offers only an Update button, so the store page
                // opens after the user closes it, however it is closed.
                await CrossLatestVersion.Current.OpenAppInStore();
            }
            else
                Settings.ShouldCheckForUpdate = false;
        }

        #endregion

        #region ON VISIT SMART APP

        /// <summary>
        /// Declared async but contains no await, so it runs to completion synchronously and returns
        /// an already-finished task.
        /// </summary>
        async Task OpenSmartAcApp()
        {
            try
            {
                var smartAppAddress = "";
                // The same Launch call receives a web store address on iOS and a package name on
                // Android; any other platform returns here without launching anything.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        smartAppAddress = "https://apps.example/app/smart-ac-remote-control";
                        break;
                    case Device.Android:
                        smartAppAddress = "com.example.smartac";
                        break;
                    default:
                        return;
                }
                DependencyService.Get<IOpenAppService>().Launch(smartAppAddress);
            }
            catch (Exception ex)
            {
                // Failures here are logged at Fatal level, unlike the navigation handlers, which
                // use Error, and they are not rethrown.
                Logger.Fatal(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        #endregion

        #region ON OPEN FEEDBACK
        async Task OnOpenFeedback()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to submit Feedback!".ToUpper(), "Ok");
                    return;
                }

                // NavigateToAsync is awaited inside the try, so a failure while resolving or
                // showing the target page is logged here instead of escaping the command.
                await NavigationService.NavigateToAsync<CustomerFeedbackViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion
        
        /// <summary>
        /// Follows the same platform switch as OpenSmartAcApp, with the catalogue's own store
        /// address and package name; unknown platforms exit without launching.
        /// </summary>
        void OnOpenProductCatalog()
        {
            try
            {
                var catalogueAddress = "";
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        catalogueAddress = "https://apps.example/app/product-catalogue";
                        break;
                    case Device.Android:
                        catalogueAddress = "com.example.catalogue";
                        break;
                    default:
                        return;
                }
                DependencyService.Get<IOpenAppService>().Launch(catalogueAddress);
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        #region ON OPEN NOTIFICATIONS
        async Task OnOpenNotificationsTapped()
        {
            try
            {
                // The connectivity test comes before navigation, so an offline user gets an alert
                // and stays on this screen; most handlers below repeat this guard with their own
                // message.
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view Notifications!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON OPEN PROFILE
        public ICommand OpenProfileCommand => new Command(async () => await OnOpenProfileTapped());
        #endregion
        

        #region ON PRODUCT VIDEOS
        async Task OnProductVideosTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view Product Videos!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<YouTubePlaylistsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON MY WISHLIST
        async Task OnMyWishlistTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view Wishlist!".ToUpper(), "Ok");
                    return;
                }
                await NavigationService.NavigateToAsync<WishlistViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON LOYALTY POINTS
        /// <summary>
        /// Unlike most handlers, loyalty points navigates without a connectivity test, so the page
        /// opens even when offline.
        /// </summary>
        async Task OnLoyaltyPointsTapped()
        {
            try
            {
                await NavigationService.NavigateToAsync<LoyaltyPointsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON BUY ONLINE
        async Task OnBuyOnlineTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to visit Online Store!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<PurchaseProductViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON STORE LOCATOR 
        async Task OnStoreLocatorTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view Store Locator!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<GeoLocatorViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON SERVICE REQUEST 
        async Task OnServiceRequestTapped()
        {
            try
            {
                // Shows three choices with an empty cancel label and no destructive button. The
                // returned string is compared against the exact button texts, so a label edited
                // here must also be edited in its comparison, and a dismissal or any unmatched
                // result falls through every branch and does nothing.
                var action = await DialogService.DisplayActionSheet("Please select any one", "", null, "\t• New Request", "\t• New Request for Registered Products", "\t• Service Request History");

                if (action == "\t• New Request")
                {
                    // Connectivity is tested only after a choice is made, so the sheet itself is
                    // shown even when offline.
                    if (CheckConnection.DoINotHaveInternet())
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to create new service request!".ToUpper(), "Ok");
                        return;
                    }

                    await NavigationService.NavigateToAsync<InstallationDemoRequestViewModel>();
                }
                else if (action == "\t• New Request for Registered Products")
                {
                    if (CheckConnection.DoINotHaveInternet())
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to create new request for registered products!".ToUpper(), "Ok");
                        return;
                    }

                    // The registered-products choice goes to MyProductsViewModel, the same page
                    // the My Products tile opens.
                    await NavigationService.NavigateToAsync<MyProductsViewModel>();
                }
                else if (action == "\t• Service Request History")
                {
                    if (CheckConnection.DoINotHaveInternet())
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to view service request history!".ToUpper(), "Ok");
                        return;
                    }

                    await NavigationService.NavigateToAsync<ServiceRequestHistoryViewModel>();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON SERVICE REQUEST HISTORY 
        /// <summary>
        /// Navigates without a connectivity test, whereas the same page reached through the service
        /// request sheet is guarded by one.
        /// </summary>
        async Task OnServiceRequestHistoryTapped()
        {
            try
            {
                await NavigationService.NavigateToAsync<ServiceRequestHistoryViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON REGISTER PRODUCT
        async Task OnProductRegistrationTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity for New Product Registration!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<ProductRegistrationViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON MY PRODUCTS
        async Task OnMyProductsTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view My Registered Products!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<MyProductsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        #region ON OPEN PROFILE
        /// <summary>
        /// Backs OpenProfileCommand, which is declared earlier under its own region.
        /// </summary>
        async Task OnOpenProfileTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view/edit My Profile!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<CustomerProfileViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion
        
        #endregion
    }
}
