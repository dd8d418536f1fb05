using Jalvalia.Helpers;
using Jalvalia.Services.IService;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Jalvalia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HelpAndSupportView : ContentPage
	{
        /// <summary>
        /// Badge reads the first toolbar item, so the single notification ToolbarItem declared in
        /// XAML must stay first.
        /// </summary>
        public HelpAndSupportView()
        {
            InitializeComponent();

            // Refreshes the badge whenever a notification arrives while this page exists.
            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) => {
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems.First(), string.Format("{0}", Settings.NotificationUnredCount), Color.White, Color.Black);
            });

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-applies the badge on every appearance, since the count may change while another
            // page is shown.
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems.First(), string.Format("{0}", Settings.NotificationUnredCount), Color.White, Color.Black);
        }
    }
}
