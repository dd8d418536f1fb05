/*
 * Drives an add-or-edit address form whose state lives in the AddressDetailsViewModel held in
 * BindingContext. The constructors pick the mode and titles, then call InitialSetup to listen for
 * state, district, city and pin code picks from the selector pages. Each pick clears the fields
 * that depend on it and copies the chosen id into the Settings.GeoLocator values. OnAppearing
 * refills those values and listens for GO_BACK, and OnDisappearing clears them. OnParentSet drops
 * the selector and NO_INTERNET listeners once the page is detached.
 */
using System;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressDetailsView : ContentPage
    {
        public AddressDetailsView()
        {
            InitializeComponent();

            // The cast needs InitializeComponent to have run first, since it reads BindingContext;
            // an object of another type throws InvalidCastException.
            var vm = (AddressDetailsViewModel)BindingContext;
            vm.Title = "Add new address";
            vm.SubmitText = "ADD ADDRESS";

            InitialSetup();
        }

        public AddressDetailsView(string parameter)
        {
            InitializeComponent();

            var vm = (AddressDetailsViewModel)BindingContext;

            // A string that parses as a Guid opens edit mode for that address; any other string,
            // including null or empty, opens add mode and is kept as Subscriber.
            if (Guid.TryParse(parameter, out _))
            {
                vm.AddressId = parameter;
                vm.Title = "Edit address";
                vm.SubmitText = "CHANGE ADDRESS";

                // Listeners are registered before the fetch starts, so selector messages are
                // handled from the first moment of edit mode.
                InitialSetup();

                vm.FetchAddressDetailsIfEditCommand.Execute(null);
            }
            else
            {
                vm.Title = "Add new address";
                vm.SubmitText = "ADD ADDRESS";
                vm.Subscriber = parameter;

                InitialSetup();
            }
        }

        void InitialSetup()
        {
            var vm = (AddressDetailsViewModel)BindingContext;

            MessagingCenter.Subscribe<StateSelectorView, State>(this, Constants.CUSP_SELECT_STATE, (sender, args) =>
            {
                // A new state makes the earlier district, city and pin code choices stale, so they
                // revert to placeholder names with IsValid false and must be picked again.
                vm.SelectedState.Value = args;
                Settings.GeoLocatorState = vm.SelectedState.Value.Id.ToString();

                // Reset District, City and PinCode
                vm.SelectedDistrict.Value = new District { Name = "District" };
                vm.SelectedDistrict.IsValid = false;

                vm.SelectedCity.Value = new City { Name = "City" };
                vm.SelectedCity.IsValid = false;

                vm.SelectedPinCode.Value = new PinCode { Name = "Pin code" };
                vm.SelectedPinCode.IsValid = false;

                vm.IsPinCodeDropDown = false;

                vm.ValidateStateCommand.Execute(null);
            });

            MessagingCenter.Subscribe<DistrictSelectorView, District>(this, Constants.CUSP_SELECT_DISTRICT, (sender, args) =>
            {
                vm.SelectedDistrict.Value = args;
                Settings.GeoLocatorDistrict = vm.SelectedDistrict.Value.Id.ToString();

                // Reset City
                vm.SelectedCity.Value = new City { Name = "City" };
                vm.SelectedCity.IsValid = false;

                vm.SelectedPinCode.Value = new PinCode { Name = "Pin code" };
                vm.SelectedPinCode.IsValid = false;

                // The pin code dropdown turns on only after a city is chosen and off on every
                // state or district change.
                vm.IsPinCodeDropDown = false;

                vm.ValidateStateCommand.Execute(null);
                vm.ValidateDistrictCommand.Execute(null);
            });

            MessagingCenter.Subscribe<CitySelectorView, City>(this, Constants.CUSP_SELECT_CITY, (sender, args) =>
            {
                vm.SelectedCity.Value = args;

                // A city that carries a state name also replaces the selected state, built from
                // StateGuid, which must then have a value; an empty name keeps the current state.
                vm.SelectedState.Value = string.IsNullOrEmpty(args.StateNames) ? vm.SelectedState.Value : new State { Id = args.StateGuid.Value, Name = args.StateNames };

                Settings.GeoLocatorCity = vm.SelectedCity.Value.Id.ToString();

                // Reset PinCode
                vm.SelectedPinCode.Value = new PinCode { Name = "Pin code" };
                vm.SelectedPinCode.IsValid = false;

                vm.IsPinCodeDropDown = true;

                vm.ValidateStateCommand.Execute(null);
                vm.ValidateCityCommand.Execute(null);
            });

            MessagingCenter.Subscribe<PinCodeSelectorView, PinCode>(this, Constants.CUSP_SELECT_PINCODE, (sender, args) =>
            {
                vm.SelectedPinCode.Value = args;

                vm.ValidatePinCodeCommand.Execute(null);

                // Names equal to the "State" or "City" placeholder mean no real choice was made,
                // so both are looked up from the pin code instead.
                if (vm.SelectedState.Value.Name == "State" || vm.SelectedCity.Value.Name == "City")
                {
                    vm.FetchCityAndStateByPinCodeCommand.Execute(null);
                }
            });

            // Show no internet alert
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // DisplayAlert is marshalled to the main thread because the message may be sent
                // from any thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(string.Empty, "Need internet connectivity to submit/fetch address details", "OK");
                });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var vm = (AddressDetailsViewModel)BindingContext;

            // Guid.Empty marks a placeholder, so only real ids are written; OnDisappearing nulls
            // these values and this restores them when the page shows again.
            if (vm.SelectedState.Value.Id != Guid.Empty)
            {
                Settings.GeoLocatorState = vm.SelectedState.Value.Id.ToString();
            }

            if (vm.SelectedCity.Value.Id != Guid.Empty)
            {
                Settings.GeoLocatorCity = vm.SelectedCity.Value.Id.ToString();
            }

            if (vm.SelectedDistrict.Value.Id != Guid.Empty)
            {
                Settings.GeoLocatorDistrict = vm.SelectedDistrict.Value.Id.ToString();
            }

            // Subscribed on every appearance and removed in OnDisappearing, so only one GO_BACK
            // handler exists at a time.
            MessagingCenter.Subscribe<object>(this, "GO_BACK", (sender) =>
            {
                // The address list is told to refresh before this page is popped.
                MessagingCenter.Send<object>(this, "REFRESH_ADDRESS_LIST");

                // If MainPage is not a MainView or its Detail not a CustomNavigationView, the null
                // reference is caught and no pop happens.
                try
                {
                    var mainView = Application.Current.MainPage as MainView;
                    var customNav = mainView.Detail as CustomNavigationView;

                    customNav.PopAsync();
                }
                catch (Exception) { }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Cleared so the location values do not outlive this page while it is hidden.
            Settings.GeoLocatorState = null;
            Settings.GeoLocatorCity = null;
            Settings.GeoLocatorDistrict = null;

            MessagingCenter.Unsubscribe<object>(this, "GO_BACK");
        }

        /// <summary>
        /// Once the page is popped, it stops listening to the selectors and to NO_INTERNET.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A non-null Parent means the page is still attached; only a null Parent, after
            // removal, drops the listeners.
            if (Parent != null)
                return;
            MessagingCenter.Unsubscribe<StateSelectorView, State>(this, Constants.CUSP_SELECT_STATE);
            MessagingCenter.Unsubscribe<DistrictSelectorView, District>(this, Constants.CUSP_SELECT_DISTRICT);
            MessagingCenter.Unsubscribe<CitySelectorView, City>(this, Constants.CUSP_SELECT_CITY);
            MessagingCenter.Unsubscribe<PinCodeSelectorView, PinCode>(this, Constants.CUSP_SELECT_PINCODE);
            MessagingCenter.Unsubscribe<object>(this, Constants.NO_INTERNET);
        }

        protected override bool OnBackButtonPressed()
        {
            // The pop runs only after the user answers YES; returning true cancels the default
            // back navigation in either case.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(string.Empty, "DO YOU REALLY WANT TO EXIT?", "YES", "NO");

                if (result)
                {
                    var mainView = Application.Current.MainPage as MainView;
                    var customNav = mainView.Detail as CustomNavigationView;

                    await customNav.PopAsync();
                }
            });

            return true;
        }
    }
}
