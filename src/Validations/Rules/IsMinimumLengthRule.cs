namespace Jalvalia.Validations.Rules
{
    public class IsMinimumLengthRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Null fails, and an empty string passes only when the minimum is 0. With a minimum of 3,
        /// "ab" fails and "abc" passes.
        /// </summary>
        int _minLength;
        public string ValidationMessage { get; set; }
        /// <summary>
        /// Validates length of the string is greater than or quals to provided length
        /// </summary>
        /// <param name="minLength">Minimum acceptable length of input string</param>
        public IsMinimumLengthRule(int minLength)
        {
            _minLength = minLength;
        }
        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return value.ToString().Length >= _minLength;
        }
    }
}
