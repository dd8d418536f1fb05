// Stand-in for FFImageLoading.Forms.CachedImage: an image view; there is no image cache here.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
