/*
 * Code-behind for a product registration page that reacts to selections broadcast through
 * MessagingCenter by the category, sub-category, product code and address pages. Choosing a
 * higher-level item resets the levels below it, and choosing an address starts registration.
 * Focusing the serial-number entry locks the other fields. Leaving it with a value triggers a
 * validity check. All subscriptions made in the constructor are removed in OnParentSet once the
 * page leaves its parent.
 */
using Acr.UserDialogs;
using Jalvalia.Helpers;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductRegistrationView : ContentPage
    {
        /// <summary>
        /// Subscriptions are keyed to this page; they are removed once the page is popped.
        /// </summary>
        public ProductRegistrationView()
        {
            InitializeComponent();

            this.serialNumber.Unfocused += SerialNumber_Unfocused;

            // The view model is captured once here, so every handler below writes to this instance
            // even if BindingContext is replaced later.
            var vm = BindingContext as ProductRegistrationViewModel;
            MessagingCenter.Subscribe<ProductSubCategoriesView, Models.ProductSubCategory>(this, Constants.PRR_SELECT_SUB_CAT, (sender, args) => {
                vm.SelectedProductSubCategory.Value = args;
                // A new sub-category invalidates any chosen product code, so the code is reset to
                // an object carrying only the placeholder name.
                vm.SelectedProductMaster.Value = new Models.ProductMaster { Name = "Product Code*" };
            });

            MessagingCenter.Subscribe<ProductCategoriesView, Models.ProductCategory>(this, Constants.PRR_SELECT_CAT, (sender, args) => {
                vm.SelectedProductCategory.Value = args;
                // Changing the category clears both dependent levels back to their placeholder
                // names, in top-down order.
                vm.SelectedProductSubCategory.Value = new Models.ProductSubCategory { Name = "Product Sub Category*" };
                vm.SelectedProductMaster.Value = new Models.ProductMaster { Name = "Product Code*" };
            });

            MessagingCenter.Subscribe<ProductMastersView, Models.ProductMaster>(this, Constants.PRR_SELECT_MAST, (sender, args) =>
            {
                vm.SelectedProductMaster.Value = args;
            });

            MessagingCenter.Subscribe<AddressSelectorView, Models.Address>(this, Constants.PRR_SELECT_ADDRESS, (sender, args) =>
            {
                // The address payload is not read here; the message only acts as the signal to run
                // registration with a null parameter.
                vm.RegisterProductCommand.Execute(null);
            });

            MessagingCenter.Subscribe<object, string>(this, Constants.NO_INTERNET, (s, msg) =>
            {
                // Marshals to the UI thread so the alert can be shown whatever thread sent the
                // message.
                Device.BeginInvokeOnMainThread(async () => await DisplayAlert("", msg.ToUpper(), "OK"));
            });

            MessagingCenter.Subscribe<object>(this, "FOCUS_SERIAL_NUMBER", s =>
            {
                this.serialNumber.Focus();
            });

            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {

                // First() requires the page to have at least one toolbar item; the badge shows the
                // stored unread count.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);


            });

            this.serialNumber.Focused += (sender, args) => {
                // While the serial number is being edited, category selection and the other form
                // fields are made non-editable.
                vm.IsProductCategorySubCategoryEditable = false;
                vm.IsFormFieldEditabled = false;
            };
        }

        private void SerialNumber_Unfocused(object sender, FocusEventArgs e)
        {
            ProductRegistrationViewModel vm = BindingContext as ProductRegistrationViewModel;
            // An empty or null serial number skips the validity check.
            if (!string.IsNullOrEmpty(vm.ProductSerialNumber.Value))
            {
                vm.CheckSerialNumberValidity.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Refreshing on every appearance shows unread counts that changed while another page
            // was on top.
            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var isConfirmed = await DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");

                if (isConfirmed)
                {
                    await Navigation.PopAsync();
                }
            });

            // Returning true cancels the default back navigation, so the page is popped only after
            // the user confirms.
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // OnParentSet also runs when the page is added; only a null Parent means it was
            // removed.
            if (Parent != null)
                return;
            // Each Unsubscribe must use the same type arguments and message key as its Subscribe
            // call, or the handler stays registered.
            MessagingCenter.Unsubscribe<ProductSubCategoriesView, Models.ProductSubCategory>(this, Constants.PRR_SELECT_SUB_CAT);
            MessagingCenter.Unsubscribe<ProductCategoriesView, Models.ProductCategory>(this, Constants.PRR_SELECT_CAT);
            MessagingCenter.Unsubscribe<ProductMastersView, Models.ProductMaster>(this, Constants.PRR_SELECT_MAST);
            MessagingCenter.Unsubscribe<AddressSelectorView, Models.Address>(this, Constants.PRR_SELECT_ADDRESS);
            MessagingCenter.Unsubscribe<object, string>(this, Constants.NO_INTERNET);
            MessagingCenter.Unsubscribe<object>(this, "FOCUS_SERIAL_NUMBER");
            MessagingCenter.Unsubscribe<object, string>(this, "NOTIFICATION_RECEIVED");
        }
    }
}
