using SyreLio.Tuner.Model.AdvancedFilters;
using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Tuner.View.Converters
{
  /// <summary>
  /// Shows an element when the scheduling mode is not Off and either matches the parameter
  /// by name or the parameter is "All".
  /// </summary>
  public class SchedulingModeVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility returnValue = Visibility.Collapsed;

      if (value != null && parameter != null)
      {
        if (value != null && value.ToString() != VelocityDesignScheduling.Off.ToString() && parameter != null)
        {
          // "All" matches only when the parameter is a string. Names are compared
          // case-sensitively.
          if (parameter.Equals("All") || string.Equals(value.ToString(), parameter.ToString()))
          {
            returnValue = Visibility.Visible;
          }
        }
      }

      return returnValue;
    }

    public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
