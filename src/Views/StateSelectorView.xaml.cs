/*
 * Lets the user pick a state from a list narrowed by a search bar, then hands the choice back
 * through MessagingCenter. Both constructors subscribe to a no-internet alert and to
 * "FILTER_ON_LOAD", which reapplies the current search text to the view model's States. The
 * text-changed handler applies the same filter. Selecting an item sends the view model's
 * SelectedState under the Subscriber message name and pops the page, so the caller listens on that
 * name.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.Models;
using Acr.UserDialogs;
using Jalvalia.ViewModels;
using Jalvalia.Helpers;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StateSelectorView : ContentPage
    {
        /// <summary>
        /// Message name for sending the selected state back; only the string constructor sets it.
        /// </summary>
        string Subscriber;

        public StateSelectorView()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // The alert is queued on the UI thread because the message may be published from
                // another thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var vm = (this.BindingContext as StateSelectorViewModel);
                // Case-insensitive prefix match: with text "ne", "New York" and "Nevada" stay and
                // "Maine" is dropped. Empty text or an empty or null States shows vm.States as is.
                if (vm.States != null && vm.States.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectStateListView.ItemsSource = vm.States.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectStateListView.ItemsSource = vm.States;
                }
            });
        }

        public StateSelectorView(string subscriber)
        {
            InitializeComponent();
            Subscriber = subscriber;
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var vm = (this.BindingContext as StateSelectorViewModel);
                if (vm.States != null && vm.States.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectStateListView.ItemsSource = vm.States.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectStateListView.ItemsSource = vm.States;
                }
            });
        }

        void searchBar_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var vm = (this.BindingContext as StateSelectorViewModel);
            // Same filter as the FILTER_ON_LOAD handler, so typed text and the reload give the
            // same list.
            if (vm.States != null && vm.States.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
            {
                SelectStateListView.ItemsSource = vm.States.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
            }
            else
            {
                SelectStateListView.ItemsSource = vm.States;
            }
        }

        void SelectStateListView_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var vm = (this.BindingContext as StateSelectorViewModel);
            // Sends the view model's SelectedState, not e.SelectedItem, then returns to the
            // previous page.
            MessagingCenter.Send(this, Subscriber, vm.SelectedState);
            Navigation.PopAsync();
        }
    }
}
