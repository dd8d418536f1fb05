using System.Text.RegularExpressions;

namespace Jalvalia.Validations.Rules
{
    public class IsEmailAddressRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// One @ with text before it and a dotted domain after it, no spaces.
        /// </summary>
        const string emailRegex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return Regex.IsMatch(value.ToString(), emailRegex);
        }
    }
}
