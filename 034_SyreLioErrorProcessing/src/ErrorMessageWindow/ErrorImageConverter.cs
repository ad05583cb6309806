/*
 * Turns a bound boolean into a pack URI string for an error icon when true or a warning icon when
 * false, and works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.ErrorProcessing.ErrorMessageWindow
{
    public class ErrorImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws if the value is null or not a bool.
            if ((bool)value)
            {
                return "/SyreLio.ErrorProcessing;component/Resources/message_boxe_icons_error.png";
            }
            return "/SyreLio.ErrorProcessing;component/Resources/message_boxe_icons_warning.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any two-way binding through this converter fails when writing back.
            throw new NotSupportedException();
        }
    }
}
