using System;
using System.Linq;
using Jalvalia.Behaviors;
using Jalvalia.Converters;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Jalvalia.ViewModels.Base;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseProductView : ContentPage
    {
        public PurchaseProductView()
        {
            InitializeComponent();
            // This subscription is never removed, so the page keeps receiving the message after it
            // is popped.
            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                // The badge text comes from the stored unread count, not from the message payload
                // e, so it shows whatever Settings holds when the message arrives.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), string.Format("{0}", Helpers.Settings.NotificationUnredCount), Color.White, Color.Black);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), string.Format("{0}", Helpers.Settings.NotificationUnredCount), Color.White, Color.Black);
        }

        private void WebBackBtn_Clicked(object sender, EventArgs e)
        {
            // Pages inside the web view are consumed before the navigation stack.
            if (Browser.CanGoBack)
                Browser.GoBack();
            else
                Navigation.PopAsync();
        }
    }
}
