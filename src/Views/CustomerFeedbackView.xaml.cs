using System;
using System.Linq;
using Jalvalia.Helpers;
using Jalvalia.Services.IService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerFeedbackView : ContentPage
    {
        /// <summary>
        /// Code-behind only keeps the notification badge current and shows connection alerts;
        /// feedback input, upload and submit are bound to the auto-wired view model.
        /// </summary>
        public CustomerFeedbackView()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                // ToolbarItems.First() relies on the XAML declaring the notifications item first;
                // with no toolbar items it throws.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
            });

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // The alert must run on the UI thread, since the message may be sent from a
                // background thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshes the badge on every appearance, because notifications arriving while
            // another page is shown still leave this page's badge stale.
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
        }
    }
}
