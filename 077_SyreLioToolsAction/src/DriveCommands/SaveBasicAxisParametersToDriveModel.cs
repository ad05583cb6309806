/*
 * Pushes the torque command implied by the tool's unit mode into the selected single-axis drive
 * model. The typed Execute stores the tool and target and then calls the virtual Execute, which
 * the derived Save actions extend after calling base.
 */
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.MultiAxesMotion;

using SyreLio.Controller;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SaveBasicAxisParametersToDriveModel : IActionBaseExt<AxisMotionToolModel>
    {
        protected AxisMotionToolModel _toolModel;
        protected SingleAxisTargetModel _targetModel;
        public void Execute(AxisMotionToolModel param)
        {
            _toolModel = param;
            _targetModel = _toolModel.SelectedTarget as SingleAxisTargetModel;
            // A target that is not a SingleAxisTargetModel gives null here, and nothing is
            // written.
            if (_targetModel != null)
                Execute();
        }

        #region Implementation of IActionBase

        /// <summary>
        /// Does nothing when no tool model has been stored; unit modes other than Stepper and
        /// CurrentLoop leave TorqueCommand unchanged.
        /// </summary>
        public virtual void Execute()
        {
           
            if (_toolModel != null)
            {
                _targetModel.ForceNotify = true;
                switch (_toolModel.UnitMode)
                {
                    case Model.UnitMode.Stepper:
                        // Stepper torque is a percentage of the drive's current limit: a limit of
                        // 5 and a MotionAreaStepperCurOfCL of 40 give 5 * 40 / 100 = 2.
                        if (_toolModel is SingleAxisMotionToolModel)
                        {
                            _targetModel.TorqueCommand = (float)(_targetModel.CurrentLimitParameter1 *
                            ((SingleAxisMotionToolModel)_toolModel).MotionAreaStepperCurOfCL / 100);
                        }
                        break;
                    case Model.UnitMode.CurrentLoop:
                        {
                            _targetModel.TorqueCommand = _toolModel.Current;
                            break;
                        }
                }
                _targetModel.ForceNotify = false;
            }
        }

        #endregion
    }
}
