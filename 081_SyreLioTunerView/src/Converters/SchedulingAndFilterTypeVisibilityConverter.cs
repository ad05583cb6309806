/*
 * Shows an element only when the first bound value is a VelocityDesignScheduling whose text equals
 * the parameter text. If a second value is bound, it must also be a FilterType other than None.
 */
namespace SyreLio.Tuner.View.Converters
{
  using SyreLio.Tuner.A.AB;
  using SyreLio.Tuner.Model.AdvancedFilters;
  using System;
  using System.Windows;
  using System.Windows.Data;

  public class SchedulingAndFilterTypeVisibilityConverter : IMultiValueConverter
  {

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility returnValue = Visibility.Collapsed;

      if (values != null && values.Length > 0 && parameter != null && values[0] is VelocityDesignScheduling && string.Equals(values[0].ToString(), parameter.ToString()))
      {
        // With a single value only the scheduling match counts: {BySpeed} with parameter "BySpeed"
        // gives Visible, while {BySpeed, None} gives Collapsed.
        if (values.Length == 1 || (values[1] is FilterType && (FilterType)values[1] != FilterType.None))
        {
          returnValue = Visibility.Visible;
        }
      }

      return returnValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
