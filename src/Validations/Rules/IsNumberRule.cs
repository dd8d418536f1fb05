/*
 * A validation rule that passes only when the value's ToString() text is one or more digits 0-9;
 * null fails, and so do signs, spaces and decimal points.
 */
using System.Text.RegularExpressions;

namespace Jalvalia.Validations.Rules
{
    public class IsNumberRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Digits only, at least one.
        /// </summary>
        const string numberRegex = @"^[0-9]+$";
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return Regex.IsMatch(value.ToString(), numberRegex);
        }
    }
}
