using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.GmasScriptManager.View.Converters
{
    /// <summary>
    ///     Class of <see cref="IValueConverter" /> of any double value to star grid length
    /// </summary>
    public class GridLengthSatrConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double length = System.Convert.ToDouble(value);
            // NaN cannot form a GridLength, so it falls back to one star, the same share as a
            // plain "*" column.
            if (Double.IsNaN(length))
            {
                return new GridLength(1, GridUnitType.Star);
            }
            return new GridLength(length, GridUnitType.Star);
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            double val = 0;

            // Any other value, including null, converts back as 0 rather than failing.
            if (value is GridLength)
            {
                // Only the number is kept, so a 2* width returns 2 and the unit is dropped.
                val = ((GridLength)value).Value;
            }
            return val;
        }

        #endregion
    }
}
