/*
 * Turns a view model type into its page and places that page under Application.Current.MainPage,
 * which is either a bare CustomNavigationView or a MainView whose Detail holds a
 * CustomNavigationView. Each navigation request passes from NavigateToAsync to
 * InternalNavigateToAsync. That method asks CreatePage for the page, which finds the page type by
 * naming convention through GetPageTypeForViewModel and hands the parameter to a typed constructor
 * where one exists. It then chooses where the page goes by its type and finally awaits the view
 * model's InitializeAsync with the same parameter. The back-stack and pop methods check the same
 * two root shapes to find the stack they act on. The root must already exist before pushes, so
 * InitializeAsync has to run first.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Jalvalia.Helpers;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels;
using Jalvalia.ViewModels.Base;
using Jalvalia.Views;
using Xamarin.Forms;

namespace Jalvalia.Services.Service
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Returns the binding context of the page just below the top of the root stack, at index
        /// Count - 2. For example, the stack [Home, Login] gives Home's view model. It only works
        /// when the root is a CustomNavigationView holding at least two pages. The result is null
        /// when that page's binding context is not a ViewModelBase.
        /// </summary>
        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                var customNavigation = Application.Current.MainPage as CustomNavigationView;
                var previousPage = customNavigation.Navigation.NavigationStack[customNavigation.Navigation.NavigationStack.Count - 2];
                return previousPage.BindingContext as ViewModelBase;
            }
        }

        /// <summary>
        /// Picks the start page from Settings.CustomerId. A null or empty id leads to
        /// HomeViewModel, which makes a bare CustomNavigationView the root. Any other value leads
        /// to WelcomeViewModel, which makes a MainView the root.
        /// </summary>
        public Task InitializeAsync()
        {
            if (string.IsNullOrEmpty(Settings.CustomerId))
                return NavigateToAsync<HomeViewModel>();
            else
                return NavigateToAsync<WelcomeViewModel>();
        }

        /// <summary>
        /// Passes a null parameter, so CreatePage uses parameterless constructors and the view
        /// model's InitializeAsync receives null.
        /// </summary>
        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), null);
        }

        /// <summary>
        /// The parameter both selects the page constructor in CreatePage and is passed to the view
        /// model's InitializeAsync.
        /// </summary>
        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), parameter);
        }

        /// <summary>
        /// Builds the page, places it according to its type, and only then initializes its view
        /// model, so the page is on screen before InitializeAsync runs.
        /// </summary>
        async Task InternalNavigateToAsync(Type viewModelType, object parameter)
        {
            Page page = CreatePage(viewModelType, parameter);

            // HomeView replaces the whole root, which discards any existing stack or MainView.
            if (page is HomeView)
            {
                Application.Current.MainPage = new CustomNavigationView(page);
            }
            else if (page is WelcomeView)
            {
                // WelcomeView gets a new MainView with a fresh navigation stack as its Detail,
                // which discards the previous root.
                Application.Current.MainPage = new MainView
                {
                    Detail = new CustomNavigationView(page)
                };
            }
            else if (page is LoginView || page is SignUpView || page is ForgotPasswordView || page is OTPView || page is ChangePasswordView)
            {
                // The sign-in pages are pushed onto a root CustomNavigationView. Otherwise the root
                // is a MainView, and they are pushed onto its detail's navigation stack.
                var navigationPage = Application.Current.MainPage as CustomNavigationView;
                if (navigationPage != null)
                {
                    await navigationPage.PushAsync(page);
                }
                else
                {
                    // This branch assumes a MainView root and pushes through Detail.Navigation, so
                    // it does not require the Detail to be a CustomNavigationView.
                    await (Application.Current.MainPage as MainView).Detail.Navigation.PushAsync(page);
                }
            }
            else
            {
                // Every other page needs a MainView root. The page is pushed onto the Detail's
                // stack when the Detail is a CustomNavigationView; otherwise a new stack starting
                // with this page replaces the Detail.
                var masterDetailPage = Application.Current.MainPage as MainView;
                var navigationPage = masterDetailPage.Detail as CustomNavigationView;
                if (navigationPage != null)
                {
                    await navigationPage.PushAsync(page);
                }
                else
                {
                    navigationPage = new CustomNavigationView(page);
                    masterDetailPage.Detail = navigationPage;
                }
                // Hides the master pane after the detail changes, so the new page is visible.
                masterDetailPage.IsPresented = false;
            }

            // The page's BindingContext must be a ViewModelBase by this point, or the cast gives
            // null and the call throws.
            await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
        }

        /// <summary>
        /// For the page types listed below, a null parameter selects the parameterless constructor
        /// and a non-null one is cast to the type that constructor expects. A parameter of any
        /// other type makes that cast throw InvalidCastException. Page types not listed are built
        /// with Activator, which ignores the parameter.
        /// </summary>
        Page CreatePage(Type viewModelType, object parameter)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                // Thrown when GetPageTypeForViewModel finds no type whose name matches.
                throw new Exception($"Cannot locate page type for {viewModelType}");
            }
            Page page;
            // OTPView accepts a Login or a Register object. Any other non-null parameter is
            // treated as a string.
            if (pageType == typeof(OTPView))
            {
                if (parameter == null)
                {
                    page = new OTPView();
                }
                else if (parameter is Models.Login)
                {
                    page = new OTPView((Models.Login)parameter);
                }
                else if (parameter is Models.Register)
                {
                    page = new OTPView((Models.Register)parameter);
                }
                else
                {
                    page = new OTPView((string)parameter);
                }
            }
            else if (pageType == typeof(ProductSubCategoriesView))
            {
                if (parameter == null)
                {
                    page = new ProductSubCategoriesView();
                }
                else
                {
                    // ProductSubCategoriesView and ProductMastersView both take a Filter as their
                    // parameter.
                    page = new ProductSubCategoriesView((Filter)parameter);
                }
            }
            else if (pageType == typeof(ProductMastersView))
            {
                if (parameter == null)
                {
                    page = new ProductMastersView();
                }
                else
                {
                    page = new ProductMastersView((Filter)parameter);
                }
            }
            else if (pageType == typeof(ProductCategoriesView))
            {
                if (parameter == null)
                {
                    page = new ProductCategoriesView();
                }
                else
                {
                    page = new ProductCategoriesView((string)parameter);
                }
            }
            else if (pageType == typeof(StateSelectorView))
            {

                // The selector pages (state, district, city, pin code, address, product) all take
                // a string parameter.
                if (parameter == null)
                {
                    page = new StateSelectorView();
                }
                else
                {
                    page = new StateSelectorView((string)parameter);
                }
            }
            else if (pageType == typeof(MyProductDetailsView))
            {

                if (parameter == null)
                {
                    page = new MyProductDetailsView();
                }
                else
                {
                    // MyProductDetailsView and ServiceRequestView both take the ExistingProducts
                    // entry they show.
                    page = new MyProductDetailsView((Models.ExistingProducts)parameter);
                }
            }
            else if (pageType == typeof(DistrictSelectorView))
            {
                if (parameter == null)
                {
                    page = new DistrictSelectorView();
                }
                else
                {
                    page = new DistrictSelectorView((string)parameter);
                }
            }
            else if (pageType == typeof(CitySelectorView))
            {
                if (parameter == null)
                {
                    page = new CitySelectorView();
                }
                else
                {
                    page = new CitySelectorView((string)parameter);
                }
            }
            else if (pageType == typeof(PinCodeSelectorView))
            {
                if (parameter == null)
                {
                    page = new PinCodeSelectorView();
                }
                else
                {
                    page = new PinCodeSelectorView((string)parameter);
                }
            }
            else if (pageType == typeof(AddressSelectorView))
            {
                if (parameter == null)
                {
                    page = new AddressSelectorView();
                }
                else
                {
                    page = new AddressSelectorView((string)parameter);
                }
            }
            else if (pageType == typeof(ProductSelectorView))
            {
                if (parameter == null)
                {
                    page = new ProductSelectorView();
                }
                else
                {
                    page = new ProductSelectorView((string)parameter);
                }
            }
            else if (pageType == typeof(ServiceRequestView))
            {
                if (parameter == null)
                {
                    page = new ServiceRequestView();
                }
                else
                {
                    page = new ServiceRequestView((Models.ExistingProducts)parameter);
                }
            }
            else if (pageType == typeof(ForgotPasswordView))
            {
                if (parameter == null)
                {
                    page = new ForgotPasswordView();
                }
                else
                {
                    page = new ForgotPasswordView((string)parameter);
                }
            }
            else if (pageType == typeof(ChangePasswordView))
            {

                // ChangePasswordView takes either the ForgotPasswordOTP result or a string,
                // checked in that order.
                if (parameter == null)
                {
                    page = new ChangePasswordView();
                }
                else if (parameter is Models.ForgotPasswordOTP)
                {
                    page = new ChangePasswordView((Models.ForgotPasswordOTP)parameter);
                }
                else
                {
                    page = new ChangePasswordView((string)parameter);
                }
            }
            else if (pageType == typeof(YouTubeVideosListView))
            {
                if (parameter == null)
                {
                    page = new YouTubeVideosListView();
                }
                else
                {
                    page = new YouTubeVideosListView((string)parameter);
                }
            }
            else if (pageType == typeof(YouTubeVideoPlaybackView))
            {
                if (parameter == null)
                {
                    page = new YouTubeVideoPlaybackView();
                }
                else
                {
                    page = new YouTubeVideoPlaybackView((Models.YouTubeItem)parameter);
                }
            }
            else if (pageType == typeof(AddressDetailsView))
            {
                if (parameter == null)
                {
                    page = new AddressDetailsView();
                }
                else
                {
                    page = new AddressDetailsView((string)parameter);
                }
            }
            else if (pageType == typeof(ServiceRequestHistoryDetailsView))
            {
                if (parameter == null)
                {
                    page = new ServiceRequestHistoryDetailsView();
                }
                else
                {
                    page = new ServiceRequestHistoryDetailsView((Models.ServiceRequestHistory)parameter);
                }
            }

            else if (pageType == typeof(CustomerProfileEditView))
            {
                if (parameter == null)
                {
                    page = new CustomerProfileEditView();
                }
                else
                {
                    page = new CustomerProfileEditView((Models.CustomerProfile)parameter);
                }
            }
            else
            {
                // Needs a public parameterless constructor; the cast gives null if the type is not
                // a Page.
                page = Activator.CreateInstance(pageType) as Page;
            }
            return page;
        }
        /// <summary>
        /// Removes every page below the top of a root CustomNavigationView, walking from index
        /// Count - 2 down to 0. For example, the stack [Home, Login, OTP] loses Login and then
        /// Home, leaving only OTP. Going downward means each removal shifts only entries above the
        /// current index, so lower indices stay valid. When the root is a MainView, nothing is
        /// removed.
        /// </summary>
        public Task RemoveBackStackAsync()
        {
            var navigationPage = Application.Current.MainPage as CustomNavigationView;
            if (navigationPage != null)
            {
                for (int i = navigationPage.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                {
                    var page = navigationPage.Navigation.NavigationStack[i];
                    navigationPage.Navigation.RemovePage(page);
                }
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Removes the page directly below the top, either from the root stack or from the MainView
        /// Detail's stack. For example, [Home, Login, OTP] becomes [Home, OTP], so going back from
        /// OTP lands on Home. The stack needs at least two pages.
        /// </summary>
        public Task RemoveLastFromBackStackAsync()
        {
            var navigationPage = Application.Current.MainPage as CustomNavigationView;
            if (navigationPage != null)
            {
                navigationPage.Navigation.RemovePage(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2]);
            }
            else
            {
                var masterDetailPage = (Application.Current.MainPage as MainView);
                navigationPage = masterDetailPage.Detail as CustomNavigationView;
                navigationPage.Navigation.RemovePage(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2]);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Every "Model" in the full name is removed, and the type is looked up in the view model's
        /// assembly. For example, Jalvalia.ViewModels.HomeViewModel becomes
        /// Jalvalia.Views.HomeView. Replace strips every occurrence, so "Model" anywhere else in a
        /// name is removed too. Type.GetType returns null when nothing matches.
        /// </summary>
        Type GetPageTypeForViewModel(Type viewModelType)
        {
            var viewName = viewModelType.FullName.Replace("Model", string.Empty);
            var viewAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            var viewTypeName = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewAssemblyName);
            return Type.GetType(viewTypeName);
        }

        /// <summary>
        /// Pops the top page from whichever stack the root exposes. In the MainView case the Detail
        /// must be a CustomNavigationView.
        /// </summary>
        public async Task PopAsync()
        {
            var navigationPage = Application.Current.MainPage as CustomNavigationView;
            if (navigationPage != null)
            {
                await navigationPage.Navigation.PopAsync();
            }
            else
            {
                var masterDetailPage = (Application.Current.MainPage as MainView);
                navigationPage = masterDetailPage.Detail as CustomNavigationView;
                await navigationPage.Navigation.PopAsync();
            }
        }
    }
}
