/*
 * Asks the forgot-password service for a reset code for the customer GUID held in CustomerId. The
 * connection is checked first. A null reply or an empty code shows an alert and keeps the user on
 * this page. A reply with a code is passed whole to the change-password page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// Sends a password-reset code by e-mail (channel 1) or SMS (channel 2), then opens the new
    /// password page with it; this page leaves the back stack, so that page returns to Login.
    /// </summary>
    public class ForgotPasswordViewModel : ViewModelBase
    {
        IForgotPasswordService _forgotPasswordService;

        public ForgotPasswordViewModel(IForgotPasswordService forgotPasswordService)
        {
            _forgotPasswordService = forgotPasswordService;
        }

        /// <summary>
        /// Sent as ContGuid with the request; nothing here checks that it is set.
        /// </summary>
        public string CustomerId { get; set; }

        public ICommand SendOTPEmailCommand => new Command(async () => await OnSendOtp(1));
        public ICommand SendOTPMobileCommand => new Command(async () => await OnSendOtp(2));

        async Task OnSendOtp(int channel)
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to send OTP!".ToUpper(), "OK");
                return;
            }

            DialogService.ShowLoading("Sending OTP...");
            try
            {
                var otp = await _forgotPasswordService.GetNewOtp(new ForgotPasswordOTP { Channel = channel, ContGuid = CustomerId });
                // Hidden before either the alert or the navigation, so the loading overlay is gone
                // first.
                DialogService.HideLoading();
                if (otp == null || string.IsNullOrEmpty(otp.OTP))
                {
                    await DialogService.DisplayAlert("", "OTP could not be sent! Please try again.".ToUpper(), "OK");
                    return;
                }
                await NavigationService.NavigateToAsync<ChangePasswordViewModel>(otp);
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            catch (Exception ex)
            {
                // The exception is only logged: the user sees no message and stays on this page.
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
    }
}
