/*
 * Switches a connected GMAS-based Maestro target out of EtherCAT configuration mode and then
 * checks that the switch took effect. Execute disables config mode and downloads the target's
 * resource folder, which GetPathFolderMaestroResource derives from the workspace settings path. It
 * then blocks on a modal wait dialog, drops the connection and reconnects through
 * ConnectToMaestroAction. Finally it asks the device whether it is still in config mode. A library
 * or device error on either query disconnects the target and ends the run, and every exit passes
 * the final timing log in finally.
 */
using System;
using System.Windows;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Communication.Base;
using SyreLio.Core.UI;
using SyreLio.Core.Base.Utils;
using System.IO;
using SyreLio.Main.Model;
using SyreLio.Controller.Action;
using SyreLio.Controls.Model;
using SyreLio.Core.Controls.Workspace.WPF;
using Common.Logging;
using SyreLio.Core.UI.DynamicDialog;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using SyreLio.Core.Base.Elements;
using SyreLio.Communication.GMAS;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.ErrorProcessing;
using SyreLio.Communication;
using SyreLio.Workspace.Action.Properties;

namespace SyreLio.Workspace.Action
{
    public class MaestroSetWorkingModeAction : MaestroTargetAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MaestroSetWorkingModeAction));

        /// <summary>
        /// Builds the settings path without its last two backslash segments, followed by
        /// Targets\&lt;target name&gt;\Resources. For example, C:\WS\Settings\ws.xml splits into
        /// four parts, the first two join to C:\WS, and target T1 gives C:\WS\Targets\T1\Resources.
        /// With only one segment, string.Join gets a negative count and throws; the caller catches
        /// this inside its download block.
        /// </summary>
        private string GetPathFolderMaestroResource(TargetModel trg)
        {
            char[] delimiters = new[] { '\\' };

            string[] parts = MainModel.Instance.Workspace.SettingsPath.Split(delimiters);
            string tmpPath = string.Join(@"\", parts, 0, parts.Length - 2);

            tmpPath = Path.Combine(tmpPath, "Targets");
            tmpPath = Path.Combine(tmpPath, trg.Name);
            return Path.Combine(tmpPath, "Resources");
        }
        

        public override void Execute(TargetModel param)
        {
            // One start time is passed to every timing checkpoint below, including the one in
            // finally.
            DateTime sw = DateTime.Now;
            try
            {
                var target = param as MaestroTargetModel;
                // Both device queries cast Communication to IGMASCommunication, so a missing,
                // disconnected or non-GMAS target is turned away before anything is sent.
                if (target == null || !target.Connected || !(target.Communication is IGMASCommunication))
                {
                    log.Error(string.Format("MaestroSetWorkingModeAction error: didn't receive target"));
                    return;
                }
                // Filled by IsEthercatConfigMode after the reconnect and read only when that call
                // returned COMMAND_OK.
                bool isInEthercatConfigMode;
                GMAS_ERROR err = new GMAS_ERROR();
                COMMAND_RESULT retVal = (target.Communication as IGMASCommunication).DisableEthercatConfigMode(ref err);
                SyreLio.Core.Base.Utils.TimeHelper.LogDuration(log, "After DisableEthercatConfigMode", sw);
                switch (retVal)
                {
                    case COMMAND_RESULT.COMMAND_OK:
                        break;

                    case COMMAND_RESULT.LIBRARY_ERROR:
                        // A library-level failure is passed to SetErrorNotProcced with the failing
                        // command, and the run ends with the target disconnected.
                        SetErrorNotProcced(err.Command.ToString());
                        target.Disconnect();
                        return;

                    default:
                        log.Error("maestro failed functionName = DisableEthercatConfigMode  errorId=" + err.errorID + " command= " + err.Command + "  status= " + err.status);
                        // Error -113 is the one device error that is logged but still lets the
                        // sequence go on to the download. Any other code is mapped through the
                        // Maestro personality for this version, its message is shown if one
                        // exists, and the run stops.
                        if (err.errorID != -113)
                        {
                            DeviceErrorMessage MReturnCode;
                            if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(err.errorID, target.Version, out MReturnCode))
                            {
                                ErrorDispatchingService.Instance.ShowErrorMessage(MReturnCode);
                            }
                            target.Disconnect();
                            return;
                        }
                        break;
                }
                // Failures while downloading or showing the dialog are only logged, so the
                // disconnect and reconnect below still run.
                try
                {
                    UpDownloadModel umodel = new UpDownloadModel();
                    umodel.Path = GetPathFolderMaestroResource(target);
                    umodel.Target = target;
                    IActionBaseExt<UpDownloadModel> dma = (DownloadMaestroResourceAction)ActionsRepository.Instance.GetIAction(typeof(DownloadMaestroResourceAction));
                    dma.Execute(umodel);
                    SyreLio.Core.Base.Utils.TimeHelper.LogDuration(log, "After DownloadMaestroResourceAction", sw);

                    // The dialog text depends on whether the target reports an EtherCAT
                    // configuration change. ShowDialog blocks until the dialog closes.
                    var viewModel = target.EtherCATConfigChange
                            ? new WaitedDialogViewModel(30000, target, Resources.GMAS_Is_Modifying)
                            : new WaitedDialogViewModel(30000, target, Resources.GMAS_Is_Modifying_NotChange);
                    var waited = new WaitedDialog { DataContext = viewModel };
                    waited.CenterInMainWindow();
                    waited.ShowDialog();
                }
                catch (Exception ex)
                {
                    log.Error("Error-", ex);
                }
                // The read-back below happens on a fresh connection. If the repository has no
                // ConnectToMaestroAction, the target stays disconnected and ErrorDidnotConnect
                // reports it.
                target.Disconnect();
                SyreLio.Core.Base.Utils.TimeHelper.LogDuration(log, "Before ConnectToMaestroAction", sw);
                ConnectToMaestroAction connectToMaestroAction = (ConnectToMaestroAction)ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction));
                if (connectToMaestroAction != null)
                {
                    connectToMaestroAction.Execute(target);
                }
                SyreLio.Core.Base.Utils.TimeHelper.LogDuration(log, "After ConnectToMaestroAction", sw);
                if (!target.Connected)
                {
                    ErrorDidnotConnect(target);
                    return;
                }

                retVal = (target.Communication as IGMASCommunication).IsEthercatConfigMode(out isInEthercatConfigMode, ref err);
                switch (retVal)
                {
                    case COMMAND_RESULT.COMMAND_OK:
                        break;

                    case COMMAND_RESULT.LIBRARY_ERROR:
                        SetErrorNotProcced(err.Command.ToString());
                        target.Disconnect();
                        return;

                    // Unlike the first query, no error code is exempt here: every device error
                    // shows its mapped message, disconnects the target and ends the run.
                    default:
                        log.Error("maestro failed functionName = IsEthercatConfigMode  errorId=" + err.errorID + " command= " + err.Command + "  status= " + err.status);
                        DeviceErrorMessage MReturnCode;
                        if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(err.errorID, target.Version, out MReturnCode))
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MReturnCode);
                        }
                        target.Disconnect();
                        return;
                }
                // Still being in config mode after the whole sequence means the switch did not
                // take effect; the target stays connected in both cases.
                if (isInEthercatConfigMode)
                {
                    MessagePanel.ShowInfoMessagePanel(Resources.System_Tree, Resources.Did_not_succeed_in_changing_the_ConfigMode, MessageBoxButtons.OK);
                }
            }
            finally
            {
                SyreLio.Core.Base.Utils.TimeHelper.LogDuration(log, "MaestroSetWorkingModeAction", sw);
            }
        }
    }
}
