using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Allows digits only.
    /// </summary>
    public class NumberValidationBehavior : TextRuleBehavior<Entry>
    {
        protected override string Pattern => @"^[0-9]*$";
    }
}
