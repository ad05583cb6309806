using System;
using System.Globalization;
using System.Windows.Data;

using SyreLio.Target.Model;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// Turns an axis's PLC status word into the text of its state (PersonalityUtils.GetPLCStatusString);
    /// one-way only.
    /// </summary>
    public class PLCStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No value gives no text.
            return value == null ? null : PersonalityUtils.GetPLCStatusString(System.Convert.ToUInt32(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
