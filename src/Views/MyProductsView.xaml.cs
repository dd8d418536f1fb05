/*
 * Code-behind for a Xamarin.Forms page with a list. It shows a connection alert when the
 * NO_INTERNET message arrives. It also sets a badge on the first toolbar item to the stored
 * unread-notification count, both when the page appears and on each NOTIFICATION_RECEIVED message.
 * Row selection and group header taps are passed to commands on the MyProductsViewModel binding
 * context. The back button asks for confirmation before popping the detail navigation stack of the
 * main view.
 */
using System;
using System.Linq;
using Jalvalia.ViewModels;
using Jalvalia.Helpers;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.Services.IService;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProductsView : ContentPage
    {
        public MyProductsView()
        {
            InitializeComponent();

            // Both subscriptions use this page as the subscriber. The alert is sent to the main
            // thread because the message may come from any thread.
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });

            // ToolbarItems.First() throws if the page has no toolbar items.
            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) => {

                // App is running and notification is received ,handle it here.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(
                this,
                ToolbarItems.First(),
                string.Format("{0}", Settings.NotificationUnredCount),
                Color.White,
                Color.Black);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reapplies the badge each time the page is shown, using the same stored count as the
            // message handler.
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(
           this,
           ToolbarItems.First(),
           string.Format("{0}", Settings.NotificationUnredCount),
           Color.White,
           Color.Black);
        }

        void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            MyProductsViewModel vm = BindingContext as MyProductsViewModel;
            // Any selection change runs the command with a null parameter, so the selected item is
            // never passed on.
            vm.CreateNewServiceRequestCommand.Execute(null);
        }

        void Header_Clicked(object sender, EventArgs e)
        {
            MyProductsViewModel vm = BindingContext as MyProductsViewModel;
            // A header can be a Button that carries the group type directly, or a Label whose
            // group type is read from the Button named stateButton in its name scope.
            if (sender is Button button)
            {
                vm.GroupExpandCollapseCommand.Execute((ListGroupType)button.CommandParameter);
            }

            if (sender is Label label)
            {
                var stateButton = label.FindByName<Button>("stateButton");
                vm.GroupExpandCollapseCommand.Execute((ListGroupType)stateButton.CommandParameter);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var reply = await DisplayAlert("", "DO YOU REALLY WANT TO EXIT?", "YES", "NO");

                if (reply)
                {
                    await ((Application.Current.MainPage as MainView).Detail as CustomNavigationView).PopAsync();
                }
            });
            // Returning true always cancels the default back navigation, and the page is popped
            // only if the user answers YES.
            return true;
        }
    }
}
