/*
 * Shows a list of districts from its DistrictSelectorViewModel binding context and narrows it to
 * names that start with the search bar text, ignoring case. The same filter runs on every search
 * text change and whenever a "FILTER_ON_LOAD" message arrives, so a message sent after the list
 * changes reapplies the current text. A NO_INTERNET message shows an alert. Picking a district
 * sends it through MessagingCenter under the caller's subscriber key, then closes the page.
 */
using System;
using System.Linq;
using Jalvalia.Converters;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DistrictSelectorView : ContentPage
    {

        /// <summary>
        /// Message key under which the chosen district is sent; only the one-argument constructor
        /// sets it.
        /// </summary>
        string Subscriber;
        public DistrictSelectorView()
        {
            InitializeComponent();


            // The alert is queued on the main thread because the handler runs on whichever thread
            // sends the message.
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert("", "Need internet connectivity to fetch districts!".ToUpper(), "OK");
                });
            });

            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                DistrictSelectorViewModel vm = BindingContext as DistrictSelectorViewModel;

                if (vm.Districts != null && vm.Districts.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    // Both sides are uppercased, so the text "ba" matches "Bagalkot" but not
                    // "Ambala". Empty text or an empty list shows the full collection instead.
                    SelectDistrictListView.ItemsSource = vm.Districts.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectDistrictListView.ItemsSource = vm.Districts;
                }
            });


        }
        /// <summary>
        /// Stores the caller's key before subscribing, so the selection handler can send the
        /// district to that caller.
        /// </summary>
        public DistrictSelectorView(string subscriber)
        {
            InitializeComponent();

            Subscriber = subscriber;
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert("", "Need internet connectivity to fetch districts!".ToUpper(), "OK");
                });
            });

            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                DistrictSelectorViewModel vm = BindingContext as DistrictSelectorViewModel;

                if (vm.Districts != null && vm.Districts.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectDistrictListView.ItemsSource = vm.Districts.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectDistrictListView.ItemsSource = vm.Districts;
                }
            });


        }
        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            DistrictSelectorViewModel vm = BindingContext as DistrictSelectorViewModel;

            if (vm.Districts != null && vm.Districts.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
            {
                SelectDistrictListView.ItemsSource = vm.Districts.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
            }
            else
            {
                SelectDistrictListView.ItemsSource = vm.Districts;
            }
        }

        private void SelectDistrictListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            
                DistrictSelectorViewModel vm = BindingContext as DistrictSelectorViewModel;
            // Sends the view model's SelectedDistrict rather than e.SelectedItem.
            MessagingCenter.Send<DistrictSelectorView, District>(this, Subscriber, vm.SelectedDistrict);
            // The pop is not awaited.
            Navigation.PopAsync();


        }
    }
}
