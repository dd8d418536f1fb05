/*
 * Declares one settable IsValid flag for objects that track validity.
 */
namespace Jalvalia.Validations
{
    public interface IValidity
    {
        bool IsValid { get; set; }

        
    }
}
