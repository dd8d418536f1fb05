/*
 * Declares setting a coloured text badge on a page's toolbar item.
 */
using Xamarin.Forms;

namespace Jalvalia.Services.IService
{
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
    }
}
