using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// A mobile number starts with 6, 7, 8 or 9.
    /// </summary>
    public class MobileNumberStartValidationBehavior : TextRuleBehavior<Entry>
    {
        protected override string Pattern => @"^[6-9]";
    }
}
