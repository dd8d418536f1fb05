using System;
using System.Windows.Input;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// The customer-care numbers and e-mail, with the commands that call and write to them, as
    /// Home and Help and Support show them.
    /// </summary>
    public class CustomerCareViewModel : ViewModelBase
    {
        public string CustomerCare1 => "1800 000 1111";
        public string CustomerCare2 => "1800 000 2222";
        public string Email => "care@jalvalia.example";

        public ICommand CallCustomerCare1Command => new Command(() => Device.OpenUri(new Uri("tel:" + CustomerCare1.Replace(" ", ""))));
        public ICommand CallCustomerCare2Command => new Command(() => Device.OpenUri(new Uri("tel:" + CustomerCare2.Replace(" ", ""))));
        public ICommand SendMailCommand => new Command(() => Device.OpenUri(new Uri("mailto:" + Email)));
    }
}
