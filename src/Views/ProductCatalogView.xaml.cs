using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    /// <summary>
    /// The product catalogue lives in its own app; this page opens it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductCatalogView : ContentPage
    {
        public ProductCatalogView()
        {
            InitializeComponent();
        }
    }
}
