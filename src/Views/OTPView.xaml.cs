/*
 * Code-behind for a page where the user types a one-time code. The constructors that take data
 * build the XAML page, which is expected to set an OTPViewModel as the binding context. They then
 * pass the expected code, and the login or sign-up record if there is one, to that view model.
 * When the page appears, it focuses the entry, wires its handlers, shows an alert on any
 * no-internet message from six services, and runs the view model's enter-text command.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.Models;
using Device = Xamarin.Forms.Device;
using Jalvalia.Services.Service;
using Jalvalia.ViewModels;
using Jalvalia.Helpers;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPView : ContentPage
    {
        /// <summary>
        /// Builds the page without giving the view model any expected code or user record.
        /// </summary>
        public OTPView()
        {
            InitializeComponent();
        }

        public OTPView(Login tempLoginData)
        {
            InitializeComponent();

            // Relies on the XAML binding context being an OTPViewModel; otherwise the cast yields
            // null and the next line throws.
            var otpPageVm = this.BindingContext as OTPViewModel;

            otpPageVm.TempOtp = tempLoginData.OTP;
            otpPageVm.LoginData = tempLoginData;
        }

        public OTPView(Register tempSignUpData)
        {
            InitializeComponent();

            var otpPageVm = this.BindingContext as OTPViewModel;

            otpPageVm.TempOtp = tempSignUpData.OTP;
            otpPageVm.SignUpData = tempSignUpData;
        }

        /// <summary>
        /// Sets only the expected code, so LoginData and SignUpData keep whatever values the view
        /// model already holds.
        /// </summary>
        public OTPView(String tempOtp)
        {
            InitializeComponent();

            var otpPageVm = this.BindingContext as OTPViewModel;

            otpPageVm.TempOtp = tempOtp;

        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            enteredOtp.Focus();
            // OnAppearing can run more than once for the same page, so each handler is removed
            // before it is added to keep exactly one subscription.
            enteredOtp.TextChanged -= EnteredOtp_TextChanged;
            enteredOtp.TextChanged += EnteredOtp_TextChanged;
            enteredOtp.Completed -= EnteredOtp_Completed;
            enteredOtp.Completed += EnteredOtp_Completed;

            //Service Trackers
            MessagingCenter.Subscribe<CustomerService>(this, Constants.NO_INTERNET, (sender) =>
            {
                // MessagingCenter runs the callback on the sender's thread, so the alert is moved
                // to the main thread before it is shown.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<ForgotPasswordService>(this, Constants.NO_INTERNET, (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<MasterService>(this, Constants.NO_INTERNET, (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<ProductService>(this, Constants.NO_INTERNET, (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<ServiceRequestService>(this, Constants.NO_INTERNET, (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<StoreLocatorService>(this, Constants.NO_INTERNET, (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });


            (this.BindingContext as OTPViewModel).SetEnterTextCommand.Execute(null);
        }

        private void EnteredOtp_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A length of six counts as a full code, so typing the sixth digit dismisses the
            // keyboard without pressing Return.
            if (enteredOtp.Text.Length == 6)
            {
                enteredOtp.Unfocus();
            }
        }

        private void EnteredOtp_Completed(object sender, EventArgs e)
        {
            // Pressing Return dismisses the keyboard whatever the code's length.
            enteredOtp.Unfocus();
        }
    }
}
