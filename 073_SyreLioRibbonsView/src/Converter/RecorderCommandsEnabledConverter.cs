/*
 * Multi-binding converter for the recorder commands: returns true only when the first value is a
 * TargetModel and the second is a boolean false. It has no reverse conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Target.Model;

namespace SyreLio.Ribbons.View.Converter
{
    internal class RecorderCommandsEnabledConverter : IMultiValueConverter
    {
#region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool or null second value makes the "as" result null, and null == false is
            // false, so the result is false.
            if (values[0] is TargetModel && (values[1] as bool?) == false)
            {
                return true;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

#endregion
    }
}
