/*
 * Validates text as a float for WPF bindings. Null or empty input passes, and any other text must
 * parse under the current culture or the resource error message is returned.
 */
using System.Globalization;
using System.Windows.Controls;
using SyreLio.Core.Controls.Properties;

namespace SyreLio.Core.Controls
{
  public class FloatRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (value == null || string.IsNullOrEmpty(value.ToString()))
      {
        return ValidationResult.ValidResult;
      }
      float floatValue;
      // Only a sign, a decimal point and an exponent are allowed, so "-1.5e3" passes, while
      // whitespace and thousands separators such as "1,000" (with '.' as decimal point) fail.
      if (float.TryParse(value.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out floatValue))
      {
       return ValidationResult.ValidResult;
      }
      return new ValidationResult(false, Properties.Resources.FloatRuleInvalidMessage);
    }
  }
}
