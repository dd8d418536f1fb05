using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Allows the characters of an address: letters, digits, spaces and , . - / # ( ) &.
    /// </summary>
    public class AddressValidationBehavior : TextRuleBehavior<Entry>
    {
        protected override string Pattern => @"^[A-Za-z0-9 ,.\-/#()&]*$";
    }
}
