using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        /// <summary>
        /// Binding context comes from ViewModelLocator.AutoWireViewModel in the XAML.
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
