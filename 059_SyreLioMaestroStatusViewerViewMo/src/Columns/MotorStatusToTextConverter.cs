using System;
using System.Globalization;
using System.Windows.Data;

using SyreLio.MaestroStatusViewer.ViewModel.Properties;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// Text of the motor on/off button: a motor that is on offers to disable it, any other value
    /// offers to enable it; one-way only.
    /// </summary>
    public class MotorStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Resources.DisableMotorText : Resources.EnableMotorText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
