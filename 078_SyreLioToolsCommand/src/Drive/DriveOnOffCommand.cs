/*
 * Toggles the motor of the selected target through MotorOnOffAction. When the tool is a sine
 * tester and the drive is disabled, it first does a preparation step. In PositionLoop mode it runs
 * SineConfigureCommand if IsConfigSineOnMotorOn is set. In other modes it sends a fixed command
 * string to the target, using the drive timeout from the general settings.
 */
using System;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Command.Drive
{
	public class DriveOnOffCommand : ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;

	    public void Execute(object parameter)
	    {
            if (parameter == null || !(parameter is AxisMotionToolModel))
		        return;

		    var motionTool = parameter as AxisMotionToolModel;

		    if (motionTool.SelectedTarget == null) 
                return;

		    // The action is fetched here but only executed at the end, after any configure step or
		    // command string has gone out.
		    var motorOnOffAction = (MotorOnOffAction) ActionsRepository.Instance.GetIAction(typeof (MotorOnOffAction));

		    var sineTesterModel = motionTool as ISineTesterModel;
		    if (sineTesterModel != null &&
		        motionTool.DriveStatus == AxisState.Disabled)
		    {
                if (motionTool.UnitMode == UnitMode.PositionLoop)
                {
                    if (sineTesterModel.IsConfigSineOnMotorOn)
                    {
                        var cmd =
                            (SineConfigureCommand)
                            CommandRepository.Instance.GetCommand(typeof(SineConfigureCommand));
                        // CanExecute is checked before running, though
                        // SineConfigureCommand.CanExecute as shown always returns true.
                        if (cmd.CanExecute(motionTool))
                            cmd.Execute(motionTool);
                    }
		        }
		        else
		        {
                    var singleAxisTarget = (SingleAxisTargetModel)motionTool.SelectedTarget;
                    if (singleAxisTarget != null)
                    {
                        string commandRequest;
                        string responseCommand;
                        // The request and response text returned through the out parameters are
                        // not used here.
                        singleAxisTarget.SendCommandCheckErr("CA[68]=0", out commandRequest, out responseCommand, EASApplicationContext.GetInstance().CurrentSettingsModel.GeneralSettings.DriveTimeout);
                    }
                }
		    }

		    motorOnOffAction.Execute((SingleAxisTargetModel)motionTool.SelectedTarget);
        }
	}
}
