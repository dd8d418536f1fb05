/*
 * Code-behind for the customer profile page that routes MessagingCenter messages to its
 * CustomerProfileViewModel. Address edit and delete requests from MyAddressTemplateView rows and
 * the no-internet notice are subscribed each time the page appears and dropped when it disappears.
 * The address-list and profile refresh subscriptions stay in place while other pages cover this
 * one, and are removed once the page loses its parent.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.ViewModels;
using Jalvalia.Helpers;
using Jalvalia.Models;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerProfileView : ContentPage
    {
        public CustomerProfileView()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The handlers below capture this instance, so they act on whatever BindingContext
            // held when the page last appeared.
            CustomerProfileViewModel vm = this.BindingContext as CustomerProfileViewModel;

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (sender) =>
            {
                // The alert is moved to the UI thread because the message may be sent from a
                // background thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("", "Need internet connectivity to fetch profile details", "OK");
                });
            });

            MessagingCenter.Subscribe<MyAddressTemplateView, Address>(this, "EDIT_ADDRESS", (sender, args) =>
            {
                vm.EditAddressCommand.Execute(args);
            });

            MessagingCenter.Subscribe<MyAddressTemplateView, Address>(this, "DELETE_ADDRESS", (sender, args) =>
            {
                vm.DeleteAddressCommand.Execute(args);
            });

            // The two refresh messages come while another page is on top, so they stay subscribed
            // until the page is popped; an earlier appearance's subscription is replaced, not added to.
            MessagingCenter.Unsubscribe<object>(this, "REFRESH_ADDRESS_LIST");
            MessagingCenter.Unsubscribe<object, CustomerProfile>(this, "REFRESH_PROFILE_DATA");
            MessagingCenter.Subscribe<object>(this, "REFRESH_ADDRESS_LIST", (sender) =>
            {
                vm.FetchAddressesCommand.Execute(null);
            });

            MessagingCenter.Subscribe<object, CustomerProfile>(this, "REFRESH_PROFILE_DATA", (sender, args) =>
            {
                vm.Salutation = vm.GetSalutation(args.Salutation);
                vm.FirstName = args.FName;
                vm.LastName = args.LName;
                // A null or empty user name shows a prompt to add an email instead.
                vm.Email = string.IsNullOrEmpty(args.UName) ? "(Please add email)" : args.UName;
                vm.MobileNumber = args.Mob;
                vm.AltMobileNumber = args.AlternateMob;
                // A date equal to DateTime.MinValue counts as unset and shows as blank; otherwise,
                // for example, 5 March 1990 becomes "Mar 05, 1990".
                vm.DateOfBirth = args.Dob.Date == DateTime.MinValue.Date ? "" : args.Dob.ToString("MMM dd, yyyy");
                vm.DateOfAnniversary = args.Doa.Date == DateTime.MinValue.Date ? "" : args.Doa.ToString("MMM dd, yyyy");
                vm.CustomerProfile = args;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only these three are removed here, because the refresh subscriptions must outlive
            // pages pushed on top.
            MessagingCenter.Unsubscribe<MyAddressTemplateView, Address>(this, "EDIT_ADDRESS");
            MessagingCenter.Unsubscribe<MyAddressTemplateView, Address>(this, "DELETE_ADDRESS");
            MessagingCenter.Unsubscribe<object>(this, Constants.NO_INTERNET);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page has been removed from navigation, and only then are the
            // refresh subscriptions released.
            if (Parent != null)
                return;
            MessagingCenter.Unsubscribe<object>(this, "REFRESH_ADDRESS_LIST");
            MessagingCenter.Unsubscribe<object, CustomerProfile>(this, "REFRESH_PROFILE_DATA");
        }

        private void listProfile_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            CustomerProfileViewModel vm = this.BindingContext as CustomerProfileViewModel;
            // SelectedAddress is reset to null after each selection, and this check skips the
            // reset when it is already null.
            if (vm.SelectedAddress == null)
                return;

            vm.SelectedAddress = null;
        }
    }
}
