using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Tuner.View.Converters
{
  /// <summary>
  /// Visible when the value's text equals the parameter's text, compared case-sensitively;
  /// otherwise Hidden, which keeps the layout space. Unlike SchedulingModeVisibilityConverter,
  /// Off can match.
  /// </summary>
  public class SchedulingModeToHiddenConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility returnValue = Visibility.Hidden;

      if (value != null && parameter != null)
      {
        if (value != null && parameter != null && string.Equals(value.ToString(), parameter.ToString()))
        {
          returnValue = Visibility.Visible;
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
