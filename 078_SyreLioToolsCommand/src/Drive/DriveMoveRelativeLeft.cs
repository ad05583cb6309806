/*
 * Moves the selected axis a relative distance to the left. SaveAxisPositionRelativeToDriveModel
 * first writes the relative-move settings into the drive model. Then, in position loop or stepper
 * mode only, a left begin-motion action runs on the selected target. Shift held during the call
 * selects low speed, and the captured Speed is restored afterwards.
 */
using SyreLio.Controller.Action;
using System;
using System.Windows.Input;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model;
using SyreLio.Target.Model;

namespace SyreLio.Tools.Command.Drive
{
    public class DriveMoveRelativeLeft : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Get the desired axis motion tool to perform relative left motion:
            var axisMotionToolModel = (parameter as AxisMotionToolModel);
            // The tool and its SelectedTarget are both needed; the begin actions run against the
            // target.
            if ((axisMotionToolModel == null) ||
                (axisMotionToolModel.SelectedTarget == null))
            {
                return;
            }

            // Save current speed
            var currentSpeed = axisMotionToolModel.Speed;            

            // if needed set Low Speed flag, regarding keyboard modifier keys
            axisMotionToolModel.IsLowSpeed =
                System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

            // Save all axis parameters to drive model:
            IActionBaseExt<AxisMotionToolModel> saveAxisMotionParametersActionAction =
                ActionsRepository.Instance.GetIAction(typeof (SaveAxisPositionRelativeToDriveModel)) as
                IActionBaseExt<AxisMotionToolModel>;
            // The flag is set before this call, so the save runs on a model that already carries
            // the low-speed state.
            saveAxisMotionParametersActionAction.Execute(axisMotionToolModel);

            // Relative left axis motion:
            if (axisMotionToolModel.UnitMode == Model.UnitMode.PositionLoop)
            {
                // This action is specific to the left direction, unlike the save action, which is
                // not direction-specific.
                IActionBaseExt<TargetModel> driveModeAction = ActionsRepository.Instance.GetIAction(
                    typeof (PositionRelativeLeftBeginMotionAction)) as IActionBaseExt<TargetModel>;
                driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
            }
            //Steppers Relative Left
            else if (axisMotionToolModel.UnitMode == Model.UnitMode.Stepper)
            {
                // Stepper mode has its own left relative action. Velocity and current modes match
                // neither branch, so they start no motion.
                IActionBaseExt<TargetModel> driveModeAction = ActionsRepository.Instance.GetIAction(
                    typeof(StepperRelativeLeftBeginMotionAction)) as IActionBaseExt<TargetModel>;
                driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
            }

            // Example: Speed 200 with Shift held leaves the flag true; it is cleared and Speed
            // goes back to 200. Without Shift, nothing is restored.
            if (axisMotionToolModel.IsLowSpeed)
            {
                axisMotionToolModel.IsLowSpeed = false;
                axisMotionToolModel.Speed = currentSpeed;
            }
        }
    }
}
