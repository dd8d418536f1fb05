namespace Jalvalia.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class GeoLocatorTemplateView : global::Xamarin.Forms.ContentView {
        
        public GeoLocatorTemplateView() {
            // Loads the compiled XAML; elements and bindings exist only after this.
            this.InitializeComponent();
        }
    }
}
