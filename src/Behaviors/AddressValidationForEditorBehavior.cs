using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Allows the characters of an address or a description in an editor: letters, digits, spaces, line breaks and , . - / # ( ) &.
    /// </summary>
    public class AddressValidationForEditorBehavior : TextRuleBehavior<Editor>
    {
        protected override string Pattern => @"^[A-Za-z0-9 \r\n,.\-/#()&]*$";
    }
}
