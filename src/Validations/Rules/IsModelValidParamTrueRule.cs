/*
 * Passes only for a PinCode whose UserEnteredPinCodeIsValid flag is true. Null and values of any
 * other type fail, so the rule reads a flag rather than checking text.
 */
using Jalvalia.Models;

namespace Jalvalia.Validations.Rules
{
    public class IsModelValidParamTrueRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }
            if (value is PinCode)
            {
                return (value as PinCode).UserEnteredPinCodeIsValid;
            }

            return false;
        }
    }
}
