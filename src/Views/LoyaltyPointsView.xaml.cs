/*
 * Xamarin.Forms page whose layout is built from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoyaltyPointsView : ContentPage
	{	
		public LoyaltyPointsView()
		{
			// Creates the XAML-declared controls.
			InitializeComponent ();
		}
	}
}
