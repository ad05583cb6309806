/*
 * Copies the tool's homing settings and homing speeds into the selected single-axis drive model. A
 * null parameter or a target of another type returns without writing. ForceNotify stays raised for
 * the whole batch of writes. The parameterless Execute throws NotSupportedException, so callers
 * must pass the tool model.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveDriveHomingParametersToDriveModel : IActionBaseExt<AxisMotionToolModel>
    {
        #region Implementation of IActionBaseExt<in AxisMotionToolModel>

        protected AxisMotionToolModel _toolModel;
        
        protected Target.Model.TargetDevices.SingleAxisTargetModel _targetModel;
        public void Execute(AxisMotionToolModel param)
        {
            if (param == null) return;
            _toolModel = param;
            _targetModel = param.SelectedTarget as Target.Model.TargetDevices.SingleAxisTargetModel;
            if (_targetModel == null) return;
            _targetModel.ForceNotify = true;
            // HomingMethod is an enum on the tool side and is stored as its integer value.
            _targetModel.HomingMethod = (int)_toolModel.HomingMethod;
            _targetModel.HomingAcceleration = _toolModel.HomingAcceleration;
            _targetModel.HomingOffset = _toolModel.HomingOffset;
            _targetModel.HomingPositionLimit = _toolModel.HomingPositionLimit;
            _targetModel.HomingTimeLimit = _toolModel.HomingTimeLimit;
            _targetModel.HomingTorqueLimit = _toolModel.HomingTorqueLimit;
            // The detection limits come from tool properties named without the Homing prefix.
            _targetModel.HomingDetectionVelocityLimit = _toolModel.DetectionVelocityLimit;
            _targetModel.HomingDetectionTimeLimit = _toolModel.DetectionTimeLimit;
            
            //speed
            _targetModel.HighSpeed = _toolModel.HighSpeed;
            _targetModel.LowSpeed = _toolModel.LowSpeed;

            _targetModel.ForceNotify = false;
        }
        #endregion

        #region Implementation of IActionBase

        public void Execute()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
