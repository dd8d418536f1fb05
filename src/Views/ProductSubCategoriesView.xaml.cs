/*
 * Shows a searchable list of product subcategories for the category given by a Filter, and hands
 * the picked subcategory back to whoever opened the page. Each time the page appears it passes the
 * filter's criteria to the view model and runs its fetch command. Typing in the search bar, or a
 * FILTER_ON_LOAD message, narrows the list to names that start with the typed text. Choosing an
 * item broadcasts the view model's selected subcategory under the filter's message name and closes
 * the page.
 */
using System.Linq;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Xamarin.Forms;

namespace Jalvalia.Views
{
    public partial class ProductSubCategoriesView : ContentPage
    {
        /// <summary>
        /// Supplies both the criteria given to the view model on appearing and the message name
        /// used to send the selection back.
        /// </summary>
        Filter FilterKey;

        public ProductSubCategoriesView()
        {
            InitializeComponent();

            // The alert is marshalled onto the main thread, so it shows from the UI thread
            // whatever thread sent the message.
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!",
                        "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });

            // Reapplies the current search text when this message arrives, so the list matches
            // what is already typed.
            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var viewModel = BindingContext as ProductSubCategoriesViewModel;
                // Case-insensitive prefix match: "ca" keeps "Cable" and "CAMERA" but drops
                // "Scarf"; an empty search or an empty list shows the whole collection.
                if (viewModel.ProductSubCategories != null && viewModel.ProductSubCategories.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductSubCategories.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                else
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductSubCategories;
            });
        }

        public ProductSubCategoriesView(Filter filter)
        {
            InitializeComponent();

            FilterKey = filter;

            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!",
                        "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });

            MessagingCenter.Subscribe<object>(this, "FILTER_ON_LOAD", (s) =>
            {
                var viewModel = BindingContext as ProductSubCategoriesViewModel;
                if (viewModel.ProductSubCategories != null && viewModel.ProductSubCategories.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductSubCategories.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
                else
                    SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductSubCategories;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The criteria is assigned before the fetch command executes, on every appearance.
            var viewModel = BindingContext as ProductSubCategoriesViewModel;
            viewModel.ProductCategoryFilter = FilterKey.FilterCriteria;
            viewModel.FetchProductSubCategoriesCommand.Execute(null);
        }

        /// <summary>
        /// Runs the same prefix filter on each text change, replacing ItemsSource with a new list.
        /// </summary>
        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = BindingContext as ProductSubCategoriesViewModel;
            if (viewModel.ProductSubCategories != null && viewModel.ProductSubCategories.Count > 0 && !string.IsNullOrEmpty(searchBar.Text))
                SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductSubCategories.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
            else
                SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductSubCategories;
        }

        void SelectionProductCategorySubCategoryListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var viewModel = BindingContext as ProductSubCategoriesViewModel;
            // Sends the view model's SelectedProductSubcategory rather than the event's item, with
            // this page as sender, then navigates back.
            MessagingCenter.Send<ProductSubCategoriesView, ProductSubCategory>(this, FilterKey.BroadcasterMessage, viewModel.SelectedProductSubcategory);
            Navigation.PopAsync();
        }
    }
}
