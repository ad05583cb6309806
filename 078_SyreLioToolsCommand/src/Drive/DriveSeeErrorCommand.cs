/*
 * Shows the last error message stored on the tool's selected target through the error dispatching
 * service. It does nothing when the parameter is not an AxisMotionToolModel or its target is not a
 * SingleAxisTargetModel.
 */
using System;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
	public class DriveSeeErrorCommand : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
		    var drive = parameter as AxisMotionToolModel;
            if (drive == null)
                return;
            var target = drive.SelectedTarget as SingleAxisTargetModel;
            if (target == null)
                return;

            var err = target.LastErrorMessage;
            ErrorDispatchingService.Instance.ShowErrorMessage(err);
        }
	}
}
