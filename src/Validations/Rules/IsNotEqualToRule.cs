using System;
namespace Jalvalia.Validations.Rules
{
    public class IsNotEqualToRule<T> : IValidationRule<T>
    {
        T _comparer;

        public string ValidationMessage { get; set; }
        /// <summary>
        /// Validates provided string is not equal to comparer string
        /// </summary>
        /// <param name="comparer">String to compare with actual string</param>
        public IsNotEqualToRule(T comparer)
        {
            _comparer = comparer;
        }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            // Both sides are compared as ToString() text, so 5 and "5" count as equal. A null
            // comparer throws here.
            return value.ToString() != _comparer.ToString();
        }
    }
}
