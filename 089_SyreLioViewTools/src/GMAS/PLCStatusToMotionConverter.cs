using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using SyreLio.Target.Model;
using SyreLio.View.Tools.Properties;

namespace SyreLio.View.Tools.GMAS
{
    /// <summary>
    /// Turns an axis's PLC status word into the text of its motion state, in the words the group
    /// status uses (GroupStatusConverter).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PLCStatusToMotionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No value gives no text.
            if (value == null)
                return null;

            // The first bit found wins: an error outranks disabled, which outranks any motion.
            var status = System.Convert.ToUInt32(value);
            if ((status & (uint)DevicePLCStatus.ERROR_STOP) != 0)
                return MotionResources.PLCStatusError;
            if ((status & (uint)DevicePLCStatus.DISABLED) != 0)
                return MotionResources.PLCStatusDisabled;
            if ((status & (uint)DevicePLCStatus.STOPPING) != 0)
                return MotionResources.PLCStatusStopping;
            if ((status & (uint)DevicePLCStatus.HOMING) != 0)
                return MotionResources.MotionStatus_Home;
            if ((status & (uint)DevicePLCStatus.SYNCHRONIZED_MOTION) != 0)
                return MotionResources.PLCStatusSyncMotion;
            if ((status & (uint)(DevicePLCStatus.DISCRETE_MOTION | DevicePLCStatus.CONTINUOUS_MOTION)) != 0)
                return MotionResources.InMotion;
            if ((status & (uint)DevicePLCStatus.STAND_STILL) != 0)
                return MotionResources.PLCStatusStandBy;
            // A status with none of these bits shows no text.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; binding back is not supported.
            throw new NotImplementedException();
        }
    }
}
