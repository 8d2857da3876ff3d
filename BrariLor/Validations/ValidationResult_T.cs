/*
 * Extends ValidationResult with a typed value for validations that produce a result.
 */
namespace BrariLor.Validations
{
    public class ValidationResult<T> : ValidationResult
    {
        public T ValidatedResult { get; set; }
    }
}
