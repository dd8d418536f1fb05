/*
 * Backs a customer profile screen. Construction starts loading the details of the customer whose
 * key is Settings.CustomerId through ICustomerService and turns them into display strings, then
 * loads that customer's addresses. The two loads are chained: the constructor runs
 * FetchCustomerDetailsCommand, and its handler runs FetchAddressesCommand only after the details
 * come back non-null. The edit, add, delete and notification commands first check connectivity or
 * ask the user to confirm, then either navigate to another view model or call the service.
 * Handlers that have a try block log exceptions through Logger instead of rethrowing them.
 */
using Jalvalia.Enums;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class CustomerProfileViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Used for the profile fetch, the address list fetch and address deletion.
        /// </summary>
        ICustomerService _customerService;
        /// <summary>
        /// Holds the enum value last matched by GetSalutation. An unlisted value is stored as Mr.
        /// </summary>
        Salutation _salutationValue;
        #endregion

        #region Constructors

        /// <summary>
        /// Addresses and SelectedAddress start as empty instances, so the first binding sees
        /// non-null objects. ListIsNotEmpty starts true, so nothing reports an empty list before
        /// the first fetch finishes.
        /// </summary>
        public CustomerProfileViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
            Addresses = new ObservableCollection<Address>();
            SelectedAddress = new Address();
            ListIsNotEmpty = true;
            // GetSalutation reads this array by fixed indexes 0 to 4, so changing the order
            // changes which label each enum value shows. The array must be filled before the fetch
            // below runs.
            SalutationButtons = new string[]
            {
            "Ms.",
            "Mr.",
            "Mrs.",
            "Dr.",
            "M/S"
            };
            // The async load starts here and is not awaited. The constructor returns before any
            // data arrives, and the properties fill in later through change notifications.
            FetchCustomerDetailsCommand.Execute(null);
        }

        #endregion

        #region Private Members
        string[] SalutationButtons;
        /// <summary>
        /// Maps the enum to its display label and records the matched value. Miss maps to index 0
        /// ("Ms.") and MS to index 4 ("M/S"). Any value not listed falls back to "Mr.". Example:
        /// Salutation.Dr reaches the case that returns SalutationButtons[3], which is "Dr.".
        /// </summary>
        public string GetSalutation(Salutation salutation)
        {
            switch (salutation)
            {
                case Jalvalia.Enums.Salutation.Mr:
                    _salutationValue = salutation;
                    return SalutationButtons[1];
                case Jalvalia.Enums.Salutation.Miss:
                    _salutationValue = salutation;
                    return SalutationButtons[0];
                case Jalvalia.Enums.Salutation.Mrs:
                    _salutationValue = salutation;
                    return SalutationButtons[2];
                case Jalvalia.Enums.Salutation.Dr:
                    _salutationValue = salutation;
                    return SalutationButtons[3];
                case Jalvalia.Enums.Salutation.MS:
                    _salutationValue = salutation;
                    return SalutationButtons[4];
                default:
                    _salutationValue = Jalvalia.Enums.Salutation.Mr;
                    return SalutationButtons[1];
            }
        }

        #endregion

        #region Public Properties

        string _salutation;
        public string Salutation
        {
            get => _salutation;
            set
            {
                // Every string property here follows the same pattern: an ordinal comparison skips
                // RaisePropertyChanged when the value has not changed, so rebinding the same text
                // does not refresh the view.
                if (string.Equals(_salutation, value, StringComparison.Ordinal)) return;
                _salutation = value;
                RaisePropertyChanged(() => Salutation);
            }
        }

        string firstName;
        public string FirstName
        {
            get => firstName;
            set
            {
                if (string.Equals(firstName, value, StringComparison.Ordinal)) return;
                firstName = value;
                RaisePropertyChanged(() => FirstName);
            }
        }

        string lastName;
        public string LastName
        {
            get => lastName;
            set
            {
                if (string.Equals(lastName, value, StringComparison.Ordinal)) return;
                lastName = value;
                RaisePropertyChanged(() => LastName);
            }
        }

        string email;
        public string Email
        {
            get => email;
            set
            {
                if (string.Equals(email, value, StringComparison.Ordinal)) return;
                email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        string mobileNumber;
        public string MobileNumber
        {
            get => mobileNumber;
            set
            {
                if (string.Equals(mobileNumber, value, StringComparison.Ordinal)) return;
                mobileNumber = value;
                RaisePropertyChanged(() => MobileNumber);
            }
        }

        string altMobileNumber;
        public string AltMobileNumber
        {
            get => altMobileNumber;

            set
            {
                if (string.Equals(altMobileNumber, value, StringComparison.Ordinal)) return;
                altMobileNumber = value;
                RaisePropertyChanged(() => AltMobileNumber);
            }
        }

        string dateOfBirth;
        public string DateOfBirth
        {
            get => dateOfBirth;

            set
            {
                if (string.Equals(dateOfBirth, value, StringComparison.Ordinal)) return;
                dateOfBirth = value;
                RaisePropertyChanged(() => DateOfBirth);
            }
        }

        string dateOfAnniversary;
        public string DateOfAnniversary
        {
            get => dateOfAnniversary;
            set
            {
                if (string.Equals(dateOfAnniversary, value, StringComparison.Ordinal)) return;
                dateOfAnniversary = value;
                RaisePropertyChanged(() => DateOfAnniversary);
            }
        }

        /// <summary>
        /// Has a default value, and nothing in this class reassigns it.
        /// </summary>
        string noAddressesMessage = "No addresses found. Please add an address!";
        public string NoAddressesMessage
        {
            get => noAddressesMessage;

            set
            {
                if (string.Equals(noAddressesMessage, value, StringComparison.Ordinal)) return;
                noAddressesMessage = value;
                RaisePropertyChanged(() => NoAddressesMessage);
            }
        }

        bool listIsNotEmpty;
        /// <summary>
        /// Recomputed from Addresses.Count after each address fetch and each successful delete.
        /// </summary>
        public bool ListIsNotEmpty
        {
            get => listIsNotEmpty;
            set
            {
                if (listIsNotEmpty == value)
                    return;

                listIsNotEmpty = value;
                RaisePropertyChanged(() => ListIsNotEmpty);
            }
        }

        bool isProfileFetching;
        /// <summary>
        /// True from the start of OnFetchCustomerDetails until the service call returns or throws.
        /// </summary>
        public bool IsProfileFetching
        {
            get => isProfileFetching;
            set
            {
                if (isProfileFetching == value)
                    return;

                isProfileFetching = value;
                RaisePropertyChanged(() => IsProfileFetching);
            }
        }

        ObservableCollection<Address> addresses;
        public ObservableCollection<Address> Addresses
        {
            get => addresses;
            set
            {
                // ObservableCollection does not override Equals, so this compares references.
                // Assigning a new collection with the same items still raises the notification.
                if (Equals(addresses, value))
                    return;

                addresses = value;
                RaisePropertyChanged(() => Addresses);
            }
        }

        Address selectedAddress;
        public Address SelectedAddress
        {
            get => selectedAddress;

            set
            {
                if (Equals(selectedAddress, value))
                    return;

                selectedAddress = value;
                RaisePropertyChanged(() => SelectedAddress);
            }
        }

        CustomerProfile customerProfile;
        public CustomerProfile CustomerProfile
        {
            get => customerProfile;
            set
            {
                if (Equals(customerProfile, value))
                    return;

                customerProfile = value;
                RaisePropertyChanged(() => CustomerProfile);
            }
        }

        #endregion

        #region Commands 
        /// <summary>
        /// These are expression-bodied properties, so each read creates a new Command. Calling
        /// Execute on one starts the async handler without awaiting it.
        /// </summary>
        public ICommand FetchCustomerDetailsCommand => new Command(async () => await OnFetchCustomerDetails());
        public ICommand FetchAddressesCommand => new Command(async () => await OnFetchCustomerAddresses());
        public ICommand EditAddressCommand => new Command<Address>(async (address) => await OnEditAddress(address));
        public ICommand DeleteAddressCommand => new Command<Address>(async (address) => await OnDeleteAddress(address));
        public ICommand EditProfileCommand => new Command(async () => await OnEditProfile());

        public ICommand AddAddressCommand => new Command(async () => await OnAddAddress());
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotifications());

        #endregion

        #region Private Methods
        /// <summary>
        /// Navigates to the notifications screen only when CheckConnection reports a connection.
        /// Otherwise it shows an alert and stays on this screen.
        /// </summary>
        private async Task OnOpenNotifications()
        {
            try
            {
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

        /// <summary>
        /// Loads the profile and copies it into the display properties, then starts the address
        /// load. A null result is treated as a lost connection: the user sees an alert, and
        /// NavigationService.InitializeAsync is called.
        /// </summary>
        private async Task OnFetchCustomerDetails()
        {
            IsProfileFetching = true;
            DialogService.ShowLoading();
            try
            {
                var details = await _customerService.GetCustomerDetails(Settings.CustomerId);

                // Cleared before the null check, so both the null path and the success path leave
                // it false. The catch block clears it as well.
                IsProfileFetching = false;

                //Check internet is not there
                if (details == null)
                {
                    DialogService.HideLoading();
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch profile details!".ToUpper(), "Ok");
                    await NavigationService.InitializeAsync();
                    return;

                }

                // The loading indicator is hidden before the properties are assigned. The null
                // path hides it itself before showing its alert.
                DialogService.HideLoading();

                Salutation = GetSalutation(details.Salutation);
                FirstName = details.FName;
                LastName = details.LName;
                // An empty or null UName is replaced with a placeholder prompt instead of a blank
                // field.
                Email = string.IsNullOrEmpty(details.UName) ? "(Please add email)" : details.UName;
                MobileNumber = details.Mob;
                AltMobileNumber = details.AlternateMob;
                // A date equal to DateTime.MinValue is treated as unset and shown as an empty
                // string. Any other date is formatted with "MMM dd, yyyy": an abbreviated month
                // name from the current culture, a two-digit day and a four-digit year.
                DateOfBirth = details.Dob.Date != DateTime.MinValue.Date ? details.Dob.ToString("MMM dd, yyyy") : "";
                DateOfAnniversary = details.Doa.Date != DateTime.MinValue.Date ? details.Doa.ToString("MMM dd, yyyy") : "";
                CustomerProfile = details;

                // Addresses are only requested after the profile has loaded successfully, so a
                // failed profile fetch never triggers the address call.
                FetchAddressesCommand.Execute(null);

            }
            catch (Exception ex)
            {
                IsProfileFetching = false;
                DialogService.HideLoading();
                // Any exception during the fetch also leads to NavigationService.InitializeAsync,
                // the same as a null result, but without an alert.
                await NavigationService.InitializeAsync();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnFetchCustomerAddresses()
        {
            try
            {
                IsBusy = true;
                // The whole collection returned by the service replaces Addresses, not just its
                // items.
                var addresses = await _customerService.GetCustomerAddresses(new AddressListReq { ContGuid = Settings.CustomerId });

                Addresses = addresses;

                ListIsNotEmpty = Addresses.Count > 0;

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnEditAddress(Address address)
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to edit address!".ToUpper(), "OK");
                return;
            }
            // The address Id is passed as the navigation parameter. OnAddAddress navigates to the
            // same view model with no parameter.
            await NavigationService.NavigateToAsync<AddressDetailsViewModel>(address.Id);
        }

        private async Task OnDeleteAddress(Address address)
        {
            try
            {
                // DisplayAlert returns true when the user picks "Yes", and only then does deletion
                // proceed.
                bool delete = await DialogService.DisplayAlert("", "Are you sure you want to delete this address?".ToUpper(), "Yes", "No");

                if (delete)
                {
                    DialogService.ShowLoading();
                    var delAddress = await _customerService.DeleteCustomerAddress(new AddressDetailsReq { AddId = address.Id });
                    DialogService.HideLoading();

                    // A null response and a response with Status false are handled the same way,
                    // with the connectivity alert.
                    if (delAddress != null && delAddress.Status)
                    {
                        // The item is removed from the local collection instead of the list being
                        // fetched again, so the view updates through collection change events.
                        Addresses.Remove(address);
                        ListIsNotEmpty = Addresses.Count > 0;

                        if (!ListIsNotEmpty)
                        {
                            // When the last address is removed, the stored pin code is cleared.
                            Settings.PinCode = "";
                        }
                    }
                    else
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to delete address!".ToUpper(), "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                // Also hides the indicator when the exception is thrown between ShowLoading and
                // HideLoading.
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnAddAddress()
        {

            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to add address!".ToUpper(), "OK");
                return;
            }
            await NavigationService.NavigateToAsync<AddressDetailsViewModel>();

        }

        private async Task OnEditProfile()
        {

            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to edit profile!".ToUpper(), "OK");
                return;
            }
            // Passes the CustomerProfile object set by OnFetchCustomerDetails. It stays null until
            // a fetch has succeeded.
            await NavigationService.NavigateToAsync<CustomerProfileEditViewModel>(CustomerProfile);

        }

        #endregion
    }
}
