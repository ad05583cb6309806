using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using SyreLio.Target.Model;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// Picks the text brush for an axis's PLC status word: red in error, grey while disabled,
    /// black otherwise; one-way only.
    /// </summary>
    public class PLCStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value == null ? 0u : System.Convert.ToUInt32(value);
            if ((status & (uint)DevicePLCStatus.ERROR_STOP) != 0)
                return Brushes.Red;
            if ((status & (uint)DevicePLCStatus.DISABLED) != 0)
                return Brushes.DarkGray;
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
