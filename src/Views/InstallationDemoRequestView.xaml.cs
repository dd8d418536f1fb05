/*
 * Code-behind for a request form page. The constructor links MessagingCenter messages to the view
 * model that XAML binds: a chosen address, product category or subcategory is written into that
 * model's selection values. Other messages show a no-internet alert or refresh the notification
 * badge on the first toolbar item. The hardware back button asks for confirmation before popping
 * the page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.ViewModels;
using Jalvalia.Services.IService;
using Jalvalia.Helpers;

namespace Jalvalia.Views
{	
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InstallationDemoRequestView : ContentPage
	{
		public InstallationDemoRequestView ()
		{
			InitializeComponent ();
            // The view model comes from the BindingContext that InitializeComponent sets, so this
            // must follow it; if it is null, each selection handler throws when its message
            // arrives.
            var vm = BindingContext as InstallationDemoRequestViewModel;

            MessagingCenter.Subscribe<AddressSelectorView, Models.Address>(this, Constants.IDR_SELECT_ADDRESS, (sender, args) =>
            {
                vm.SelectedAddress.Value = args;
            });

            // MessagingCenter matches on the sender type given to Send, so this second
            // subscription to the same key catches sends typed as object rather than
            // AddressSelectorView.
            MessagingCenter.Subscribe<object, Models.Address>(this, Constants.IDR_SELECT_ADDRESS, (sender, args) =>
            {
                vm.SelectedAddress.Value = args;
            });

            MessagingCenter.Subscribe<ProductSubCategoriesView, Models.ProductSubCategory>(this, Constants.IDR_SELECT_SUB_CAT, (sender, args) =>
            {
                vm.SelectedProductSubCategory.Value = args;
            });

            MessagingCenter.Subscribe<ProductCategoriesView, Models.ProductCategory>(this, Constants.IDR_SELECT_CAT, (sender, args) =>
            {
                vm.SelectedProductCategory.Value = args;
            });

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // The message may come from a non-UI thread, so the alert is marshalled to the
                // main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", "Need internet connectivity to create service requests!".ToUpper(), "OK");
                });
            });

            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                // First() needs at least one toolbar item, otherwise it throws.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems.First(),
                                                                           $"{Settings.NotificationUnredCount}",
                                                                           Color.White, Color.Black);
            });

            // Pressing return unfocuses the entry, which dismisses the keyboard.
            reqDescription.Completed += (s, e) => { reqDescription.Unfocus(); };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The badge is refreshed each time the page appears, so it shows the count stored in
            // Settings even if it changed while the page was hidden.
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems.First(),
                                                                       $"{Settings.NotificationUnredCount}",
                                                                       Color.White, Color.Black);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");

                if (result)
                {
                    await this.Navigation.PopAsync();
                }
            });

            // Returning true cancels the default back navigation; the page is popped only when the
            // user answers Yes.
            return true;
        }
    }
}
