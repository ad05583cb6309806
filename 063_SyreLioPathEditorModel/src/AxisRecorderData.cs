using SyreLio.Target.Model.TargetDevices;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// A recorder tab of a path simulation table: the axis it shows and the charts of its last run.
    /// The flags tell which parts of the charts must be drawn again.
    /// </summary>
    public class AxisRecorderData
    {
        public AxisRecorderData(AxisElement axis)
        {
            Axis = axis;
            ChartData = new ChartsDataObject(true);
            IsNew = true;
        }

        public AxisElement Axis
        {
            get; private set;
        }

        public ChartsDataObject ChartData
        {
            get; private set;
        }

        /// <summary>
        /// Set until the charts of the tab are first laid out.
        /// </summary>
        public bool IsNew
        {
            get; set;
        }

        public bool IsDataUpToDate
        {
            get; set;
        }

        public bool IsUpperLimitsVisibilityUpToDate
        {
            get; set;
        }
    }

    /// <summary>
    /// A recorder tab that draws several axes together: a group of the controller, or the axis
    /// collection of the table, which has no group target.
    /// </summary>
    public class GroupRecorderData : AxisRecorderData
    {
        public GroupRecorderData(AxisElement axis, GMASGroupTargetModel groupTarget)
            : base(axis)
        {
            GroupTarget = groupTarget;
            GroupSettings = new GroupSettingsModel();
        }

        public GMASGroupTargetModel GroupTarget
        {
            get; private set;
        }

        public GroupSettingsModel GroupSettings
        {
            get; private set;
        }

        public bool ShowVectorProjections
        {
            get; set;
        }
    }
}
