/*
 * A product-picker page. When built, it subscribes to a no-internet message and shows an alert.
 * The filter passed in supplies a subcategory criterion, which is pushed into the bound view model
 * before each fetch. Typing narrows the list by name prefix. Picking an item broadcasts it under
 * the filter's message key and closes the page.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Jalvalia.ViewModels.Base;
using Jalvalia.ViewModels;
using Jalvalia.Models;
using Jalvalia.Helpers;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductMastersView : ContentPage
    {
        #region Constructors
        Helpers.Filter FilterKey;
        public ProductMastersView()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<object>(this, Constants.NO_INTERNET, (s) =>
            {
                // The message can come from any thread, so the alert is marshalled to the UI
                // thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Ops!", "No internet/weak connection available. Please ensure a proper connection.", "OK");
                });
            });
        }

        public ProductMastersView(Helpers.Filter filter):this()
        {
            FilterKey = filter;
        }
        #endregion


        #region Event Handler(s)
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = BindingContext as ProductMastersViewModel;
            viewModel.ProductSubCategoryFilter = FilterKey.FilterCriteria;
            // Runs on every appearance, so the list is refetched each time the page returns.
            viewModel.FetchProductMastersCommand.Execute(null);
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = BindingContext as ProductMastersViewModel;
            // Both sides are upper-cased, so typing "ap" keeps "Apple". Each keystroke filters the
            // full collection, not the list already shown.
            SelectionProductCategorySubCategoryListView.ItemsSource = viewModel.ProductMasters.Where(x => x.Name.ToUpperInvariant().StartsWith(searchBar.Text.ToUpperInvariant())).ToList();
        }

        private void SelectionProductCategorySubCategoryListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var viewModel = BindingContext as ProductMastersViewModel;
            // Subscribers listening on this filter's message key receive the selected product
            // before the page pops.
            MessagingCenter.Send<ProductMastersView, ProductMaster>(this, FilterKey.BroadcasterMessage, viewModel.SelectedProductMaster);
            Navigation.PopAsync();
        }
        #endregion
    }
}
