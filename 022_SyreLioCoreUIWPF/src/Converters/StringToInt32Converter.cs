/*
 * Binds an int source to a string target. Convert formats the int with the binding culture, and
 * ConvertBack parses the text back through StringHelper.TryParseInt32.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Core.UI.WPF.Converters
{
    public class StringToInt32Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed int, such as null or a long, is shown as "0".
            int val = value is int ? (int)value : 0;
            return val.ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int val;
            // Text that cannot be parsed, or a value that is not a string, writes 0 back to the
            // source instead of failing.
            return StringHelper.TryParseInt32(value as string, out val) ? val : 0;
        }
    }
}
