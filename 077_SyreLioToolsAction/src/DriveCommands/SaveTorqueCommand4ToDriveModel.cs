/*
 * Once the base has confirmed a connected target, sets the drive model's TorqueCommand to the
 * tool's fourth torque command value.
 */
namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveTorqueCommand4ToDriveModel : SingleAxisMotionToolBaseAction
    {
        #region Overrides of SingleAxisMotionToolBaseAction

        protected override void ExecuteInner()
        {
            _targetModel.TorqueCommand = _toolModel.MotionAreaCurrentTorqueCommand4;
        }
        #endregion
    }
}
