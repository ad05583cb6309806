namespace SyreLio.Core.UI.WPF.ValidationRules
{
    using SyreLio.Core.Resources;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// Represents validation attribute for int properties that can have min and max values defined by dynamic properties values
    /// </summary>
    public class IntDynamicRangeAttribute : ValidationAttribute
    {
        /// <summary>
        /// Indicates whether the message is default or custom
        /// </summary>
        public bool CustomErrorMessageSet = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntDynamicRangeAttribute" /> class.
        /// </summary>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maxPropertyName">Name of the maximum property.</param>
        public IntDynamicRangeAttribute(int minimum, string maxPropertyName)
        {
            this.MaxPropertyName = maxPropertyName;
            this.Minimum = minimum;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntDynamicRangeAttribute" /> class.
        /// </summary>
        /// <param name="minPropertyName">Name of the minimum property.</param>
        /// <param name="maximum">The maximum.</param>
        public IntDynamicRangeAttribute(string minPropertyName, int maximum)
        {
            this.MinPropertyName = minPropertyName;
            this.Maximum = maximum;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntDynamicRangeAttribute" /> class.
        /// </summary>
        /// <param name="minPropertyName">Name of the minimum property.</param>
        /// <param name="maxPropertyName">Name of the maximum property.</param>
        public IntDynamicRangeAttribute(string minPropertyName, string maxPropertyName)
        {
            this.MinPropertyName = minPropertyName;
            this.MaxPropertyName = maxPropertyName;
        }

        /// <summary>
        /// Gets the name of the property for maximum property.
        /// </summary>
        /// <value>The name of the maximum property.</value>
        public string MaxPropertyName { get; private set; }

        /// <summary>
        /// Gets the name of the property for minimum property.
        /// </summary>
        /// <value>The name of the minimum property.</value>
        public string MinPropertyName { get; private set; }

        /// <summary>
        /// Gets the minimum valid value.
        /// </summary>
        /// <value>The minimum.</value>
        public int? Minimum { get; private set; }

        /// <summary>
        /// Gets the maximum valid value.
        /// </summary>
        /// <value>The maximum.</value>
        public int? Maximum { get; private set; }

        /// <summary>
        /// Determines whether the specified value of the object is valid.
        /// </summary>
        /// <param name="value">The value of the object to validate.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>True if the specified value is valid, otherwise false.</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Converts the incoming value to int; a value that cannot be converted throws from
            // Convert.ToInt32 rather than returning a validation failure.
            int parsedValue;
            if (value is int)
            {
                parsedValue = int.Parse(((int)value).ToString());
            }
            else
            {
                parsedValue = Convert.ToInt32(value);
            }

            int minimum, maximum;

            // A fixed Minimum set by the constructor wins; otherwise the bound is read by
            // reflection from the named property on the validated object.
            if (this.Minimum != null)
            {
                minimum = (int)this.Minimum;
            }
            else
            {
                // The named property must exist on the object type and hold an int, or this line
                // throws instead of reporting invalid input.
                PropertyInfo minPropertyInfo = validationContext.ObjectType.GetProperty(this.MinPropertyName);
                minimum = (int)minPropertyInfo.GetValue(validationContext.ObjectInstance, null);
            }

            // Same rule as the minimum: the fixed Maximum wins, otherwise the named property
            // supplies it.
            if (this.Maximum != null)
            {
                maximum = (int)this.Maximum;
            }
            else
            {
                PropertyInfo maxPropertyInfo = validationContext.ObjectType.GetProperty(this.MaxPropertyName);
                object maxValue = maxPropertyInfo.GetValue(validationContext.ObjectInstance, null);
                if (maxValue is int)
                {
                    maximum = int.Parse(((int)maxValue).ToString());
                }
                else
                {
                    maximum = (int)maxValue;
                }
            }

            // Both bounds are inclusive, so with minimum 1 and maximum 8, both 1 and 8 pass and 0
            // or 9 fail.
            if (parsedValue < minimum || parsedValue > maximum)
            {
                // The default message is rebuilt on each failure with the bounds just read,
                // because dynamic bounds can change between calls.
                if (!this.CustomErrorMessageSet)
                {
                    // The resource format takes the minimum as argument 0 and the maximum as
                    // argument 1.
                    this.ErrorMessage = string.Format(Resources.Properties.Resources.RangeValidationError, minimum, maximum);
                }

                return new ValidationResult(this.ErrorMessage);
            }

            // A default ErrorMessage is cleared on success so a stale range text from an earlier failure
            // does not linger on this shared attribute instance.
            if (!this.CustomErrorMessageSet)
            {
                this.ErrorMessage = null;
            }
            return ValidationResult.Success;
        }
    }
}
