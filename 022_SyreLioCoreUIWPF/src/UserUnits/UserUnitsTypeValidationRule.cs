/*
 * Adds an integer-range check on top of the base type check when the bound value's original type
 * is int. The text is parsed as a double, scaled by the factor UserUnitsFormatConverter.FindFactor
 * derives from the unit settings, rounded, and then parsed as an Int32. If the base check fails,
 * OriginalTypeInt is off or the text is not a number, the base result is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.ValidationRules;

namespace SyreLio.Core.UI.WPF.UserUnits
{
    public class UserUnitsTypeValidationRule : TypeValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var baseResult = base.Validate(value, cultureInfo);
            if (baseResult.IsValid)
            {
                var uut = ValidationType as UserUnitsValidationType;

                    if (uut.OriginalTypeInt)
                    {
                        var valueString = ExponentTextBox.GetBoundValue(value);
                        var doubleValue = 0.0;
                        if (Double.TryParse(valueString, out doubleValue))
                        {
                            var factor = UserUnitsFormatConverter.FindFactor(uut.SelectedDisplayUnits, uut.DisplayUnitsFactor, uut.UseDS402Units, uut.DS402UnitsFactor);

                            // Math.Round rounds midpoints to even by default, so 2.5 becomes 2.
                            doubleValue = Math.Round(doubleValue*factor);
                            int intval;

                            // Parsing fails when the rounded value lies outside the int range:
                            // 3,000,000,000 fails, 2,000,000,000 passes. The double is formatted
                            // and parsed in the same current culture.
                            if (!Int32.TryParse(doubleValue.ToString(), NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign, CultureInfo.CurrentCulture, out intval))
                            {
                                // A factor of 1 means no unit scaling, so the generic integer
                                // message is shown; any other factor gets the user-units message.
                                if (factor == 1)
                                {
                                    return new ValidationResult(false, string.Format(Resources.Properties.Resources.TypeValidationError, "integer"));
                                }
                                else
                                {
                                    return new ValidationResult(false, Resources.Properties.Resources.UU_TypeValidationError);
                                }
                            }
                        }
                    }
            }

            return baseResult;
        }
    }
}
