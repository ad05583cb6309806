using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;
using Common.Logging;
using System;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Copies the tool's current value into the drive model's TorqueCommand; nothing is sent to the
    /// drive.
    /// </summary>
    public class SaveTorqueCommand1ToDriveModel : SingleAxisMotionToolBaseAction
    {
        #region Methods

        protected override void ExecuteInner()
        {
            _targetModel.TorqueCommand = _toolModel.Current;
        }
        #endregion
    }

    /// <summary>
    /// Same as the first torque command, but the source is the second motion-area value.
    /// </summary>
    public class SaveTorqueCommand2ToDriveModel : SingleAxisMotionToolBaseAction
    {
        #region Methods

        protected override void ExecuteInner()
        {
            _targetModel.TorqueCommand = _toolModel.MotionAreaCurrentTorqueCommand2;
        }
        #endregion
    }

    /// <summary>
    /// Same as the first torque command, but the source is the third motion-area value.
    /// </summary>
    public class SaveTorqueCommand3ToDriveModel : SingleAxisMotionToolBaseAction
    {
        #region Methods

        protected override void ExecuteInner()
        {
            _targetModel.TorqueCommand = _toolModel.MotionAreaCurrentTorqueCommand3;
        }
        #endregion
    }
}
