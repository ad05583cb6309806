/*
 * After the base torque update, sets PTPProfilerSpeed to one tenth of the tool speed when the tool
 * is in low-speed mode; for example, 500 gives 50.
 */
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveAxisMotionParametersToDriveModel : SaveBasicAxisParametersToDriveModel
    {
        #region Overrides of SaveBasicAxisParametersToDriveModel

        public override void Execute()
        {
            base.Execute();
            
            _targetModel.ForceNotify = true;
            if (_toolModel.IsLowSpeed) 
                _targetModel.PTPProfilerSpeed = _toolModel.Speed/10;
            
            _targetModel.ForceNotify = false;
        }
        #endregion
    }
}
