/*
 * Code-behind for a content view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeoLocatorTemplateView : ContentView {
        
        public GeoLocatorTemplateView() {
            // Builds the XAML-defined child elements; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
