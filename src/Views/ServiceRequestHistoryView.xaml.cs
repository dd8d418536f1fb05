/*
 * Code-behind for a service request history page. The constructor subscribes to a no-connection
 * message, which shows an alert, and to a notification message, which refreshes the unread-count
 * badge on the first toolbar item. The badge is also refreshed each time the page appears. Header
 * taps and list selections go to commands on the bound view model, and a back press asks for
 * confirmation before popping the page.
 */
using System;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using Jalvalia.ViewModels;
using Jalvalia.Services.IService;
using Jalvalia.Helpers;
using System.Linq;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceRequestHistoryView : ContentPage
    {
        public ServiceRequestHistoryView()
        {
           InitializeComponent();

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // The alert is scheduled on the main thread because the message handler may run on
                // another thread.
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK"));
            });
            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                // First() throws if the page has no toolbar items.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(),
                string.Format("{0}", Settings.NotificationUnredCount), Color.White, Color.Black);
            });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(),
            string.Format("{0}", Settings.NotificationUnredCount), Color.White, Color.Black);
        }

        void Header_Clicked(object sender, EventArgs e)
        {
            ServiceRequestHistoryViewModel vm = BindingContext as ServiceRequestHistoryViewModel;
            if (sender is Button)
            {
                vm.GroupExpandCollapseCommand.Execute((HistoryGroupType)((Button)sender).CommandParameter);
            }
            if (sender is Label)
            {
                // A tapped label has no command parameter, so the header's button is looked up by
                // name to get the same group type.
                Button btn = ((Label)sender).FindByName<Button>("stateButton");
                vm.GroupExpandCollapseCommand.Execute((HistoryGroupType)btn.CommandParameter);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () => { 
                var result = await DisplayAlert("", "DO YOU REALLY WANT TO EXIT?", "YES", "NO");
                if (result)
                    await ((Application.Current.MainPage as MainView).Detail as CustomNavigationView).PopAsync();
            });
            // Returning true cancels the default back action; the page is popped only if the user
            // answers YES.
            return true;
        }
        private void list_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (BindingContext as ServiceRequestHistoryViewModel).ViewServiceRequestDetailsCommand.Execute(null);
        }

    }
}
