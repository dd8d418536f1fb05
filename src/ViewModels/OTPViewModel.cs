/*
 * Drives the OTP page, choosing what to do from the type of
 * NavigationService.PreviousPageViewModel: forgot password, login or sign-up. The expected code is
 * held in TempOtp and the typed code in EnteredPin, and the two are compared exactly. Callers must
 * fill TempOtp and, depending on the previous page, LoginData or SignUpData, because the handlers
 * dereference them. A match opens the change-password page, saves the login details to settings,
 * or confirms the sign-up with the service. Resending asks the service for a fresh code and
 * replaces TempOtp. Both network handlers stop with an alert when offline.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;
using Settings = Jalvalia.Helpers.Settings;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// OTPViewModel
    /// </summary>
    public class OTPViewModel : ViewModelBase
    {
        #region Fields and Properties

        /// <summary>
        /// Injected through the constructor; used to resend codes and to validate a sign-up.
        /// </summary>
        private ICustomerService _customerService;

        /// <summary>
        /// Text typed by the user; compared against TempOtp with ==, which for strings is an
        /// ordinal, case-sensitive comparison.
        /// </summary>
        private string _enteredPin;

        /// <summary>
        /// EnteredPin
        /// </summary>
        public string EnteredPin
        {
            get
            {
                return _enteredPin;
            }
            set
            {
                // Ordinal equality skips the change event when the same text is set again; two
                // nulls also count as equal.
                if (string.Equals(_enteredPin ,value, StringComparison.Ordinal)) return;
                _enteredPin = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// TempOTP
        /// </summary>
        private string _tempOtp;

        /// <summary>
        /// Expected code; overwritten with the OTP returned by the service whenever a resend
        /// succeeds.
        /// </summary>
        public string TempOtp
        {
            get
            {
                return _tempOtp;
            }
            set
            {
                if (string.Equals(_tempOtp ,value, StringComparison.Ordinal)) return;
                _tempOtp = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// EnterText
        /// </summary>
        private string _enterText;

        /// <summary>
        /// Prompt text for the page, filled only by SetEnterTextCommand.
        /// </summary>
        public string EnterText
        {
            get
            {
                return _enterText;
            }
            set
            {
                if (string.Equals(_enterText ,value, StringComparison.Ordinal)) return;
                _enterText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// LoginData
        /// </summary>
        private Login _loginData;

        /// <summary>
        /// Login details from the previous page: UName is reused for resending, and the other
        /// fields are copied into settings after a matching code.
        /// </summary>
        public Login LoginData
        {
            get
            {
                return _loginData;
            }
            set
            {
                if (Equals(_loginData, value)) return;
                _loginData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// SignUpData
        /// </summary>
        private Register _signUpData;

        /// <summary>
        /// Registration details: a resend submits them to RegisterCustomer again, and RecId
        /// identifies the sign-up during validation.
        /// </summary>
        public Register SignUpData
        {
            get
            {
                return _signUpData;
            }
            set
            {
                if (Equals(_signUpData, value)) return;
                _signUpData = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        public ICommand OnEnterOTPCommand => new Command(async () => await OnEnterOTP());

        public ICommand SetEnterTextCommand => new Command(OnSetEnterText);

        public ICommand ResendOTPCommand => new Command(async () => await OnResendOTP());

        #endregion

        #region Helper Methods

        /// <summary>
        /// OnSetEnterText
        /// </summary>
        private void OnSetEnterText()
        {
            // The prompt is set on command rather than in the constructor, so it stays null until
            // the view executes SetEnterTextCommand.
            EnterText = "Enter the OTP sent to you:";
        }

        #endregion

        /// <summary>
        /// OTPViewModel
        /// </summary>
        /// <param name="customerService"></param>
        public OTPViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
        }

        /// <summary>
        /// OnResendOTP
        /// </summary>
        /// <returns></returns>
        private async Task OnResendOTP()
        {
            // Connectivity is checked before the mask is shown, so an offline tap only produces
            // the alert.
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP!".ToUpper(), "OK");
                return;
            }

            // The request that is repeated depends on the previous page; for any other page type,
            // such as forgot password, the method returns without doing anything.
            if (NavigationService.PreviousPageViewModel is LoginViewModel)
            {
                DialogService.ShowLoading("Resending OTP...", MaskType.Clear);
                try
                {
                    // A login resend calls ValidateCustomerOTP with the stored user name and takes
                    // the new code from the returned Login.
                    var login = await _customerService.ValidateCustomerOTP(LoginData.UName);
                    if (login != null)
                    {
                        TempOtp = login.OTP;
                        // There is no shared exit, so each branch and the catch hide the mask
                        // themselves before any toast or alert.
                        DialogService.HideLoading();
                        var toastConfig = new ToastConfig("OTP resent!")
                        {
                            Duration = TimeSpan.FromSeconds(3),
                            Position = ToastPosition.Bottom
                        };
                        DialogService.Toast(toastConfig);
                        // Clears the old entry so the user starts typing the new code.
                        EnteredPin = "";
                    }
                    else
                    {
                        DialogService.HideLoading();
                        // A null result gets the same connectivity message as an exception.
                        await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP.".ToUpper(), "OK");
                    }
                }
                catch (Exception ex)
                {
                    DialogService.HideLoading();
                    Logger.Error($"{ex.Source}" +
                                 "\n\n" +
                                 $"{ex.Message}" +
                                 "\n" +
                                 $"{ex.StackTrace}" +
                                 "\n=====================================================\n\n");
                    await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP.".ToUpper(), "OK");
                }
            }
            else if (NavigationService.PreviousPageViewModel is SignUpViewModel)
            {
                DialogService.ShowLoading("Resending OTP...", MaskType.Clear);
                try
                {
                    // A sign-up resend re-submits the whole registration and takes the new code
                    // from the returned Register.
                    var register = await _customerService.RegisterCustomer(SignUpData);
                    if (register != null)
                    {
                        TempOtp = register.OTP;
                        DialogService.HideLoading();
                        var toastConfig = new ToastConfig("OTP resent!")
                        {
                            Duration = TimeSpan.FromSeconds(3),
                            Position = ToastPosition.Bottom
                        };
                        DialogService.Toast(toastConfig);
                        EnteredPin = "";
                    }
                    else
                    {
                        DialogService.HideLoading();
                        await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP.".ToUpper(), "OK");
                    }
                }
                catch (Exception ex)
                {
                    DialogService.HideLoading();
                    Logger.Error($"{ex.Source}" +
                                 "\n\n" +
                                 $"{ex.Message}" +
                                 "\n" +
                                 $"{ex.StackTrace}" +
                                 "\n=====================================================\n\n");
                    await DialogService.DisplayAlert("", "Need internet connectivity to resend OTP.".ToUpper(), "OK");
                }
            }
        }

        /// <summary>
        /// OnEnterOTP
        /// </summary>
        /// <returns></returns>
        private async Task OnEnterOTP()
        {
            // The check applies to all three paths, although only the sign-up path calls the
            // service.
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to verify OTP!".ToUpper(), "OK");
                return;
            }

            DialogService.ShowLoading("", MaskType.Clear);
            try
            {
                // Every success branch first requires EnteredPin == TempOtp. A mismatch, or a
                // match after an unrecognised previous page, falls through to the invalid-OTP
                // alert.
                if (EnteredPin == TempOtp && NavigationService.PreviousPageViewModel is ForgotPasswordViewModel)
                {
                    EnteredPin = "";
                    await NavigationService.NavigateToAsync<ChangePasswordViewModel>();
                    // The change-password page is pushed first, and only then is one back-stack
                    // entry removed.
                    await NavigationService.RemoveLastFromBackStackAsync();
                }
                else if (EnteredPin == TempOtp && NavigationService.PreviousPageViewModel is LoginViewModel)
                {
                    EnteredPin = "";
                    // After login, the credentials and profile fields are persisted to settings
                    // before navigation is reinitialised.
                    Settings.UserName = LoginData.UName;
                    Settings.Password = LoginData.Pwd;
                    Settings.CustomerId = LoginData.ContGuid;
                    Settings.FirstName = LoginData.FirstName;
                    Settings.LastName = LoginData.LastName;
                    Settings.MobileNumber = LoginData.MobileNumber;
                    Settings.PinCode = LoginData.PinCode;
                    await NavigationService.InitializeAsync();
                }
                else if (EnteredPin == TempOtp && NavigationService.PreviousPageViewModel is SignUpViewModel)
                {
                    // Only the sign-up record id is sent; the code itself was already compared
                    // locally against TempOtp.
                    var otpValidation = new OTPValidation() { RecId = SignUpData.RecId };
                    try
                    {
                        var otpValidationResult = await _customerService.ValidateSignUpOtp(otpValidation);

                        EnteredPin = "";

                        // Success needs a non-null result, Status true and a non-empty ContId;
                        // anything else gets the retry alert.
                        if (otpValidationResult != null && otpValidationResult.Status && !string.IsNullOrEmpty(otpValidationResult.ContId))
                        {
                            var message = $"Congratulations! Dear {SignUpData.FName}, You are now registered as a Consumer!";
                            await DialogService.DisplayAlert("", message.ToUpper(), "OK");
                            // After opening the login page, two back-stack entries are removed,
                            // one more than on the forgot-password path.
                            await NavigationService.NavigateToAsync<LoginViewModel>();
                            await NavigationService.RemoveLastFromBackStackAsync();
                            await NavigationService.RemoveLastFromBackStackAsync();
                        }
                        else
                        {
                            await DialogService.DisplayAlert("", "Your mobile no. could not be validated! Please try again.".ToUpper(), "OK");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A service failure here is shown to the user but not logged. EnteredPin
                        // keeps its value because the clearing line is never reached.
                        await DialogService.DisplayAlert("", "Your mobile no. could not be validated! Please try again.".ToUpper(), "OK");
                    }
                }
                else
                {
                    await DialogService.DisplayAlert("", "Invalid OTP!".ToUpper(), "OK");
                    EnteredPin = "";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from navigation or settings on the other branches are logged and
                // swallowed.
                Logger.Error($"{ex.Source}" +
                             "\n\n" +
                             $"{ex.Message}" +
                             "\n" +
                             $"{ex.StackTrace}" +
                             "\n=====================================================\n\n");
            }
            // Reached after every outcome except the offline early return, hiding the mask shown
            // at the start.
            DialogService.HideLoading();
        }
    }
}
