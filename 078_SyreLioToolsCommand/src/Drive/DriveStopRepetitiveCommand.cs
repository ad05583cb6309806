/*
 * Stops a repetitive motion on the tool's selected target through StopRepetitiveAction. It returns
 * early when the parameter is not an AxisMotionToolModel or has no target.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
	public class DriveStopRepetitiveCommand : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
		    var drive = parameter as AxisMotionToolModel;
		    if (drive == null || 
                drive.SelectedTarget == null)
		        return;

             var action = (StopRepetitiveAction)ActionsRepository.Instance.GetIAction(typeof(StopRepetitiveAction));
             // The target is passed as SingleAxisTargetModel, the type this action takes.
             action.Execute((SingleAxisTargetModel)drive.SelectedTarget);
        }
	}
}
