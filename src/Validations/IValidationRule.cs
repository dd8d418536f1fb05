/*
 * Declares a generic rule whose Check tests a value and whose message can be set.
 */
namespace Jalvalia.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value);
    }
}
