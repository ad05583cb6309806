/*
 * Turns an OPM402 operation mode from a WPF binding into a localized label from the Resources
 * strings. Convert gives each of the eight listed modes its own label and the undefined label to
 * any other value. ConvertBack returns null, so conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.MaestroStatusViewer.ViewModel.Properties;

namespace SyreLio.MaestroStatusViewer.ViewModel.Columns
{
    public class Opm402Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-OPM402 value becomes UNDEF, which reaches the default branch and so
            // gets the undefined label.
            var opm = value is OPM402 ? (OPM402)value : OPM402.UNDEF;
            switch (opm)
            {
                case OPM402.PROFILE_POSITION:
                    return Resources.Opm402_Profile_Position;
                case OPM402.PROFILE_VELOCITY:
                    return Resources.Opm402_Profile_Velocity;
                case OPM402.PROFILE_TORQUE:
                    return Resources.Opm402_Profile_Torque;
                case OPM402.HOMING:
                    return Resources.Opm402_Homing;
                case OPM402.INTERPOLATED_POSITION_MODE:
                    return Resources.Opm402_Interpolated_Position;
                case OPM402.CSP:
                    return Resources.Opm402_Cyclic_Sync_Position;
                case OPM402.CSV:
                    return Resources.Opm402_Cyclic_Sync_Velocity;
                case OPM402.CST:
                    return Resources.Opm402_Cyclic_Sync_Torque;
                // Modes without a case here, UNDEF among them, share the undefined label.
                default:
                    return Resources.Opm402_Undefined;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
