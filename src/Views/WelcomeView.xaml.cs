/*
 * Shows a welcome page that greets the user by stored first name and shows the unread notification
 * count as a badge on the first toolbar item. The badge is refreshed whenever a
 * "NOTIFICATION_RECEIVED" message arrives and each time the page appears. Pressing back asks for
 * confirmation, then wipes stored account settings and closes the app.
 */
using System.Linq;
using FFImageLoading.Forms;
using Jalvalia.Services.IService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeView : ContentPage
    {
        public WelcomeView()
        {
            InitializeComponent();
            // ToolbarItems.First() throws if the page declares no toolbar items.
            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), string.Format("{0}", Helpers.Settings.NotificationUnredCount), Color.White, Color.Black);
            });
        } 

        protected override void OnAppearing()
        {
            // The as-cast gives null for any other binding context, so the next line would throw.
            var viewModel = BindingContext as ViewModels.WelcomeViewModel;
            viewModel.WelcomeText = "Welcome, " + Helpers.Settings.FirstName;
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), string.Format("{0}", Helpers.Settings.NotificationUnredCount), Color.White, Color.Black);
            if (Helpers.Settings.ShouldCheckForUpdate)
            {
                viewModel.CheckForUpdateCommand.Execute(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            bool answer = false;
            // The dialog runs later, so answer never affects the returned value; true always
            // suppresses default back navigation.
            Device.BeginInvokeOnMainThread(async () =>
            {
                answer = await DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");
                if (answer)
                {
                    // Credentials are cleared before CloseApp so nothing persists for the next
                    // launch.
                    Helpers.Settings.UserName = "";
                    Helpers.Settings.Password = "";
                    Helpers.Settings.CustomerId = "";
                    Helpers.Settings.FirstName = "";
                    Helpers.Settings.LastName = "";
                    Helpers.Settings.MobileNumber = "";
                    Helpers.Settings.PinCode = "";
                    DependencyService.Get<IAndroidMethodsService>().CloseApp();
                }
            });
            return true;
        }
    }
}
