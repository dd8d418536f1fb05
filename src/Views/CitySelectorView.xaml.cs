/*
 * Page that lists cities, narrows the list by the search bar text and sends the picked city back
 * through MessagingCenter before closing itself. Both constructors subscribe to a no-internet
 * message, which shows an alert on the main thread, and to "FILTER_ON_LOAD", which reruns the same
 * filter used on typing so that cities arriving after text was entered are filtered too. Every
 * handler reads the list from BindingContext cast to CitySelectorViewModel.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Jalvalia.ViewModels;
using Jalvalia.Models;
using Jalvalia.Helpers;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CitySelectorView : ContentPage
    
    {
        /// <summary>
        /// Message key used when a selection is sent; the parameterless constructor leaves it
        /// unset.
        /// </summary>
        string Subscriber;
        public CitySelectorView()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK"); });
            });
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var model = BindingContext as CitySelectorViewModel;
                // Matching is a case-insensitive prefix test: text "sa" becomes "SA", so "Salem"
                // matches and "Lisbon" does not. Empty text or an empty list shows the whole list.
                if (model.Cities != null && model.Cities.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectCityListView.ItemsSource = model.Cities.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectCityListView.ItemsSource = model.Cities;
                }
               
            });
        }
       


		/// <summary>
		/// Same setup as the parameterless constructor, plus storing the key under which the
		/// selection will be sent.
		/// </summary>
		public CitySelectorView(string subscriber)
		{
			InitializeComponent();
            Subscriber = subscriber;
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK"); });
            });
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var model = BindingContext as CitySelectorViewModel;
                if (model.Cities != null && model.Cities.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectCityListView.ItemsSource = model.Cities.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                }
                else
                {
                    SelectCityListView.ItemsSource = model.Cities;
                }

            });
        }

        /// <summary>
        /// Applies the same prefix filter as the FILTER_ON_LOAD handlers on each change of search
        /// text.
        /// </summary>
        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var model = BindingContext as CitySelectorViewModel;
            if (model.Cities != null && model.Cities.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
            {
                SelectCityListView.ItemsSource = model.Cities.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
            }
            else
            {
                SelectCityListView.ItemsSource = model.Cities;
            }
        }

        void SelectCityListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var model = BindingContext as CitySelectorViewModel;
            {
                try
                {
                    // Subscribers to the key given at construction receive the view model's
                    // selected city.
                    MessagingCenter.Send<CitySelectorView, City>(this, Subscriber, model.SelectedCity);
                }
                catch (Exception)
                {
                    // If sending throws, a copy carrying only Id and Name, with StateGuid set to
                    // Guid.Empty and StateNames empty, is sent instead.
                    var city = new City { Id = model.SelectedCity.Id, Name = model.SelectedCity.Name, StateGuid = Guid.Empty, StateNames = "" };
                    MessagingCenter.Send<CitySelectorView, City>(this, Subscriber, city);
                }
                // The pop is not awaited, so the handler returns before the page has closed.
                Navigation.PopAsync();
            }
        }
    }
}
