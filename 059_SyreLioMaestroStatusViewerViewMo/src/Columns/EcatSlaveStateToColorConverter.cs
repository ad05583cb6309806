using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using SyreLio.Communication.Base;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// Picks the brush for a slave state: blue while starting, orange in pre-op, green when
    /// running, red on error, grey otherwise.
    /// </summary>
    public class EcatSlaveStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var esms = value is EcatSlaveState ? (EcatSlaveState)value : EcatSlaveState.UNKNOWN;
            switch (esms)
            {
                case EcatSlaveState.INIT:
                case EcatSlaveState.BOOT_STRAP:
                    return Brushes.DodgerBlue;
                case EcatSlaveState.PREOP:
                    return Brushes.Orange;
                case EcatSlaveState.SAVEOP:
                // SAVEOP shares green with OP, so both count as running.
                case EcatSlaveState.OP:
                    return Brushes.Green;
                case EcatSlaveState.ERROR:
                    return Brushes.Red;
                // Grey covers UNKNOWN, wrong types and null.
                default:
                    return Brushes.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
