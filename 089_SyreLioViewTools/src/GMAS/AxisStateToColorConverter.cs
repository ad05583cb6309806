/*
 * Binding converter that maps an AxisState to a brush. Disconnected gives red; Disabled, Enable
 * and InMotion give green; every other state gives gray. It only works one way.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Media;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.GMAS
{
    [ExcludeFromCodeCoverage]
    public class AxisStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This cast unboxes the value, so a null value throws instead of reaching the gray
            // default.
            var node = (AxisState)value;

            switch (node)
            {
                case AxisState.Disconnected:
                    return Brushes.Red;
                case AxisState.Disabled:
                case AxisState.Enable:
                case AxisState.InMotion:
                    return Brushes.Green;
                default:
                    return Brushes.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because ConvertBack throws, this converter suits one-way bindings only.
            throw new NotImplementedException();
        }
    }
}
