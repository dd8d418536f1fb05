using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    /// <summary>
    /// One notification of NotificationsView: its date and its message.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsTemplateView : ContentView
    {
        public NotificationsTemplateView()
        {
            InitializeComponent();
        }
    }
}
