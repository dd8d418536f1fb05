/*
 * Drives a password change confirmed by a one-time code: the user enters the code and a new
 * password twice, and the view model checks them locally before calling the forgot-password
 * service. OnResendOTP stores the code returned by the service in TempOtp, and ValidateEnteredOtp
 * compares the entered code with it to set IsOtpValid. ValidatePassword and
 * ValidateConfirmPassword set IsPasswordsEqual and ConfirmPasswordValid. OnSubmitChangePassword
 * needs both flags, connectivity, all rule checks and a code match before it sends SetNewPassword
 * for Settings.UserName. On success, Settings.UserName is cleared and GO_BACK_LOGIN is broadcast;
 * on a code mismatch or a rule failure, the inputs are cleared.
 */
using Acr.UserDialogs;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Jalvalia.Validations.Rules;
using Jalvalia.Validations;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
#pragma warning disable CS1591
    public class ChangePasswordViewModel : ViewModelBase
    {
        #region ------------ Fields -------------------

        /// <summary>
        /// Injected through the constructor and used both to request new codes and to set the new
        /// password.
        /// </summary>
        private IForgotPasswordService _forgotPasswordService;
    
        /// <summary>
        /// The three inputs are created and given their rules in the constructor, before any
        /// command can run.
        /// </summary>
        private ValidatableObject<string> _password;
        private ValidatableObject<string> _confirmPassword;
        private ValidatableObject<string> _enteredOtp;

        /// <summary>
        /// Supplies ContGuid for code requests; OnResendOTP reads ForgotPasswordOTPData.ContGuid
        /// directly, so this must be assigned before ResendOTPCommand runs.
        /// </summary>
        private ForgotPasswordOTP _forgotPasswordOTPData;
        private string _tempOtp;
        private bool _isOtpValid;
        private bool _isPasswordsEqual;
        #endregion

        #region --------- Public Properties ------------
    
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
                RaisePropertyChanged(() => ValidatePasswordCommand);
                RaisePropertyChanged(() => ValidateConfirmPasswordCommand);
                RaisePropertyChanged(() => Password);
            }
        }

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
                RaisePropertyChanged(() => ValidatePasswordCommand);
                RaisePropertyChanged(() => ValidateConfirmPasswordCommand);
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }

        public ValidatableObject<string> EnteredOtp 
        {
            get => _enteredOtp;
            set
            {
                if (Equals(_enteredOtp, value))
                {
                    return;
                }
                _enteredOtp = value;
                RaisePropertyChanged(() => ValidateEnteredOtpCommand);
                RaisePropertyChanged(() => EnteredOtp);
            }
        }

        public ForgotPasswordOTP ForgotPasswordOTPData
        {
            get => _forgotPasswordOTPData;
            set
            {
                if (Equals(_forgotPasswordOTPData, value))
                {
                    return;
                }
                _forgotPasswordOTPData = value;
                RaisePropertyChanged(() => ForgotPasswordOTPData);
            }
        }

        public string TempOtp
        {
            get => _tempOtp;
            set
            {
                if (string.Equals(_tempOtp, value, StringComparison.Ordinal)) return;
                _tempOtp = value;
                RaisePropertyChanged(() => ValidateEnteredOtpCommand);
                RaisePropertyChanged(() => TempOtp);
            }
        }

        public bool IsOtpValid
        {
            get => _isOtpValid;
            set
            {
                if (_isOtpValid == value) return;
                _isOtpValid = value;
                RaisePropertyChanged(() => IsOtpValid);
            }
        }

        public bool IsPasswordsEqual
        {
            get => _isPasswordsEqual;
            set
            {
                if (_isPasswordsEqual == value) return;
                _isPasswordsEqual = value;
                RaisePropertyChanged(() => IsPasswordsEqual);
            }
        }

        /// <summary>
        /// Starts true through its field initializer. ValidateConfirmPassword sets it false when
        /// either value is null, when the two objects are not Equal, or when the confirm rule
        /// fails.
        /// </summary>
        public bool ConfirmPasswordValid
        {
            get => _confirmPasswordValid;
            set
            {
                if (_confirmPasswordValid == value) return;
                _confirmPasswordValid = value;
                RaisePropertyChanged(() => ValidateConfirmPasswordCommand);
                RaisePropertyChanged(() => ConfirmPasswordValid);
            }
        }

        #endregion

        #region ----------- ICommand Methods ----------------      

        /// <summary>
        /// The validate commands run synchronously and discard their bool result, so their effect
        /// comes only through the flags they set.
        /// </summary>
        public ICommand ValidateEnteredOtpCommand => new Command(() => ValidateEnteredOtp());

        public ICommand ValidatePasswordCommand => new Command(() => ValidatePassword());

        public ICommand ValidateConfirmPasswordCommand => new Command(() => ValidateConfirmPassword());

        public ICommand SubmitCommand => new Command(async () => await OnSubmitChangePassword());

        public ICommand ResendOTPCommand => new Command(async () => await OnResendOTP());

        public ICommand GoBackCommand => new Command(async () => await OnGoBack());

        private async Task OnGoBack()
        {
            // Leaves the page only after the user confirms; answering No keeps the entered values.
            var confirmation = await DialogService.DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");
            if (confirmation)
            {
                await NavigationService.PopAsync();
            }
        }

        private async Task OnResendOTP()
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP!".ToUpper(), "OK");
                return;
            }
            
            DialogService.ShowLoading("Resending OTP...", MaskType.Clear);
            try
            {
                // Two code requests are sent. The Channel 2 request is awaited and its OTP becomes
                // TempOtp. The Channel 1 request is started and discarded, so its result and any
                // exception from it are ignored here.
                var response = await _forgotPasswordService.GetNewOtp(new ForgotPasswordOTP()
                {
                    Channel = 2,
                    ContGuid = ForgotPasswordOTPData.ContGuid,
                });
                _ = _forgotPasswordService.GetNewOtp(new ForgotPasswordOTP()
                {
                    Channel = 1,
                    ContGuid = ForgotPasswordOTPData.ContGuid,
                });
                
                // A null response means no usable code. The loading overlay is hidden on each exit
                // from the try, including the catch.
                if (response != null)
                {
                    TempOtp = response.OTP;
                    DialogService.HideLoading();
                    var toastConfig = new ToastConfig("OTP resent!")
                    {
                        Duration = new TimeSpan(0, 0, 3),
                        Position = ToastPosition.Bottom,
                    };
                    DialogService.Toast(toastConfig);
                    // All three inputs are cleared after a new code arrives, so a password typed
                    // against the previous code must be re-entered.
                    Password.Value = "";
                    ConfirmPassword.Value = "";
                    EnteredOtp.Value = "";
                    return;
                }

                DialogService.HideLoading();
                await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP!".ToUpper(), "Ok");
            }
            catch (Exception ex)
            {
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP!".ToUpper(), "Ok");
            }
        }

        private async Task OnSubmitChangePassword()
        { 
            // IsOtpValid and IsPasswordsEqual hold the state from the last validate command run,
            // so this guard reflects the user's last edit; Validate() below re-checks everything.
            if (!IsOtpValid || !IsPasswordsEqual)
            {
                await DialogService.DisplayAlert("", "Please enter OTP first and then enter new password!".ToUpper(), "OK");
                return;
            }

            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to change password!".ToUpper(), "OK");
                return;
            }

            // Validate() is always evaluated first for its side effects, before the code
            // comparison. For example, a valid password pair with entered code 1234 against
            // TempOtp 1235 falls to the Invalid OTP branch.
            if (Validate() && EnteredOtp.Value == TempOtp)
            {
                DialogService.ShowLoading("", MaskType.Clear);
                try
                {
                    var model = new ChangePassword
                    {
                        Method = "ChangePassword",
                        UName = Settings.UserName, 
                        Pwd = Password.Value
                    };
                    var response = await _forgotPasswordService.SetNewPassword(model);
                    // Success needs a non-null response with status true; anything else is shown
                    // as a connectivity message, and the inputs are kept.
                    if (response != null && response.status)
                    {
                        await DialogService.DisplayAlert("", "Password successfully changed!".ToUpper(), "Ok");
                        // Clears the stored user name, then broadcasts GO_BACK_LOGIN to whichever
                        // page subscribes.
                        Settings.UserName = "";
                        MessagingCenter.Send<object>(this, "GO_BACK_LOGIN");
                    }
                    else
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to submit the password!".ToUpper(), "Ok");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the service are only logged; the overlay is still hidden by
                    // the HideLoading call after the branches.
                    Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                }
            }
            else if(EnteredOtp.Value != TempOtp)
            {
                await DialogService.DisplayAlert("", "Invalid OTP!".ToUpper(), "Ok");
                Password.Value = "";
                ConfirmPassword.Value = "";
                EnteredOtp.Value = "";
            }
            else
            {
                // Reached when the code matches but a password rule failed; only the password
                // fields are cleared, so the code stays entered.
                Password.Value = "";
                ConfirmPassword.Value = "";
                await DialogService.DisplayAlert("", "Passwords cannot be empty and should be alphanumeric, with at least 8 characters and at max 12 characters, and contain at least 1 letter and 1 number!".ToUpper(), "OK");
            }

            // Hides the overlay shown in the first branch; the other two branches showed none, and
            // the early returns never reach this line.
            DialogService.HideLoading();
        }

        #endregion

        #region ------------- Constructor ------------------

        public ChangePasswordViewModel(IForgotPasswordService forgotPasswordService)
        {        
            // The inputs must exist before AddValidations attaches rules to them.
            Password = new ValidatableObject<string>();
            ConfirmPassword = new ValidatableObject<string>();
            EnteredOtp = new ValidatableObject<string>();

            AddValidations();
            _forgotPasswordService = forgotPasswordService;
        }

        #endregion

        #region ------------- Helper Methods ---------------
    
        private bool ValidatePassword()
        {
            // Password equality is recomputed from either field's command, so typing in either box
            // updates IsPasswordsEqual.
            IsPasswordsEqual = CheckPasswordValidity();
            return Password.Validate();
        }

        private bool _confirmPasswordValid = true;

        private bool ValidateConfirmPassword()
        {
            IsPasswordsEqual = CheckPasswordValidity();

            // A null in either value makes the confirm check fail without consulting the rules.
            if(Password.Value == null || ConfirmPassword.Value == null)
            {
                ConfirmPasswordValid = false;
                return false;
            }

            // Valid only when the two objects are Equal and the confirm field's not-empty rule
            // passes; because && stops early, Validate is not called when Equals is false.
            ConfirmPasswordValid = Password.Equals(ConfirmPassword) && ConfirmPassword.Validate();
            return ConfirmPasswordValid;
        }

        private bool ValidateEnteredOtp()
        {
            IsOtpValid = EnteredOtp.Value == TempOtp;
            // Broadcasts the entered code's length on CHECK_OTP_VALIDITY so a listener can react
            // as digits are typed; EnteredOtp.Value must be non-null here because its Length is
            // read.
            MessagingCenter.Send<object, int>(this, "CHECK_OTP_VALIDITY", EnteredOtp.Value.Length);
            return EnteredOtp.Validate();
        }

        private bool CheckPasswordValidity()
        {
            // True only when both values are non-empty and the two objects are Equal; for example,
            // two empty values give false even though they match.
            return !string.IsNullOrEmpty(Password.Value) && !string.IsNullOrEmpty(ConfirmPassword.Value) && Password.Equals(ConfirmPassword);
        }

        private bool Validate()
        {
            // All three validations run even if an earlier one fails, because each result is
            // stored before they are combined, so every flag is refreshed.
            var validPassword = ValidatePassword();
            ConfirmPasswordValid = ValidateConfirmPassword();
            var validEnteredOtp = ValidateEnteredOtp();
            return validPassword && ConfirmPasswordValid && validEnteredOtp;
        }

        /// <summary>
        /// The password gets three rules: not empty, the password pattern rule, and letters,
        /// numbers and spaces only. The code and the confirm field each need only to be non-empty,
        /// and matching is checked separately in ValidateConfirmPassword.
        /// </summary>
        private void AddValidations()
        {
            Password.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Password cannot be empty."
            });

            Password.Validations.Add(new IsPasswordRule<string>
            {
                ValidationMessage = "Passwords cannot be empty and should be alphanumeric, with at least 8 characters and at max 12 characters, and contain at least 1 letter and 1 number!"
            });

            Password.Validations.Add(new IsLettersNumbersAndSpacesRule<string>()
            {
                ValidationMessage = "Password cannot contain special characters"
            });

            EnteredOtp.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "OTP cannot be empty."
            });

            ConfirmPassword.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Passwords do not match."
            });
        }
        #endregion
    }
}
