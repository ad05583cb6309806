using System;
using System.Globalization;
using System.Windows.Data;

using SyreLio.Communication.Base;
using SyreLio.MaestroStatusViewer.ViewModel.Properties;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    /// <summary>
    /// Turns a fieldbus slave's state into a localized label; one-way only.
    /// </summary>
    public class EcatSlaveStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an EcatSlaveState, null included, falls back to UNKNOWN and so
            // to the undefined label.
            var esms = value is EcatSlaveState ? (EcatSlaveState)value : EcatSlaveState.UNKNOWN;
            switch (esms)
            {
                case EcatSlaveState.INIT:
                    return Resources.EcatSlaveState_Init;
                case EcatSlaveState.PREOP:
                    return Resources.EcatSlaveState_Pre_OP;
                case EcatSlaveState.BOOT_STRAP:
                    return Resources.EcatSlaveState_Boot;
                case EcatSlaveState.SAVEOP:
                    return Resources.EcatSlaveState_Safe_OP;
                case EcatSlaveState.OP:
                    return Resources.EcatSlaveState_OP;
                case EcatSlaveState.ERROR:
                    return Resources.EcatSlaveState_Error;
                // UNKNOWN and any state not listed above land here.
                default:
                    return Resources.EcatSlaveState_Undefined;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
