/*
 * Runs the sign-up and sign-in flows from a phone started with no stored customer, so each test
 * begins at Home. The tests type and tap as a user would and wait for printed dialogs and pages.
 * One-time codes are read back from the output with CodeSentTo. The backend's records or the
 * stored Settings confirm each outcome.
 */
using Jalvalia.Helpers;
using Jalvalia.Host;
using Jalvalia.ViewModels;
using Jalvalia.Views;
using Xamarin.Forms;
using Xunit;

namespace Jalvalia.Tests
{
    /// <summary>
    /// Home, sign-up with its code, sign-in by password and by code, and a new password, each
    /// from the signed-out start.
    /// </summary>
    public class SignInTests
    {
        /// <summary>
        /// Home is checked first because a fresh start must land there before the Login button
        /// exists.
        /// </summary>
        static void OpenLogin(TestPhone phone)
        {
            phone.Shows<HomeView>();
            phone.Tap("Login");
            phone.Shows<LoginView>();
        }

        [Fact]
        public void HomeShowsTheBannersAndOpensCallsMailLinksAndTheSignInPages()
        {
            using (var phone = new TestPhone().Start())
            {
                phone.Shows<HomeView>();
                // Four banners are bound. The update check runs once after start and clears its
                // flag when done.
                Assert.Equal(4, phone.ViewModel<HomeViewModel>().CarouselItemSource.Count);
                Assert.True(Phone.WaitFor(() => !Settings.ShouldCheckForUpdate));

                phone.Tap("1800 000 1111");
                phone.Printed("[open] tel:18000001111");
                phone.Tap("care@jalvalia.example");
                phone.Printed("[open] mailto:care@jalvalia.example");
                // The glyph text is what the social link shows, and tapping it opens the page
                // link.
                phone.Tap("\uF39E");
                phone.Printed("[open] https://www.facebook.com/jalvalia");

                phone.Tap("Login");
                phone.Shows<LoginView>();
                // The hardware back button returns from Login to Home.
                phone.Back();
                phone.Shows<HomeView>();
                phone.Tap("Sign Up");
                phone.Shows<SignUpView>();
            }
        }

        [Fact]
        public void ANewCustomerSignsUpWithTheCodeSentToTheirMobile()
        {
            var customer = new Customer();
            // The scripted answers are read in order by the dialogs the sign-up flow opens.
            using (var phone = new TestPhone("Mrs.", "ok").Start())
            {
                phone.Shows<HomeView>();
                phone.Tap("Sign Up");
                var signUp = phone.Shows<SignUpView>();
                phone.Type("MobileNumber", customer.Mobile);
                phone.Type("Email", customer.Email);
                // The password entry is enabled only after mobile and email have been typed, so
                // the test waits before typing into it.
                Assert.True(Phone.WaitFor(() => signUp.FindByName<Entry>("Password").IsEnabled));
                phone.Type("Password", customer.Password);
                phone.Type("ConfirmPassword", customer.Password);
                phone.Tap("Mr.");
                phone.Type("FirstName", customer.FirstName);
                phone.Type("LastName", customer.LastName);
                phone.Tap("Sign Up");

                phone.Shows<OTPView>();
                // CodeSentTo waits for the backend to print a code for this mobile and returns the
                // last six-digit one.
                phone.Type("enteredOtp", phone.CodeSentTo(customer.Mobile));
                phone.Tap("Verify");
                // The greeting carries the first name in upper case.
                phone.Printed($"CONGRATULATIONS! DEAR {customer.FirstName.ToUpper()}, YOU ARE NOW REGISTERED AS A CONSUMER!");
                phone.Shows<LoginView>();
            }
            // Once the phone is disposed, the backend confirms that the mobile number now belongs
            // to a registered user.
            Assert.True((bool)Customer.Post("/ConsumerAppValidateUser", new { SOURCE = 2, VALUE = customer.Mobile })["IfExisting"]);
        }

        [Fact]
        public void AMobileNumberOrEmailAlreadyRegisteredIsRefusedAndCleared()
        {
            var existing = Customer.Registered();
            using (var phone = new TestPhone("ok", "ok").Start())
            {
                phone.Shows<HomeView>();
                phone.Tap("Sign Up");
                phone.Shows<SignUpView>();
                var vm = phone.ViewModel<SignUpViewModel>();

                phone.Type("MobileNumber", existing.Mobile);
                phone.Printed("ALREADY REGISTERED CUSTOMER!");
                // A duplicate mobile is cleared from its field, and the uniqueness flag is turned
                // off.
                Assert.True(Phone.WaitFor(() => vm.MobileNumber.Value == "" && !vm.IsMobileUnique));

                // An upper-case copy of a registered email is still refused, so the email check
                // ignores case.
                phone.Type("Email", existing.Email.ToUpper());
                Assert.True(Phone.WaitFor(() => vm.Email.Value == "" && !vm.IsEmailUnique));

                // A fresh mobile sets the flag back, and no busy state is left behind.
                phone.Type("MobileNumber", new Customer().Mobile);
                Assert.True(Phone.WaitFor(() => vm.IsMobileUnique));
                Assert.False(vm.IsBusy);
            }
        }

        [Fact]
        public void ACustomerSignsInWithTheirPasswordAndAWrongOneIsRefused()
        {
            var customer = Customer.Registered();
            using (var phone = new TestPhone("ok").Start())
            {
                OpenLogin(phone);
                phone.Type("UserName", customer.Mobile);
                phone.Type("Password", "wrong1234");
                phone.Tap("Login");
                // A wrong password keeps the user on Login with an error.
                phone.Printed("INVALID MOBILE NUMBER/EMAIL OR PASSWORD!");
                phone.Shows<LoginView>();

                // The email works as the user name as well as the mobile.
                phone.Type("UserName", customer.Email);
                phone.Type("Password", customer.Password);
                phone.Tap("Login");
                phone.Shows<WelcomeView>();
                // After sign-in, Settings hold the customer's id and mobile, read on the main
                // thread.
                Assert.Equal(customer.Id, Phone.MainThread.Invoke(() => Settings.CustomerId));
                Assert.Equal(customer.Mobile, Phone.MainThread.Invoke(() => Settings.MobileNumber));
                Assert.Equal("Welcome, " + customer.FirstName, phone.ViewModel<WelcomeViewModel>().WelcomeText);
            }
        }

        [Fact]
        public void ACustomerSignsInWithACodeAfterAWrongOneAndAResend()
        {
            var customer = Customer.Registered();
            using (var phone = new TestPhone("ok").Start())
            {
                OpenLogin(phone);
                phone.Type("UserName", customer.Mobile);
                phone.Tap("Login with OTP");
                phone.Shows<OTPView>();
                var first = phone.CodeSentTo(customer.Mobile);

                // The wrong code is always different from the real one: if the real code is
                // 000000, 111111 is typed, otherwise 000000.
                phone.Type("enteredOtp", first == "000000" ? "111111" : "000000");
                phone.Tap("Verify");
                phone.Printed("INVALID OTP!");

                phone.Tap("Resend OTP");
                phone.Printed("[toast] OTP resent!");
                // The output now holds both codes. CodeSentTo takes the last match, so this is the
                // resent one.
                var second = phone.CodeSentTo(customer.Mobile);
                phone.Type("enteredOtp", second);
                phone.Tap("Verify");
                phone.Shows<WelcomeView>();
                Assert.Equal(customer.Id, Phone.MainThread.Invoke(() => Settings.CustomerId));
            }
        }

        [Fact]
        public void AForgottenPasswordIsReplacedWithTheCodeSentAndTheNewOneSignsIn()
        {
            var customer = Customer.Registered();
            using (var phone = new TestPhone("ok", "ok").Start())
            {
                OpenLogin(phone);
                phone.Type("UserName", customer.Mobile);
                phone.Tap("Forgot Password?");
                phone.Shows<ForgotPasswordView>();
                phone.Tap("RECEIVE OTP ON MOBILE");
                phone.Shows<ChangePasswordView>();

                phone.Type("enteredPin", phone.CodeSentTo(customer.Mobile));
                // Typing null into the password brings up the alphanumeric hint before the valid
                // password is typed.
                phone.Type("Password", null);
                phone.Printed("Password should be alphanumeric");
                phone.Type("Password", "newpass99");
                phone.Type("ConfirmPassword", "newpass99");
                phone.Tap("Submit");
                phone.Printed("PASSWORD SUCCESSFULLY CHANGED!");
                phone.Shows<LoginView>();

                // The new password signs in through the email, which shows that the change was
                // stored.
                phone.Type("UserName", customer.Email);
                phone.Type("Password", "newpass99");
                phone.Tap("Login");
                phone.Shows<WelcomeView>();
            }
        }
    }
}
