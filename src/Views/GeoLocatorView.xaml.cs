/*
 * Keeps a GeoLocatorViewModel's selected state, city and pin code in step with picks that the
 * selector pages publish through MessagingCenter, and mirrors the chosen state and city ids into
 * Settings. Picking a state clears the city and pin code, and picking a city clears the pin code
 * and may replace the state. Picking a pin code fetches the city and state when either name is
 * missing. The ids are written to Settings on appearing and cleared on disappearing.
 */
using Plugin.Media;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.Services.IService;
using Jalvalia.Helpers;
using Jalvalia.ViewModels;
using Jalvalia.Models;


namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeoLocatorView : ContentPage
    {
        public GeoLocatorView()
        {
            InitializeComponent();
            // Every handler below captures this instance, so it must already be set by
            // InitializeComponent; otherwise each handler throws on first use.
            var vm = this.BindingContext as GeoLocatorViewModel;

            MessagingCenter.Subscribe<StateSelectorView, State>(this, Constants.GEO_SELECT_STATE, (sender, args) =>
            {
                vm.SelectedState.Value = args;
                Settings.GeoLocatorState = vm.SelectedState.Value.Id.ToString();
                // Empty objects rather than null keep the later .Name and .Id reads from throwing.
                vm.SelectedCity.Value = new City();
                vm.SelectedPinCode.Value = new PinCode();
            });
            MessagingCenter.Subscribe<CitySelectorView, City>(this, Constants.GEO_SELECT_CITY, (sender, args) =>
            {
                vm.SelectedCity.Value = args;
                // When the city carries a state name, its StateGuid must have a value or .Value
                // throws.
                vm.SelectedState.Value = string.IsNullOrEmpty(args.StateNames) ? vm.SelectedState.Value 
                                                : new State { Id = args.StateGuid.Value, Name = args.StateNames };
                Settings.GeoLocatorCity = vm.SelectedCity.Value.Id.ToString();
                vm.SelectedPinCode.Value = new PinCode();
            });

            MessagingCenter.Subscribe<PinCodeSelectorView, PinCode>(this, Constants.GEO_SELECT_PINCODE, (sender, args) =>
            {
                vm.SelectedPinCode.Value = args;
                // A missing name, as after the resets above, makes the lookup fill state and city
                // from the pin code.
                if (vm.SelectedState.Value.Name == null || vm.SelectedCity.Value.Name == null)
                {
                    vm.FetchCityAndStateByPinCodeCommand.Execute(null);
                }
            });

            MessagingCenter.Subscribe<Object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });

            });

            MessagingCenter.Subscribe<Object, String>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                // First() throws if the page has no toolbar items.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(
                this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
            });

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(
               this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);

            var vm = this.BindingContext as GeoLocatorViewModel;
            // Guid.Empty marks the blank reset objects, so only real picks are saved.
            if (vm.SelectedState.Value.Id != Guid.Empty)
                Settings.GeoLocatorState = vm.SelectedState.Value.Id.ToString();
            if (vm.SelectedCity.Value.Id != Guid.Empty)
                Settings.GeoLocatorCity = vm.SelectedCity.Value.Id.ToString();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Settings.GeoLocatorState = null;
            Settings.GeoLocatorCity = null;
        }

        /// <summary>
        /// The selected item is not passed on; the command runs with a null parameter.
        /// </summary>
        private void listGeo_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (this.BindingContext as GeoLocatorViewModel).SelectStoreCommand.Execute(null);
        }

    }
}
