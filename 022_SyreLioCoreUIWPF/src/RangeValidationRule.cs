using System;
using System.Globalization;
using System.Windows.Controls;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Checks that a value lies within its Range. It runs on the converted value (the first item
    /// of what the text converter gave back), so derived rules can bring it to shown units first.
    /// </summary>
    public class RangeValidationRule : ValidationRule
    {
        public RangeValidationRule()
            : base(ValidationStep.ConvertedProposedValue, false)
        {
        }

        public ValidationRange Range { get; set; }

        /// <summary>
        /// Get the boundry value that is validated against range; null when there is no number to
        /// check.
        /// </summary>
        protected virtual double? GetBoundValue(object value)
        {
            double result;
            if (FormatConverter.TryGetDouble(ExponentTextBox.GetBoundValue(value), out result))
            {
                return result;
            }

            return null;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (Range == null)
            {
                return ValidationResult.ValidResult;
            }

            double? boundValue = GetBoundValue(value);
            if (!boundValue.HasValue)
            {
                // Text that is not a number is the type rule's to report.
                return ValidationResult.ValidResult;
            }

            double min, max;
            bool hasMin = FormatConverter.TryGetDouble(Range.Min, out min);
            bool hasMax = FormatConverter.TryGetDouble(Range.Max, out max);

            if ((hasMin && boundValue.Value < min) || (hasMax && boundValue.Value > max))
            {
                return new ValidationResult(false, GetErrorText(hasMin, min, hasMax, max));
            }

            return ValidationResult.ValidResult;
        }

        private static string GetErrorText(bool hasMin, double min, bool hasMax, double max)
        {
            if (hasMin && hasMax)
            {
                return string.Format(Resources.Properties.Resources.RangeValidationError ?? string.Empty, Format(min), Format(max));
            }

            if (hasMin)
            {
                return string.Format(Resources.Properties.Resources.RangeValidationErrorFrom ?? string.Empty, Format(min));
            }

            return string.Format(Resources.Properties.Resources.RangeValidationErrorUpTo ?? string.Empty, Format(max));
        }

        private static string Format(double value)
        {
            return FormatConverter.ExponentFormat(value, "double", 5, true, true, 4);
        }
    }

    /// <summary>
    /// Checks that the typed text is a number that fits the value type named by ValidationType.
    /// It runs on the raw text, before conversion.
    /// </summary>
    public class TypeValidationRule : ValidationRule
    {
        public TypeValidationRule()
            : base(ValidationStep.RawProposedValue, false)
        {
        }

        public ValidationType ValidationType { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string type = ValidationType != null ? ValidationType.Type : "double";
            string text = ExponentTextBox.GetBoundValue(value);

            double number;
            if (FormatConverter.TryGetDouble(text, out number))
            {
                if (!FormatConverter.IsIntegerType(type))
                {
                    return ValidationResult.ValidResult;
                }

                // Whole-number types take whole numbers inside the type's bounds only.
                if (number == Math.Round(number) && FormatConverter.ParseValue(text, type) != System.Windows.Data.Binding.DoNothing)
                {
                    return ValidationResult.ValidResult;
                }
            }

            string typeText = FormatConverter.IsIntegerType(type) ? "integer" : "number";
            return new ValidationResult(false, string.Format(Resources.Properties.Resources.TypeValidationError ?? string.Empty, typeText));
        }
    }
}
