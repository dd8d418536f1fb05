using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Allows letters and digits only.
    /// </summary>
    public class LettersAndNumbersValidationBehavior : TextRuleBehavior<Entry>
    {
        protected override string Pattern => @"^[A-Za-z0-9]*$";
    }
}
