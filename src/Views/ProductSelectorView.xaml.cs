/*
 * Lets the user filter products by subcategory and pick one, which is sent back through
 * MessagingCenter under the message name given to the constructor before the page closes. Both
 * constructors also show an alert whenever the no-internet message arrives.
 */
using System;
using Jalvalia.ViewModels;
using Jalvalia.Helpers;
using Jalvalia.Models;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductSelectorView : ContentPage
    {
        /// <summary>
        /// Message name for the selected product; null when the parameterless constructor is used.
        /// </summary>
        string Subscriber;
        public ProductSelectorView()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<Object>(this, Constants.NO_INTERNET, (s) =>
            {
                // The message can be sent from any thread, so the alert is shown on the main
                // thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });

        }
        public ProductSelectorView(string subscriber)
        {
            InitializeComponent();
            Subscriber = subscriber;
            MessagingCenter.Subscribe<Object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var vm = BindingContext as ProductSelectorViewModel;
            // Case-insensitive prefix match: typing "sh" keeps "Shoes" but not "Fresh".
            SelectProductListView.ItemsSource = vm.Products.Where(x => x.ProductSubCategory.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();

        }

        private void SelectProductListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var vm = BindingContext as ProductSelectorViewModel;
            // Sends the view model's SelectedProduct rather than e.SelectedItem.
            MessagingCenter.Send<ProductSelectorView, ExistingProducts>(this, Subscriber, vm.SelectedProduct);
            Navigation.PopAsync();
        }
    }
}
