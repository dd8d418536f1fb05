using System;
using System.Linq;
using Jalvalia.Helpers;
using Jalvalia.Services.IService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Jalvalia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WishlistView : ContentPage {
        
        /// <summary>
        /// Subscribes to both messages with this page as subscriber and never unsubscribes, so each
        /// new instance keeps its own handlers and alerts may repeat.
        /// </summary>
        public WishlistView() {
            this.InitializeComponent();
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) => {
                        // MessagingCenter may deliver on a background thread; DisplayAlert must
                        // run on the UI thread.
                        Device.BeginInvokeOnMainThread(async () => {
                            await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                        });
                    });
            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) => {
                        var current = DependencyService.Get<IToolbarItemBadgeService>();
                        // First() assumes the XAML keeps the notifications button as the only or
                        // leading toolbar item; with none it throws.
                        current.SetBadge(this, this.ToolbarItems.First(), string.Format("{0}", Settings.NotificationUnredCount), Color.White, Color.Black);
                    });
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            // Refreshes the badge on every appearance, since counts can change while the page is
            // hidden.
            var current = DependencyService.Get<IToolbarItemBadgeService>();
            current.SetBadge(this, this.ToolbarItems.First(), string.Format("{0}", Settings.NotificationUnredCount), Color.White, Color.Black);
        }
    }
}
