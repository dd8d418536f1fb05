/*
 * Code-behind for a change-password page. Each of the three constructors loads the XAML, wires
 * password-field checks and subscribes to MessagingCenter messages. Those messages pop the page,
 * warn when there is no internet, and check the entered OTP against the expected one when the
 * message carries the value 6. The two constructors that take an OTP store it on the
 * ChangePasswordViewModel found in BindingContext. When the page appears it focuses the PIN entry
 * and moves on to the password field once the view model reports a valid OTP. The submit button
 * hands off to the view model's SubmitCommand.
 */
using System;
using Jalvalia.Controls;
using Jalvalia.Helpers;
using Jalvalia.ViewModels;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordView : ContentPage
    {
        /// <summary>
        /// This constructor never sets TempOtp, so OTP comparisons use whatever value the view
        /// model already holds.
        /// </summary>
        public ChangePasswordView()
        {
            InitializeComponent();

            PasswordSetup();

            // Each handler is posted to the main thread because navigation and alerts are UI work,
            // and a message may be sent from another thread.
            MessagingCenter.Subscribe<object>(this, "GO_BACK_LOGIN", (sender) => {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                });
            });

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) => {

                Device.BeginInvokeOnMainThread(async ()=>{
                    await DisplayAlert("", "Need internet connectivity to change password!".ToUpper(), "OK");
                });               
            });
            MessagingCenter.Subscribe<object, int>(this, "CHECK_OTP_VALIDITY", (sender, args) =>
            {
                // The view model is looked up each time a message arrives, so BindingContext must
                // be a ChangePasswordViewModel by then or the next line throws.
                ChangePasswordViewModel vm = BindingContext as ChangePasswordViewModel;
                // Only the value 6 leads to any action; every other value is ignored. On a
                // mismatch the user sees either a connectivity alert or "INVALID OTP!", and the
                // entry is cleared so the code can be typed again.
                if (args == 6 && vm.EnteredOtp.Value != vm.TempOtp)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (CheckConnection.DoINotHaveInternet())
                        {
                            await DisplayAlert("", "Need internet connectivity to verify OTP!".ToUpper(), "OK");
                            vm.EnteredOtp.Value = "";
                        }
                        else
                        {
                            await DisplayAlert("", "INVALID OTP!".ToUpper(), "OK"); 
                            vm.EnteredOtp.Value = "";
                        }
                    });
                }
                else if(args == 6 && vm.EnteredOtp.Value == vm.TempOtp){

                    // A matching OTP is still cleared when the device is offline, so the user
                    // cannot go further until connectivity returns; when online, nothing happens
                    // here.
                    Device.BeginInvokeOnMainThread(async () =>
                                               {
                                                   if (CheckConnection.DoINotHaveInternet())
                                                   {
                                                       await DisplayAlert("", "Need internet connectivity to verify OTP!".ToUpper(), "OK");
                                                       vm.EnteredOtp.Value = "";
                                                   }
                         });
                }
            });

        }

        /// <summary>
        /// Both handlers share the same rule: at least one ASCII letter, at least one digit, only
        /// letters and digits, and at least 8 characters. For example, "abc12345" passes,
        /// "abcdefgh" fails for lack of a digit, and "abc-1234" fails on the hyphen. A null Text is
        /// treated as empty and fails.
        /// </summary>
        void PasswordSetup()
        {
            this.Password.Unfocused += (sender, e) =>
            {
                const string pattern = @"^(?=.*[A-Za-z])(?=.*\d)[A-Za-z\d]{8,}$";
                if (!System.Text.RegularExpressions.Regex.IsMatch(Password.Text ?? "",pattern) )
                {
                    Device.BeginInvokeOnMainThread( async()=>
                        {
                            await DisplayAlert("",
                    "Password should be alphanumeric, with atleast 8 characters, and contain atleast 1 letter and 1 number. Password cannot contain special characters.","Ok");

                        // The field is cleared and focused again after the alert, so the user
                        // stays on it until the input is valid.
                        Password.Text = "";
                        Password.Focus();
                    });

                }
            };
            // Pressing Completed moves to ConfirmPassword only for valid input; invalid text is
            // left for the Unfocused check to report.
            this.Password.Completed += (sender, e) => {
                const string pattern = @"^(?=.*[A-Za-z])(?=.*\d)[A-Za-z\d]{8,}$";
                if (System.Text.RegularExpressions.Regex.IsMatch(Password.Text ?? "", pattern))
                {
                    ConfirmPassword.Focus();
                }
               
            };
        }

        public ChangePasswordView(string tempOtp)
        {
            InitializeComponent();
            PasswordSetup();

            MessagingCenter.Subscribe<object>(this, "GO_BACK_LOGIN", (sender) => {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                });
            });

            // This relies on BindingContext holding a ChangePasswordViewModel once
            // InitializeComponent has run. The vm captured here is reused by the handlers below,
            // so they do not look it up again.
            ChangePasswordViewModel vm = BindingContext as ChangePasswordViewModel;
            vm.TempOtp = tempOtp;



            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) => {

                Device.BeginInvokeOnMainThread(async ()=>{
                    await DisplayAlert("", "Need internet connectivity to change password!".ToUpper(), "OK");
                });               
            });
            MessagingCenter.Subscribe<object, int>(this, "CHECK_OTP_VALIDITY", (sender, args) =>
            {
                if (args == 6 && vm.EnteredOtp.Value != vm.TempOtp)
                {
                   
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (CheckConnection.DoINotHaveInternet())
                            {
                            await DisplayAlert("", "Need internet connectivity to verify OTP!".ToUpper(), "OK");
                            vm.EnteredOtp.Value = "";
                        }
                        else
                        {
                            await DisplayAlert("", "INVALID OTP!".ToUpper(), "OK");  
                            vm.EnteredOtp.Value = "";
                        }
                    });
                }
                else if(args == 6 && vm.EnteredOtp.Value == vm.TempOtp){
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (CheckConnection.DoINotHaveInternet())
                        {
                            await DisplayAlert("", "Need internet connectivity to verify OTP!".ToUpper(), "OK");
                            vm.EnteredOtp.Value = "";
                        }                        
                    });
                }
            });
            
        }

        public ChangePasswordView(Models.ForgotPasswordOTP forgotPasswordOTP)
        {
            InitializeComponent();
            PasswordSetup();

            MessagingCenter.Subscribe<object>(this, "GO_BACK_LOGIN", (sender) => {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                });
            });

            ChangePasswordViewModel vm = BindingContext as ChangePasswordViewModel;
            // As well as the OTP string, this constructor passes the whole ForgotPasswordOTP
            // object to the view model.
            vm.TempOtp = forgotPasswordOTP.OTP;
            vm.ForgotPasswordOTPData = forgotPasswordOTP;

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) => {

                Device.BeginInvokeOnMainThread(async ()=>{
                    await DisplayAlert("", "Need internet connectivity to change password!".ToUpper(), "OK");
                });               
            });

            MessagingCenter.Subscribe<object, int>(this, "CHECK_OTP_VALIDITY", (sender, args) =>
            {
                if (args == 6 && vm.EnteredOtp.Value != vm.TempOtp)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (CheckConnection.DoINotHaveInternet())
                              {
                            await DisplayAlert("", "Need internet connectivity to verify OTP!".ToUpper(), "OK");
                            vm.EnteredOtp.Value = "";
                        }
                        else
                        {
                            await DisplayAlert("", "INVALID OTP!".ToUpper(), "OK"); 
                            vm.EnteredOtp.Value = "";
                        }
                    });
                }
                else if(args ==6 && vm.EnteredOtp.Value == vm.TempOtp){

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (CheckConnection.DoINotHaveInternet())
                        {
                            await DisplayAlert("", "Need internet connectivity to verify OTP!".ToUpper(), "OK");
                            vm.EnteredOtp.Value = "";
                        }
                    });                    

                }
            });

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The PIN entry gets focus each time the page appears, so the OTP is the first thing
            // typed.
            enteredPin.Focus();
            // OnAppearing can run many times for the same page. Removing the handler before adding
            // it keeps exactly one subscription, so Completed never fires the handler twice.
            enteredPin.Completed -= EnteredPin_Completed;
            enteredPin.Completed += EnteredPin_Completed;
        }

        void EnteredPin_Completed(object sender, EventArgs e)
        {
            ChangePasswordViewModel viewModel = BindingContext as ChangePasswordViewModel;
            UnfocusPin();
            // IsOtpValid comes from the view model. If it is false, the PIN loses focus and no
            // field takes it.
            if (viewModel.IsOtpValid)
                Password.Focus();
        }

        private void UnfocusPin()
        {
            enteredPin.Unfocus();
        }

        protected override bool OnBackButtonPressed()
        {
            // The alert is awaited on the main thread, and the page is popped through the
            // application's main page, cast to CustomNavigationView, only if the user picks YES.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("", "DO YOU REALLY WANT TO EXIT?", "YES", "NO"))
                    await (Application.Current.MainPage as CustomNavigationView).PopAsync();
            });
            // Returning true consumes the hardware back press, so the page does not close before
            // the user answers.
            return true;

        }

        private void submitButton_Clicked(object sender, EventArgs e)
        {
            ChangePasswordViewModel viewModel = BindingContext as ChangePasswordViewModel;
            // The click passes null as the command parameter, and the view model's command does
            // the actual submission.
            viewModel.SubmitCommand.Execute(null);
        }
    }
}
