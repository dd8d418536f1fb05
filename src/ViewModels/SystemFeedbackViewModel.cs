/*
 * Declares a view model with only an empty parameterless constructor and no members of its own.
 */
namespace Jalvalia.ViewModels
{
    using Jalvalia.Models;
    using Jalvalia.Services.IService;
    using Plugin.Media;
    using Xamarin.Forms;

    public class SystemFeedbackViewModel : Base.ViewModelBase
    {
        public SystemFeedbackViewModel()
        {
        }
    }
}
