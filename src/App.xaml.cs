/*
 * Runs startup setup when the app object is created: clears the stored geolocation state, city and
 * district, asks for an update check, and, if the logout flag is set, blanks the saved user name,
 * password and profile fields before starting navigation. OnSleep sets that flag and OnResume
 * clears it, so the blanking follows a sleep that no resume undid.
 */
using Jalvalia.Helpers;
using Jalvalia.Logger;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia
{
    public partial class App : Xamarin.Forms.Application
    {
        private readonly ILogLogger logger = DependencyService.Get<ILogManager>().GetLog();
        public App()
        {
            InitializeComponent();
            try
            {
                Settings.GeoLocatorState = null;
                Settings.GeoLocatorCity = null;
                Settings.ShouldCheckForUpdate = true;
                Settings.GeoLocatorDistrict = null;
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                if (Settings.ShouldLogOut)
                {
                    Settings.UserName = "";
                    Settings.Password = "";
                    Settings.CustomerId = "";
                    Settings.FirstName = "";
                    Settings.LastName = "";
                    Settings.MobileNumber = "";
                    Settings.PinCode = "";
                }
                // Runs after the settings above are reset, so navigation starts from the cleared
                // values.
                navigationService.InitializeAsync();
            }
            catch (System.Exception ex)
            {
                // Any exception in this setup is written as a fatal log entry with its source,
                // message and stack trace, and is not rethrown.
                logger.Fatal(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            Settings.ShouldLogOut = true;
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            Settings.ShouldLogOut = false;
        }
    }
}
