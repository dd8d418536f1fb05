/*
 * xUnit tests drive a simulated phone through the signed-in dashboard, its side menu and logout.
 * Each test owns a TestPhone inside a using block, so it is disposed when the test ends. Every
 * action (Tap, Menu, Type) is followed by a check on the page shown or on a line the phone
 * printed. The first two tests share a local helper that returns to WelcomeView after each page,
 * so the next step always starts from the dashboard. The last test signs in through the login
 * form, logs out and checks stored state, then restarts a signed-in phone after sleep.
 */
using Jalvalia.Helpers;
using Jalvalia.Host;
using Jalvalia.Views;
using Xunit;

namespace Jalvalia.Tests
{
    /// <summary>
    /// The signed-in dashboard, the side menu, logout and the stored session.
    /// </summary>
    public class WelcomeTests
    {

        [Fact]
        public void EveryTileOpensItsPageOrLaunchesTheOtherApp()
        {
            using (var phone = TestPhone.SignedIn(Customer.Registered(), "3", "ok"))
            {
                // Going back and confirming WelcomeView is the precondition for the next call; a
                // page that fails to pop makes the following check fail at that tile.
                void Opens<T>(string tile) where T : Xamarin.Forms.Page
                {
                    phone.Tap(tile);
                    phone.Shows<T>();
                    phone.NavigateBack();
                    phone.Shows<WelcomeView>();
                }
                Opens<MyProductsView>("My Registered Products");
                Opens<WishlistView>("My Wishlist");
                Opens<CustomerProfileView>("My Profile");
                Opens<GeoLocatorView>("Store Locator");
                Opens<YouTubePlaylistsView>("Product Videos");
                Opens<CustomerFeedbackView>("Feedback");
                Opens<ServiceRequestHistoryView>("My Service Requests");

                // These tiles open another app instead of a page, so the check is the printed
                // launch line rather than Shows.
                phone.Tap("Product Catalogue");
                phone.Printed("[launch] com.example.catalogue");
                phone.Tap("Smart AC Remote");
                phone.Printed("[launch] com.example.smartac");

                // With no address yet, registering a product sends the customer to the profile.
                phone.Tap("New Product Registration");
                phone.Printed("Address not set!");
                phone.Shows<CustomerProfileView>();
            }
        }

        [Fact]
        public void TheMenuOpensItsPagesAndRegisteredProductsStillWorksAfterTheSheetIsDismissed()
        {
            using (var phone = TestPhone.SignedIn(Customer.Registered(), "", "2"))
            {
                void Opens<T>(string entry) where T : Xamarin.Forms.Page
                {
                    phone.Menu(entry);
                    phone.Shows<T>();
                    phone.NavigateBack();
                    phone.Shows<WelcomeView>();
                }
                Opens<LoyaltyPointsView>("Loyalty Points");
                Opens<PurchaseProductView>("Buy Online");
                Opens<FAQsView>("FAQs");
                Opens<HelpAndSupportView>("Help and Support");
                phone.Menu("Product Catalogue");
                phone.Printed("[launch] com.jalvalia.trumplify");

                // The first call is expected only to print the choose prompt; the second passes
                // ServiceRequestView, and the test then expects MyProductsView.
                phone.Menu("Service Request");
                phone.Printed("[choose] Please select any one");
                phone.Menu("Service Request", typeof(ServiceRequestView));
                phone.Shows<MyProductsView>();
            }
        }

        [Fact]
        public void LogoutAfterASignInClearsTheSessionAndAStartAfterSleepBeginsSignedOut()
        {
            var customer = Customer.Registered();
            using (var phone = new TestPhone("Yes").Start())
            {
                phone.Shows<HomeView>();
                phone.Tap("Login");
                phone.Shows<LoginView>();
                phone.Type("UserName", customer.Mobile);
                phone.Type("Password", customer.Password);
                phone.Tap("Login");
                phone.Shows<WelcomeView>();
                phone.Menu("Logout");
                phone.Shows<HomeView>();
                // Runs on Phone.MainThread to read the navigation page's current page directly,
                // beyond what Shows reports.
                Assert.IsType<HomeView>(Phone.MainThread.Invoke(() => ((Xamarin.Forms.NavigationPage)Phone.App.MainPage).CurrentPage));
                // An empty CustomerId shows that logout cleared the stored session.
                Assert.Equal("", Phone.MainThread.Invoke(() => Settings.CustomerId));
            }
            using (var phone = TestPhone.SignedIn(customer))
            {
                // The phone sleeps while signed in, yet the restart must still open on HomeView.
                Phone.MainThread.Invoke(Phone.Sleep);
                phone.Restart().Shows<HomeView>();
            }
        }
    }
}
