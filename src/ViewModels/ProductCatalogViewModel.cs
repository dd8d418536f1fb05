/*
 * Handles two taps on the product catalog page. One opens the notifications page through the
 * navigation service. The other launches an external catalogue app through an IOpenAppService
 * implementation resolved from DependencyService. Both handlers catch their own exceptions and log
 * them instead of rethrowing, so the user sees no error. Navigation failures are logged as errors
 * and launch failures at fatal level.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    ///     ProductCatalogViewModel
    /// </summary>
    public class ProductCatalogViewModel : ViewModelBase
    {
        #region Commands

        public ICommand OnVisitMCatalogue => new Command(VisitMCatalogue);

        /// <summary>
        /// Async command that only navigates; the handler catches and logs its own errors.
        /// </summary>
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());

        #endregion

        #region Helper Methods

        /// <summary>
        ///     OnOpenNotifications
        /// </summary>
        private async Task OnOpenNotificationsTapped()
        {
            try
            {
                // Opens the notifications page; a navigation exception is only logged.
                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error($"{ex.Source}" +
                                 "\n\n" +
                                 $"{ex.Message}" +
                                 "\n" +
                                 $"{ex.StackTrace}" +
                                 "\n=====================================================\n\n");
            }
        }

        /// <summary>
        ///     VisitMCatalogue
        /// </summary>
        private void VisitMCatalogue()
        {
            try
            {
                var url = "";
                // The launch target depends on the platform: a web address on iOS and a
                // package-style identifier on Android, so Launch receives a different kind of
                // string on each.
                if (Device.RuntimePlatform == "iOS")
                {
                    url = "https://itunes.apple.com/us/app/mcatalogue/id000000000";
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    url = "com.example.mcatalogue";
                }
                else
                {
                    // On any other platform the method returns without resolving the service.
                    return;
                }

                // The service is resolved on every tap; if no implementation is registered, Get
                // returns null and the resulting exception is caught below.
                DependencyService.Get<IOpenAppService>().Launch(url);
            }
            catch (Exception ex)
            {
                Logger.Fatal($"{ex.Source}" +
                             "\n\n" +
                             $"{ex.Message}" +
                             "\n" +
                             $"{ex.StackTrace}" +
                             "\n=====================================================\n\n");
            }
        }

        #endregion
    }
}
