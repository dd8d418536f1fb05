using System;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    /// <summary>
    /// One registered product of MyProductsView; tapping the row asks for a service request, its
    /// info icon opens the product's details.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProductsTemplateView : ContentView
    {
        public MyProductsTemplateView()
        {
            InitializeComponent();
        }

        private async void productDetails_Tapped(object sender, EventArgs e)
        {
            await ViewModelLocator.Resolve<INavigationService>().NavigateToAsync<MyProductDetailsViewModel>(BindingContext as ExistingProducts);
        }
    }
}
