using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class DimToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        // dimension type to string
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Zero, or anything that is not a uint, shows as an empty cell.
            if (!(value is uint))
                return string.Empty;
            uint dim = (uint)value;
            if (dim < 1)
                return string.Empty;
            return dim.ToString(CultureInfo.InvariantCulture);
        }

        // string to dimension type
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Empty, blank or unparsable text becomes 0, so clearing the cell resets the
            // dimension; the boxed value is always uint.
            var str = value as string;
            if (string.IsNullOrWhiteSpace(str))
                return 0u;
            str = str.Trim();
            if (string.IsNullOrWhiteSpace(str))
                return 0u;

            uint dim;
            if (!UInt32.TryParse(str, out dim))
                return 0u;
            return dim;
        }
        #endregion
    }
}
