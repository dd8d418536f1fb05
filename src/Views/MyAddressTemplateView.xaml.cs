/*
 * A reusable address item view whose edit and delete taps broadcast the bound Address through
 * MessagingCenter, so subscribers must use the same sender type, Address argument and message
 * string.
 */
using System;
using Jalvalia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAddressTemplateView : ContentView
    {
        public MyAddressTemplateView()
        {
            InitializeComponent();
        }

        private void editAddress_Tapped(object sender, EventArgs e)
        {
            // The as cast yields null when the binding context is not an Address, and that null is
            // still sent.
            Address address = (BindingContext as Address);
            MessagingCenter.Send<MyAddressTemplateView, Address>(this, "EDIT_ADDRESS", address);
        }

        private void deleteAddress_Tapped(object sender, EventArgs e)
        {
            Address address = (BindingContext as Address);
            // Same payload as editing, told apart only by the message string.
            MessagingCenter.Send<MyAddressTemplateView,Address>(this, "DELETE_ADDRESS", address);
        }
    }
}
