/*
 * Switches a Maestro controller from operational mode (mode value 0) back to pre-operational mode.
 * Before sending the command, it makes sure the axes' motors are off. It reads the mode first and
 * does nothing unless the mode is 0. If the state check fails, it only logs. On success, it clears
 * IsOperationalMode on the model.
 */
using SyreLio.Communication.GMAS;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.ErrorProcessing;

namespace SyreLio.Workspace.Action
{
    using Common.Logging;

    public class ChangeToMaestroPreOpModeAction : MaestroTargetAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ChangeToMaestroPreOpModeAction));
        public override void Execute(Target.Model.TargetModel targetModel)
        {
            var gmas = targetModel.Communication as IGMASCommunication;
            if (gmas == null)
            {
                return;
            }

            GMAS_ERROR err = new GMAS_ERROR();
            DeviceErrorMessage lastErrMessage;
            int operationMode;
            // A failed mode read is reported as a personality-specific device error built from the
            // error id and target version.
            var commandResult = gmas.GetGMASOperationMode(out operationMode, ref err);
            if (commandResult != Communication.Base.COMMAND_RESULT.COMMAND_OK)
            {
                DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(err.errorID, targetModel.Version, out lastErrMessage);
                ErrorDispatchingService.Instance.ShowErrorMessage(lastErrMessage);
                return;
            }

            if (operationMode == 0)
            {
                var maestro = targetModel as MaestroTargetModel;
                var title = Properties.Resources.CheckMaestroState_Heading;

                // The verification must succeed, for the AxesMotorIsOff state, before the mode
                // change is sent. On failure the action logs and returns, leaving the mode
                // unchanged.
                if (!GMASStateVerification.CheckMaestroStateUtil(maestro, out bool drvChecked, out DeviceErrorMessage moreErr, title, VerificationStates.AxesMotorIsOff))
                {
                    log.Error("failed to turn off the motors");
                    return;
                }

                // The model flag is cleared only after the device accepts the command, so a failed
                // change leaves IsOperationalMode true.
                commandResult = gmas.ChangeToPreOPMode(ref err);
                if (commandResult != Communication.Base.COMMAND_RESULT.COMMAND_OK)
                {
                    DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(err.errorID, targetModel.Version, out lastErrMessage);
                    ErrorDispatchingService.Instance.ShowErrorMessage(lastErrMessage);
                    return;
                }
                (targetModel as MaestroTargetModel).IsOperationalMode = false;
            }
        }
    }
}
