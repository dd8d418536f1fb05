/*
 * Shows a list of pin codes that can be narrowed by typing a name prefix, and returns the tapped
 * one to whoever opened the page. The page reads its list from a PinCodeSelectorViewModel, which
 * must already be set as BindingContext. Each constructor subscribes to a no-connection alert and
 * to a "FILTER_ON_LOAD" message that reapplies the search text. On selection, the view model's
 * SelectedPinCode is sent through MessagingCenter under the Subscriber name, and the page then
 * pops itself.
 */
namespace Jalvalia.Views
{
    using System;
    using System.Linq;
    using Jalvalia.Helpers;
    using Jalvalia.Models;
    using Jalvalia.Services;
    using Jalvalia.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinCodeSelectorView : ContentPage
    {
        /// <summary>
        /// Message name for sending the chosen pin code back; only the one-argument constructor
        /// assigns it.
        /// </summary>
        string Subscriber;
        public PinCodeSelectorView()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // DisplayAlert is run on the UI thread whichever thread sent the message.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");

                });

            });
            // Lets a sender refilter the list, for example after PinCodes is filled, so text typed
            // earlier still applies.
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {

                var viewModel = this.BindingContext as PinCodeSelectorViewModel;
                if (viewModel.PinCodes != null && viewModel.PinCodes.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectPinCodeListView.ItemsSource = viewModel.PinCodes.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectPinCodeListView.ItemsSource = viewModel.PinCodes;
                }
            });
        }


        /// <summary>
        /// Takes the message name under which the chosen pin code is sent back.
        /// </summary>
        public PinCodeSelectorView(string subscriber)
        {
            InitializeComponent();

            Subscriber = subscriber;
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");

                });

            });
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {

                var viewModel = this.BindingContext as PinCodeSelectorViewModel;
                if (viewModel.PinCodes != null && viewModel.PinCodes.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectPinCodeListView.ItemsSource = viewModel.PinCodes.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectPinCodeListView.ItemsSource = viewModel.PinCodes;
                }
            });

        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = this.BindingContext as PinCodeSelectorViewModel;
            if (viewModel.PinCodes != null && viewModel.PinCodes.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
            {
                // Case-insensitive prefix match: with "ab", the names "ABC" and "Abney" match but
                // "Cab" does not.
                SelectPinCodeListView.ItemsSource = viewModel.PinCodes.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
            }
            else
            {
                // Empty search text, or a null or empty list, shows the view model's collection
                // itself, unfiltered.
                SelectPinCodeListView.ItemsSource = viewModel.PinCodes;
            }
        }

        private void SelectPinCodeListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var viewModel = this.BindingContext as PinCodeSelectorViewModel;
            // Receivers must subscribe with PinCodeSelectorView as sender type, PinCode as
            // argument, and the same Subscriber name.
            MessagingCenter.Send<PinCodeSelectorView, PinCode>(this, Subscriber, viewModel.SelectedPinCode);
            Navigation.PopAsync();
        }
    }
}
