/*
 * Shows a web page in the Browser control and keeps a badge on the page's first toolbar item
 * matching Settings.NotificationUnredCount. The badge is set whenever the page appears and again
 * whenever a NOTIFICATION_RECEIVED message arrives through MessagingCenter. The back action walks
 * the browser history first and pops the page only when no history is left, while the navigation
 * events show and hide a loading label.
 */
using System;
using System.Linq;
using Jalvalia.Helpers;
using Jalvalia.Services.IService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQsView : ContentPage
    {
        public FAQsView()
        {
            InitializeComponent();
            Browser.Source = "https://www.brand-support.example/faqs";
            // Refreshes the badge from the stored unread count; First throws
            // InvalidOperationException if the page has no toolbar items.
            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
        }

        void backClicked(object sender, EventArgs e)
        {
            if (Browser.CanGoBack)
            {
                Browser.GoBack();
            }
            else
            {
                Navigation.PopAsync();
            }
        }

        void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            LoadingLabel.IsVisible = true;
        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            LoadingLabel.IsVisible = false;
        }
    }
}
