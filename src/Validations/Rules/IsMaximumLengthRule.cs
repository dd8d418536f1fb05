namespace Jalvalia.Validations.Rules
{
    public class IsMaximumLengthRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Null fails even though its length would be zero. With a limit of 10, "abcdefghij" passes
        /// and one more character fails.
        /// </summary>
        int _maxLength;
        public string ValidationMessage { get; set; }
        /// <summary>
        /// Validates length of the string is less than or quals to provided length
        /// </summary>
        /// <param name="maxLength">Maximum acceptable length of input string</param>
        public IsMaximumLengthRule(int maxLength)
        {
            _maxLength = maxLength;
        }
        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return value.ToString().Length <= _maxLength;
        }
    }
}
