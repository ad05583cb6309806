/*
 * Inverts a boolean for bindings. A boxed true becomes false, and everything else becomes true,
 * including false, null and non-bool values. Converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Tuner.View
{
    public class OpsBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {

            if (value != null && value is bool && (bool)value == true)
                return false;

            return true;
        }
        
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
