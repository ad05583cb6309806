/*
 * Decides whether a filter parameter column is shown. The bound value must be a FilterType, and
 * the first character of the converter parameter gives the column number. LowPass, Notch and Lead
 * show columns 1 and 2, DualPole and Resonance show 1 to 3, and NotchBandstop shows 1 to 4. Any
 * other type, column or input gives Collapsed.
 */
namespace SyreLio.Tuner.View.Converters
{
  using SyreLio.Tuner.A.AB;
  using System;
  using System.Windows;
  using System.Windows.Data;

  public class IsFilterParameterColumnVisibleConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility returnValue = Visibility.Collapsed;

      if (value != DependencyProperty.UnsetValue && value != null && value is FilterType && parameter != null)
      {
        FilterType filterType = (FilterType)value;
        // Only the first character is read, so a parameter of "12" counts as column 1.
        char parameterChar = parameter.ToString()[0];

        switch (filterType)
        {
          case FilterType.LowPass:
          case FilterType.Notch:
          case FilterType.Lead:
            if (parameterChar == '1' || parameterChar == '2')
            {
              returnValue = Visibility.Visible;
            }

            break;
          case FilterType.DualPole:
          case FilterType.Resonance:
            if (parameterChar == '1' || parameterChar == '2' || parameterChar == '3')
            {
              returnValue = Visibility.Visible;
            }

            break;

          // NotchBandstop is the only type here with a fourth column.
          case FilterType.NotchBandstop:
            if (parameterChar == '1' || parameterChar == '2' || parameterChar == '3' || parameterChar == '4')
            {
              returnValue = Visibility.Visible;
            }

            break;
        }
      }

      return returnValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
