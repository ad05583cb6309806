namespace SyreLio.Core.UI.WPF.ValidationRules
{
    using SyreLio.Core.Resources;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;
    
    /// <summary>
    /// Represents validation rule to check if string is empty
    /// </summary>
    public class EmptyStringValidationRule : ValidationRule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyStringValidationRule" /> class.
        /// </summary>
        public EmptyStringValidationRule()
        {
            // setting standard validation config
            this.ValidatesOnTargetUpdated = true;
            // Validation runs after the binding has written the value to the source, so a
            // BindingExpression reaches this rule instead of the raw text.
            this.ValidationStep = ValidationStep.UpdatedValue;
        }

        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>ValidationResult.ValidResult if the value is valid; otherwise, a ValidationResult, with System.Windows.Controls.ValidationResult.IsValid set to false.</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // init variable
            string resultString = null;

            // retrieve value from bindig
            if (value is BindingExpression)
            {
                // At the UpdatedValue step the value arrives as the binding expression, so the
                // committed source property is read back through it.
                BindingExpression expression = (BindingExpression)value;

                object objValue = null;

                // First level binding
                if (expression.ResolvedSource != null)
                {
                    // Only the directly resolved source property is read; the property name must
                    // exist on the source type or GetProperty returns null and this line throws.
                    objValue = expression.ResolvedSource.GetType().GetProperty(expression.ResolvedSourcePropertyName).GetValue(expression.ResolvedSource, null);
                }

                // A null source, or a null property value, leaves resultString null and fails as
                // empty.
                if (objValue != null)
                {
                    resultString = objValue.ToString();
                }
            }
            else
            {
                // for simple string value
                if (value != null)
                {
                    resultString = value.ToString();
                }
            }

            // Check value
            if (string.IsNullOrWhiteSpace(resultString))
            {
                // Null, empty and whitespace-only text all fail with the same message.
                return new ValidationResult(false, Resources.Properties.Resources.EmptyStringValidationError);
            }

            // Success
            return ValidationResult.ValidResult;
        }
    }
}
