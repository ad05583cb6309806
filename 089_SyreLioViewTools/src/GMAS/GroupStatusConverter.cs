using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using SyreLio.Target.Model;
using SyreLio.View.Tools.Properties;

namespace SyreLio.View.Tools.GMAS
{
    [ExcludeFromCodeCoverage]
    public class GroupStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No value, or an empty string, gives no text instead of failing the cast.
            if (null == value || value == string.Empty)
                return null;
            // The cast throws for any other value that is not a GroupStatus.
            var status = (GroupStatus) value;

            switch (status)
            {
                case GroupStatus.MMC_GROUP_DISABLED:
                    return MotionResources.PLCStatusDisabled;
                case GroupStatus.MMC_GROUP_ERROR_STOP:
                    return MotionResources.PLCStatusError;
                case GroupStatus.MMC_GROUP_HOMING:
                    return MotionResources.MotionStatus_Home;
                case GroupStatus.MMC_GROUP_IN_MOTION:
                    return MotionResources.InMotion;
                case GroupStatus.MMC_GROUP_SYNC_MOTION:
                    return MotionResources.PLCStatusSyncMotion;
                case GroupStatus.MMC_GROUP_STANDBY:
                    return MotionResources.PLCStatusStandBy;
                case GroupStatus.MMC_GROUP_STOPPING:
                    return MotionResources.PLCStatusStopping;
                // A status not listed here shows no text.
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; binding back is not supported.
            throw new NotImplementedException();
        }
    }
}
