using Xamarin.Forms;

namespace Jalvalia.Controls
{
    /// <summary>
    /// An entry whose platform renderer draws no underline or border.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
