using Xamarin.Forms;

namespace Jalvalia.Controls
{
    /// <summary>
    /// The web view of the video player; its platform renderer allows inline media playback.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
