/*
 * Shows the scheduling mode grid unless the value's text parses to VelocityDesignScheduling.Off. A
 * null value or Off gives Hidden, which keeps the grid's layout space.
 */
using SyreLio.Tuner.Model.AdvancedFilters;
using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Tuner.View.Converters
{
  public class SchedulingModeGridVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility returnValue = Visibility.Hidden;

      if (value != null)
      {
        VelocityDesignScheduling integratorType = VelocityDesignScheduling.Off;
        // Parsing the text accepts either the enum value itself or a string naming a member.
        Enum.TryParse(value.ToString(), out integratorType);

        if (integratorType != VelocityDesignScheduling.Off)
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
