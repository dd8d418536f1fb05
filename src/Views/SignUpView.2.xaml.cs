using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpView : ContentPage
    {
        /// <summary>
        /// Markup is compiled ahead of time because of the XamlCompilation attribute.
        /// </summary>
        public SignUpView()
        {
            InitializeComponent();
        }
    }
}
