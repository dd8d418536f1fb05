/*
 * Drives the side-menu navigation of a master-detail page by routing each selected menu row to one
 * of four outcomes. Logout asks for confirmation, blanks stored user settings and replaces the app
 * root with a navigation page around the home view. The product-catalog row opens another app
 * through a platform service. The service-request row first asks which of three sub-pages to open,
 * and other rows push their page onto the detail navigation stack unless an offline alert blocks
 * them; the list selection is cleared afterwards.
 */
using Jalvalia.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.Services.IService;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : MasterDetailPage
    {
        public MainView()
        {
            InitializeComponent();

            // Every menu tap is handled by ListView_ItemSelected; MasterView is only available
            // after InitializeComponent has run.
            MasterView.ListView.ItemSelected += ListView_ItemSelected;
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Models.MainPageMenuItem;
            // Clearing SelectedItem further down raises this event again with a null selection, so
            // this return keeps the handler from acting on its own reset.
            if (item == null)
                return;

            // The logout branch replaces page before it is used, and every path that creates a
            // page sets pageType first.
            Page page = new MainView();
            Type pageType = typeof(MainView);

            if (item.Title == "Logout")
            {
                page = new CustomNavigationView(new HomeView());
            }
            else if (item.TargetType == typeof(ServiceRequestView))
            {
                string[] serviceRequestOptions = { "\t• New Request", "\t• New Request for Registered Products", "\t• Service Request History" };
                // The chosen option sets the page type and overwrites Title and the offline
                // message on the menu item itself. Any other result marks the row Cancel, so
                // nothing opens.
                string choice = await DisplayActionSheet("Please select any one", "", null, serviceRequestOptions);
                if (choice == "\t• New Request")
                {
                    pageType = typeof(InstallationDemoRequestView);
                    item.Title = "Installation/Demo Request";
                    item.NoInternetAlertMsg = "Need internet connectivity to create new service request!";
                }
                else if (choice == "\t• New Request for Registered Products")
                {
                    pageType = typeof(MyProductsView);
                    item.Title = "My Registered Products";
                    item.NoInternetAlertMsg = "Need internet connectivity to create new request for registered products!";
                }
                else if (choice == "\t• Service Request History")
                {
                    pageType = typeof(ServiceRequestHistoryView);
                    item.Title = "Service Request History";
                    item.NoInternetAlertMsg = "Need internet connectivity to view service request history!";
                }
                else
                {
                    item.Title = "Cancel";
                }
            }
            else
            {
                pageType = item.TargetType;
            }
            // The catalog row does not navigate inside this page. It closes the menu and passes a
            // platform-specific store address or package name to IOpenAppService; other platforms
            // just return.
            if (item.Title != "Logout" && item.TargetType == typeof(ProductCatalogView))
            {
                IsPresented = false;
                MasterView.ListView.SelectedItem = null;

                string id = "";
                if (Device.RuntimePlatform == Device.iOS)
                {
                    id = "https://itunes.apple.com/us/app/jalvalia-mcatalogue/id990220029";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    id = "com.jalvalia.trumplify";
                }
                else
                    return;

                var intent = DependencyService.Get<IOpenAppService>(DependencyFetchTarget.GlobalInstance);
                intent.Launch(id);
            }
            else if (item.Title != "Logout" && item.TargetType != typeof(ServiceRequestView))
            {
                // CheckIfFeatureIsComingSoon returns false for every type, so this goes straight
                // to the connectivity check.
                var shouldShowComingSoon = await CheckIfFeatureIsComingSoon(item.TargetType);

                if (shouldShowComingSoon)
                {
                    await DisplayAlert("", "Coming Soon!", "OK");
                }
                else if (CheckConnection.DoINotHaveInternet() && !string.IsNullOrEmpty(item.NoInternetAlertMsg) )
                {
                    await DisplayAlert("", item.NoInternetAlertMsg.ToUpper(), "Ok");
                }
                else
                {
                    // The page type needs a public parameterless constructor, otherwise
                    // CreateInstance throws.
                    page = (Page)Activator.CreateInstance(pageType);
                    page.Title = item.Title;

                    IsPresented = false;

                    // Pushing onto the existing navigation page keeps back navigation; otherwise
                    // the new page becomes the root of a fresh navigation page.
                    if (Detail is CustomNavigationView cp)
                    {
                        await cp.PushAsync(page);
                    }
                    else
                    {
                        cp = new CustomNavigationView(page);
                        Detail = cp;
                    }
                }

                // With the selection cleared, tapping the same row again raises ItemSelected.
                MasterView.ListView.SelectedItem = null;
            }
            else if (item.Title != "Logout" && item.TargetType == typeof(ServiceRequestView))
            {
                if (item.Title != "Cancel" )
                {
                    if (CheckConnection.DoINotHaveInternet() && !string.IsNullOrEmpty(item.NoInternetAlertMsg))
                    {
                        await DisplayAlert("", item.NoInternetAlertMsg.ToUpper(), "Ok");
                    }
                    else
                    {
                        page = (Page)Activator.CreateInstance(pageType);
                        page.Title = item.Title;

                        IsPresented = false;

                        if (Detail is CustomNavigationView cp)
                        {
                            await cp.PushAsync(page);
                        }
                        else
                        {
                            cp = new CustomNavigationView(page);
                            Detail = cp;
                        }
                    }
                    
                }

                MasterView.ListView.SelectedItem = null;
            }
            else
            {
                // The menu closes and the row is deselected whether or not the user confirms.
                IsPresented = false;
                MasterView.ListView.SelectedItem = null;

                if (await DisplayAlert("", "Are you sure you want to logout?".ToUpper(), "Yes", "No"))
                {
                    // Logout sets each stored user field listed here to an empty string.
                    Settings.UserName = "";
                    Settings.Password = "";
                    Settings.CustomerId = "";
                    Settings.FirstName = "";
                    Settings.LastName = "";
                    Settings.MobileNumber = "";
                    Settings.PinCode = "";

                    // page is the navigation page around HomeView built earlier, so the whole
                    // master-detail view, menu included, is replaced.
                    Application.Current.MainPage = page;
                }
            }
        }

        /// <summary>
        /// Returns false for any target type without awaiting, so the task completes at once.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckIfFeatureIsComingSoon(Type targetType)
        {
            return false;
        }
    }
}
