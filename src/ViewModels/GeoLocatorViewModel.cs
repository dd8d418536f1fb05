/*
 * Holds the chosen state, city and pin code as validatable wrappers that start out holding empty
 * objects, so the search and the bindings can read their Id and Name. A typed six-digit pin code
 * is sent to the master service. A valid reply replaces all three selections and writes the state
 * and city GUIDs to Settings. A search sends the three selections to the store locator service and
 * replaces Accounts. A tapped store is shown in a toast and then cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.Validations;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// Store locator: a state, a city and a pin code narrow the search. The state and city come
    /// from their selectors (GEO_* replies, handled by GeoLocatorView); a typed pin code is looked
    /// up and fills both.
    /// </summary>
    public class GeoLocatorViewModel : ViewModelBase
    {
        IStoreLocatorService _storeLocatorService;
        IMasterService _masterService;

        public GeoLocatorViewModel(IStoreLocatorService storeLocatorService, IMasterService masterService)
        {
            _storeLocatorService = storeLocatorService;
            _masterService = masterService;

            // Empty entities rather than null, so OnSearch can read SelectedState.Value.Id, which
            // stays Guid.Empty until a state is set.
            SelectedState = new ValidatableObject<State> { Value = new State() };
            SelectedCity = new ValidatableObject<City> { Value = new City() };
            SelectedPinCode = new ValidatableObject<PinCode> { Value = new PinCode() };
            // An empty list before any search, so the view has a collection to bind to.
            Accounts = new ObservableCollection<GeoLocator>();
            // Shown until a search finds nothing, which replaces it with the no-stores text.
            GeoLocatorMessage = "Choose a state, city or pin code and search for stores near you.";
        }

        /// <summary>
        /// Get-only: the wrappers stay the same and only their Value is swapped.
        /// </summary>
        public ValidatableObject<State> SelectedState { get; }
        public ValidatableObject<City> SelectedCity { get; }
        public ValidatableObject<PinCode> SelectedPinCode { get; }

        ObservableCollection<GeoLocator> accounts;
        public ObservableCollection<GeoLocator> Accounts
        {
            get { return accounts; }
            set { SetProperty(ref accounts, value); }
        }

        GeoLocator selectedStore;
        public GeoLocator SelectedStore
        {
            get { return selectedStore; }
            set { SetProperty(ref selectedStore, value); }
        }

        /// <summary>
        /// Set only by OnSearch; it stays false until the first search.
        /// </summary>
        bool listIsNotEmpty;
        public bool ListIsNotEmpty
        {
            get { return listIsNotEmpty; }
            set { SetProperty(ref listIsNotEmpty, value); }
        }

        string geoLocatorMessage;
        public string GeoLocatorMessage
        {
            get { return geoLocatorMessage; }
            set { SetProperty(ref geoLocatorMessage, value); }
        }

        #region COMMANDS

        /// <summary>
        /// The GEO_ constant is the selector's navigation parameter.
        /// </summary>
        public ICommand SelectStateCommand => new Command(async () => await NavigationService.NavigateToAsync<StateSelectorViewModel>(Constants.GEO_SELECT_STATE));
        public ICommand SelectCityCommand => new Command(async () => await NavigationService.NavigateToAsync<CitySelectorViewModel>(Constants.GEO_SELECT_CITY));
        public ICommand ValidatePinCodeCommand => new Command(async () => await OnValidatePinCode());
        public ICommand FetchCityAndStateByPinCodeCommand => new Command(async () => await OnFetchCityAndStateByPinCode());
        public ICommand SearchCommand => new Command(async () => await OnSearch());
        public ICommand SelectStoreCommand => new Command(() => OnSelectStore());
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());

        #endregion

        /// <summary>
        /// Looks the pin code up once all six digits are typed.
        /// </summary>
        async Task OnValidatePinCode()
        {
            // The ?. makes a null entry count as not six long. For example, "560001" triggers the
            // lookup, while "56000" or "5600012" is ignored. Letters are not checked here.
            if (SelectedPinCode.Value.UserEnteredPinCode?.Length == 6)
                await OnFetchCityAndStateByPinCode();
        }

        async Task OnFetchCityAndStateByPinCode()
        {
            // Read once up front: a valid reply replaces SelectedPinCode.Value and an invalid one
            // clears it, yet the typed text is still needed for the new entry and for the toast.
            var typedPinCode = SelectedPinCode.Value.UserEnteredPinCode;
            DialogService.ShowLoading("Validating Pin Code...", MaskType.Black);
            try
            {
                // The typed text goes as both Name and UserEnteredPinCode.
                var res = await _masterService.GetCityAndStateByPinCode(new PinCode { Name = typedPinCode, UserEnteredPinCode = typedPinCode });
                DialogService.HideLoading();
                // A null reply throws here and ends in the catch, which only logs it.
                if (res.UserEnteredPinCodeIsValid)
                {
                    // Guid.Parse throws on a malformed GUID in the reply; that also ends in the
                    // catch, after the loading was already hidden.
                    SelectedState.Value = new State { Id = Guid.Parse(res.StateGuId), Name = res.StateName };
                    SelectedCity.Value = new City { Id = Guid.Parse(res.CityGuid), Name = res.CityName };
                    // Keeps the typed text and marks it valid, next to the server's Id and Name.
                    SelectedPinCode.Value = new PinCode { Id = res.Id, Name = res.Name, UserEnteredPinCode = typedPinCode, UserEnteredPinCodeIsValid = true };
                    // Written as text; the district selector reads this state GUID from Settings.
                    Settings.GeoLocatorState = res.StateGuId;
                    Settings.GeoLocatorCity = res.CityGuid;
                }
                else
                {
                    // An invalid code clears the whole pin entry, typed text included, so the user
                    // types it again.
                    SelectedPinCode.Value = new PinCode();
                    DialogService.Toast(new ToastConfig(string.Format("The pin code {0} does not exist. Enter again!", typedPinCode))
                    {
                        Duration = new TimeSpan(0, 0, 3),
                        Position = ToastPosition.Bottom
                    });
                }
            }
            catch (Exception ex)
            {
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// The search needs a state; a city or pin code not chosen is sent as no filter.
        /// </summary>
        async Task OnSearch()
        {
            // Guid.Empty is the Id of the constructor's empty State, so this holds until a
            // selector or a pin lookup sets a state.
            if (SelectedState.Value.Id == Guid.Empty)
            {
                await DialogService.DisplayAlert("", "Please select a state, city or pin code to search!".ToUpper(), "OK");
                return;
            }

            IsBusy = true;
            // Accounts is replaced, not filled, so the view rebinds to the new collection.
            Accounts = await _storeLocatorService.GetStoreLocations(SelectedState.Value, SelectedCity.Value, SelectedPinCode.Value);
            ListIsNotEmpty = Accounts.Count > 0;
            // Only the no-result case changes the message; after a search that finds stores, the
            // old text stays while ListIsNotEmpty is true.
            if (!ListIsNotEmpty)
                GeoLocatorMessage = "No stores were found at the chosen location.";
            IsBusy = false;
        }

        /// <summary>
        /// The row offers the store's contact details to copy: they are shown in a toast.
        /// </summary>
        void OnSelectStore()
        {
            // Also guards against the null written at the end of this method.
            if (SelectedStore == null)
                return;

            // Trim removes only the outer blanks. For example, OwnerName "A", Email "a@b" and no
            // Mobile give "A: a@b " and then "A: a@b".
            DialogService.Toast(new ToastConfig($"{SelectedStore.OwnerName}: {SelectedStore.Email} {SelectedStore.Mobile}".Trim())
            {
                Duration = new TimeSpan(0, 0, 3),
                Position = ToastPosition.Bottom
            });
            // Cleared so that picking the same store again counts as a change.
            SelectedStore = null;
        }
    }
}
