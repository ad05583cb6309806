namespace SyreLio.Tuner.View.Converters
{
  using System;
  using System.Windows.Data;

  /// <summary>
  /// Phases to enabled converter.
  /// </summary>
  public class PhasesToEnabledConverter : IMultiValueConverter
  {
    /// <summary>
    /// Converts a value.
    /// </summary>
    /// <param name="values">The source data being passed to the target.</param>
    /// <param name="targetType">The <see cref="Type"/> of binding target property.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>A converted value. If the method returns <see langword="null" />, the valid <see langword="null" /> value is used.</returns>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (values != null)
      {
        // Logical OR over the bound values: the result is true as soon as one value is a boxed
        // true. Values that are not bool, including unset or null, count as false, so an empty or
        // null array gives false.
        foreach (object value in values)
        {
          if (value is bool && (bool)value)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Converts a value.
    /// </summary>
    /// <param name="value">The value that is produced by the binding target.</param>
    /// <param name="targetTypes">The array of <see cref="Type" /> to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
    /// <exception cref="System.NotSupportedException">Always thrown.</exception>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
