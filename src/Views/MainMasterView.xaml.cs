/*
 * Fills the side menu with a fixed list of entries. Each entry gives an Id, the title shown, the
 * page type to open and, for some entries, a message about needing internet.
 */
using System.Collections.Generic;
using Jalvalia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    /// <summary>
    /// The side menu of MainView. MainView opens the page of the entry picked; "Logout" is matched
    /// by its title and Service Request asks which kind first.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMasterView : ContentPage
    {
        public MainMasterView()
        {
            // InitializeComponent must run first, since it creates the XAML-declared ListView that
            // the next step fills.
            InitializeComponent();

            // Built once and assigned directly as ItemsSource, so the entries never change while
            // the page lives. Ids run from 0 to 13 in display order. Service Request, Product
            // Catalogue, Loyalty Points, FAQs, Help and Support and Logout set no
            // NoInternetAlertMsg, leaving it null. Logout also sets no TargetType, so that stays
            // null too.
            ListView.ItemsSource = new List<MainPageMenuItem>
            {
                new MainPageMenuItem { Id = 0, Title = "My Profile", TargetType = typeof(CustomerProfileView), NoInternetAlertMsg = "Need internet connectivity to view/edit My Profile!" },
                new MainPageMenuItem { Id = 1, Title = "Product Registration", TargetType = typeof(ProductRegistrationView), NoInternetAlertMsg = "Need internet connectivity for New Product Registration!" },
                new MainPageMenuItem { Id = 2, Title = "My Products", TargetType = typeof(MyProductsView), NoInternetAlertMsg = "Need internet connectivity to view My Registered Products!" },
                new MainPageMenuItem { Id = 3, Title = "Service Request", TargetType = typeof(ServiceRequestView) },
                new MainPageMenuItem { Id = 4, Title = "Store Locator", TargetType = typeof(GeoLocatorView), NoInternetAlertMsg = "Need internet connectivity to view Store Locator!" },
                new MainPageMenuItem { Id = 5, Title = "Product Videos", TargetType = typeof(YouTubePlaylistsView), NoInternetAlertMsg = "Need internet connectivity to view Product Videos!" },
                new MainPageMenuItem { Id = 6, Title = "My Wishlist", TargetType = typeof(WishlistView), NoInternetAlertMsg = "Need internet connectivity to view Wishlist!" },
                new MainPageMenuItem { Id = 7, Title = "Product Catalogue", TargetType = typeof(ProductCatalogView) },
                new MainPageMenuItem { Id = 8, Title = "Buy Online", TargetType = typeof(PurchaseProductView), NoInternetAlertMsg = "Need internet connectivity to visit Online Store!" },
                new MainPageMenuItem { Id = 9, Title = "Loyalty Points", TargetType = typeof(LoyaltyPointsView) },
                new MainPageMenuItem { Id = 10, Title = "Feedback", TargetType = typeof(CustomerFeedbackView), NoInternetAlertMsg = "Need internet connectivity to submit Feedback!" },
                new MainPageMenuItem { Id = 11, Title = "FAQs", TargetType = typeof(FAQsView) },
                new MainPageMenuItem { Id = 12, Title = "Help and Support", TargetType = typeof(HelpAndSupportView) },
                new MainPageMenuItem { Id = 13, Title = "Logout" }
            };
        }
    }
}
