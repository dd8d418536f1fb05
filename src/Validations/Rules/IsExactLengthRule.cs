namespace Jalvalia.Validations.Rules
{
    /// <summary>
    /// Null always fails. Any other value is compared by the length of its ToString(), so an int
    /// 1234 passes a rule built with 4.
    /// </summary>
    public class IsExactLengthRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }
        int _length;
        /// <summary>
        /// Validates length of the string is equals to provided length
        /// </summary>
        /// <param name="length">Length of input string</param>
        public IsExactLengthRule(int length)
        {
            _length = length;
        }
        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            return value.ToString().Length == _length;
		}
    }
}
