using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// The customer's registered products, grouped by category; a group opens or closes when its
    /// header is tapped, and tapping a product starts a service request for it.
    /// </summary>
    public class MyProductsViewModel : Base.ViewModelBase
    {
        IProductService _productService;

        /// <summary>
        /// Every product of each group; Groups shows only the items of the expanded groups, in
        /// the same order.
        /// </summary>
        ObservableCollection<ListGroupType> allGroups = new ObservableCollection<ListGroupType>();

        public MyProductsViewModel(IProductService productService)
        {
            _productService = productService;
            // Starts true so the empty-list message does not flash before the first fetch ends.
            ListIsNotEmpty = true;
            Groups = new ObservableCollection<ListGroupType>();
            // Opened from the menu too, where InitializeAsync is not called, so the load starts here.
            FetchCustomerProductsCommand.Execute(null);
        }

        bool listIsNotEmpty;
        public bool ListIsNotEmpty
        {
            get { return listIsNotEmpty; }
            set { SetProperty(ref listIsNotEmpty, value); }
        }

        ObservableCollection<ListGroupType> groups;
        public ObservableCollection<ListGroupType> Groups
        {
            get { return groups; }
            set { SetProperty(ref groups, value); }
        }

        ExistingProducts selectedProduct;
        public ExistingProducts SelectedProduct
        {
            get { return selectedProduct; }
            set { SetProperty(ref selectedProduct, value); }
        }

        #region COMMANDS

        public ICommand FetchCustomerProductsCommand => new Command(async () => await OnFetchCustomerProducts());
        public ICommand GroupExpandCollapseCommand => new Command<ListGroupType>(group => OnExpandCollapseGroup(group));
        public ICommand CreateNewServiceRequestCommand => new Command(async () => await OnCreateNewServiceRequest());
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());

        #endregion

        async Task OnFetchCustomerProducts()
        {
            DialogService.ShowLoading("");
            try
            {
                var products = await _productService.GetCustomerProducts();
                allGroups = new ObservableCollection<ListGroupType>(products
                    .GroupBy(p => p.ProductCategory)
                    .Select(g => new ListGroupType(g.Key, g)));
                ShowGroups();
                ListIsNotEmpty = products.Count > 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            DialogService.HideLoading();
        }

        void OnExpandCollapseGroup(ListGroupType selectedGroup)
        {
            var pos = Groups.IndexOf(selectedGroup);
            if (pos < 0)
                return;

            allGroups[pos].Expanded = !allGroups[pos].Expanded;
            ShowGroups();
        }

        /// <summary>
        /// Rebuilt as a new collection so the grouped list redraws its headers and items.
        /// </summary>
        void ShowGroups()
        {
            Groups = new ObservableCollection<ListGroupType>(allGroups.Select(g =>
                new ListGroupType(g.Title, g.Expanded ? g : Enumerable.Empty<ExistingProducts>(), g.Expanded) { ProductCount = g.Count }));
        }

        /// <summary>
        /// Clearing the selection raises ItemSelected again with null, which returns here.
        /// </summary>
        async Task OnCreateNewServiceRequest()
        {
            if (SelectedProduct == null)
                return;

            await NavigationService.NavigateToAsync<ServiceRequestViewModel>(SelectedProduct);
            SelectedProduct = null;
        }
    }
}
