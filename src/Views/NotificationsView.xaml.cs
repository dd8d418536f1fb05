/*
 * A page that, once built, listens for the no-internet message from six service types and answers
 * each with the same alert. MessagingCenter matches both the sender type and the message string,
 * so every service type needs its own subscription. Each subscription holds this page instance as
 * subscriber.
 */
using System;
using Jalvalia.Helpers;
using Jalvalia.Services.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationsView : ContentPage
	{
		/// <summary>
		/// The subscriptions are made in the constructor, so each new page instance registers its
		/// own set of handlers.
		/// </summary>
		public NotificationsView()
		{
			InitializeComponent();

            // Only a message sent with Constants.NO_INTERNET by a CustomerService instance reaches
            // this handler. The same key sent by any other type is ignored here.
            MessagingCenter.Subscribe<CustomerService>(this, Constants.NO_INTERNET, (s) =>
            {
                // The sender may publish off the UI thread. The alert is queued on the main
                // thread, and the handler returns without waiting for the user to dismiss it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<ForgotPasswordService>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<MasterService>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<ProductService>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<ServiceRequestService>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            // All six handlers show identical text, so the user cannot tell which service lost its
            // connection.
            MessagingCenter.Subscribe<StoreLocatorService>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
        }
	}
}
