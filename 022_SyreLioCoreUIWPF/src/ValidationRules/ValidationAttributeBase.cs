/*
 * Base for the attributes here: GetProperty finds a property of the validated object's type by
 * name, giving null for an empty or unknown name.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SyreLio.Core.UI.WPF.ValidationRules
{
    public class ValidationAttributeBase : ValidationAttribute
    {
        protected string _lastError;

        protected PropertyInfo GetProperty(string name, ValidationContext validationContext)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return validationContext.ObjectType.GetProperty(name);
            }

            return null;
        }

        /// <summary>
        /// Returns the message a subclass stored in _lastError during IsValid, ignoring both name
        /// and ErrorMessage.
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            return _lastError;
        }
    }
}
