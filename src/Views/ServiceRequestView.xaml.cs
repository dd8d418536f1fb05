/*
 * Drives the service request form page. Both constructors load the XAML first and then run
 * InitialSetup, which reads the ServiceRequestViewModel from the binding context and can preselect
 * a product. It then subscribes to MessagingCenter messages that push chosen addresses, products,
 * categories and subcategories into that view model. It also shows an alert when a no-internet
 * message arrives and refreshes the toolbar badge count on notifications. The back button asks for
 * confirmation, and leaving the page clears the stored geolocator state and city.
 */
#region Using Directives

using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Jalvalia.Services.IService;

#endregion

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceRequestView : ContentPage
    {
        public ServiceRequestView()
        {
            InitializeComponent();

            InitialSetup();
        }
        public ServiceRequestView(ExistingProducts selectedProduct)
        {
            InitializeComponent();

            InitialSetup(selectedProduct);
        }
        /// <summary>
        /// Must run after InitializeComponent, because the cast below only works once the binding
        /// context is a ServiceRequestViewModel.
        /// </summary>
        void InitialSetup(ExistingProducts selectedProduct = null)
        {
            var vm = BindingContext as ServiceRequestViewModel;
            // A null argument keeps the view model's current product, so the parameterless
            // constructor never overwrites an existing selection.
            vm.SelectedProduct.Value = selectedProduct ?? vm.SelectedProduct.Value;

            // A product passed in from the caller is fixed, so the picker is locked; otherwise the
            // user must choose one.
            if (selectedProduct == null)
            {
                vm.ProductSelectionEnabled = true;
            }
            else
            {
                vm.ProductSelectionEnabled = false;
            }

            /// WHATEVER GETS SELECTED FROM LIST OF SAVED ADDRESSES
            MessagingCenter.Subscribe<AddressSelectorView, Address>(this, Constants.NSR_SELECT_ADDRESS, (sender, args) => {
                vm.SelectedAddress.Value = args;
            });

            /// WHATEVER GETS SELECTED BY LOCATION FETCH
            MessagingCenter.Subscribe<object, Address>(this, Constants.NSR_SELECT_ADDRESS, (sender, args) => {
                vm.SelectedAddress.Value = args;
            });

            /// PRODUCT SELECTION CALLBACK
            MessagingCenter.Subscribe<ProductSelectorView, ExistingProducts>(this, Constants.PRR_SELECT_PROD, (sender, args) => {
                vm.SelectedProduct.Value = args;
            });

            /// PRODUCT SUBCATEGORY SELECTION CALLBACK
            MessagingCenter.Subscribe<ProductSubCategoriesView, ProductSubCategory>(this, Constants.NSR_SELECT_SUB_CAT, (sender, args) => {
                vm.SelectedProductSubCategory.Value = args;
            });

            /// PRODUCT CATEGORY SELECTION CALLBACK
            MessagingCenter.Subscribe<ProductCategoriesView, ProductCategory>(this, Constants.NSR_SELECT_CAT, (sender, args) => {
                vm.SelectedProductCategory.Value = args;
            });


            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) => {
                // DisplayAlert touches the UI, so it is marshalled to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", "Need internet connectivity to create service requests!".ToUpper(), "OK");
                });
            });

            MessagingCenter.Subscribe<object, string>(this, "NOTIFICATION_RECEIVED", (s, e) =>
            {
                // ToolbarItems.First() requires the page to declare at least one toolbar item; the
                // badge is placed on the first one.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
            });

            reqDescription.Completed += (s, e) => {
                reqDescription.Unfocus();
            };
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.First(), $"{Settings.NotificationUnredCount}", Color.White, Color.Black);
        }
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var confirm = await DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");
                if (confirm)
                {
                    await Navigation.PopAsync();
                }
            });

            // Returning true cancels the default back navigation at once, and the page is popped
            // only after the user answers Yes.
            return true;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // OnDisappearing also fires when another page is pushed on top, so the location values
            // are cleared then as well.
            Settings.GeoLocatorState = null;
            Settings.GeoLocatorCity = null;
        }
    }
}
