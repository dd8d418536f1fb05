using Xamarin.Forms;

namespace Jalvalia.Controls
{
    /// <summary>
    /// The page of the video player; its platform renderer lets it turn to landscape.
    /// </summary>
    public class CustomContentPage : ContentPage
    {
    }
}
