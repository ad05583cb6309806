/*
 * Runs the low-speed and torque updates of its base classes, then writes an absolute target
 * position of 0 to the drive model, with ForceNotify raised around the write.
 */
using System;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveAxisPositionAbsolute0ParametersToDriveModel : SaveAxisMotionParametersToDriveModel
    {
        #region Overrides of SaveAxisMotionParametersToDriveModel

        public override void Execute()
        {
            base.Execute();
            
            _targetModel.ForceNotify = true;
            _targetModel.PositionAbsolute = 0;
          
            _targetModel.ForceNotify = false;  
        }
        #endregion
    }
}
