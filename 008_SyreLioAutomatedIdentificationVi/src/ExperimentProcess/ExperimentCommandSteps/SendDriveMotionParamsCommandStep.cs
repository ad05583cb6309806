/*
 * Runs before the experiment to send motion parameters and put the selected drive into a given
 * unit mode. When the motion does not run under a Maestro, parameters are sent to each base
 * target. A selected drive that is not a base target and is not in Monitor mode has its motor
 * state read, may get MotorOnOffAction, waits on the runtime reset event, and is then sent "UM=5".
 * Returns false if a drive command fails or the experiment has been stopped, and true otherwise.
 */
using System;
using System.Linq;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel.Commands;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Controller.Action;

namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    internal class SendDriveMotionParamsCommandStep : CommandStep
    {
        protected override bool ExecuteStep()
        {
            AutomatedIdentificationExperimentSettingsModel expSettings = 
                (AutomatedIdentificationExperimentSettingsModel)ExperimentModel.ExperimentSettings;
            string resultString;
            if (expSettings.MotionUnderMaestro == false)
            {
                // The typed foreach variable casts each element explicitly, so an element that is
                // not a SingleAxisTargetModel throws InvalidCastException.
                foreach (SingleAxisTargetModel drive in ExperimentModel.ExperimentSettings.BaseTargetsView)
                {
                    AutomatedIdentificationCommandUtils.SendDriveMotionParams(drive, ExperimentModel, RuntimeModel);
                }
            }

            IActionBaseExt<SingleAxisTargetModel> motorOnAction = 
                ActionsRepository.Instance.GetIAction(typeof(MotorOnOffAction)) 
                as IActionBaseExt<SingleAxisTargetModel>;
            if (ExperimentModel.ExperimentSettings.BaseTargetsView.Contains(RuntimeModel.SelectedTarget) == false)
            {
                SingleAxisTargetModel drive = RuntimeModel.SelectedTarget as SingleAxisTargetModel;
                if (drive.UnitMode != UnitMode.Monitor)
                {
                    //Read Current Motor State
                    if (ExperimentUtils.SendCommandToDrive(drive, RuntimeModel, "MO", out resultString, 1000) == false)
                    {
                        return false;
                    }
                    // Only the exact reply "1" triggers the action. Any other reply, including
                    // "0", skips it.
                    if (resultString == "1")
                    {
                        motorOnAction.Execute(drive);
                    }

                    //Wait until Drive in ready, and Check if no stop notified
                    RuntimeModel.ResetEvent.WaitOne();
                    if (ExperimentModel.ExperimentProcess.IsExperimentStopped)
                    {
                        return false;
                    }

                    // Sent only after the wait and the stop check. A failed send ends the step
                    // with false.
                    if (ExperimentUtils.SendCommandToDrive(drive, RuntimeModel, "UM=5", out resultString, 1000) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
