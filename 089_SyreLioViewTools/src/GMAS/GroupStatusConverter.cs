/*
 * Binding converter that turns a GroupStatus value into the matching localized status text from
 * MotionResources. It returns null when there is no value or the status matches none of the listed
 * cases. It only works one way.
 */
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
            // A null value or the empty string returns null, so the binding shows no text instead
            // of failing on the cast below.
            if (null == value || value == string.Empty)
                return null;
            var status = (GroupStatus) value;

            // The switch compares the whole value, not single bits. A status that combines several
            // mask bits matches no case and returns null. For example, a value that is both moving
            // and synchronized gives null.
            switch (status)
            {
                case GroupStatus.NC_GROUP_DISABLED_MASK:
                    return MotionResources.PLCStatusDisabled;
                case GroupStatus.NC_GROUP_ERROR_STOP_MASK:
                    return MotionResources.PLCStatusError;
                case GroupStatus.NC_GROUP_HOMING_MASK:
                    return MotionResources.MotionStatus_Home;
                case GroupStatus.NC_GROUP_MOVING_MASK:
                    return MotionResources.InMotion;
                case GroupStatus.NC_GROUP_SYNCHRONIZED_MOTION_MASK:
                    return MotionResources.PLCStatusSyncMotion;
                case GroupStatus.NC_GROUP_STANDBY_MASK:
                    return MotionResources.PLCStatusStandBy;
                case GroupStatus.NC_GROUP_STOPPING_MASK:
                    return MotionResources.PLCStatusStopping;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because ConvertBack throws, this converter suits one-way bindings only.
            throw new NotImplementedException();
        }
    }
}
