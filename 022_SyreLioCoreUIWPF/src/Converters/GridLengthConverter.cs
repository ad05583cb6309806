/*
 * Converts a number from the binding source into a WPF GridLength, with NaN becoming Auto.
 * ConvertBack returns only the number stored in a GridLength.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.Core.UI.WPF.Converters
{
    public class GridLengthConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double doubleLength = System.Convert.ToDouble(value);
            // NaN counts as unset, so Double.NaN gives an auto-sized row or column instead of a
            // fixed length.
            if (Double.IsNaN(doubleLength)) return GridLength.Auto;
            // A finite number becomes a pixel length, so 120 gives a 120-pixel GridLength.
            GridLength gridLength = new GridLength(doubleLength);
            return gridLength;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unit type is dropped, so a star or Auto length comes back as just its numeric
            // Value.
            return ((GridLength)value).Value;
        }

        #endregion
    }
}
