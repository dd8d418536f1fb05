/*
 * Drives a form for adding or editing a customer address: one street line, a second optional line,
 * and state, city, district and pin code fields that each start as a named placeholder. An empty
 * AddressId means add mode. A non-empty one means edit mode, where OnFetchAddressDetails loads the
 * saved address first. Typing a six-digit pin code runs ValidatePinCode, which asks the master
 * service for the matching state, city and district and fills them in. Submitting validates every
 * field, then calls the add or update customer service and reports the result through
 * MessagingCenter or navigation. Change notifications fire only when a property's value really
 * changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.Validations;
using Jalvalia.Validations.Rules;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;


namespace Jalvalia.ViewModels
{
    /// <summary>
    /// View model for the address form. Its placeholders, validation rules and the IsBusy flag are
    /// shared state across loading, pin code lookup and submission.
    /// </summary>
    public class AddressDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Used only for address add, update and view calls.
        /// </summary>
        private ICustomerService _customerService;
        /// <summary>
        /// Used only for the pin code lookup that fills in state, city and district.
        /// </summary>
        private IMasterService _masterService;

        /// <summary>
        /// Decides the submit path. The constructor sets it to an empty string (add mode), and any
        /// non-empty value switches SubmitCommand and OnFetchAddressDetails to edit mode.
        /// </summary>
        private string _addressId;

        public string AddressId
        {
            get => _addressId;

            set
            {
                if (string.Equals(_addressId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _addressId = value;
                OnPropertyChanged();
            }
        }

        private string _title;

        public string Title
        {
            get => _title;

            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                OnPropertyChanged();
            }
        }

        private string _submitText;

        public string SubmitText
        {
            get => _submitText;

            set
            {
                if (string.Equals(_submitText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _submitText = value;
                OnPropertyChanged();
            }
        }
 
        /// <summary>
        /// Set false on create and refresh, and true once a loaded address has a city id. The view
        /// reads it to choose the pin code input style.
        /// </summary>
        private bool _isPinCodeDropDown;

        public bool IsPinCodeDropDown
        {
            get => _isPinCodeDropDown;

            set
            {
                if (_isPinCodeDropDown == value)
                {
                    return;
                }

                _isPinCodeDropDown = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Mandatory first address line. Unlike the area fields, it is created once in the
        /// constructor and only its Value changes afterwards, so its rule list lives as long as the
        /// view model.
        /// </summary>
        private ValidatableObject<string> _street1;

        public ValidatableObject<string> Street1
        {
            get => _street1;

            set
            {
                if (Equals(_street1, value))
                {
                    return;
                }

                _street1 = value;
                // ValidateStreet1Command builds a new Command on every read, so raising its change
                // lets bindings fetch a command for the new object. The setters for city, state
                // and district do the same for their commands.
                OnPropertyChanged(nameof(ValidateStreet1Command));
                OnPropertyChanged();  
            }
        }

        private string _street2;

        public string Street2
        {
            get => _street2;

            set
            {
                if (string.Equals(_street2, value, StringComparison.Ordinal))
                {
                    return;
                }

                _street2 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Message name used to send a newly added address back to whoever opened this form. When
        /// it is empty, OnSubmitNew sends "GO_BACK" instead.
        /// </summary>
        private string _subscriber;
        public string Subscriber
        {
            get => _subscriber;

            set
            {
                if (string.Equals(_subscriber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _subscriber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Area fields are built with IsValid = true and a placeholder Value such as Name "City",
        /// so no error shows before the user acts. The IsNotEqualToRule added in AddValidations
        /// rejects that placeholder at submit time.
        /// </summary>
        private ValidatableObject<City> _selectedCity;

        public ValidatableObject<City> SelectedCity
        {
            get => _selectedCity;

            set
            {
                if (Equals(_selectedCity, value))
                {
                    return;
                }

                _selectedCity = value;
                OnPropertyChanged(nameof(ValidateCityCommand));
                OnPropertyChanged();

            }
        }

        private ValidatableObject<State> _selectedState;

        public ValidatableObject<State> SelectedState
        {
            get => _selectedState;

            set
            {
                if (Equals(_selectedState, value))
                {
                    return;
                }

                _selectedState = value;
                OnPropertyChanged(nameof(ValidateStateCommand));
                OnPropertyChanged();
            }
        }

        private ValidatableObject<PinCode> _selectedPinCode;

        public ValidatableObject<PinCode> SelectedPinCode
        {
            get => _selectedPinCode;

            set
            {
                if (Equals(_selectedPinCode, value))
                {
                    return;
                }

                _selectedPinCode = value;
                OnPropertyChanged(); 
            }
        }

        private ValidatableObject<District> _selectedDistrict;

        public ValidatableObject<District> SelectedDistrict
        {
            get => _selectedDistrict;

            set
            {
                if (Equals(_selectedDistrict, value))
                {
                    return;
                }

                _selectedDistrict = value;
                OnPropertyChanged(nameof(ValidateDistrictCommand));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Does nothing unless AddressId is set, so the view can run it on every appearance.
        /// </summary>
        public ICommand FetchAddressDetailsIfEditCommand => new Command(async () => await OnFetchAddressDetails());

        public ICommand ValidateStreet1Command => new Command(() => ValidateStreet1());

        public ICommand ValidateStateCommand => new Command(() => ValidateState());

        public ICommand ValidateDistrictCommand => new Command(() => ValidateDistrict());

        public ICommand ValidateCityCommand => new Command(() => ValidateCity());

        /// <summary>
        /// Runs the async lookup and validation. The returned bool is discarded, and errors surface
        /// through each ValidatableObject.
        /// </summary>
        public ICommand ValidatePinCodeCommand => new Command(async () => await ValidatePinCode());

        public ICommand SelectStateCommand => new Command(async () => await OnSelectState());

        public ICommand SelectCityCommand => new Command(async () => await OnSelectCity());

        public ICommand SelectDistrictCommand => new Command(async () => await OnSelectDistrict());

        public ICommand SelectPinCodeCommand => new Command(async () => await OnSelectPinCode());

        public ICommand FetchCityAndStateByPinCodeCommand => new Command(async () => await OnFetchCityAndStateByPinCode());

        public ICommand RefreshAddressCommand => new Command(async () => await OnRefreshAddress());

        public ICommand GoBackCommand => new Command(async () => await OnGoBack());

        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotifications());

        /// <summary>
        /// Asks for internet first and then a Yes/No confirmation. Navigation happens only when
        /// both pass, and any exception is logged, not rethrown.
        /// </summary>
        private async Task OnOpenNotifications()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view notifications!".ToUpper(), "Ok");
                    return;
                }

                var confirmed = await DialogService.DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");

                if (!confirmed)
                {
                    return;
                }

                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (System.Exception exe)
            {

                // Logs source, message and stack trace with a separator line. Swallowing the
                // exception keeps a failed async command from crashing the app. The other catch
                // blocks log the same way.
                this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");

            }


        }


        /// <summary>
        /// PopAsync runs only after the user picks "Yes". Answering "No" leaves the form and its
        /// entries untouched.
        /// </summary>
        private async Task OnGoBack()
        {
            var confirmed = await DialogService.DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");

            if (!confirmed)
            {
                return;
            }

            await NavigationService.PopAsync();
        }

        /// <summary>
        /// Resets every area field to its placeholder, new objects included, and reattaches the
        /// rules. Street1 is not replaced, so its old rules are cleared first.
        /// </summary>
        private async Task OnRefreshAddress()
        {

            // New ValidatableObject instances start with empty rule lists. That is why
            // AddValidations is called again below, and why Street1, which is reused, must be
            // cleared first to avoid duplicate rules.
            SelectedState = new ValidatableObject<State>
            {
                IsValid = true,
                Value = new State { Name = "State" }
            };

            SelectedCity = new ValidatableObject<City>
            {
                IsValid = true,
                Value = new City { Name = "City" }
            };

            SelectedPinCode = new ValidatableObject<PinCode>
            {
                IsValid = true,
                Value = new PinCode { Name = "Pin code" }
            };

            SelectedDistrict = new ValidatableObject<District>
            {
                IsValid = true,
                Value = new District { Name = "District" }
            };

            // Puts the pin code input back in its non-dropdown mode, matching a freshly created
            // form.
            IsPinCodeDropDown = false;
            Street1.Validations.Clear();
            AddValidations();
            await DialogService.DisplayAlert("", "Please fill Mandatory information!".ToUpper(), "OK");
        }

        /// <summary>
        /// Chooses add or edit mode once per tap from AddressId. A null or empty id means add;
        /// anything else updates that address.
        /// </summary>
        public ICommand SubmitCommand => new Command(async () =>
        {
            if (string.IsNullOrEmpty(AddressId))
            {
                await OnSubmitNew();
                return;
            }

            await OnSubmitEdit();
        });

        public AddressDetailsViewModel(
                ICustomerService customerService,
                IMasterService masterService)

        {
            _customerService = customerService;
            _masterService = masterService; 
            // Starts in add mode. Whoever opens the form for editing must set AddressId before
            // FetchAddressDetailsIfEditCommand runs.
            AddressId = "";
            IsPinCodeDropDown = false;
            Street1 = new ValidatableObject<string>();

            SelectedState = new ValidatableObject<State>
            {
                IsValid = true,
                Value = new State { Name = "State" }
            };

            SelectedCity = new ValidatableObject<City>
            {
                IsValid = true,
                Value = new City { Name = "City" }
            };

            SelectedPinCode = new ValidatableObject<PinCode>
            {
                IsValid = true,
                Value = new PinCode { Name = "Pin code" }
            };

            SelectedDistrict = new ValidatableObject<District>
            {
                IsValid = true,
                Value = new District { Name = "District" }
            };

            // Rules are attached only after every ValidatableObject exists. Calling AddValidations
            // earlier would hit a null Street1 or area field.
            AddValidations();
        }

        /// <summary>
        /// Opens the state picker with a constant parameter. The chosen value is not read here, and
        /// navigation failures are only logged. The city, district and pin code selectors below
        /// follow the same pattern.
        /// </summary>
        private async Task OnSelectState()
        {
            try
            {
                await NavigationService.NavigateToAsync<StateSelectorViewModel>(Constants.CUSP_SELECT_STATE);
            }
            catch (Exception exe)
            { 
                this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnSelectCity()
        {
            try
            {
                await NavigationService.NavigateToAsync<CitySelectorViewModel>(Constants.CUSP_SELECT_CITY);
            }
            catch (Exception exe)
            {
                this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnSelectDistrict()
        {
            try
            {
                await NavigationService.NavigateToAsync<DistrictSelectorViewModel>(Constants.CUSP_SELECT_DISTRICT);
            }
            catch (Exception exe)
            {
                this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnSelectPinCode()
        { 
            try
            {
                await NavigationService.NavigateToAsync<PinCodeSelectorViewModel>(Constants.CUSP_SELECT_PINCODE);
            } 
            catch (Exception exe)
            {
                this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// Resolves state, city and district from the typed pin code. It shows a loading mask first
        /// and hides it after the try/catch, so the mask clears on success, on an invalid pin and
        /// on an exception.
        /// </summary>
        private async Task OnFetchCityAndStateByPinCode()
        {
            DialogService.ShowLoading("Validating Pin Code...", MaskType.Black);
            try
            {
                var tempPinCode = SelectedPinCode.Value.UserEnteredPinCode;

                // Replaces the pin code object so its Name becomes the typed text. For example,
                // "411001" is no longer equal to the "Pin code" placeholder, and any Id from an
                // earlier lookup is dropped.
                SelectedPinCode.Value = new PinCode { Name = tempPinCode, UserEnteredPinCode = tempPinCode };
                 
                var res = await _masterService.GetCityAndStateByPinCode(SelectedPinCode.Value);

                // Three outcomes. A result flagged valid fills the fields, a result flagged
                // invalid resets them, and a null result is treated as having no connectivity.
                if (res != null && res.UserEnteredPinCodeIsValid)
                {
                    // A state or city id that Guid.Parse cannot read throws into the outer catch.
                    // That leaves those fields as they were, and the error is only logged.
                    SelectedState.Value = new State { Id = Guid.Parse(res.StateGuId), Name = res.StateName };
                    SelectedCity.Value = new City { Id = Guid.Parse(res.CityGuid), Name = res.CityName };
                    // District has its own try because the lookup may return no usable district
                    // id. In that case the district falls back to its placeholder, and the user
                    // has to pick one before validation passes.
                    try
                    {
                        SelectedDistrict.Value = new District { Id = Guid.Parse(res.DistrictId),Name = res.DistrictName };
                    }
                    catch (Exception)
                    {
                        SelectedDistrict.Value = new District { Name="District" };
                    }
                    SelectedPinCode.Value.Id = res.Id;
                    SelectedPinCode.Value.Name = res.Name;
                    SelectedPinCode.Value.UserEnteredPinCodeIsValid = res.UserEnteredPinCodeIsValid;

                    // Keeps the resolved ids in Settings. The same three keys are also written
                    // when an existing address is loaded.
                    Settings.GeoLocatorState = res.StateGuId;
                    Settings.GeoLocatorCity = res.CityGuid;
                    Settings.GeoLocatorDistrict = res.DistrictId;
                }
                else if (res != null && !res.UserEnteredPinCodeIsValid)
                {
                    var toastConfig = new ToastConfig(string.Format("The pin code {0} does not exist. Enter again!", tempPinCode))
                    {
                        Duration = new TimeSpan(0, 0, 3),
                        Position = ToastPosition.Bottom
                    };
                    // Clears state, city and district back to their placeholders, so data from an
                    // earlier pin code cannot be submitted with this invalid one.
                    SelectedState.Value = new State { Name = "State" };
                    SelectedCity.Value = new City { Name = "City" };
                    SelectedDistrict.Value = new District { Name = "District" };
                    DialogService.Toast(toastConfig);
                }
                else
                {
                    var toastConfig = new ToastConfig("Need internet connectivity to fetch details.")
                    {
                        Duration = new TimeSpan(0, 0, 3),
                        Position = ToastPosition.Bottom
                    };
                    SelectedState.Value = new State { Name = "State" };
                    SelectedCity.Value = new City { Name = "City" };
                    SelectedDistrict.Value = new District { Name = "District" };
                    DialogService.Toast(toastConfig);
                } 
            }
            catch (Exception exe)
            {
                this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
            }

            DialogService.HideLoading();
        }

        /// <summary>
        /// Validation runs first. Only a fully valid form builds a request, checks connectivity and
        /// calls the add service, and an invalid form just gets a prompt.
        /// </summary>
        private async Task OnSubmitNew()
        {
            if (Validate())
            {
                try
                {
                    // Each id is sent as the Guid's string form. A field still holding a
                    // placeholder would send the default all-zero Guid, which Validate is meant to
                    // block.
                    var addAddressReq = new AddAddressReq
                    {
                        Street1 = Street1.Value,
                        Street2 = Street2,
                        StateId = SelectedState.Value.Id.ToString(),
                        CityId = SelectedCity.Value.Id.ToString(),
                        PincodeId = SelectedPinCode.Value.Id.ToString(),
                        DistrictId = SelectedDistrict.Value.Id.ToString(),
        TypeOfAddress = 1,
                        CustomerId = Settings.CustomerId

                    };

                    if (CheckConnection.DoINotHaveInternet())
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to add new address!".ToUpper(), "OK");
                        // Throwing jumps to the catch after the alert is shown. The request is
                        // skipped, and HideLoading after the catch still runs.
                        throw new Exception();
                    }

                    DialogService.ShowLoading("", MaskType.Clear);
                    var addAddressRes = await _customerService.AddCustomerAddress(addAddressReq);
                    DialogService.HideLoading();
                    Guid addressGuid;
                    // Success is judged only by whether the returned AddId parses as a Guid. Any
                    // other reply, including an empty one, shows the connectivity alert.
                    if (Guid.TryParse(addAddressRes.AddId, out addressGuid))
                    {
                        await DialogService.DisplayAlert("", "Your address has been succesfully added to our records!".ToUpper(), "OK");

                        // Stores the new pin code id as the default only if no pin code is saved
                        // yet. An existing default is never overwritten.
                        if (string.IsNullOrEmpty(Settings.PinCode))
                        {
                            Settings.PinCode = addAddressReq.PincodeId;
                        }

                        if (string.IsNullOrEmpty(Subscriber))
                        {
                            MessagingCenter.Send<object>(this, "GO_BACK");
                        }
                        else
                        {
                            // The caller receives the new id and a display string built by
                            // CreateFullAddress, under the message name it supplied in Subscriber.
                            // Then this page is popped.
                            var newAddress = new Address 
                            { 
                                Id = addAddressRes.AddId, 
                                FullAddress = CreateFullAddress()
                            };

                            MessagingCenter.Send<object, Address>(this, Subscriber, newAddress);
                            await NavigationService.PopAsync();
                        }
                    } 
                    else
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to add new address!".ToUpper(), "OK");
                    }
                }
                catch (Exception exe)
                {
                    this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
                }

                DialogService.HideLoading();
            }
            else
            {
                await DialogService.DisplayAlert("", "Please fill the Mandatory information!".ToUpper(), "OK");
            }
        }

        /// <summary>
        /// Joins the display parts with ", " and puts " - " before the pin code. Street2 is left
        /// out when empty. For example, "12 Main Rd", empty Street2, city "Springfield", district
        /// "North" and state "West" give "12 Main Rd, Springfield, North, West - 411001".
        /// </summary>
        private string CreateFullAddress()
        {
            var result =  Street1.Value + ", ";
             if (!string.IsNullOrEmpty(Street2))
            {
                result = result + Street2 + ", ";
            }

            result = result + SelectedCity.Value.Name+ ", ";

            result = result + SelectedDistrict.Value.Name + ", ";

            result = result + SelectedState.Value.Name + " - " +  SelectedPinCode.Value.Name;


            return result;
        }
        /// <summary>
        /// Mirrors OnSubmitNew but sends AddId for the existing address. It always finishes with
        /// "GO_BACK" and never uses Subscriber.
        /// </summary>
        private async Task OnSubmitEdit()
        {
            if (Validate())
            {
                try
                {
                    var updateAddressReq = new UpdateAddressReq
                    {
                        Street1 = Street1.Value,
                        Street2 = Street2,
                        StateId = SelectedState.Value.Id.ToString(),
                        CityId = SelectedCity.Value.Id.ToString(),
                        PincodeId = SelectedPinCode.Value.Id.ToString(),
                        DistrictId = SelectedDistrict.Value.Id.ToString(),
                        AddId = AddressId
                    };

                    if (CheckConnection.DoINotHaveInternet())
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to change address!".ToUpper(), "OK");
                        throw new Exception();
                    }

                    DialogService.ShowLoading("", MaskType.Clear);
                    var updateAddressRes = await _customerService.UpdateCustomerAddress(updateAddressReq);
                    DialogService.HideLoading();

                    // Success requires Status to be exactly "SUCCESS", compared ordinally, so
                    // "success" counts as failure. Failure shows the connectivity alert.
                    if (updateAddressRes.Status == "SUCCESS")
                    {
                        await DialogService.DisplayAlert("", "Your address has been succesfully changed!".ToUpper(), "OK");

                        if (string.IsNullOrEmpty(Settings.PinCode))
                        {
                            Settings.PinCode = updateAddressReq.PincodeId;
                        }

                        MessagingCenter.Send<object>(this, "GO_BACK");
                    } 
                    else
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to change address!".ToUpper(), "OK");
                    }
                }
                catch (Exception exe)
                {
                    this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
                }

                DialogService.HideLoading();
            }
            else
            {
                await DialogService.DisplayAlert("", "Please fill the Mandatory information!".ToUpper(), "OK");
            }
        }

        /// <summary>
        /// Loads the saved address into the form in edit mode. IsBusy is set true here and reset
        /// only in the catch. After a successful load it stays true, so the next ValidatePinCode
        /// call skips the pin lookup (which would overwrite the loaded fields) and then clears
        /// IsBusy.
        /// </summary>
        private async Task OnFetchAddressDetails()
        {
            if (!string.IsNullOrEmpty(AddressId))
            {
                IsBusy = true;
                try
                {
                    var addressDetailsReq = new AddressDetailsReq
                    {
                        AddId = AddressId
                    };

                    if (CheckConnection.DoINotHaveInternet())
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to fetch address details!".ToUpper(), "OK");
                        throw new Exception();
                    }

                    DialogService.ShowLoading("", MaskType.Clear);
                    var res = await _customerService.ViewCustomerAddress(addressDetailsReq);
                    DialogService.HideLoading();

                    Street1.Value = res.Street1;

                    Street2 = res.Street2;

                    // State, city and pin code ids go through Guid.Parse. A missing or malformed
                    // id throws into the catch, which hides the loader and logs, leaving the
                    // remaining fields unfilled.
                    SelectedState.Value = new State { Id = Guid.Parse(res.StateId), Name = res.StateName };
                    // District is optional in the response. With no DistrictId the district keeps
                    // its current value, often the placeholder, and Validate then asks the user to
                    // choose one.
                    if (!string.IsNullOrEmpty(res.DistrictId))
                    {
                        SelectedDistrict.Value = new District { Id = Guid.Parse(res.DistrictId), Name = res.DistrictName };
                    }

                    SelectedCity.Value = new City { Id = Guid.Parse(res.CityId), Name = res.CityName, StateGuid = Guid.Parse(res.StateId), StateNames = res.StateName };
                    if (!string.IsNullOrEmpty(res.CityId))
                    {
                        IsPinCodeDropDown = true;
                    }

                    Settings.GeoLocatorState = res.StateId;
                    Settings.GeoLocatorCity = res.CityId;
                    Settings.GeoLocatorDistrict = res.DistrictId;
                    
                    // UserEnteredPinCode is set to the pin code's name so that Validate's
                    // non-empty check on the typed text passes without retyping.
                    SelectedPinCode.Value = new PinCode
                    {
                        Id = Guid.Parse(res.PincodeId),
                        Name = res.PincodeName,
                        CityGuid = res.CityId,
                        CityName = res.CityName,
                        StateGuId = res.StateId,
                        StateName = res.StateName,
                        UserEnteredPinCode = res.PincodeName,
                        UserEnteredPinCodeIsValid = true
                    };
                }
                catch (Exception exe)
                {
                    DialogService.HideLoading();
                    IsBusy = false;
                    this.Logger.Error(exe.Source + "\n\n" + exe.Message + "\n" + exe.StackTrace + "\n=====================================================\n\n");
                }
            }
        }

        /// <summary>
        /// Every check is run and stored before combining, so each field shows its own error in one
        /// pass rather than stopping at the first failure. The pin code also needs non-empty typed
        /// text.
        /// </summary>
        private bool Validate()
        {
            var isStreet1Valid = ValidateStreet1();
            var isStateValid = ValidateState();
            var isDistrictValid = ValidateDistrict();
            var isCityValid = ValidateCity();
            var isPinCodeValid = SelectedPinCode.Validate() && !string.IsNullOrEmpty(SelectedPinCode.Value.UserEnteredPinCode);
            
            return isStreet1Valid && isStateValid  && isDistrictValid && isCityValid && isPinCodeValid;
        }

        private bool ValidateStreet1()
        {
            return Street1.Validate();
        }

        private bool ValidateState()
        {
            return SelectedState.Validate();
        }

        private bool ValidateCity()
        {
            return SelectedCity.Validate();
        }

        private bool ValidateDistrict()
        {
            return SelectedDistrict.Validate();
        }

        /// <summary>
        /// Does the lookup only for exactly six characters. For example, "41100" skips the lookup
        /// and validates just the pin code. "411001" fetches the area, unless IsBusy is set, and
        /// then validates state, city, pin code and district together.
        /// </summary>
        private async Task<bool> ValidatePinCode()
        {
            if (!string.IsNullOrEmpty(SelectedPinCode.Value.UserEnteredPinCode) &&  
                SelectedPinCode.Value.UserEnteredPinCode.Length == 6)
            {
                if (!IsBusy)
                {
                    await OnFetchCityAndStateByPinCode();
                }

                // Clears the flag left by OnFetchAddressDetails on both paths, so only the first
                // validation after loading skips the lookup.
                IsBusy = false;

                var isStateValid = SelectedState.Validate();
                var isCityValid = SelectedCity.Validate();
                var isPinCodeValid = SelectedPinCode.Validate();
                var isDistrictValid = SelectedDistrict.Validate();
                return isPinCodeValid && isStateValid && isCityValid && isDistrictValid;
            }

            IsBusy = false;
            return SelectedPinCode.Validate();
        }

        /// <summary>
        /// Appends rules without clearing existing ones, so calling it twice on the same objects
        /// duplicates every rule. Each area field gets a non-empty rule plus a rule rejecting a new
        /// placeholder with the same Name used in the constructor and refresh. Keep those names in
        /// sync.
        /// </summary>
        public void AddValidations()
        {
            Street1.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter Address Line 1" });

            SelectedState.Validations.Add(new IsNotNullOrEmptyRule<State> { ValidationMessage = "Please enter State" });
            SelectedState.Validations.Add(new IsNotEqualToRule<State>(new State { Name = "State" }) { ValidationMessage = "Please enter State" });

            SelectedCity.Validations.Add(new IsNotNullOrEmptyRule<City> { ValidationMessage = "Please enter City" });
            SelectedCity.Validations.Add(new IsNotEqualToRule<City>(new City { Name = "City" }) { ValidationMessage = "Please enter City" });
 
            SelectedPinCode.Validations.Add(new IsNotNullOrEmptyRule<PinCode> { ValidationMessage = "Please enter Pin Code" });
            SelectedPinCode.Validations.Add(new IsNotEqualToRule<PinCode>(new PinCode { Name = "Pin code" }) { ValidationMessage = "Please enter Pin Code" });

            SelectedDistrict.Validations.Add(new IsNotNullOrEmptyRule<District> { ValidationMessage = "Please enter District" });
            SelectedDistrict.Validations.Add(new IsNotEqualToRule<District>(new District { Name = "District" }) { ValidationMessage = "Please enter District" });

        }

       
     
    }
}
