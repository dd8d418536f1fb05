/*
 * Code-behind for a XAML-defined content view that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceRequestHistoryTemplateView : ContentView
	{
		public ServiceRequestHistoryTemplateView ()
		{
			// Builds the elements declared in the paired XAML; without this call the view stays
			// empty.
			InitializeComponent ();
		}
	}
}
