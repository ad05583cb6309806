/*
 * Converts a LineWidth enum to a stroke thickness equal to the member's underlying integer value,
 * and converts back the other way.
 */
using DraleLix.Common.EASComponents.Recording;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class LineWidthToThicknessConverter : IValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double ret = 1;
            LineWidth lineWidth;
            // Unparsable input gives thickness 1.0 as a double, and parsed input is also returned as a
            // double.
            if (value == null || !Enum.TryParse(value.ToString(), out lineWidth))
            {
                return ret;
            }
            // The thickness is the enum's numeric value, so a member with value 3 draws 3 units
            // wide.
            return (double)(int)lineWidth;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LineWidth ret = LineWidth.Medium2x;
            // A null value, or one that is not a defined LineWidth, falls back to Medium2x.
            if (value == null || !Enum.IsDefined(typeof(LineWidth), value))
            {
                return ret;
            }

            return (LineWidth)value;
        }
        #endregion
        #endregion
    }
}
