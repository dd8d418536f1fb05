/*
 * Drives the profile and address screens on a TestPhone signed in as a fresh backend customer, and
 * checks what the view models show after each step. OpenProfile and AddAddressByPicking hold the
 * shared navigation. The first waits until the profile has loaded and is no longer busy. The
 * second fills the address form through its four selectors in the order state, district, city, pin
 * code. Two tests keep a view model from a page left earlier and check it kept its old values.
 * Others read Settings.PinCode on the main thread to see the pin code id the app stored. The last
 * test writes the sign-in itself with StoreSignIn before Start, for a customer whose address was
 * added on the backend.
 */
using System.Linq;
using Jalvalia.Helpers;
using Jalvalia.Host;
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Jalvalia.Views;
using Xamarin.Forms;
using Xunit;

namespace Jalvalia.Tests
{
    /// <summary>
    /// The profile and its edit, and the customer's addresses through the address form and the
    /// State/District/City/PinCode selectors.
    /// </summary>
    public class ProfileTests
    {

        /// <summary>
        /// Opens the profile from the welcome page and waits until CustomerProfile is set and
        /// IsBusy is false, so the caller reads settled values. Returns the view model for later
        /// checks.
        /// </summary>
        static CustomerProfileViewModel OpenProfile(TestPhone phone)
        {
            phone.Tap("My Profile");
            phone.Shows<CustomerProfileView>();
            var vm = phone.ViewModel<CustomerProfileViewModel>();
            Assert.True(Phone.WaitFor(() => vm.CustomerProfile != null && !vm.IsBusy));
            return vm;
        }

        /// <summary>
        /// Adds an address through the form: the street, then the state, district, city and pin
        /// code each picked in its selector.
        /// </summary>
        static void AddAddressByPicking(TestPhone phone, string street, string state, string district, string city, string pin)
        {
            // This glyph on the profile page opens a new, empty address form.
            phone.Tap("\uF067");
            phone.Shows<AddressDetailsView>();
            phone.Type("PAStreet1", street);
            // The selectors are used in this order because each later one lists only the entries
            // under the earlier choice, as the selector test shows. Each pick returns to the form.
            phone.Tap("State");
            phone.Shows<StateSelectorView>();
            phone.Pick("SelectStateListView", s => ((State)s).Name == state);
            phone.Shows<AddressDetailsView>();
            phone.Tap("District");
            phone.Shows<DistrictSelectorView>();
            phone.Pick("SelectDistrictListView", d => ((District)d).Name == district);
            phone.Shows<AddressDetailsView>();
            phone.Tap("City");
            phone.Shows<CitySelectorView>();
            phone.Pick("SelectCityListView", c => ((City)c).Name == city);
            phone.Shows<AddressDetailsView>();
            phone.Tap("Pin code");
            phone.Shows<PinCodeSelectorView>();
            phone.Pick("SelectPinCodeListView", p => ((PinCode)p).Name == pin);
            phone.Shows<AddressDetailsView>();
            phone.Tap("ADD ADDRESS");
        }

        [Fact]
        public void TheProfileShowsTheCustomerAndTheirAddresses()
        {
            var customer = Customer.Registered();
            using (var phone = TestPhone.SignedIn(customer))
            {
                var vm = OpenProfile(phone);
                // FirstName is awaited once before the remaining fields are compared without
                // waiting.
                Assert.True(Phone.WaitFor(() => vm.FirstName == customer.FirstName));
                Assert.Equal(customer.LastName, vm.LastName);
                Assert.Equal(customer.Email, vm.Email);
                Assert.Equal(customer.Mobile, vm.MobileNumber);
                Assert.Equal("Mr.", vm.Salutation);
                // No date of birth was ever sent, so it shows as empty text.
                Assert.Equal("", vm.DateOfBirth);
                // A customer with no addresses gets the empty flag and a message starting with No
                // addresses found.
                Assert.False(vm.ListIsNotEmpty);
                Assert.StartsWith("No addresses found", vm.NoAddressesMessage);
            }
        }

        [Fact]
        public void AnEditedProfileIsSavedAndShownAndADismissedSalutationSheetShowsMr()
        {
            var customer = Customer.Registered();
            using (var phone = TestPhone.SignedIn(customer, "", "Dr.", "1990-03-05", "Yes", "ok"))
            {
                // A profile page left earlier no longer takes the update.
                var left = OpenProfile(phone);
                phone.NavigateBack();
                phone.Shows<WelcomeView>();
                OpenProfile(phone);
                phone.Tap("\uF044");
                phone.Shows<CustomerProfileEditView>();
                var edit = phone.ViewModel<CustomerProfileEditViewModel>();

                // The first tap on the salutation is dismissed and leaves Mr.; the second tap
                // chooses Dr.
                phone.Tap("Mr.");
                phone.Printed("[choose] Please select any one");
                Assert.True(Phone.WaitFor(() => edit.SelectedSalutation == "Mr."));
                phone.Tap("Mr.");
                Assert.True(Phone.WaitFor(() => edit.SelectedSalutation == "Dr."));
                phone.Type("FirstName", "Meera");
                phone.Type("AltMobileNumber", "9123456780");
                phone.Tap("Select Date of Birth");
                // The wait checks the picked date in the form's abbreviated-month display format.
                Assert.True(Phone.WaitFor(() => edit.SelectedDateOfBirth == "Mar 05, 1990"));
                // Going to notifications and back must keep the edits in the form, since Submit
                // comes after.
                phone.Tap("\uF0F3");
                phone.Shows<NotificationsView>();
                phone.NavigateBack();
                phone.Shows<CustomerProfileEditView>();
                phone.Tap("Submit");

                phone.Printed("YOUR PROFILE HAS BEEN UPDATED.");
                phone.Shows<CustomerProfileView>();
                var profile = phone.ViewModel<CustomerProfileViewModel>();
                // The saved first name comes back upper-cased, though it was typed in mixed case.
                Assert.True(Phone.WaitFor(() => profile.FirstName == "MEERA" && profile.Salutation == "Dr."));
                Assert.Equal("9123456780", profile.AltMobileNumber);
                Assert.Equal("Mar 05, 1990", profile.DateOfBirth);
                // The profile page left at the start keeps the registered first name.
                Assert.Equal(customer.FirstName, left.FirstName);

                phone.NavigateBack();
                phone.Shows<WelcomeView>();
                // The welcome greeting also shows the new first name, upper-cased.
                Assert.Equal("Welcome, MEERA", phone.ViewModel<WelcomeViewModel>().WelcomeText);
            }
        }

        [Fact]
        public void AnAddressIsAddedByPickingAndAnotherByTypingItsPinCode()
        {
            var customer = Customer.Registered();
            using (var phone = TestPhone.SignedIn(customer, "ok", "ok"))
            {
                var profile = OpenProfile(phone);
                // An address form left earlier no longer takes the selectors' picks.
                phone.Tap("\uF067");
                phone.Shows<AddressDetailsView>();
                var left = phone.ViewModel<AddressDetailsViewModel>();
                phone.NavigateBack();
                phone.Shows<CustomerProfileView>();
                AddAddressByPicking(phone, "12 Park Road", "Maharashtra", "Pune", "Pune", "411038");
                phone.Printed("YOUR ADDRESS HAS BEEN SUCCESFULLY ADDED TO OUR RECORDS!");
                phone.Shows<CustomerProfileView>();
                Assert.True(Phone.WaitFor(() => profile.Addresses.Count == 1));
                // FullAddress joins street, city, district and state with commas, then the pin
                // code after a dash.
                Assert.Equal("12 Park Road, Pune, Pune, Maharashtra - 411038", profile.Addresses[0].FullAddress);
                // The form left earlier still shows the State placeholder, so the selectors' picks
                // reached only the new form.
                Assert.Equal("State", left.SelectedState.Value.Name);
                // Settings is read on the main thread. Adding the first address stored a pin code
                // id there.
                var pinCodeId = Phone.MainThread.Invoke(() => Settings.PinCode);
                Assert.False(string.IsNullOrEmpty(pinCodeId));

                phone.Tap("\uF067");
                phone.Shows<AddressDetailsView>();
                var form = phone.ViewModel<AddressDetailsViewModel>();
                phone.Type("PAStreet1", "1 MG Road");
                // Typing a known pin code fills state, district and city without opening the
                // selectors.
                phone.Type("PinCode", "560034");
                Assert.True(Phone.WaitFor(() => form.SelectedState.Value.Name == "Karnataka" && form.SelectedCity.Value.Name == "Bengaluru"));
                Assert.Equal("Bengaluru Urban", form.SelectedDistrict.Value.Name);
                phone.Tap("ADD ADDRESS");
                phone.Shows<CustomerProfileView>();
                Assert.True(Phone.WaitFor(() => profile.Addresses.Count == 2));
                Assert.Contains(profile.Addresses, a => a.FullAddress == "1 MG Road, Bengaluru, Bengaluru Urban, Karnataka - 560034");
                // Adding a second address does not replace the stored pin code id.
                Assert.Equal(pinCodeId, Phone.MainThread.Invoke(() => Settings.PinCode));
            }
        }

        [Fact]
        public void AnUnknownPinCodeIsRefusedAndAFormWithoutAStreetIsNotSent()
        {
            using (var phone = TestPhone.SignedIn(Customer.Registered(), "ok"))
            {
                OpenProfile(phone);
                phone.Tap("\uF067");
                phone.Shows<AddressDetailsView>();
                var form = phone.ViewModel<AddressDetailsViewModel>();

                phone.Type("PinCode", "999999");
                // An unknown pin code prints a toast and leaves the state at its placeholder.
                phone.Printed("[toast] The pin code 999999 does not exist. Enter again!");
                Assert.Equal("State", form.SelectedState.Value.Name);

                phone.Type("PinCode", "110001");
                Assert.True(Phone.WaitFor(() => form.SelectedState.Value.Name == "Delhi"));
                phone.Tap("ADD ADDRESS");
                // The pin code is filled but the street is not, so the submit is refused, the page
                // stays, and Street1 is marked invalid.
                phone.Printed("PLEASE FILL THE MANDATORY INFORMATION!");
                phone.Shows<AddressDetailsView>();
                Assert.False(form.Street1.IsValid);
            }
        }

        [Fact]
        public void AnAddressIsEditedFromTheList()
        {
            using (var phone = TestPhone.SignedIn(Customer.Registered(), "ok", "ok"))
            {
                var profile = OpenProfile(phone);
                AddAddressByPicking(phone, "12 Park Road", "Maharashtra", "Pune", "Pune", "411001");
                phone.Shows<CustomerProfileView>();
                Assert.True(Phone.WaitFor(() => profile.Addresses.Count == 1));

                // The predicate takes the only row. Its edit glyph opens the form filled from that
                // address.
                phone.TapInRow("listProfile", a => true, "\uf044");
                phone.Shows<AddressDetailsView>();
                var form = phone.ViewModel<AddressDetailsViewModel>();
                // The wait covers both the street and the pin code, since the form is filled from
                // the saved address after the page shows.
                Assert.True(Phone.WaitFor(() => form.Street1.Value == "12 Park Road" && form.SelectedPinCode.Value.Name == "411001"));
                phone.Type("PAStreet1", "14 Park Road");
                // An existing address offers CHANGE ADDRESS. Saving replaces it, and Single fails
                // if a second address had been created.
                phone.Tap("CHANGE ADDRESS");
                phone.Printed("YOUR ADDRESS HAS BEEN SUCCESFULLY CHANGED!");
                phone.Shows<CustomerProfileView>();
                Assert.True(Phone.WaitFor(() => profile.Addresses.Single().FullAddress == "14 Park Road, Pune, Pune, Maharashtra - 411001"));
            }
        }

        [Fact]
        public void DeletingTheLastAddressEmptiesTheListAndClearsThePinCode()
        {
            using (var phone = TestPhone.SignedIn(Customer.Registered(), "ok", "Yes"))
            {
                var profile = OpenProfile(phone);
                AddAddressByPicking(phone, "12 Park Road", "Maharashtra", "Pune", "Pune", "411001");
                phone.Shows<CustomerProfileView>();
                Assert.True(Phone.WaitFor(() => profile.Addresses.Count == 1));
                // Adding the first address stored a pin code id.
                Assert.NotEqual("", Phone.MainThread.Invoke(() => Settings.PinCode));

                phone.TapInRow("listProfile", a => true, "\uf2ed");
                Assert.True(Phone.WaitFor(() => profile.Addresses.Count == 0 && !profile.ListIsNotEmpty));
                // Removing the last address also empties the stored pin code id.
                Assert.Equal("", Phone.MainThread.Invoke(() => Settings.PinCode));
            }
        }
    
        [Fact]
        public void TheSelectorsListFromTheServerFilterBySearchAndNarrowToWhatIsChosen()
        {
            using (var phone = TestPhone.SignedIn(Customer.Registered()))
            {
                OpenProfile(phone);
                phone.Tap("\uF067");
                phone.Shows<AddressDetailsView>();
                var form = phone.ViewModel<AddressDetailsViewModel>();

                phone.Tap("State");
                var states = phone.Shows<StateSelectorView>().FindByName<ListView>("SelectStateListView");
                // Three states come from the server. ItemsSource is read as IList and may still be
                // null while loading.
                Assert.True(Phone.WaitFor(() => (states.ItemsSource as System.Collections.IList)?.Count == 3));
                phone.Type("searchBar", "kar");
                // Searching for kar narrows the list to Karnataka. The items are read on the main
                // thread.
                Assert.Equal(new[] { "Karnataka" }, Phone.MainThread.Invoke(() => states.ItemsSource.Cast<State>().Select(x => x.Name).ToArray()));
                phone.Pick("SelectStateListView", x => ((State)x).Name == "Karnataka");
                phone.Shows<AddressDetailsView>();
                Assert.Equal("Karnataka", form.SelectedState.Value.Name);

                phone.Tap("District");
                phone.Shows<DistrictSelectorView>();
                var districts = phone.ViewModel<DistrictSelectorViewModel>();
                phone.Pick("SelectDistrictListView", x => ((District)x).Name == "Mysuru");
                // After Karnataka is chosen, only its two districts are listed.
                Assert.Equal(new[] { "Bengaluru Urban", "Mysuru" }, districts.Districts.Select(x => x.Name));
                phone.Shows<AddressDetailsView>();

                phone.Tap("City");
                phone.Shows<CitySelectorView>();
                var cities = phone.ViewModel<CitySelectorViewModel>();
                phone.Pick("SelectCityListView", x => ((City)x).Name == "Mysuru");
                // After the Mysuru district is chosen, only one city remains.
                Assert.Equal(new[] { "Mysuru" }, cities.Cities.Select(x => x.Name));
                phone.Shows<AddressDetailsView>();

                phone.Tap("Pin code");
                phone.Shows<PinCodeSelectorView>();
                var pinCodes = phone.ViewModel<PinCodeSelectorViewModel>();
                phone.Pick("SelectPinCodeListView", x => ((PinCode)x).Name == "570001");
                Assert.Equal(new[] { "570001" }, pinCodes.PinCodes.Select(x => x.Name));
                phone.Shows<AddressDetailsView>();
                // Picking the pin code keeps the city chosen before it.
                Assert.True(Phone.WaitFor(() => form.SelectedPinCode.Value.Name == "570001" && form.SelectedCity.Value.Name == "Mysuru"));
            }
        }

        [Fact]
        public void ARequestPicksAnAddressOrAddsOneAndTheLastAddressCannotBeDeleted()
        {
            var customer = Customer.Registered();
            // The address is added on the backend before the phone exists. Its pin code id is
            // stored with the sign-in, so the app starts as a customer who already has an address.
            var pinCodeId = customer.AddAddress("12 Park Road", "411001");
            var phone = new TestPhone("1", "ok");
            using (phone)
            {
                // properties.json is written to the phone's data folder before Start, so the app
                // opens on Welcome without signing in.
                customer.StoreSignIn(phone.DataFolder, pinCodeId);
                phone.Start().Shows<WelcomeView>();
                phone.Tap("My Service Requests");
                phone.Shows<InstallationDemoRequestView>();
                var request = phone.ViewModel<InstallationDemoRequestViewModel>();

                phone.Tap("Address*");
                phone.Shows<AddressSelectorView>();
                phone.TapInRow("SelectAddressListView", a => true, "\uf2ed");
                // Deleting the only address from this selector is refused with a message, unlike
                // deleting from the profile list.
                phone.Printed("YOU NEED TO HAVE AT LEAST ONE REGISTERED ADDRESS!");
                phone.Pick("SelectAddressListView", a => ((Address)a).FullAddress.StartsWith("12 Park Road"));
                phone.Shows<InstallationDemoRequestView>();
                Assert.StartsWith("12 Park Road", request.SelectedAddress.Value.FullAddress);

                // The chosen address text now works as the field to tap for a new choice.
                phone.Tap("12 Park Road, Pune, Pune, Maharashtra - 411001");
                phone.Shows<AddressSelectorView>();
                phone.Tap("Add");
                phone.Shows<AddressDetailsView>();
                phone.Type("PAStreet1", "8 Link Road");
                phone.Type("PinCode", "400053");
                Assert.True(Phone.WaitFor(() => phone.ViewModel<AddressDetailsViewModel>().SelectedCity.Value.Name == "Mumbai"));
                phone.Tap("ADD ADDRESS");
                phone.Shows<InstallationDemoRequestView>();
                // Adding from the selector returns straight to the request, which then holds the
                // new address.
                Assert.True(Phone.WaitFor(() => request.SelectedAddress.Value.FullAddress == "8 Link Road, Mumbai, Mumbai Suburban, Maharashtra - 400053"));
                // The new address has a backend id, showing it was saved and not only displayed.
                Assert.False(string.IsNullOrEmpty(request.SelectedAddress.Value.Id));
            }
        }
    }
}
