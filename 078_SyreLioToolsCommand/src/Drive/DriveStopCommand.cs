/*
 * Stops motion on the selected single-axis target using one of three stop actions. A
 * SingleAxisMotionToolModel on TabNumber 5 gets the sine tester stop. A target that reports InHome
 * gets the homing stop. Anything else gets the general drive stop.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
	public class DriveStopCommand : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

	    public void Execute(object parameter)
	    {
            var AxisMotionToolModel = parameter as AxisMotionToolModel;
		    if (AxisMotionToolModel == null || 
                AxisMotionToolModel.SelectedTarget == null)
                return;

		    // Targets that are not SingleAxisTargetModel are ignored, since the InHome check below
		    // needs that type.
		    var dirveTarget = AxisMotionToolModel.SelectedTarget as SingleAxisTargetModel;
		    if (dirveTarget == null)
		        return;

            // The tab check comes first, so a homing target on TabNumber 5 gets the sine tester
            // stop rather than the homing stop.
            if (parameter is SingleAxisMotionToolModel && ((parameter as SingleAxisMotionToolModel).TabNumber == 5))
            {
                var actionSineTesterStopAction = (SineTesterStopAction)ActionsRepository.Instance.GetIAction(typeof(SineTesterStopAction));
                actionSineTesterStopAction.Execute(parameter as SingleAxisMotionToolModel);
            }
            else if (dirveTarget.InHome)
            {
                var action = (StopHomeDS402Action)ActionsRepository.Instance.GetIAction(typeof(StopHomeDS402Action));
                action.Execute(AxisMotionToolModel.SelectedTarget);
            }
            else
            {
                var action = (DriveStopAction)ActionsRepository.Instance.GetIAction(typeof(DriveStopAction));
                action.Execute(AxisMotionToolModel.SelectedTarget);
            }
	    }
	}
}
