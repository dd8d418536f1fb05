/*
 * Lets a customer edit their profile. The profile constructor copies a CustomerProfile into the
 * view model found in BindingContext after InitializeComponent, then subscribes to
 * "GO_BACK_PROFILE". When that message arrives, the page broadcasts the view model's
 * UpdatedProfile as "REFRESH_PROFILE_DATA" and pops itself. The back button asks for confirmation
 * first, and detaching the page removes the subscription.
 */
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Jalvalia.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerProfileEditView : ContentPage
    {
        /// <summary>
        /// Leaves the view model's fields as they are and subscribes to no messages.
        /// </summary>
        public CustomerProfileEditView()
        {
            InitializeComponent();
        }

        public CustomerProfileEditView(CustomerProfile profile)
        {
            InitializeComponent();
            CustomerProfileEditViewModel viewModel = BindingContext as CustomerProfileEditViewModel;
            viewModel.SelectedSalutation = viewModel.GetSalutation(profile.Salutation);
            viewModel.FirstName.Value = profile.FName;
            viewModel.LastName.Value = profile.LName;
            viewModel.Email.Value = profile.UName;
            // Email can be edited only when the profile has no UName (null or empty).
            viewModel.IsEmailEnabled = string.IsNullOrEmpty(profile.UName);
            viewModel.MobileNumber.Value = profile.Mob;
            viewModel.AlternateMob.Value = profile.AlternateMob;
            // A date equal to DateTime.MinValue's date counts as unset and shows a prompt instead,
            // while 5 March 1990 shows as "Mar 05, 1990".
            viewModel.SelectedDateOfBirth = (profile.Dob.Date != DateTime.MinValue.Date ? profile.Dob.ToString("MMM dd, yyyy") : "Select Date of Birth");
            viewModel.SelectedDateOfAnniversary = (profile.Doa.Date != DateTime.MinValue.Date ? profile.Doa.ToString("MMM dd, yyyy") : "Select Date of Anniversary");
            viewModel.DateOfBirth = profile.Dob.Date;
            viewModel.DateOfAnniversary = profile.Doa.Date;

            // Sends the updated profile to the previous screen before popping. The subscription is
            // dropped once the page is popped, so a page shown over this one leaves it in place.
            MessagingCenter.Subscribe<object>(this, "GO_BACK_PROFILE", (sender) =>
            {
                MessagingCenter.Send<object, CustomerProfile>(this, "REFRESH_PROFILE_DATA", viewModel.UpdatedProfile);
                try
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Assumes the main page is a MainView whose Detail is a
                        // CustomNavigationView, and the cast result is used without a null check.
                        await ((Application.Current.MainPage as MainView).Detail as CustomNavigationView).PopAsync();
                    });
                }
                catch (Exception)
                { }
            });
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("", "DO YOU REALLY WANT TO EXIT?", "YES", "NO"))
                {
                    await ((Application.Current.MainPage as MainView).Detail as CustomNavigationView).PopAsync();
                }
            });
            // Returning true cancels the default back navigation, so the page pops only if the
            // user picks YES.
            return true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
                MessagingCenter.Unsubscribe<object>(this, "GO_BACK_PROFILE");
        }
    }
}
