/*
 * Lists product categories, narrows them as the search bar text changes, and reports the chosen
 * category to whoever opened the page. The filter is a case-insensitive prefix match on the
 * category name. The same filter runs when the "FILTER_ON_LOAD" message arrives, so the list
 * matches any text already in the search bar. On selection, the page sends the view model's
 * selected category under the message name held in Subscriber, then leaves the navigation stack.
 * Both constructors subscribe this page to a no-internet alert.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Jalvalia.Helpers;
using Jalvalia.Models;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductCategoriesView : ContentPage
    {
        /// <summary>
        /// Message name used to deliver the selected category; only the string constructor sets it.
        /// </summary>
        string Subscriber;
        public ProductCategoriesView()
        {
            InitializeComponent();
            // The alert is marshalled to the main thread because the message may be sent from a
            // background thread.
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
            // Repeats the search filter so the list matches text already in the search bar when
            // the message arrives.
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var viewModel = (BindingContext as ViewModels.ProductCategoriesViewModel);

                if (viewModel.ProductCategories != null && viewModel.ProductCategories.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    // Both sides are upper-cased before comparing, so the text "sh" keeps "Shoes"
                    // and "SHIRTS" but drops "Boots".
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductCategories
                      .Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant()))
                      .ToList();
                }
                else
                {
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductCategories;
                }
            });
        }
        public ProductCategoriesView(string subscriber) 
        {
            InitializeComponent();
            Subscriber = subscriber;
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread (async () =>
             {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
             });
            });
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var viewModel = (BindingContext as ViewModels.ProductCategoriesViewModel);

                if (viewModel.ProductCategories != null && viewModel.ProductCategories.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                {
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductCategories
                      .Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant()))
                      .ToList();
                }
                else
                {
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductCategories;
                }
            });
        }

        
        /// <summary>
        /// An empty search bar or an empty category list restores the view model's full collection
        /// itself, not a filtered copy.
        /// </summary>
        void SearchBar_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            var viewModel = (BindingContext as ViewModels.ProductCategoriesViewModel);

            // BindingContext is set by ViewModelLocator; if it is not a
            // ProductCategoriesViewModel, viewModel is null and this throws.
            if (viewModel.ProductCategories != null && viewModel.ProductCategories.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
            {
                SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductCategories
                  .Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant()))
                  .ToList();
            }
            else
            {
                SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductCategories;
            }
        }

        void SelectionProductCategorySubCategoryListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var viewModel = (BindingContext as ViewModels.ProductCategoriesViewModel);
            // Sends the view model's SelectedProductCategory rather than e.SelectedItem.
            MessagingCenter.Send<ProductCategoriesView, ProductCategory>(this, Subscriber, viewModel.SelectedProductCategory);
            // The pop is not awaited, so the handler returns before the navigation finishes.
            this.Navigation.PopAsync();
        }
    }
}
