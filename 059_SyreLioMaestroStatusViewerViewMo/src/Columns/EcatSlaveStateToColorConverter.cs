/*
 * Picks a brush so a WPF binding can colour a slave state: blue for Init and Boot, orange for
 * Preop, green for Safe and Oper, red for the error flag and grey otherwise. ConvertBack returns
 * null, so only the state-to-brush direction works.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using SyreLio.Communication.Base;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    public class EcatSlaveStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var esms = value is EcatSlaveState ? (EcatSlaveState)value : EcatSlaveState.EcatStateNotSet;
            switch (esms)
            {
                // Init and Boot share DodgerBlue, so the colour alone cannot tell them apart.
                case EcatSlaveState.EcatStateInit:
                case EcatSlaveState.EcatStateBoot:
                    return Brushes.DodgerBlue;
                case EcatSlaveState.EcatStatePreop:
                    return Brushes.Orange;
                case EcatSlaveState.EcatStateSafe:
                // EcatStateSafe shares green with EcatStateOper, so both count as running.
                case EcatSlaveState.EcatStateOper:
                    return Brushes.Green;
                case EcatSlaveState.EcatStateErrorFlag:
                    return Brushes.Red;
                // Grey covers EcatStateNotSet, wrong types and null.
                default:
                    return Brushes.Gray;
            }
        }

        /// <summary>
        /// No brush maps back to a state, so a binding that writes back gets null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
