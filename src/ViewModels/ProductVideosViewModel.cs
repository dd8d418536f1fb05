/*
 * Backs a menu of video and notification entries, each bound to a command that checks connectivity
 * before navigating. Three commands open the video list view model: two pass fixed channel keys
 * and one passes whatever parameter the view supplies. The fourth opens notifications. Without
 * internet, an uppercase alert is shown and no navigation happens. Exceptions from the check, the
 * alert or the navigation are logged and swallowed, so the user sees nothing for them.
 */
using Jalvalia.Helpers;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class ProductVideosViewModel : Base.ViewModelBase
    {
        #region Binding Commands
        /// <summary>
        /// Each of these properties builds a new Command on every read.
        /// </summary>
        public ICommand JalvaliaVideoCommand => new Command(async () => await OnJalvaliaVideoTapped());
        public ICommand ZenletixVideoCommand => new Command(async () => await OnZenletixVideoTapped());
        /// <summary>
        /// The channel is whatever CommandParameter the binding supplies, typed as object and
        /// passed on unchanged, including null; nothing here checks its type or value.
        /// </summary>
        public ICommand ProductVideosCommand => new Command(async (object channel) => await OnProductVideosTapped(channel));
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());
        #endregion

        #region Event Methods
        private async Task OnOpenNotificationsTapped()
        {
            try
            {
                // The connectivity check comes first, and its early return means no navigation is
                // attempted while offline.
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view notifications!".ToUpper(), "OK");
                    return;
                }
                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
            }
        }

        private async Task OnProductVideosTapped(object channel)
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view product videos!".ToUpper(), "OK");
                    return;
                }
                await NavigationService.NavigateToAsync<YouTubeVideosListViewModel>(channel);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
            }
        }

        private async Task OnJalvaliaVideoTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view jalvalia videos!".ToUpper(), "OK");
                    return;
                }
                // This entry uses a fixed channel key instead of a command parameter, so it always
                // opens the same channel list.
                await NavigationService.NavigateToAsync<YouTubeVideosListViewModel>("JALVALIA");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
            }
        }

        private async Task OnZenletixVideoTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view zenletix videos!".ToUpper(), "OK");
                    return;
                }
                // Works like the entry above, with the other fixed channel key.
                await NavigationService.NavigateToAsync<YouTubeVideosListViewModel>("ZENLETIX");
            }
            catch (Exception ex)
            {
                // Only logs; the user gets no message when navigation fails.
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
            }
        } 
        #endregion
    }
}
