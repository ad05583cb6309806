/*
 * Moves the selected axis a relative step to the right. It first saves the tool's axis position
 * settings into the drive model, then starts the relative motion action that matches the unit
 * mode. Holding Shift selects low speed for this one move only.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
	public class DriveMoveRelativeRight : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
		    var drive = parameter as AxisMotionToolModel;
		    if ((drive == null) || (drive.SelectedTarget == null))
		        return;

            // Speed is read before IsLowSpeed changes, so the end of Execute can put back the
            // value from before this call.
            var speedTmp = drive.Speed;
            drive.IsLowSpeed = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

            var action = ActionsRepository.Instance.GetIAction(typeof(SaveAxisPositionRelativeToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
            action.Execute(drive);

		    // Only PositionLoop and Stepper start motion; any other unit mode still gets the save
		    // step above but no move.
		    if (drive.UnitMode == UnitMode.PositionLoop)
		    {
		        var action2 =ActionsRepository.Instance.GetIAction(typeof (PositionRelativeRightBeginMotionAction)) as IActionBaseExt<TargetModel>;
                action2.Execute(drive.SelectedTarget);
            }
            else if (drive.UnitMode == UnitMode.Stepper)
		    {
                var action3 = ActionsRepository.Instance.GetIAction(typeof(StepperRelativeRightBeginMotionAction)) as IActionBaseExt<TargetModel>;
                action3.Execute(drive.SelectedTarget);
            }

            if (drive.IsLowSpeed)
		    {
		        drive.IsLowSpeed = false;
		        drive.Speed = speedTmp;
		    }
		}
	}
}
