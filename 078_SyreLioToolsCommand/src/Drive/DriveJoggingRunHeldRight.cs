/*
 * Starts jogging the selected axis to the right, mirroring the left-jog command. The tool's axis
 * parameters are saved into the drive model, then a start action chosen by UnitMode runs on the
 * selected target. Shift held while the command fires turns on low speed for this call only, and
 * the captured Speed is restored when it ends.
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
    public class DriveJoggingRunHeldRight : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }
    
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Get the desired axis motion tool to jog right:
            var axisMotionToolModel = (parameter as AxisMotionToolModel);
            // Without a SelectedTarget there is nothing to run the start action on, so the call
            // returns early.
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
            // The low-speed flag is already set at this point, so the save works on a model in its
            // final state for this motion.
            saveAxisMotionParametersActionAction.Execute(axisMotionToolModel);

            // Stays null for any UnitMode the switch does not list, which skips the motion but
            // keeps the saved parameters.
            IActionBaseExt<TargetModel> driveModeAction = null;

            // Jogging right axis motion:
            switch (axisMotionToolModel.UnitMode)
            {
                    case Model.UnitMode.PositionLoop:
                        driveModeAction = ActionsRepository.Instance.GetIAction(typeof (JoggingRightStartAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
                    case Model.UnitMode.VelocityLoop:
                    driveModeAction = ActionsRepository.Instance.GetIAction(typeof(VelocityJoggingRightStartAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
                    case Model.UnitMode.CurrentLoop:
                    // The same TorqueCommandAction also serves the left-jog command, so in current
                    // loop both directions reach one action.
                    driveModeAction = ActionsRepository.Instance.GetIAction(typeof(TorqueCommandAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
                    case Model.UnitMode.Stepper:
                    driveModeAction = ActionsRepository.Instance.GetIAction(typeof(StepperJoggingRightStartAction)) as
                                  IActionBaseExt<TargetModel>;
                    break;
            }

            if (driveModeAction != null)
            {
                driveModeAction.Execute(axisMotionToolModel.SelectedTarget);
            }

            // Example: Speed is 800 and Shift is held, so the flag is true. It is cleared here and
            // Speed is set back to 800. If Shift was not held, Speed is not touched.
            if (axisMotionToolModel.IsLowSpeed)
            {
                axisMotionToolModel.IsLowSpeed = false;
                axisMotionToolModel.Speed = currentSpeed;
            }
        }
    }
}
