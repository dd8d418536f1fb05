/*
 * Hosts the forgot-password page and shows an alert whenever a Constants.NO_INTERNET message is
 * published through MessagingCenter. Both constructors build the page and subscribe to that
 * message, and the second also passes a customer id to the view model. When the page disappears,
 * Settings.CustomerId is reset to an empty string.
 */
using System;
using Jalvalia.Helpers;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordView : ContentPage
    {
        public ForgotPasswordView()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<Object>(this, Constants.NO_INTERNET,
                                                    (s) =>
                                                    {
                                                        // The handler runs on whichever thread sent the
                                                        // message, so the alert is posted to the main
                                                        // thread, where UI calls must run.
                                                        Device.BeginInvokeOnMainThread(async () =>
                                                        {
                                                            await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                                                        });
                                                    });
        }

        public ForgotPasswordView(string customerId)
        {
            // The view model is read from BindingContext after InitializeComponent. If the context
            // is not a ForgotPasswordViewModel, the as-cast gives null and setting CustomerId
            // throws a NullReferenceException.
            InitializeComponent();
            MessagingCenter.Subscribe<Object>(this, Constants.NO_INTERNET,
                                                    (s) =>
                                                    {
                                                        Device.BeginInvokeOnMainThread(async () =>
                                                        {
                                                            await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                                                        });
                                                    });
            (BindingContext as ForgotPasswordViewModel).CustomerId = customerId;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Helpers.Settings.CustomerId = "";
        }
    }
}
