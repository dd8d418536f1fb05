/*
 * Checks which page the app opens on, depending on whether a customer is stored in the phone's
 * data folder. With none, the main page is a navigation root at Home. With one, it is the main
 * view with Welcome at the root of its detail.
 */
using System.IO;
using Jalvalia.Host;
using Jalvalia.Views;
using Xamarin.Forms;
using Xunit;

namespace Jalvalia.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithNoStoredCustomerTheAppStartsAtHome()
        {
            using (var phone = new TestPhone().Start())
            {
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage is HomeView));
                var root = Assert.IsType<CustomNavigationView>(phone.App.MainPage);
                Assert.IsType<HomeView>(root.RootPage);
                // The phone prints each page it shows, and Home is among them.
                Assert.Contains("[page] HomeView", phone.Output);
            }
        }

        [Fact]
        public void WithAStoredCustomerTheAppStartsAtWelcome()
        {
            using (var phone = new TestPhone())
            {
                Directory.CreateDirectory(phone.DataFolder);
                // The file is written before Start, so the app finds the stored customer id and
                // first name at launch.
                File.WriteAllText(Path.Combine(phone.DataFolder, "properties.json"),
                    "{\"CustomerId\": \"7d0f3c9e-8a52-4c55-9a4b-2f1d7c6e0b11\", \"FirstName\": \"Asha\"}");
                phone.Start();

                Assert.True(Phone.WaitFor(() => Phone.CurrentPage is WelcomeView));
                var main = Assert.IsType<MainView>(phone.App.MainPage);
                Assert.IsType<WelcomeView>(Assert.IsType<CustomNavigationView>(main.Detail).RootPage);
            }
        }
    }
}
