/*
 * Applies the tool's unit mode to the drive. The model-save action runs first, then
 * SetUnitModeAction sends the mode to the selected target.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
	public class DriveSetUnitModeCommand : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
		    AxisMotionToolModel drive = parameter as AxisMotionToolModel;

		    if ((drive == null) || (drive.SelectedTarget == null)) 
                return;
            // The mode is read as an int before the save action runs. It is handed to
            // SetUnitModeAction through its UM property, which is set before that action's Execute
            // is called.
            var UM = (int) drive.UnitMode;
		    var action = ActionsRepository.Instance.GetIAction(typeof (SaveAxisUnitModeToDriveModel)) as IActionBaseExt<AxisMotionToolModel>;
		    action.Execute(drive);

            var act = ActionsRepository.Instance.GetIAction(typeof(SetUnitModeAction)) as IActionBaseExt<TargetModel>;
			(act as SetUnitModeAction).UM = UM;
		    act.Execute(drive.SelectedTarget);
		}
	}
}
