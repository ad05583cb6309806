using System;
using System.Globalization;
using System.Windows.Data;

using SyreLio.Core.UI.WPF.Converters;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// Turns the tool's FontSize into the size in points (its numeric value); anything else gives
    /// the medium size. One-way only.
    /// </summary>
    public class FontSizeToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)(int)(value is FontSize ? (FontSize)value : FontSize.Medium);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
