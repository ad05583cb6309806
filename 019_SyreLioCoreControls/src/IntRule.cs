/*
 * Validates text as an int for WPF bindings. Null or empty input passes, and any other text must
 * parse under the current culture or the resource error message is returned.
 */
using System.Globalization;
using System.Windows.Controls;
using SyreLio.Core.Controls.Properties;

namespace SyreLio.Core.Controls
{
  public  class IntRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (value == null || string.IsNullOrEmpty(value.ToString()))
      {
        return ValidationResult.ValidResult;
      }
      int intValue;
      // AllowDecimalPoint accepts a point only when the fractional digits are all zero, so "3.0"
      // passes and "3.5" fails, and so does any value outside the int range.
      if (int.TryParse(value.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out intValue))
      {
        return ValidationResult.ValidResult;
      }
      return new ValidationResult(false, Properties.Resources.IntRuleInvalidMessage);
    }
  }
}
