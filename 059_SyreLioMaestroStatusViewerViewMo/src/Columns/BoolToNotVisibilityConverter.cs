using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// The opposite of BoolToVisibilityConverter: true collapses the element, anything else shows
    /// it; one-way only.
    /// </summary>
    public class BoolToNotVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
