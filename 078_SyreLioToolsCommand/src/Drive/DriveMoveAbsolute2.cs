/*
 * Moves the selected axis to its second absolute position. The Absolute2 save action loads that
 * position's settings into the drive model, and then the position-loop or stepper begin-motion
 * action runs on the selected target. A held Shift means low speed for this call, and the earlier
 * Speed is put back afterwards.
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
    public class DriveMoveAbsolute2 : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Get the desired axis motion tool to perform absolute 2 motion:
            var axisMotionToolModel = (parameter as AxisMotionToolModel);
            if ((axisMotionToolModel == null) || (axisMotionToolModel.SelectedTarget == null))
            {
                return;
            }

            // Save current speed
            var currentSpeed = axisMotionToolModel.Speed;

            // The flag follows the keyboard state at execute time, so it is true whenever Shift is
            // held, alone or with other modifiers.
            axisMotionToolModel.IsLowSpeed =
                System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

            // Save all axis parameters to drive model:
            IActionBaseExt<AxisMotionToolModel> saveAxisMotionParametersActionAction =
                ActionsRepository.Instance.GetIAction(typeof (SaveAxisPositionAbsolute2ParametersToDriveModel)) as
                IActionBaseExt<AxisMotionToolModel>;
            // The begin action reads nothing from this command, so the Absolute2 settings must
            // already be saved here, before it runs.
            saveAxisMotionParametersActionAction.Execute(axisMotionToolModel);

            // Absolute 2 axis motion:
            if (axisMotionToolModel.UnitMode == Model.UnitMode.PositionLoop)
            {
                // This is the same action the absolute-1 command uses, so the saved settings
                // decide which position is the target.
                IActionBaseExt<TargetModel> driveModeAction = ActionsRepository.Instance.GetIAction(
                    typeof (PositionAbsoluteBeginMotionAction)) as IActionBaseExt<TargetModel>;
                driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
            }
            //Steppers Absolute 2
            else if (axisMotionToolModel.UnitMode == Model.UnitMode.Stepper)
            {
                IActionBaseExt<TargetModel> driveModeAction = ActionsRepository.Instance.GetIAction(
                    typeof(StepperPositionAbsoluteBeginMotionAction)) as IActionBaseExt<TargetModel>;
                driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
            }
            // Modes other than PositionLoop and Stepper only save parameters. Example: Speed 300
            // with Shift held is restored to 300 here.
            if (axisMotionToolModel.IsLowSpeed)
            {
                axisMotionToolModel.IsLowSpeed = false;
                axisMotionToolModel.Speed = currentSpeed;
            }

        }
    }
}
