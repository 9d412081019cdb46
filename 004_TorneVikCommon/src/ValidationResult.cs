/*
 * Collects validation error messages. A result starts valid and stays invalid once any error has
 * been added.
 */
using System.Collections.Generic;

namespace TorneVik.Common
{
    public class ValidationResult
    {
        public ValidationResult()
        {
            Messages = new List<string>();
            IsValid = true;
        }

        /// <summary>
        /// Returns a new instance on every access, so adding errors to one Success result never
        /// affects another.
        /// </summary>
        public static ValidationResult Success => new ValidationResult();

        /// <summary>
        /// Returns this so calls chain: new ValidationResult().AddError("a").AddError("b") gives
        /// IsValid false with two messages.
        /// </summary>
        public ValidationResult AddError(string message)
        {
            Messages.Add(message);
            IsValid = false;
            return this;
        }
        
        /// <summary>
        /// Uses only error.Message; a null error throws.
        /// </summary>
        public ValidationResult AddError(Error error)
        {
            return AddError(error.Message);
        }
        
        public bool IsValid { get; private set; }
        public IList<string> Messages { get; private set; }
    }

    public class ValidationUtil
    {
        public static ValidationResult Validate(object instance)
        {
            return ValidationResult.Success;
        }
    }
    
}
