using System.Text.RegularExpressions;

namespace Jalvalia.Validations.Rules
{
    public class IsPasswordRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Letters and digits only, at least 8, with at least one letter and one digit.
        /// </summary>
        const string passwordRegex = @"^(?=.*[A-Za-z])(?=.*\d)[A-Za-z\d]{8,}$";
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return Regex.IsMatch(value.ToString(), passwordRegex);
        }
    }
}
