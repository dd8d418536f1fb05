/*
 * Builds the start page's fixed data in the constructor: four banner file names and a version
 * label. The commands open sign-in or sign-up, open a social link passed as the command parameter,
 * and check for updates. The phone and mail commands come from CustomerCareViewModel. The update
 * check skips silently when offline or on error. Otherwise it either sends the user to the store
 * or clears Settings.ShouldCheckForUpdate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Helpers;
using Plugin.LatestVersion;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// The signed-out start page: banners, sign-in and sign-up, the ways to reach customer care
    /// and the social links.
    /// </summary>
    public class HomeViewModel : CustomerCareViewModel
    {
        public HomeViewModel()
        {
            // Filled here, because HomeView reads the banners right after InitializeComponent.
            CarouselItemSource = new List<string> { "banner1.jpg", "banner2.jpg", "banner3.jpg", "banner4.jpg" };
            AppVersion = "Version " + typeof(HomeViewModel).GetTypeInfo().Assembly.GetName().Version.ToString(3);
        }

        public List<string> CarouselItemSource { get; }

        /// <summary>
        /// Only stored and announced here; nothing in this class moves it.
        /// </summary>
        int carouselPosition;
        public int CarouselPosition
        {
            get { return carouselPosition; }
            set { SetProperty(ref carouselPosition, value); }
        }

        public string FacebookUrl => "https://www.facebook.com/jalvalia";
        public string TwitterUrl => "https://twitter.com/jalvalia";
        public string InstagramUrl => "https://www.instagram.com/jalvalia";
        public string AppVersion { get; }

        #region COMMANDS

        public ICommand LoginCommand => new Command(async () => await NavigationService.NavigateToAsync<LoginViewModel>());
        public ICommand SignUpCommand => new Command(async () => await NavigationService.NavigateToAsync<SignUpViewModel>());
        /// <summary>
        /// The parameter is the URL text; a null or relative string makes the Uri constructor
        /// throw.
        /// </summary>
        public ICommand FollowOnSocialCommand => new Command<string>(url => Device.OpenUri(new Uri(url)));
        public ICommand CheckForUpdateCommand => new Command(async () => await OnCheckForUpdate());

        #endregion

        /// <summary>
        /// The same check as the dashboard's: an up-to-date app is not checked again this run.
        /// </summary>
        async Task OnCheckForUpdate()
        {
            // Offline: returns silently and leaves ShouldCheckForUpdate as it was.
            if (CheckConnection.DoINotHaveInternet()) return;

            DialogService.ShowLoading("", Acr.UserDialogs.MaskType.Black);
            // Declared outside the try so it can be read after finally; the catch returns, so it
            // is only read once assigned.
            bool isLatest;
            try
            {
                isLatest = await CrossLatestVersion.Current.IsUsingLatestVersion();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                return;
            }
            finally
            {
                // Hides the loading on success and on failure, including after the catch's return.
                DialogService.HideLoading();
            }

            if (!isLatest)
            {
                // Awaited first; once the alert is closed, the store opens however the alert was
                // dismissed.
                await DialogService.DisplayAlert("New Version!", "There is a new version of this app available! Please update to enjoy the latest features!".ToUpper(), "Update");
                await CrossLatestVersion.Current.OpenAppInStore();
            }
            else
                Settings.ShouldCheckForUpdate = false;
        }
    }
}
