using System.Text.RegularExpressions;

namespace Jalvalia.Validations.Rules
{
    public class IsLettersNumbersAndSpacesRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Letters, digits and spaces, so "ab 12" passes. Empty input fails because of the plus.
        /// </summary>
        const string lettersNumbersSpacesRegex = @"^[a-zA-Z0-9 ]+$";       

        public string ValidationMessage { get; set; }
		public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return Regex.IsMatch(value.ToString(), lettersNumbersSpacesRegex);
        }
    }
}
