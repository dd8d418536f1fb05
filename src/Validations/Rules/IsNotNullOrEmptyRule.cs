using System.Collections.Generic;

namespace Jalvalia.Validations.Rules
{
    /// <summary>
    /// Fails for null, for the type's default value (an unset date, say) and for a value whose
    /// ToString() text is empty or blank, as with a placeholder pin code or file.
    /// </summary>
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null || EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                return false;
            }
            return !string.IsNullOrWhiteSpace(value.ToString());
        }
    }
}
