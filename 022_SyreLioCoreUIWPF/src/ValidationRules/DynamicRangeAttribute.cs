/*
 * Range check where each bound is either a fixed number or read at validation time from a named
 * property of the validated object. Each constructor fixes one bound or neither, and a fixed bound
 * is used instead of any property. Both ends are inclusive, and on failure the message is built
 * from the bounds actually used unless CustomErrorMessageSet is true.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SyreLio.Core.UI.WPF.ValidationRules
{
    /// <summary>
    /// Dynamic range validation
    /// </summary>
    public class DynamicRangeAttribute : ValidationAttribute 
    {
        public string MaxPropertyName { get; private set; }
	    public string MinPropertyName { get; private set; }
	    public double? Minimum { get; private set; }
	    public double? Maximum { get; private set; }
	    /// <summary>
	    /// When true, ErrorMessage is left as set; when false, it is overwritten on each failure.
	    /// </summary>
	    public bool CustomErrorMessageSet;

        public DynamicRangeAttribute(double minimum, string maxPropertyName)
	    {
            MaxPropertyName = maxPropertyName;
            Minimum = minimum;
	    }

        public DynamicRangeAttribute(string minPropertyName, double maximum)
	    {
            MinPropertyName = minPropertyName;
            Maximum = maximum;
	    }

        public DynamicRangeAttribute(string minPropertyName, string maxPropertyName)
        {
            MinPropertyName = minPropertyName;
            MaxPropertyName = maxPropertyName;
        }
	    
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {            
            double actualValue;
            if (value is float)
            {
                var floatValue = (float)value;
                actualValue = double.Parse(floatValue.ToString("0.####################"));
            }
            else
            {
                actualValue = System.Convert.ToDouble(value);    
            }                        

            double actualMinValue;
            if (Minimum.HasValue)
            {
                actualMinValue = Minimum.Value;
            }
            else
            {
                PropertyInfo min = validationContext.ObjectType.GetProperty(MinPropertyName);                
                // The named property must exist and hold a double or a float, or this throws.
                var minValue = min.GetValue(validationContext.ObjectInstance, null);
                actualMinValue = minValue is float
                    ? double.Parse(((float)minValue).ToString("0.####################"))
                    : (double)minValue;
            }

            double actualMaxValue;
            if (Maximum.HasValue)
            {
                actualMaxValue = Maximum.Value;
            }
            else
            {                
                // As for the minimum, the named property must exist and hold a double or a float.
                PropertyInfo max = validationContext.ObjectType.GetProperty(MaxPropertyName);
                var maxValue = max.GetValue(validationContext.ObjectInstance, null);
                if (maxValue is float)
                {
                    actualMaxValue = double.Parse(((float)maxValue).ToString("0.####################"));    
                }
                else
                {                
                    actualMaxValue = (double)maxValue;
                }
            }

            // NaN fails both comparisons and so passes. Example: bounds 0 and 10 accept 10 and
            // reject 10.5.
            if (actualValue < actualMinValue || actualValue > actualMaxValue)
            {
                if (!CustomErrorMessageSet)
                {
                    // The message is stored on the attribute itself and shows the bounds from this
                    // check, such as 0 and 10.
                    ErrorMessage = string.Format(Resources.Properties.Resources.RangeValidationError, actualMinValue, actualMaxValue);
                }

                return new ValidationResult(ErrorMessage);
            }

            return ValidationResult.Success;
        }
    }
}
