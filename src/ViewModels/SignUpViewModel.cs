/*
 * Runs the sign-up screen. Six ValidatableObject fields hold the user's input, and each has rules
 * attached by AddValidations when the view model is built. Per-field commands re-validate one
 * field at a time, and a channel command asks the customer service whether the email or mobile
 * number is already registered. The salutation is chosen from an action sheet and kept both as
 * display text and as a Salutation value. RegisterCommand validates every field, then sends a
 * Register model to the customer service; on success it stores the returned RecId and navigates to
 * the OTP page.
 */
namespace Jalvalia.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using Jalvalia.Enums;
    using Jalvalia.Helpers;
    using Jalvalia.Models;
    using Jalvalia.Services.IService;
    using Jalvalia.Validations;
    using Xamarin.Forms;

    public class SignUpViewModel : Base.ViewModelBase
    {
        #region Objects...

        private IMasterService _masterService;
        private ICustomerService _customerService;

        /// <summary>
        /// The order of these strings matters. OnSelectSalutation maps each index to a Salutation
        /// value, and index 1 ("Mr.") is both the constructor's default and the fallback when the
        /// sheet returns nothing.
        /// </summary>
        private string[] SalutationButtons = new string[] { "Ms.", "Mr.", "Mrs.", "Dr.", "M/S" };

        /// <summary>
        /// UI validation is triggered when value of the property is true.
        /// </summary>
        private bool _isSignUpTapped;
        /// <summary>
        /// Holds the enum sent in the Register model, while SelectedSalutation holds only the
        /// display text. The constructor and OnSelectSalutation set both together.
        /// </summary>
        private Salutation _salutationValue;

        /// <summary>
        /// Field for storing 'IsSignUpTapped' property value.
        /// </summary>
        public bool IsSignUpTapped
        {
            get => _isSignUpTapped;
            set => SetPropertyValue(ref _isSignUpTapped, value);
        }

        private string _selectedSalutation;
        /// <summary>
        /// Field for storing 'SelectedSalutation' property value.
        /// </summary>
        public string SelectedSalutation
        {
            get => _selectedSalutation;
            set => SetPropertyValue(ref _selectedSalutation, value);
        }

        private ValidatableObject<string> _firstName;
        /// <summary>
        /// Field for storing FirstName Value property value
        /// </summary>
        public ValidatableObject<string> FirstName
        {
            get => _firstName;
            set
            {
                // The early return stops property-changed events when the same object is assigned
                // again.
                if (Equals(_firstName, value))
                {
                    return;
                }
                _firstName = value;
                // The Validate*Command getters build a new Command on every read, so raising
                // change for the command makes bindings read a fresh one tied to the new field.
                OnPropertyChanged(nameof(ValidateFirstNameCommand));
                OnPropertyChanged(nameof(FirstName));
            }
        }

        private ValidatableObject<string> _lastName;
        /// <summary>
        /// Field for storing LastName Value property value
        /// </summary>
        public ValidatableObject<string> LastName
        {
            get => _lastName;
            set
            {
                if (Equals(_lastName, value))
                {
                    return;
                }
                _lastName = value;
                OnPropertyChanged(nameof(ValidateLastNameCommand));
                OnPropertyChanged(nameof(LastName));
            }
        }

        private ValidatableObject<string> _mobileNumber;
        /// <summary>
        /// Field for storing MobileNumber Value property value
        /// </summary>
        public ValidatableObject<string> MobileNumber
        {
            get => _mobileNumber;
            set
            {
                if (Equals(_mobileNumber, value))
                {
                    return;
                }
                _mobileNumber = value;
                OnPropertyChanged(nameof(ValidateMobileNumberCommand));
                OnPropertyChanged(nameof(MobileNumber));
            }
        }

        private ValidatableObject<string> _email;
        /// <summary>
        /// Field for storing Email Value property value
        /// </summary>
        public ValidatableObject<string> Email
        {
            get => _email;
            set
            {
                if (Equals(_email, value))
                {
                    return;
                }
                _email = value;
                OnPropertyChanged(nameof(ValidateEmailCommand));
                OnPropertyChanged(nameof(Email));
            }
        }

        private ValidatableObject<string> _password;
        public ValidatableObject<string> Password
        {
            get => _password;
            set
            {
                if (Equals(_password, value))
                {
                    return;
                }
                _password = value;
                // ValidateConfirmPasswordCommand is also notified here, because the confirm check
                // compares against Password.
                OnPropertyChanged(nameof(ValidatePasswordCommand));
                OnPropertyChanged(nameof(ValidateConfirmPasswordCommand));
                OnPropertyChanged(nameof(Password));
            }
        }

        private ValidatableObject<string> _confirmPassword;
        public ValidatableObject<string> ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (Equals(_confirmPassword, value))
                {
                    return;
                }
                _confirmPassword = value;
                OnPropertyChanged(nameof(ValidateConfirmPasswordCommand));
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }

        /// <summary>
        /// Starts true, so no confirm-password error shows before the first check.
        /// ValidateConfirmPassword writes it, and Validate assigns it again.
        /// </summary>
        private bool _confirmPasswordValid = true;
        public bool ConfirmPasswordValid
        {
            get => _confirmPasswordValid;
            set
            {
                if (_confirmPasswordValid == value)
                {
                    return;
                }
                _confirmPasswordValid = value;
                OnPropertyChanged(nameof(ValidateConfirmPasswordCommand));
                OnPropertyChanged(nameof(ConfirmPasswordValid));
            }
        }

        /// <summary>
        /// Set true only while OnUniqueMobileEmailCheck is checking the mobile channel, and cleared
        /// on both its success and failure paths.
        /// </summary>
        private bool _isMobileCheckBusy;
        public bool IsMobileCheckBusy
        {
            get => _isMobileCheckBusy;
            set => SetPropertyValue(ref _isMobileCheckBusy, value);
        }

        private bool _isEmailCheckBusy;
        public bool IsEmailCheckBusy
        {
            get => _isEmailCheckBusy;
            set => SetPropertyValue(ref _isEmailCheckBusy, value);
        }

        /// <summary>
        /// Starts false and is written only by OnUniqueMobileEmailCheck: true when the service
        /// reports the email unique, false when it does not or the call throws.
        /// </summary>
        private bool _isEmailUnique;
        public bool IsEmailUnique
        {
            get => _isEmailUnique;
            set => SetPropertyValue(ref _isEmailUnique, value);
        }

        private bool _isMobileUnique;
        public bool IsMobileUnique
        {
            get => _isMobileUnique;
            set => SetPropertyValue(ref _isMobileUnique, value);
        }

        /// <summary>
        /// Command to select a salutation in order to register
        /// </summary>
        public ICommand SelectSalutationCommand => new Command(async () => await OnSelectSalutation());

        /// <summary>
        /// Command to register with the given information
        /// </summary>
        public ICommand RegisterCommand => new Command(async () => await OnSignUp());

        public ICommand ValidateFirstNameCommand => new Command(() => ValidateFirstName());

        public ICommand ValidateLastNameCommand => new Command(() => ValidateLastName());

        public ICommand ValidateMobileNumberCommand => new Command(() => ValidateMobileNumber());

        public ICommand ValidateEmailCommand => new Command(() => ValidateEmail());

        public ICommand ValidatePasswordCommand => new Command(() => ValidatePassword());

        public ICommand ValidateConfirmPasswordCommand => new Command(() => ValidateConfirmPassword());

        /// <summary>
        /// The parameter picks the field to check. A value whose text parses to 1 checks Email; any
        /// other value checks MobileNumber, including text that does not parse, which leaves val at
        /// 0.
        /// </summary>
        public ICommand ValidateUniqueMobileEmailCommand => new Command<object>(async (channel) => await OnUniqueMobileEmailCheck(channel));

        /// <summary>
        /// Command to go back to the Root page
        /// </summary>
        public ICommand GoBackCommand => new Command(async () => await OnGoBack());
        #endregion

        #region Parameterized Constructor...

        public SignUpViewModel(IMasterService masterService, ICustomerService customerService)
        {
            // The six fields must exist before AddValidations runs, because it adds rules to their
            // Validations collections.
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            MobileNumber = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();
            Password = new ValidatableObject<string>();
            ConfirmPassword = new ValidatableObject<string>();
            IsSignUpTapped = false;
            _salutationValue = Salutation.Mr;
            // Index 1 is "Mr.", which matches Salutation.Mr on the line above, so the text and the
            // enum start in step.
            SelectedSalutation = SalutationButtons[1];
            AddValidations();

            _masterService = masterService;
            _customerService = customerService;
        }

        #endregion

        #region Methods/Functions...

        private async Task OnGoBack()
        {
            // The page is popped only when the user answers Yes; No leaves the form and its input
            // in place.
            bool yesOrNo = await DialogService.DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");
            if (yesOrNo)
            {
                await NavigationService.PopAsync();
            }
        }

        private async Task OnUniqueMobileEmailCheck(object channel)
        {
            // Example: a parameter "1" gives val 1, so Email is checked and IsEmailCheckBusy is
            // true; a parameter "2" or "abc" gives val 2 or 0, so the mobile number is checked
            // instead.
            int.TryParse(channel.ToString(), out int val);
            bool validationChannel = val == 1;
            IsEmailCheckBusy = validationChannel;
            IsMobileCheckBusy = !validationChannel;

            try
            {
                IsBusy = true;
                string eitherInput = validationChannel ? Email.Value : MobileNumber.Value;
                // The parsed number itself is passed to the service along with the chosen field's
                // text, so the service sees the same channel code the command received.
                bool isUnique = await _customerService.CheckMobileEmailUnique(val, eitherInput);
                if (!isUnique)
                {
                    // After the alert, the duplicate value is cleared and the matching unique flag
                    // is set false, so the user must type the field again.
                    await DialogService.DisplayAlert("", "ALREADY REGISTERED CUSTOMER!", "OK");
                    if (validationChannel)
                    {
                        Email.Value = "";
                        IsEmailUnique = false;
                    }
                    else
                    {
                        MobileNumber.Value = "";
                        IsMobileUnique = false;
                    }
                }
                else
                {
                    if (validationChannel)
                    {
                        IsEmailUnique = true;
                    }
                    else
                    {
                        IsMobileUnique = true;
                    }
                }
                // Clears both busy flags at once, since only one was set at the start.
                IsEmailCheckBusy = IsMobileCheckBusy = false;
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // On any exception, the chosen field is cleared and marked not unique, the same as
                // for a duplicate, but with a five-second toast at the top instead of an alert.
                // The error is then logged.
                ToastConfig config = new ToastConfig("Could not validate data! Please enter again.")
                {
                    Duration = TimeSpan.FromSeconds(5),
                    Position = ToastPosition.Top
                };
                if (validationChannel)
                {
                    Email.Value = "";
                    IsEmailUnique = false;
                }
                else
                {
                    MobileNumber.Value = "";
                    IsMobileUnique = false;
                }
                DialogService.Toast(config);
                IsEmailCheckBusy = IsMobileCheckBusy = false;
                IsBusy = false;
                Logger.Error(ex.Source + $"\n\n" + ex.Message + $"\n" + ex.StackTrace + $"\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// Method to select a salutation in order to validate when registering an account.
        /// </summary>
        private async Task OnSelectSalutation()
        {
            try
            {
                // The cancel text is empty and no destructive button is passed, so the sheet shows
                // only the five salutation choices.
                string action = await DialogService.DisplayActionSheet("Please select any one", "", null, SalutationButtons);
                // An empty result, which the cancel text "" gives, falls back to "Mr.", and the
                // chain below then records Mr as well.
                action = !string.IsNullOrEmpty(action) ? action : SalutationButtons[1];
                // Example: choosing "Ms." sets the text "Ms." and Salutation.Miss; choosing "M/S"
                // sets Salutation.MS. A result matching none of the five strings changes the text
                // but leaves the previous enum value.
                SelectedSalutation = action;
                if (action == SalutationButtons[0])
                {
                    _salutationValue = Salutation.Miss;
                }
                else if (action == SalutationButtons[1])
                {
                    _salutationValue = Salutation.Mr;
                }
                else if (action == SalutationButtons[2])
                {
                    _salutationValue = Salutation.Mrs;
                }
                else if (action == SalutationButtons[3])
                {
                    _salutationValue = Salutation.Dr;
                }
                else if (action == SalutationButtons[4])
                {
                    _salutationValue = Salutation.MS;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + $"\n\n" + e.Message + $"\n" + e.StackTrace + $"\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// Method to sign up with the given information.
        /// </summary>
        private async Task OnSignUp()
        {
            // Set true for the length of the attempt, which turns on validation display in the UI.
            // It is reset at the end once the validation branch finishes.
            IsSignUpTapped = true;
            // Validate all fields
            if (Validate())
            {
                // Every path after this inside the try must reach HideLoading, the catch below
                // included.
                DialogService.ShowLoading("Signing up...");
                try
                {
                    // The email text is sent as the user name, and the enum value, not the display
                    // text, is sent as the salutation.
                    Register contact = new Register
                    {
                        Salutation = _salutationValue,
                        FName = FirstName.Value,
                        LName = LastName.Value,
                        Mob = MobileNumber.Value,
                        UName = Email.Value,
                        Pwd = Password.Value
                    };
                    // A null response is treated as no connectivity, and so is any exception
                    // thrown below.
                    Register response = await _customerService.RegisterCustomer(contact);
                    DialogService.HideLoading();
                    if (response != null)
                    {
                        if (response.status)
                        {
                            // RecId is saved in Settings before navigation, and the whole response
                            // is passed to the OTP view model as its parameter.
                            Settings.RecId = response.RecId;
                            await NavigationService.NavigateToAsync<OTPViewModel>(response);
                        }
                        else
                        {
                            // When the service gives no description, a default
                            // duplicate-registration message is used. Either message is shown in
                            // upper case.
                            if (string.IsNullOrEmpty(response.ErrDesc))
                            {
                                response.ErrDesc = "THE GIVEN MOBILE NUMBER/EMAI ID IS ALREADY REGISTERED!";
                            }
                            await DialogService.DisplayAlert("", $"{response.ErrDesc.ToUpper()}", "Ok");
                        }
                    }
                    else
                    {
                        await DialogService.DisplayAlert("", "NEED INTERNET CONNECTIVITY TO SIGN UP!", "Ok");
                    }
                }
                catch (Exception e)
                {
                    DialogService.HideLoading();
                    Logger.Error(e.Source + $"\n\n" + e.Message + $"\n" + e.StackTrace + $"\n=====================================================\n\n");
                    await DialogService.DisplayAlert("", "NEED INTERNET CONNECTIVITY TO SIGN UP!", "Ok");
                }
            }
            else
            {
                // Whether or not the passwords match, the same mandatory-information alert is
                // shown.
                if (Password.Value != ConfirmPassword.Value)
                {
                    await DialogService.DisplayAlert("", "PLEASE FILL THE MANDATORY INFORMATION!", "OK");
                }
                else
                {
                    await DialogService.DisplayAlert("", "PLEASE FILL THE MANDATORY INFORMATION!", "OK");
                }
            }
            IsSignUpTapped = false;
        }

        /// <summary>
        /// Method to validate all fields while signing up a account.
        /// </summary>
        /// <returns></returns>
        private bool Validate()
        {
            // Each field is validated into its own variable, rather than in one short-circuit
            // chain, so every field refreshes its error state even after an earlier one fails.
            var isFirstNameValid = ValidateFirstName();
            var isLastNameValid = ValidateLastName();
            var isEmailValid = ValidateEmail();
            var isMobileNumberValid = ValidateMobileNumber();
            var isPasswordValid = ValidatePassword();
            ConfirmPasswordValid = ValidateConfirmPassword();
            if (isFirstNameValid && isLastNameValid && isEmailValid && isMobileNumberValid && isPasswordValid && ConfirmPasswordValid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method to validate FirstName to validate uder requirement.
        /// </summary>
        private bool ValidateFirstName()
        {
            return FirstName.Validate();
        }

        /// <summary>
        /// Method to validate LastName to validate uder requirement.
        /// </summary>
        private bool ValidateLastName()
        {
            return LastName.Validate();
        }

        /// <summary>
        /// Method to validate Mobile Number to validate uder requirement.
        /// </summary>
        private bool ValidateMobileNumber()
        {
            return MobileNumber.Validate();
        }

        /// <summary>
        /// Method to validate Email to validate uder requirement.
        /// </summary>
        private bool ValidateEmail()
        {
            return Email.Validate();
        }

        /// <summary>
        /// Method to validate Password to validate uder requirement.
        /// </summary>
        private bool ValidatePassword()
        {
            return Password.Validate();
        }

        /// <summary>
        /// Method to validate Confirm Password to validate uder requirement.
        /// </summary>
        private bool ValidateConfirmPassword()
        {
            // Either value being null fails the check at once and marks the confirm field invalid.
            // An empty string is not null, so it continues to the comparison.
            if (Password.Value == null || ConfirmPassword.Value == null)
            {
                ConfirmPasswordValid = false;
                return false;
            }

            // Uses ValidatableObject's Equals between the two objects. Because of &&,
            // ConfirmPassword's own rules run only when that comparison is true.
            ConfirmPasswordValid = Password.Equals(ConfirmPassword) && ConfirmPassword.Validate();
            return ConfirmPasswordValid;
        }

        /// <summary>
        /// Method for adding validations for every field.
        /// </summary>
        private void AddValidations()
        {
            // First Name
            FirstName.Validations.Add(new Validations.Rules.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "First Name cannot be empty."
            });

            // Last Name
            LastName.Validations.Add(new Validations.Rules.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Last Name cannot be empty."
            });

            // Mobile Number
            MobileNumber.Validations.Add(new Validations.Rules.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Mobile Number cannot be empty."
            });
            // Mobile rules are added in order: not empty, numeric only, then exactly 10
            // characters.
            MobileNumber.Validations.Add(new Validations.Rules.IsNumberRule<string>
            {
                ValidationMessage = "Mobile Number should only contain numeric characters."
            });
            MobileNumber.Validations.Add(new Validations.Rules.IsExactLengthRule<string>(10)
            {
                ValidationMessage = "Mobile number should not start from 0 and should contain 10 characters."
            });

            // Email
            Email.Validations.Add(new Validations.Rules.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Email cannot be empty."
            });
            Email.Validations.Add(new Validations.Rules.IsEmailAddressRule<string>
            {
                ValidationMessage = "Please enter a valid email address."
            });

            // Password
            Password.Validations.Add(new Validations.Rules.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Password cannot be empty."
            });
            // Password gets three rules: not empty, the password-format rule, and letters, numbers
            // and spaces only.
            Password.Validations.Add(new Validations.Rules.IsPasswordRule<string>
            {
                ValidationMessage = "Password should be alphanumeric, with atleast 8 characters, and contain atleast 1 letter and 1 number."
            });
            Password.Validations.Add(new Validations.Rules.IsLettersNumbersAndSpacesRule<string>
            {
                ValidationMessage = "Password cannot contain special characters"
            });

            // Confirm Password
            ConfirmPassword.Validations.Add(new Validations.Rules.IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "You need to confirm your password."
            });
        }

        #endregion
    }
}
