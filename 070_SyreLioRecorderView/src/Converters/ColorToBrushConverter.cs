/*
 * Converts between System.Drawing colors and WPF SolidColorBrush objects in both directions. The
 * alpha, red, green and blue channels are copied one to one. Any input of the wrong type,
 * including null, falls back to black on either side.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SyreLio.Recorder.View.Converters
{
    public class ColorToBrushConverter : IValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush def = Brushes.Black;
            if (value == null || !(value is System.Drawing.Color))
                return def;
            var newColor = (System.Drawing.Color)value;
            // Each call builds a new brush. A color with A = 128 gives a half-transparent brush.
            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(newColor.A, newColor.R, newColor.G, newColor.B));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Drawing.Color def = System.Drawing.Color.Black;
            if (value == null || !(value is SolidColorBrush))
            {
                return def;
            }

            SolidColorBrush solidBrush = (SolidColorBrush)value;
            System.Windows.Media.Color color = solidBrush.Color;
            // Only the brush's Color is read. The brush's separate Opacity property plays no part
            // in the result.
            return System.Drawing.Color.FromArgb(color.A, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B);
        }
        #endregion
        #endregion
    }
}
