/*
 * A multi-value converter that reports whether a DigitalInputs flag value includes one given
 * input, for binding a current input state to a per-element input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.View.Tools.Drive.Converters
{
   public class DigitalInputsToBoolConverter : IMultiValueConverter
  {
    #region Implementation of IMultiValueConverter

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // values[0] is the current flags and values[1] is the input to test. Both are parsed from
      // their strings, ignoring case, and the result is null if either is missing or fails to
      // parse.
      if (values.Length > 1 
        && values[0] != null 
        && values[1] != null 
        && Enum.TryParse(values[1].ToString(), true, out DigitalInputs digitalInputToCheck) 
        && Enum.TryParse(values[0].ToString(), true, out DigitalInputs digitalInputsValue))
      {
         // True only when every bit of the tested input is set. For example, a current A|B tested
         // against A gives true, and a tested value of 0 is always true.
         return ((digitalInputsValue & digitalInputToCheck) == digitalInputToCheck);
      }

      return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      return null;
    }
    #endregion
  }
}
