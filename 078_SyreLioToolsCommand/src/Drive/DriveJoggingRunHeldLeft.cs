/*
 * Starts jogging the selected axis to the left. Execute writes the tool's axis parameters into the
 * drive model, then picks the start action that matches the tool's UnitMode and runs it on the
 * selected target. Holding Shift gives low speed for this one call: Speed is captured first and
 * put back once the action has run.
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
    public class DriveJoggingRunHeldLeft : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Get the desired axis motion tool to jog left:
            var axisMotionToolModel = (parameter as AxisMotionToolModel);
            // SelectedTarget must be set because every start action below is executed against it.
            if ((axisMotionToolModel == null) || (axisMotionToolModel.SelectedTarget == null))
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
                ActionsRepository.Instance.GetIAction(typeof (SaveAxisMotionParametersToDriveModel)) as
                IActionBaseExt<AxisMotionToolModel>;
            // This runs after IsLowSpeed is set, so the parameters are saved from a model that
            // already carries the low-speed flag.
            saveAxisMotionParametersActionAction.Execute(axisMotionToolModel);

            // Jogging left axis motion:
            IActionBaseExt<TargetModel> driveModeAction = null;

            // Only these four modes choose an action; any other UnitMode leaves driveModeAction
            // null, so the parameters are still saved but no motion starts.
            switch (axisMotionToolModel.UnitMode)
            {
                    case Model.UnitMode.PositionLoop:
                        driveModeAction = ActionsRepository.Instance.GetIAction(typeof (JoggingLeftStartAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
                    case Model.UnitMode.VelocityLoop:
                    driveModeAction = ActionsRepository.Instance.GetIAction(typeof(VelocityJoggingLeftStartAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
                    // Current loop has no left-specific action: it runs TorqueCommandAction, the
                    // same action the right-jog command uses.
                    case Model.UnitMode.CurrentLoop:
                    driveModeAction = ActionsRepository.Instance.GetIAction(typeof(TorqueCommandAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
                    case Model.UnitMode.Stepper:
                    driveModeAction = ActionsRepository.Instance.GetIAction(typeof(StepperJoggingLeftStartAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
            }

            if (driveModeAction != null)
            {
                driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
            }

            // Example: Speed is 500 and Shift is held, so the flag is true; here the flag is
            // cleared and Speed is set back to 500, whatever it held in between. Without Shift,
            // Speed is left as it stands.
            if (axisMotionToolModel.IsLowSpeed)
            {
                axisMotionToolModel.IsLowSpeed = false;
                axisMotionToolModel.Speed = currentSpeed;
            }
        }
    }
}
