/*
 * Product details page whose second constructor hands the chosen product to the page's view model.
 */
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProductDetailsView : ContentPage
    {
        public MyProductDetailsView()
        {
            InitializeComponent();
        }

        public MyProductDetailsView(ExistingProducts selectedProduct)
        {
            // BindingContext is read only after InitializeComponent; if it is not a
            // MyProductDetailsViewModel, the as-cast yields null and the assignment throws.
            InitializeComponent();
            (BindingContext as MyProductDetailsViewModel).SelectedProduct = selectedProduct;
        }
    }
}
