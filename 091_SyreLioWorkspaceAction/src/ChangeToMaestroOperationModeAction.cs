/*
 * Switches a Maestro controller into operational mode, but only from mode value 1, and waits for
 * the switch to finish. Execute reads the current mode and asks the user to confirm if any drives
 * have servo enabled. It then sends the change command and shows a modal loading control. A worker
 * thread running waitForOperationalMode polls the mode until it reads 0, sets IsOperationalMode,
 * and closes the control. Execute then uses IsOperationalMode to decide whether to report a
 * failure. MovingToOperationalMode stays true from the start of the attempt until it ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using MMC_BOOLEAN_PARAMETER_LIST_ENUM = DraleLix.GMAS.MMCLibDotNET.MMC_BOOLEAN_PARAMETER_LIST_ENUM;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Workspace.Action.Properties;

namespace SyreLio.Workspace.Action
{
    using Common.Logging;

    public class ChangeToMaestroOperationModeAction : MaestroTargetAction
    {
        /// <summary>
        /// Timeout is in milliseconds. The wait loop adds 200 per poll, so it polls at most 150
        /// times. The failure message shows Timeout / 1000, which is 30.
        /// </summary>
        private readonly int Timeout = 30000;
        private static readonly ILog log = LogManager.GetLogger(typeof(ChangeToMaestroOperationModeAction));
        public override void Execute(TargetModel targetModel)
        {
            var maestro = targetModel as MaestroTargetModel;
            if (maestro == null)
            {
                return;
            }

            try
            {

                // This is set inside the try, so the finally clears it on every exit, including
                // the early return when Communication is not a GMAS connection.
                maestro.MovingToOperationalMode = true;
                var gmas = targetModel.Communication as IGMASCommunication;
                if (gmas == null)
                {
                    return;
                }

                GMAS_ERROR err = new GMAS_ERROR();
                DeviceErrorMessage lastErrMessage;
                int operationMode;
                // The current mode is read first. On failure, the device error id and the target
                // version are turned into a personality-specific message, and nothing else
                // happens.
                var commandResult = gmas.GetGMASOperationMode(out operationMode, ref err);
                if (commandResult != COMMAND_RESULT.COMMAND_OK)
                {
                    DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(err.errorID, targetModel.Version, out lastErrMessage);
                    ErrorDispatchingService.Instance.ShowErrorMessage(lastErrMessage);
                    return;
                }

                // Only mode 1 goes on. The wait loop treats 0 as operational, so 0 and any other
                // value end the action silently.
                if (operationMode != 1)
                {
                    return;
                }

                // The question appears only when at least one drive has servo enabled. The names
                // are comma-joined, and one drive selects Resources.Is instead of Resources.Are.
                // Any answer other than Yes aborts before the mode is changed.
                var drivesWithServotOn = GMASStateVerification.GetAllTargesServoEnabledViaSDO(maestro, out List<string> axnames);
                if (drivesWithServotOn.Count > 0)
                {
                    var result = Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Resources.ChangeMaestroToOperationalMode_title,
                        string.Format(Resources.ChangeMaestroToOperationalMode_Message, string.Join(", ", drivesWithServotOn),
                                      drivesWithServotOn.Count == 1 ? Resources.Is : Resources.Are), MessageBoxButtons.YesNo);

                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                }

                commandResult = gmas.ChangeToOperationMode(ref err);
                if (commandResult != COMMAND_RESULT.COMMAND_OK)
                {
                    DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(err.errorID, targetModel.Version, out lastErrMessage);
                    ErrorDispatchingService.Instance.ShowErrorMessage(lastErrMessage);
                    return;
                }

                {
                    // ShowDialog blocks this thread until the worker closes the control. The
                    // worker is started just before, so the polling runs while the dialog is open.
                    var loadingControl = new LoadingControl { LoadingText = Resources.ChangingToOperational };
                    VisualHelper.CenterInMainWindow(loadingControl);
                    var thread = new Thread(() =>
                    {
                        waitForOperationalMode(targetModel, loadingControl);
                    });
                    thread.Start();
                    loadingControl.ShowDialog();
                    loadingControl = null;
                }

                //get error to display it to the user
                if (!(targetModel as MaestroTargetModel).IsOperationalMode)
                {
                    // When the flag is not set after the wait, the asynchronous detection error is
                    // read first. A successful nonzero read is shown as a device error. Otherwise
                    // the generic timeout message is shown with the timeout in seconds.
                    uint lerr;
                    commandResult = ((targetModel.Communication as IGMASCommunication)).ReadGlobalBoolParameter
                    (MMC_BOOLEAN_PARAMETER_LIST_ENUM.MBPE_PRM_ASYNC_DETECTION_ERROR, 0, out lerr, ref err);

                    if ((commandResult == COMMAND_RESULT.COMMAND_OK) && (lerr != 0))
                    {
                        DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality((int)lerr, targetModel.Version, out lastErrMessage);
                        ErrorDispatchingService.Instance.ShowErrorMessage(lastErrMessage);
                    }
                    else
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.NoMemorySpace, true, "FailToChangeGmasToOperational", (Timeout / 1000).ToString());
                    }

                }

            }
            finally
            {
                maestro.MovingToOperationalMode = false;
            }
        }

        /// <summary>
        /// Runs on the worker thread. It polls the mode every 200 ms until it reads 0 or Timeout
        /// runs out. It logs the time taken and always closes the loading control.
        /// </summary>
        private void waitForOperationalMode(TargetModel targetModel, LoadingControl loadingControl)
        {
            DateTime timeStart = DateTime.Now;

            for (int i = 0; i < Timeout; i += 200)
            {
                GMAS_ERROR err = new GMAS_ERROR();
                int operationMode;
                var gmas = targetModel.Communication as IGMASCommunication;
                var commandResult = gmas.GetGMASOperationMode(out operationMode, ref err);
                // A failed read is not treated as an error; the loop sleeps and tries again until
                // the loop bound is reached.
                if (commandResult == COMMAND_RESULT.COMMAND_OK && operationMode == 0)
                {
                    (targetModel as MaestroTargetModel).IsOperationalMode = true;
                    break;
                }
                Thread.Sleep(200);
            }
            TimeHelper.LogDuration(log, "waitForOperationalMode", timeStart);
            // Close is queued through the control's Dispatcher because this code runs off the UI
            // thread. Reaching this line on both the success and timeout paths is what lets
            // ShowDialog in Execute return.
            loadingControl.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                                {
                                                    loadingControl.Close();
                                                }));
        }
    }
}
