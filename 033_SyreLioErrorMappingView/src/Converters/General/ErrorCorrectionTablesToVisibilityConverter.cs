/*
 * Turns a nullable flag and an integer from a multi-binding into a Visibility. Content collapses
 * while either binding is still unset, or when the flag is null or false and the integer is null
 * or 1; every other case is visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.ErrorMapping.View.Converters.General
{
    public class ErrorCorrectionTablesToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return Visibility.Collapsed;
            }
            // Example: (false, 1) or (null, null) collapse, while (false, 2), (true, 1) and a
            // first value that is not a bool all stay visible.
            if ((values[0] == null || values[0] is bool?) && !((bool?) values[0] ?? false))
            {
                if (values[1] == null || (int)values[1] == 1)
                {
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
