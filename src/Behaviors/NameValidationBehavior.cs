using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Allows letters, spaces and dots only.
    /// </summary>
    public class NameValidationBehavior : TextRuleBehavior<Entry>
    {
        protected override string Pattern => @"^[A-Za-z .]*$";
    }
}
