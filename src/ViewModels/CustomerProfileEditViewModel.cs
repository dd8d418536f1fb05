/*
 * Backs a customer profile edit form. Text fields are wrapped in validatable objects, the two
 * dates each have a display string, and the salutation is picked from an action sheet. The
 * constructor creates the fields and attaches their rules. OnSubmit checks connectivity, runs
 * Validate, maps the fields into a CustomerProfileUpdate and sends it through the customer
 * service. On success it writes the returned names back to Settings and the form, fills
 * UpdatedProfile and sends a "GO_BACK_PROFILE" message. _salutationValue is shared state:
 * GetSalutation or OnSelectSalutation set it, and OnSubmit reads it, while a default DateTime in
 * either date field means "no date".
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Jalvalia.Enums;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Jalvalia.Validations.Rules;
using Jalvalia.Validations;
using Salutation = Jalvalia.Enums.Salutation;

namespace Jalvalia.ViewModels
{
    public class CustomerProfileEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned once in the constructor and used only by OnSubmit to send the update.
        /// </summary>
        private ICustomerService _customerService;
        /// <summary>
        /// Enum value sent on submit; it keeps the enum's default until GetSalutation or
        /// OnSelectSalutation records a choice.
        /// </summary>
        private Salutation _salutationValue;
        private string selectedDateOfBirth;
        /// <summary>
        /// Display text for the birth date, holding either a "MMM dd, yyyy" date or the placeholder
        /// set by OnClearDob; it is kept in step with DateOfBirth by those methods, not by the
        /// DateOfBirth setter.
        /// </summary>
        public string SelectedDateOfBirth
        {
            get => selectedDateOfBirth;
            set
            {
                if (string.Equals(selectedDateOfBirth, value, StringComparison.Ordinal))
                    return;

                selectedDateOfBirth = value;
                OnPropertyChanged(nameof(SelectedDateOfBirth));
            }
        }

        private string selectedDateOfAnniversary;
        /// <summary>
        /// Display text for the anniversary, kept in step with DateOfAnniversary only by
        /// OnDoaPromptTapped and OnClearDoa.
        /// </summary>
        public string SelectedDateOfAnniversary
        {
            get => selectedDateOfAnniversary;
            set
            {
                if (string.Equals(selectedDateOfAnniversary, value, StringComparison.Ordinal))
                    return;

                selectedDateOfAnniversary = value;
                OnPropertyChanged(nameof(SelectedDateOfAnniversary));
            }
        }

        private bool isEmailEnabled;
        public bool IsEmailEnabled
        {
            get => isEmailEnabled;
            set
            {
                if (isEmailEnabled == value)
                    return;

                isEmailEnabled = value;
                OnPropertyChanged(nameof(IsEmailEnabled));
            }
        }

        private string selectedSalutation;
        /// <summary>
        /// Label shown for the salutation; OnSelectSalutation sets it, while GetSalutation only
        /// returns a label and leaves this property untouched.
        /// </summary>
        public string SelectedSalutation
        {
            get => selectedSalutation;
            set
            {
                if (string.Equals(selectedSalutation, value, StringComparison.Ordinal))
                    return;

                selectedSalutation = value;
                OnPropertyChanged(nameof(SelectedSalutation));
            }
        }
        /// <summary>
        /// Expression-bodied, so every read builds a new Command.
        /// </summary>
        public ICommand SelectSalutationCommand =>
            new Command(async () => await OnSelectSalutation());

        /// <summary>
        /// Index order is a contract: GetSalutation and OnSelectSalutation both map enum members to
        /// these positions (0 Miss, 1 Mr, 2 Mrs, 3 Dr, 4 MS), so reordering would mismatch labels
        /// and values.
        /// </summary>
        private string[] SalutationButtons = { "Ms.", "Mr.", "Mrs.", "Dr.", "M/S" };

       #region "Validations"
        private ValidatableObject<string> firstName;
        public ValidatableObject<string> FirstName
        {
            get => firstName;
            set
            {
                // Replacing the object also raises a change for ValidateFirstNameCommand, so a
                // binding re-reads that property and gets a fresh command.
                if (Equals(firstName, value))
                    return;

                firstName = value;
                OnPropertyChanged(nameof(ValidateFirstNameCommand));
                OnPropertyChanged(nameof(FirstName));
            }
        }

        private ValidatableObject<string> lastName;

        public ValidatableObject<string> LastName
        {
            get => lastName;
            set
            {
                if (Equals(lastName, value))
                    return;

                lastName = value;
                OnPropertyChanged(nameof(ValidateLastNameCommand));
                OnPropertyChanged(nameof(LastName));
            }
        }

        private ValidatableObject<string> mobileNumber;
        public ValidatableObject<string> MobileNumber
        {
            get => mobileNumber;
            set
            {
                if (Equals(mobileNumber, value))
                    return;

                mobileNumber = value;
                OnPropertyChanged(nameof(ValidateMobileNumberCommand));
                OnPropertyChanged(nameof(MobileNumber));
            }
        }

        private ValidatableObject<string> email;
        public ValidatableObject<string> Email
        {
            get => email;
            set
            {
                if (Equals(email, value))
                    return;

                email = value;
                OnPropertyChanged(nameof(ValidateEmailCommand));
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// A value equal to default(DateTime), i.e. DateTime.MinValue, means unset; OnSubmit then
        /// sends a null Dob.
        /// </summary>
        private DateTime dateOfBirth;
        public DateTime DateOfBirth
        {
            get => dateOfBirth;
            set
            {
                if (DateTime.Equals(dateOfBirth, value))
                    return;

                dateOfBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
            }
        }

        private DateTime dateOfAnniversary;
        public DateTime DateOfAnniversary
        {
            get => dateOfAnniversary;
            set
            {
                if (DateTime.Equals(dateOfAnniversary, value))
                    return;

                dateOfAnniversary = value;
                OnPropertyChanged(nameof(DateOfAnniversary));
            }
        }

        private CustomerProfile updatedProfile;
        /// <summary>
        /// Filled only after a successful submit, just before the "GO_BACK_PROFILE" message is
        /// sent.
        /// </summary>
        public CustomerProfile UpdatedProfile
        {
            get => updatedProfile;
            set
            {
                if (Equals(updatedProfile, value))
                    return;

                updatedProfile = value;
                OnPropertyChanged(nameof(UpdatedProfile));
            }
        }

        /// <summary>
        /// Optional field: it has no not-empty rule, and empty values skip validation entirely.
        /// </summary>
        private ValidatableObject<string> alternateMob;

        public ValidatableObject<string> AlternateMob
        {
            get => alternateMob;
            set
            {
                if (Equals(alternateMob, value))
                    return;

                alternateMob = value;
                OnPropertyChanged(nameof(ValidateAlternateMobileNumberCommand));
                OnPropertyChanged(nameof(AlternateMob));
            }
        }
        #endregion
        #region "Commands"
        /// <summary>
        /// Each getter returns a new Command wrapping the matching private handler; the async ones
        /// are fire-and-forget from the command's point of view.
        /// </summary>
        public ICommand OnDateOfBirthPrompt => new Command(async () => await OnDobPromptTapped());
        public ICommand OnDateOfAnniversaryPrompt => new Command(async () => await OnDoaPromptTapped());
        public ICommand ValidateFirstNameCommand => new Command(() => ValidateFirstName());
        public ICommand ValidateLastNameCommand => new Command(() => ValidateLastName());
        public ICommand ValidateMobileNumberCommand => new Command(() => ValidateMobileNumber());
        public ICommand ValidateEmailCommand => new Command(() => ValidateEmail());
        public ICommand ValidateAlternateMobileNumberCommand => new Command(() => ValidateAlternateMobileNumber());
        public ICommand SubmitCommand => new Command(async () => await OnSubmit());
        public ICommand GoBackCommand => new Command(async () => await OnGoBack());
        public ICommand ClearDateOfBirth => new Command(() => OnClearDob());
        public ICommand ClearDateOfAnniversary => new Command(() => OnClearDoa());

        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotifications());
        #endregion
        #region "Private methods"

        /// <summary>
        /// With no internet it only alerts; otherwise it asks for exit confirmation and navigates
        /// only on "Yes", without saving any edits. Any exception is logged and swallowed.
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
                var userConfirm = await DialogService.DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");
                if(userConfirm)
                    await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        private void OnClearDoa()
        {
            // new DateTime() equals DateTime.MinValue, which OnSubmit turns into a null Doa.
            DateOfAnniversary = new DateTime();
            SelectedDateOfAnniversary = "Select Date of Anniversary";
        }
        private void OnClearDob()
        {
            DateOfBirth = new DateTime();
            SelectedDateOfBirth = "Select Date of Birth";
        }

        /// <summary>
        /// Pops the page only when the user confirms; unsaved edits are dropped.
        /// </summary>
        private async Task OnGoBack()
        {
            var userConfirm = await DialogService.DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");
            if (userConfirm)
            {
              await  NavigationService.PopAsync();
            } 
        }

        #endregion
        #region "Constructor"
        public CustomerProfileEditViewModel(ICustomerService customerService)
        {
            _customerService = customerService;

            // The fields must exist before AddValidations adds rules to their Validations lists,
            // so this order is required.
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            MobileNumber = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();
            AlternateMob = new ValidatableObject<string>();
            AddValidations();
        }
        #endregion
        /// <summary>
        /// Maps an enum value to its label and, as a side effect, records it in _salutationValue.
        /// For example, Salutation.Dr returns SalutationButtons[3], "Dr.", and Salutation.Miss
        /// returns "Ms.". Any unlisted value falls back to Mr and "Mr.".
        /// </summary>
        public string GetSalutation(Salutation salutation)
        {
            switch (salutation)
            {
                case Salutation.Mr:
                    _salutationValue = salutation;
                    return SalutationButtons[1];
                case Salutation.Miss:
                    _salutationValue = salutation;
                    return SalutationButtons[0];
                case Salutation.Mrs:
                    _salutationValue = salutation;
                    return SalutationButtons[2];
                case Salutation.Dr:
                    _salutationValue = salutation;
                    return SalutationButtons[3];
                case Salutation.MS:
                    _salutationValue = salutation;
                    return SalutationButtons[4];
                default:
                    _salutationValue = Salutation.Mr;
                    return SalutationButtons[1];
            }
        }
        private async Task OnSelectSalutation()
        {
            try
            {
                var buttons = SalutationButtons;
                // The cancel label is the empty string and there is no destructive button; every
                // listed label is offered.
                var selectedSalutation = await DialogService.DisplayActionSheet("Please select any one", "", null, buttons);
                // Any answer other than the empty cancel label is shown as picked; a cancel, empty
                // or null, falls back to "Mr.", which the branches below then record.
                selectedSalutation = !string.IsNullOrEmpty(selectedSalutation) ? selectedSalutation : buttons[1];
                SelectedSalutation = selectedSalutation;
                // Each label maps back to the enum member at the same index GetSalutation uses,
                // e.g. "Ms." gives Salutation.Miss.
                if (selectedSalutation == buttons[0])
                {
                    _salutationValue = Salutation.Miss;
                    return;
                }
                if (selectedSalutation == buttons[1])
                {
                    _salutationValue = Salutation.Mr;
                    return;
                }
                if (selectedSalutation == buttons[2])
                {
                    _salutationValue = Salutation.Mrs;
                    return;
                }
                if (selectedSalutation == buttons[3])
                {
                    _salutationValue = Salutation.Dr;
                    return;
                }
                if (selectedSalutation == buttons[4])
                {
                    _salutationValue = Salutation.MS;
                    return;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        private async Task OnDoaPromptTapped()
        {
            try
            {
                // Capping at today stops future dates from being picked; a cancelled prompt (Ok
                // false) leaves the previous date and label in place.
                var config = new DatePromptConfig
                {
                    MaximumDate = DateTime.Now.Date
                };
                var result = await DialogService.DatePrompt(config);
                if (result.Ok)
                {
                    DateOfAnniversary = result.SelectedDate;
                    // Formatting uses the current culture, so an English device shows e.g. "Mar
                    // 05, 1990".
                    SelectedDateOfAnniversary = DateOfAnniversary.ToString("MMM dd, yyyy");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        private async Task OnDobPromptTapped()
        {
            try
            {
                // Same flow as OnDoaPromptTapped, writing DateOfBirth and its label instead.
                var config = new DatePromptConfig
                {
                    MaximumDate = DateTime.Now.Date
                };
                var result = await DialogService.DatePrompt(config);
                if (result.Ok)
                {
                    DateOfBirth = result.SelectedDate;
                    SelectedDateOfBirth = DateOfBirth.ToString("MMM dd, yyyy");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        /// <summary>
        /// Order: connectivity check, then validation, then the service call. An invalid form never
        /// shows the loading indicator and lists the failing fields instead.
        /// </summary>
        private async Task OnSubmit()
        {
            if(CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to submit profile data!".ToUpper(), "Ok");
                return;
            }
            if (Validate())
            {
                DialogService.ShowLoading("");

                // Names and email are upper-cased, and a null stays null through ?.; an empty
                // alternate number is sent as "". Dates are truncated with .Date and written with
                // the invariant culture, e.g. 5 March 1990 becomes "05/03/1990 00:00:00", while
                // MinValue becomes null.
                var model = new CustomerProfileUpdate
                {
                    Method = "ProfileUpdate",
                    ContactGuId = Settings.CustomerId,
                    FName = FirstName.Value?.ToUpper(),
                    LName = LastName.Value?.ToUpper(),
                    UName = Email.Value?.ToUpper(),
                    AlternateMob = (string.IsNullOrEmpty(AlternateMob.Value)) ? "" : AlternateMob.Value,
                    Doa = (DateOfAnniversary != DateTime.MinValue)
                        ? DateOfAnniversary.Date.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)
                        : null,
                    Dob = (DateOfBirth != DateTime.MinValue)
                        ? DateOfBirth.Date.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture)
                        : null,
                    Pwd = Settings.Password,
                    Mob = MobileNumber.Value,
                    Salutation = _salutationValue
                };
                // A null result is reported as a connectivity problem, and a false status as
                // rejected details; both leave the form as it was.
                var res = await _customerService.UpdateCustomerProfile(model);
                if (res != null && res.status)
                {
                    await DialogService.DisplayAlert("","Your profile has been updated.".ToUpper(),"OK");
                    // The server's returned names overwrite Settings and the fields, so
                    // UpdatedProfile carries the server's spelling, while the other fields keep
                    // their local, non-upper-cased values.
                    Settings.FirstName = res.FName;
                    Settings.LastName = res.LName;
                    FirstName.Value = res.FName;
                    LastName.Value = res.LName;
                    UpdatedProfile = new CustomerProfile
                    {
                        Salutation = _salutationValue,
                        FName = FirstName.Value,
                        LName = LastName.Value,
                        UName = Email.Value,
                        Mob = MobileNumber.Value,
                        AlternateMob = AlternateMob.Value,
                        Doa = DateOfAnniversary,
                        Dob = DateOfBirth
                    };
                    // Sent after UpdatedProfile is set, so any subscriber reading it from the
                    // sender sees the new profile.
                    MessagingCenter.Send<object>(this, "GO_BACK_PROFILE");
                }
                else if (res != null && !res.status)
                    await DialogService.DisplayAlert("", "Profile could not be updated with given details.".ToUpper(), "OK");
                else
                    await DialogService.DisplayAlert("", "Need internet connectivity to submit profile details.".ToUpper(), "OK");
                // Reached after all three result branches, closing the indicator opened above.
                DialogService.HideLoading();
            }
            else
            {
                // Builds the list from each failing field's first rule message. AddValidations
                // gives every rule of a field the same message, so index 0 names the field
                // whichever rule failed. For example, a blank first name and bad email give "First
                // name, Email, ". LastName is absent because Validate does not check it.
                var mandatoryMessage = "";
                mandatoryMessage += FirstName.IsValid ? "" : FirstName.Validations[0].ValidationMessage + ", ";
                mandatoryMessage += Email.IsValid ? "" : Email.Validations[0].ValidationMessage + ", ";
                mandatoryMessage += MobileNumber.IsValid ? "" : MobileNumber.Validations[0].ValidationMessage + ", ";
                // The alternate number counts only when non-empty, which matches
                // ValidateAlternateMobileNumber, and it is re-validated here to pick its message.
                if (!string.IsNullOrEmpty(AlternateMob.Value))
                {
                    if (!AlternateMob.Validate())
                        mandatoryMessage += AlternateMob.Validations[0].ValidationMessage + ". ";
                }
                await DialogService.DisplayAlert("Error!", $"Please enter valid data into the following fields: \n\n{mandatoryMessage}".ToUpper(), "OK");
            }
        }
        /// <summary>
        /// Uses non-short-circuit &amp; so every field's Validate runs and refreshes its state even
        /// after an earlier failure; with &amp;&amp; later fields would keep stale results.
        /// LastName is not checked, so a blank last name does not block submit.
        /// </summary>
        bool Validate()
        {
            var isFirstNameValid = ValidateFirstName();
            var isMobileNumberValid = ValidateMobileNumber();
            var isEmailValid = ValidateEmail();
            var isAlternateMobValid = ValidateAlternateMobileNumber();
            return isFirstNameValid & isMobileNumberValid & isEmailValid & isAlternateMobValid;
        }
        bool ValidateFirstName()
        {
            return FirstName.Validate();
        }
        bool ValidateLastName()
        {
            return LastName.Validate();
        }
        bool ValidateMobileNumber()
        {
            return MobileNumber.Validate();
        }
        bool ValidateEmail()
        {
            return Email.Validate();
        }
        /// <summary>
        /// Empty or null counts as valid, so the number and length rules apply only when something
        /// was typed.
        /// </summary>
        bool ValidateAlternateMobileNumber()
        {
            if (string.IsNullOrEmpty(AlternateMob.Value))
                return true;
            return AlternateMob.Validate();
        }
        /// <summary>
        /// Called once from the constructor; calling it again would add duplicate rules. Mobile
        /// number must be non-empty, numeric and exactly 10 characters, and the alternate number
        /// has the last two rules without the non-empty one.
        /// </summary>
        void AddValidations()
        {
            FirstName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "First name"
            });
            LastName.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Last name"
            });
            MobileNumber.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Mobile number"
            });
            MobileNumber.Validations.Add(new IsNumberRule<string>
            {
                ValidationMessage = "Mobile number"
            });
            MobileNumber.Validations.Add(new IsExactLengthRule<string>(10)
            {
                ValidationMessage = "Mobile number"
            });
            AlternateMob.Validations.Add(new IsNumberRule<string>
            {
                ValidationMessage = "Alternate mobile number"
            });
            AlternateMob.Validations.Add(new IsExactLengthRule<string>(10)
            {
                ValidationMessage = "Alternate mobile number"
            });
            // Email needs both a value and a valid address format, and both rules report "Email".
            Email.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Email"
            });
            Email.Validations.Add(new IsEmailAddressRule<string>()
            {
                ValidationMessage = "Email"
            });
        }
    }
}
