/*
 * Passes when the value's ToString text is one or more ASCII letters or spaces. "Ann Lee" passes,
 * while null, empty text, digits, apostrophes and accented letters fail.
 */
using System.Text.RegularExpressions;

namespace Jalvalia.Validations.Rules
{
    public class IsLettersAndSpacesRule<T> : IValidationRule<T>
    {
        const string lettersAndSpacesRegex = @"^[ A-Za-z]+$";
        public string ValidationMessage { get; set; }

		public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return Regex.IsMatch(value.ToString(), lettersAndSpacesRegex);
		}
    }
}
