using Jalvalia.ViewModels;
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

			// Leaving the mobile number or e-mail checks that it is not registered yet; the rest
			// of the form opens once both are unique.
			MobileNumber.Unfocused += MobileNumber_Unfocused;
			Email.Unfocused += Email_Unfocused;
		}

		private void MobileNumber_Unfocused(object sender, FocusEventArgs e)
		{
			SignUpViewModel vm = BindingContext as SignUpViewModel;
			if (!string.IsNullOrEmpty(vm.MobileNumber.Value))
			{
				vm.ValidateUniqueMobileEmailCommand.Execute("0");
			}
		}

		private void Email_Unfocused(object sender, FocusEventArgs e)
		{
			SignUpViewModel vm = BindingContext as SignUpViewModel;
			if (!string.IsNullOrEmpty(vm.Email.Value))
			{
				vm.ValidateUniqueMobileEmailCommand.Execute("1");
			}
		}
	}
}
