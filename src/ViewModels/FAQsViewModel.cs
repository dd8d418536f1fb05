using System.Windows.Input;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// The FAQ page, which shows the support site's answers in a web view.
    /// </summary>
    public class FAQsViewModel : ViewModelBase
    {
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());
    }
}
