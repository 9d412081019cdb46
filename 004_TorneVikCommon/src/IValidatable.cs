/*
 * Implemented by objects that check themselves and report a ValidationResult.
 */
namespace TorneVik.Common
{
    public interface IValidatable
    {
        ValidationResult IsValid();
    }
}
