/*
 * Maps a slave state enum value from a WPF binding to a localized display label from the Resources
 * strings. Convert switches on the state, giving one label per known state and the undefined label
 * to everything else. ConvertBack returns null, so the mapping runs only from data to view.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using SyreLio.Communication.Base;
using SyreLio.MaestroStatusViewer.ViewModel.Properties;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    public class EcatSlaveStateConverter : IValueConverter
    {
        /// <summary>
        /// The culture argument is unused, and the label comes from Resources alone. For example,
        /// EcatStatePreop yields the Resources.EcatSlaveState_Pre_OP string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an EcatSlaveState, null included, falls back to EcatStateNotSet and so
            // to the undefined label.
            var esms = value is EcatSlaveState ? (EcatSlaveState)value : EcatSlaveState.EcatStateNotSet;
            switch (esms)
            {
                case EcatSlaveState.EcatStateInit:
                    return Resources.EcatSlaveState_Init;
                case EcatSlaveState.EcatStatePreop:
                    return Resources.EcatSlaveState_Pre_OP;
                case EcatSlaveState.EcatStateBoot:
                    return Resources.EcatSlaveState_Boot;
                case EcatSlaveState.EcatStateSafe:
                    return Resources.EcatSlaveState_Safe_OP;
                case EcatSlaveState.EcatStateOper:
                    return Resources.EcatSlaveState_OP;
                case EcatSlaveState.EcatStateErrorFlag:
                    return Resources.EcatSlaveState_Error;
                // EcatStateNotSet and any state not listed above land here.
                default:
                    return Resources.EcatSlaveState_Undefined;
            }
        }

        /// <summary>
        /// A label cannot be turned back into a state, so any binding that writes back receives
        /// null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
