/*
 * Validates text as a uint for WPF bindings. Null or empty input passes, and any other text must
 * parse under the current culture or the resource error message is returned.
 */
using System.Globalization;
using System.Windows.Controls;
using SyreLio.Core.Controls.Properties;

namespace SyreLio.Core.Controls
{
  public class UIntRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (value == null || string.IsNullOrEmpty(value.ToString()))
      {
        return ValidationResult.ValidResult;
      }
      uint uintValue;
      // The leading sign gets past parsing, but any negative value is out of range, so "-1" fails;
      // "3.5" fails because it has a nonzero fraction.
      if (uint.TryParse(value.ToString(), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out uintValue))
      {
        return ValidationResult.ValidResult;
      }
      return new ValidationResult(false, Properties.Resources.UIntRuleInvalidMessage);
    }
  }
}
