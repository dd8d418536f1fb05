using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    /// <summary>
    /// One wishlist item: the product and its category.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WishlistTemplateView : ContentView
    {
        public WishlistTemplateView()
        {
            InitializeComponent();
        }
    }
}
