using Xamarin.Forms;

namespace Jalvalia.Views
{
    /// <summary>
    /// The app's navigation stack, in the brand colours.
    /// </summary>
    public class CustomNavigationView : NavigationPage
    {
        public CustomNavigationView(Page root) : base(root)
        {
            BarBackgroundColor = Color.FromHex("#0D3276");
            BarTextColor = Color.White;
        }
    }
}
