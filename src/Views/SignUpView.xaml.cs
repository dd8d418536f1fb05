using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignUpView : ContentPage
	{
		/// <summary>
		/// Binding context comes from ViewModelLocator.AutoWireViewModel in the XAML, not here.
		/// Markup is compiled ahead of time because of the XamlCompilation attribute.
		/// </summary>
		public SignUpView()
		{
			// Must run before any named element or binding is used.
			InitializeComponent();
		}
	}
}
