/*
 * Declares no state or behaviour beyond what ViewModelBase supplies.
 */
using Jalvalia.Models;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class YouTubeVideoPlaybackViewModel : ViewModelBase
    {
        public YouTubeVideoPlaybackViewModel()
        {
        }
    }
}
