/*
 * Multi-binding converter yielding true only when the first two bound values are both non-null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    class ZoomToMarkersEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return (values[0] != null && values[1] != null);
        }

        /// <summary>
        /// One-way only; converting back is refused.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
