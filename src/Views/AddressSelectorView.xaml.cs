/*
 * Lists saved addresses and passes the chosen one back to the page that opened it. The
 * AddressSelectorViewModel in BindingContext does the fetching, editing and deleting, and the page
 * forwards events to its commands. List item templates send edit and delete requests through
 * MessagingCenter, and the page listens for them only while it is visible.
 */
using System;
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.Helpers;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressSelectorView : ContentPage
    {

        #region -- Constructor --
        public AddressSelectorView()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", "Need internet connectivity to select address!", "OK");
                });
            });
        }

        /// <summary>
        /// The subscriber string becomes the MessagingCenter message name used when an address is
        /// picked.
        /// </summary>
        public AddressSelectorView(string subscriber)
        {
            InitializeComponent();

            (BindingContext as AddressSelectorViewModel).Subscriber = subscriber;

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // Marshalling to the main thread lets DisplayAlert run whatever thread sent
                // NO_INTERNET.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", "Need internet connectivity to select address!", "OK");
                });
            });
        }

        #endregion

        #region -- Event Handlers --
        protected override void OnAppearing()
        {
            base.OnAppearing();

            var vm = BindingContext as AddressSelectorViewModel;

            // Addresses reload every time the page appears, so changes made on pages pushed above
            // it show on return.
            vm.FetchAddressesCommand.Execute(null);

			// These handlers are removed in OnDisappearing, so re-appearing does not stack
			// duplicate handlers.
			MessagingCenter.Subscribe<MyAddressTemplateView, Address>(this, "EDIT_ADDRESS", (sender, args) =>
			{
			    vm.EditAddressCommand.Execute(args);
			});

            MessagingCenter.Subscribe<MyAddressTemplateView, Address>(this, "DELETE_ADDRESS", (sender, args) =>
            {
                vm.DeleteAddressCommand.Execute(args);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<MyAddressTemplateView, Address>(this, "EDIT_ADDRESS");
            MessagingCenter.Unsubscribe<MyAddressTemplateView, Address>(this, "DELETE_ADDRESS");
        }

        void SelectAddressListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var vm = BindingContext as AddressSelectorViewModel;

            // The selection binding must have set SelectedAddress before this handler runs.
            MessagingCenter.Send(this, vm.Subscriber, vm.SelectedAddress);

            Navigation.PopAsync();
        }

        void MenuItem1_Clicked(object sender, EventArgs e)
        {
            (BindingContext as AddressSelectorViewModel).OpenProfileCommand.Execute(null);
        }

        #endregion
    }
}
