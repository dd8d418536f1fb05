using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// Help and support: customer care by phone or e-mail.
    /// </summary>
    public class HelpAndSupportViewModel : CustomerCareViewModel
    {
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());
    }
}
