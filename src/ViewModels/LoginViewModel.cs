/*
 * Validates the user name and password fields, checks the connection, then calls the customer or
 * forgot-password service, in one of three flows chosen by command. A successful password sign-in
 * copies the customer's details into Settings and restarts navigation. The code flow hands the
 * reply to the code page. The reset flow hands the customer GUID to ForgotPasswordViewModel. Each
 * flow hides the loading indicator before showing a reply, and on an exception only logs it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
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
    /// Sign-in by password or by a one-time code, with the way to a new password. The user name is
    /// the mobile number or the e-mail address.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        ICustomerService _customerService;
        IForgotPasswordService _forgotPasswordService;

        public LoginViewModel(ICustomerService customerService, IForgotPasswordService forgotPasswordService)
        {
            _customerService = customerService;
            _forgotPasswordService = forgotPasswordService;

            // Both fields carry only the empty check: no e-mail or digit format is checked,
            // because the user name may be either a mobile number or an e-mail address.
            UserName = new ValidatableObject<string>();
            Password = new ValidatableObject<string>();
            UserName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Mobile number or email cannot be empty." });
            Password.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Password cannot be empty." });
        }

        public ValidatableObject<string> UserName { get; }
        public ValidatableObject<string> Password { get; }

        #region COMMANDS

        public ICommand LoginCommand => new Command(async () => await OnLogin());
        public ICommand LoginWithOtpCommand => new Command(async () => await OnLoginWithOtp());
        public ICommand ForgotPasswordCommand => new Command(async () => await OnForgotPassword());

        #endregion

        async Task OnLogin()
        {
            // The non-short-circuit | runs both Validate calls, so the password is validated even
            // when the user name fails.
            if (!UserName.Validate() | !Password.Validate())
            {
                await DialogService.DisplayAlert("", "PLEASE FILL THE MANDATORY INFORMATION!", "OK");
                return;
            }
            // Field checks come before the connection check, so an empty form is reported even
            // when offline.
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to login!".ToUpper(), "OK");
                return;
            }

            DialogService.ShowLoading("Signing in...");
            try
            {
                // Only the user name is trimmed; the password is sent exactly as typed, spaces
                // included.
                var login = await _customerService.ValidateCustomer(UserName.Value.Trim(), Password.Value);
                DialogService.HideLoading();
                // A null reply gets the same alert as the offline check.
                if (login == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to login!".ToUpper(), "OK");
                }
                else if (!login.status)
                {
                    await DialogService.DisplayAlert("", "Invalid mobile number/email or password!".ToUpper(), "OK");
                }
                else
                {
                    // Stored as the one-time-code sign-in stores them (OTPViewModel).
                    Settings.UserName = login.UName;
                    // The stored password comes from the reply's Pwd, not from the field.
                    Settings.Password = login.Pwd;
                    Settings.CustomerId = login.ContGuid;
                    Settings.FirstName = login.FirstName;
                    Settings.LastName = login.LastName;
                    Settings.MobileNumber = login.MobileNumber;
                    Settings.PinCode = login.PinCode;
                    // Called only after every Settings value above is written, so whatever it
                    // opens sees the signed-in customer.
                    await NavigationService.InitializeAsync();
                }
            }
            catch (Exception ex)
            {
                // Needed here because an exception from ValidateCustomer skips the HideLoading
                // after it.
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// The code page must sit right on top of this one: OTPViewModel checks the page below it.
        /// </summary>
        async Task OnLoginWithOtp()
        {
            // Only the user name is needed to request a code; the password field is neither
            // validated nor sent.
            if (!UserName.Validate())
            {
                await DialogService.DisplayAlert("", "PLEASE ENTER YOUR MOBILE NUMBER OR EMAIL!", "OK");
                return;
            }
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to login!".ToUpper(), "OK");
                return;
            }

            DialogService.ShowLoading("Sending OTP...");
            try
            {
                // The trimmed user name is sent; on success the whole reply, not just its status,
                // becomes the code page's parameter.
                var login = await _customerService.ValidateCustomerOTP(UserName.Value.Trim());
                DialogService.HideLoading();
                if (login == null)
                    await DialogService.DisplayAlert("", "Need internet connectivity to login!".ToUpper(), "OK");
                else if (!login.status)
                    await DialogService.DisplayAlert("", "This mobile number/email is not registered!".ToUpper(), "OK");
                else
                    await NavigationService.NavigateToAsync<OTPViewModel>(login);
            }
            catch (Exception ex)
            {
                // As with the password sign-in, the error is only logged and the user stays on
                // this page.
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// The new password is sent for Settings.UserName, so the typed user name is kept there.
        /// </summary>
        async Task OnForgotPassword()
        {
            // The same check and trim as the code flow, with a reset-specific offline message.
            if (!UserName.Validate())
            {
                await DialogService.DisplayAlert("", "PLEASE ENTER YOUR MOBILE NUMBER OR EMAIL!", "OK");
                return;
            }
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to reset password!".ToUpper(), "OK");
                return;
            }

            DialogService.ShowLoading("");
            try
            {
                // Asks only whether the user name is registered; the reply's ContGuid then
                // identifies the customer for the reset.
                var user = await _forgotPasswordService.ValidateUserName(UserName.Value.Trim());
                DialogService.HideLoading();
                if (user == null)
                    await DialogService.DisplayAlert("", "Need internet connectivity to reset password!".ToUpper(), "OK");
                else if (!user.status)
                    await DialogService.DisplayAlert("", "This mobile number/email is not registered!".ToUpper(), "OK");
                else
                {
                    // Written only once the name is known to be registered, so a failed lookup
                    // leaves the stored name unchanged.
                    Settings.UserName = UserName.Value.Trim();
                    await NavigationService.NavigateToAsync<ForgotPasswordViewModel>(user.ContGuid);
                }
            }
            catch (Exception ex)
            {
                // As in the other flows, the error is only logged and the page stays.
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
    }
}
