/*
 * Shows a filter tab as Visible for any FilterType except None. An unset, null or non-FilterType
 * value gives Collapsed, the same as None, so the tab takes no layout space.
 */
namespace SyreLio.Tuner.View.Converters
{
  using SyreLio.Tuner.A.AB;
  using System;
  using System.Windows;
  using System.Windows.Data;

  public class IsFilterTabVisible : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility returnValue = Visibility.Collapsed;

      if (value != DependencyProperty.UnsetValue && value != null && value is FilterType)
      {
        FilterType tabUnion = (FilterType)value;

        if (tabUnion != FilterType.None)
        {
          returnValue = Visibility.Visible;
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
