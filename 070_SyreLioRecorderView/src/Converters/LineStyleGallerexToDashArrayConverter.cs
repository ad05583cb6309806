/*
 * Converts a line style enum into a WPF dash array. WPF reads the array as alternating dash and
 * gap lengths, in multiples of the stroke thickness. Null input, input that cannot be parsed, and
 * styles with no case here all return an empty collection, which draws a solid line.
 */
using DraleLix.Common.EASComponents.Recording;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SyreLio.Recorder.View.Converters
{
    class LineStyleGallerexToDashArrayConverter : IValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty collection in StrokeDashArray draws a solid, unbroken stroke.
            DoubleCollection dc = new DoubleCollection();
            LineStyleGallerex style;
            if (value == null || !Enum.TryParse(value.ToString(), out style))
            {
                return dc;
            }

            // Entries alternate between on and off lengths. Example: Dashed draws 4 thicknesses of
            // line, then a 4-thickness gap, and repeats.
            switch (style)
            {
                case LineStyleGallerex.Dashed:
                    dc.Add(4);
                    dc.Add(4);
                    break;
                case LineStyleGallerex.DashDotDot:
                    dc.Add(4);
                    dc.Add(4);
                    dc.Add(1);
                    dc.Add(4);
                    break;
                case LineStyleGallerex.DashDot:
                    dc.Add(4);
                    dc.Add(4);
                    dc.Add(1);
                    dc.Add(4);
                    dc.Add(1);
                    dc.Add(4);
                    break;
                // A length-1 dash with a gap of 4 draws as a series of dots.
                case LineStyleGallerex.Dotted:
                    dc.Add(1);
                    dc.Add(4);
                    break;
                default:
                    break;
            }

            return dc;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
