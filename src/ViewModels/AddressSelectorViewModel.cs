/*
 * Lets the user view the customer's saved addresses, open one for editing, start adding a new one,
 * and delete one. FetchAddresses loads the list from the customer service for Settings.CustomerId
 * and then broadcasts FILTER_ON_LOAD. The edit and add paths both navigate to
 * AddressDetailsViewModel, passing either the address Id or Subscriber. Deletion refuses to remove
 * the only remaining address, changes the local list only after the service reports success, and
 * updates ListIsNotEmpty and Settings.PinCode from the remaining count. Connectivity is checked
 * before edit and add, and exceptions are logged through Logger rather than rethrown.
 */
using Acr.UserDialogs;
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
#pragma warning disable CS1591
    public class AddressSelectorViewModel : ViewModelBase
    {
        #region ------------ Fields -------------------

        /// <summary>
        /// Injected through the constructor and used for both fetching and deleting addresses.
        /// </summary>
        private ICustomerService _customerService;

        private ObservableCollection<Address> _addresses;
        private Address _selectedAddress;
        /// <summary>
        /// Only the delete path keeps this in step with Addresses.Count; FetchAddresses does not
        /// set it.
        /// </summary>
        private bool _listIsNotEmpty;
        /// <summary>
        /// Passed as the navigation parameter when opening the add-address flow; nothing in this
        /// class assigns it.
        /// </summary>
        private string _subscriber;

        #endregion

        #region --------- Public Properties ------------

        public ObservableCollection<Address> Addresses
        {
            get => _addresses;
            set
            {
                if (Equals(_addresses, value))
                {
                    return;
                }
                _addresses = value;
                RaisePropertyChanged(() => Addresses);
            }
        }

        public Address SelectedAddress
        {
            get => _selectedAddress;
            set
            {
                if (Equals(_selectedAddress, value))
                {
                    return;
                }
                _selectedAddress = value;
                RaisePropertyChanged(() => SelectedAddress);
            }
        }

        public bool ListIsNotEmpty
        {
            get => _listIsNotEmpty;
            set
            {
                if (_listIsNotEmpty == value) return;
                _listIsNotEmpty = value;
                RaisePropertyChanged(() => ListIsNotEmpty);
            }
        }

        public string Subscriber
        {
            get => _subscriber;
            set
            {
                if (string.Equals(_subscriber, value, StringComparison.Ordinal)) return;
                _subscriber = value;
                RaisePropertyChanged(() => Subscriber);
            }
        }

        #endregion

        #region ----------- ICommand Methods ----------------      

        /// <summary>
        /// A new Command is built on every read of these properties, and Command invokes the async
        /// lambda without awaiting it, so the binding does not wait for the work to finish.
        /// </summary>
        public ICommand FetchAddressesCommand => new Command(async () => await FetchAddresses());

        public ICommand OpenProfileCommand => new Command(async () => await OnOpenProfileView());

        public ICommand EditAddressCommand => new Command<Address>(async (address) => await OnEditAddress(address));

        public ICommand DeleteAddressCommand => new Command<Address>(async (address) => await OnDeleteAddress(address));

        #endregion

        #region ------------- Constructor ------------------

        public AddressSelectorViewModel(ICustomerService customerService)
        {
            // Starts with an empty Address, so bindings on SelectedAddress see an object before
            // any choice is made.
            SelectedAddress = new Address();
            _customerService = customerService;
        }

        #endregion

        #region ------------- On Click Methods -------------

        /// <summary>
        /// Checks connectivity first, then opens AddressDetailsViewModel with the address Id as its
        /// parameter, whereas the add path passes Subscriber to the same view model.
        /// </summary>
        private async Task OnEditAddress(Address address)
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to edit address!".ToUpper(), "OK");
                return;
            }

            await NavigationService.NavigateToAsync<AddressDetailsViewModel>(address.Id);
        }

        private async Task OnDeleteAddress(Address address)
        {
            try
            {
                // With exactly one address, the alert is shown and no delete request is sent.
                if (Addresses.Count == 1)
                {
                    await DialogService.DisplayAlert("", "You need to have at least one registered address!".ToUpper(), "Ok");
                    return;
                }

                var confirmation = await DialogService.DisplayAlert("", "Are you sure you want to delete this address?".ToUpper(), "Yes", "No");
                if (confirmation)
                {
                    // The loading overlay is hidden right after the service call, and again in the
                    // catch in case the call throws.
                    DialogService.ShowLoading("", MaskType.None);
                    var response = await _customerService.DeleteCustomerAddress(new AddressDetailsReq()
                    {
                        AddId = address.Id,
                    });
                    DialogService.HideLoading();
                    if (response != null && response.Status)
                    {
                        // The local list changes only after the server confirms. For example, 3
                        // addresses become 2 and ListIsNotEmpty stays true, while Settings.PinCode
                        // is cleared only when the count reaches 0.
                        Addresses.Remove(address);
                        ListIsNotEmpty = Addresses.Count > 0;
                        if(ListIsNotEmpty == false)
                        {
                            Settings.PinCode = "";
                        }
                        return;
                    }

                    // Reached when the response is null or Status is false; both cases are
                    // reported as a connectivity problem.
                    await DialogService.DisplayAlert("", "Need internet connectivity to delete address!".ToUpper(), "Ok");
                }
            }
            catch (Exception ex)
            {
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        #endregion

        #region ------------- Helper Methods ---------------

        private async Task OnOpenProfileView()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to add address!".ToUpper(), "Ok");
                    return;
                }
                // Navigation is awaited before the back-stack call, and an exception from either
                // is logged without any message to the user.
                await NavigationService.NavigateToAsync<AddressDetailsViewModel>(Subscriber);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        
        private async Task FetchAddresses()
        {
            // IsBusy is cleared at the end whether the fetch succeeds or fails; the catch also
            // clears it before navigating away.
            IsBusy = true;
            try
            {
                var result = await _customerService.GetCustomerAddresses(new AddressListReq()
                {
                    ContGuid = Settings.CustomerId,
                });

                Addresses = new ObservableCollection<Address>(result);
                if (Addresses == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch Addresses.", "OK");
                    await NavigationService.InitializeAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                IsBusy = false;
                // On any exception, the navigation stack is re-initialized instead of leaving the
                // user on this page.
                await NavigationService.InitializeAsync();
            }
            // Sent after both the success and the failure path, so subscribers are notified once
            // per fetch.
            MessagingCenter.Send<object>(this, "FILTER_ON_LOAD");
            IsBusy = false;
        }

        #endregion
    }
}
