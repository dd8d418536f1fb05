/*
 * Code-behind for a page showing one service request history entry; the second constructor passes
 * the chosen request to the page's view model.
 */
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceRequestHistoryDetailsView : ContentPage
    {
        public ServiceRequestHistoryDetailsView()
        {
            InitializeComponent();
        }

        public ServiceRequestHistoryDetailsView(ServiceRequestHistory selectedRequest)
        {
            // This must run before the cast, which reads the BindingContext afterwards; if that is
            // not a ServiceRequestHistoryDetailsViewModel, the cast yields null and the assignment
            // throws.
            InitializeComponent();

            (this.BindingContext as ServiceRequestHistoryDetailsViewModel).SelectedRequest = selectedRequest;
        }
    }
}
