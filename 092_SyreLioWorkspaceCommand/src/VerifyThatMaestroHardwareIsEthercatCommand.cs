/*
 * Checks whether a Maestro that the model already classifies as EtherCAT also reports an EtherCAT
 * connection type from the hardware. If it does not, and the user confirms, it downloads the
 * resource file from the target's Resources folder to the Maestro. Execute runs on the UI thread,
 * starts the download on a BackgroundWorker, and then spins on Application.DoEvents until a
 * download status handler clears _endDownload. Execute and the handlers share _isSucceeded,
 * _endDownload, _maestroTarget and _upDownloadModel, and Execute resets the first two at the start
 * of each run. Every failure path ends with Execute disconnecting the Maestro in its finally
 * block.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Common.Logging;

using System.Timers;

using SyreLio.ErrorProcessing;

using SyreLio.Communication.GMAS;

using SyreLio.UploadsAndDownloads.Model;

using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;

using SyreLio.Controls.Model;
using SyreLio.Controller.Action;
using SyreLio.Workspace.Action;

using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Command
{
    /// <summary>
    /// Command to verify that the Maestro hardware is EtherCAT. If not EtherCAT an option will be given to reset the Maestro and/or upload empty Resource file. 
    /// </summary>
    public partial class VerifyThatMaestroHardwareIsEthercatCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(VerifyThatMaestroHardwareIsEthercatCommand));
        
        #region -- instance members --

        private MaestroTargetModel _maestroTarget;
        private UpDownloadModel _upDownloadModel;

        private System.Timers.Timer _statusUpdateTimer;

        /// <summary>
        /// Starts true for each run; any early return or failed download sets it false, and that
        /// makes the finally block disconnect the target.
        /// </summary>
        private bool _isSucceeded;
        /// <summary>
        /// True while the background download is in flight; the UI thread polls it, and only the
        /// download status handlers clear it.
        /// </summary>
        private bool _endDownload;

        #endregion

        #region -- ICommand Implementation --

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                _endDownload = false;
                _isSucceeded = true;

                // A parameter of any other type yields null and is handled as a failure.
                _maestroTarget = parameter as MaestroTargetModel;

                if (_maestroTarget == null)
                {
                    Log.Error("GMAS targetModel is null");
                    _isSucceeded = false;
                    return;
                }

                // Only Maestros that the model already treats as EtherCAT are checked against the
                // hardware.
                if (!_maestroTarget.IsEthercatMaestro())
                {
                    Log.Error("Target Model is not a Maestro EtherCAT TargetModel");
                    _isSucceeded = false;
                    return;
                }
                
                // Null means the read threw; false means the hardware reports a connection type
                // other than EtherCAT.
                bool? isGmasEtherCAT = IsGmasEtherCAT(_maestroTarget);

                if (!isGmasEtherCAT.HasValue)
                {
                    Log.Error("failed getting GMAS connection type");
                    MessagePanel.ShowErrorMessagePanel(SyreLio.Workspace.Command.Properties.Resource.FailedCommunicateWithMaestroErrorTitle, SyreLio.Workspace.Command.Properties.Resource.FailedCommunicateWithMaestroErrorMessage, System.Windows.Forms.MessageBoxButtons.OK);
                    _isSucceeded = false;
                    return;
                }

                if (!isGmasEtherCAT.Value)
                {
                    DialogResult dr = MessagePanel.ShowWarningMessagePanel(SyreLio.Workspace.Command.Properties.Resource.NotIsGmasEtherCATWarningTitle, SyreLio.Workspace.Command.Properties.Resource.NotIsGmasEtherCATWarningMessage, System.Windows.Forms.MessageBoxButtons.OKCancel);

                    // Anything other than OK aborts the run and leads to disconnection in the
                    // finally block.
                    if (dr != DialogResult.OK)
                    {
                        Log.Info("user has pressed cancel");
                        _isSucceeded = false;
                        return;
                    }

                    bool passVerification;
                    DeviceErrorMessage errorMessage;

                    // Checks that the axes motors are off and the IEC runtime is not running; a
                    // failed check is only logged, and the download still goes ahead.
                    if (!GMASStateVerification.CheckMaestroStateUtil(_maestroTarget, out passVerification, out errorMessage, new VerificationStates[] { VerificationStates.AxesMotorIsOff, VerificationStates.GMASIECRuntimeIsNotRunning }))
                        Log.Error("GMASStateVerification faild.. trying to continue");

                    // Set before the worker starts, so the wait loop below cannot see false before
                    // a status handler has run.
                    _endDownload = true;
                    BackgroundWorker downloadDefaultResourceFile = new BackgroundWorker();
                    downloadDefaultResourceFile.DoWork += new DoWorkEventHandler(downloadEmptyResourceFile_DoWork);
                    downloadDefaultResourceFile.WorkerReportsProgress = false;
                    downloadDefaultResourceFile.RunWorkerAsync();

                    StartUpdateTimer();

                    // Pumps window messages so the UI stays responsive while Execute blocks until
                    // a status handler sets _endDownload to false.
                    while (_endDownload)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }


            }
            catch (Exception ex)
            {
                Log.Error("Exception = " + ex);
            }
            finally
            {
                // Repeats the wait when an exception escaped after the download started, so the
                // target is not disconnected while the download is still running.
                while (_endDownload)
                {
                    System.Windows.Forms.Application.DoEvents();
                }

                // _maestroTarget is null when the parameter had the wrong type, so there is
                // nothing to disconnect.
                if (!_isSucceeded && _maestroTarget != null)
                {
                    Log.Info("gmas " + _maestroTarget.Name + " disconnect due to failure");
                    _maestroTarget.Disconnect();
                }
            }
        }

        /// <summary>
        /// build the path of the empty GMAS Resource 
        /// </summary>
        /// <param name="trg"></param>
        /// <returns>gmas Resource path</returns>
        private string GetPathFolderGMASResource(TargetModel trg)
        {
            // Drops the last two segments of the settings path and appends Targets, the target
            // name and Resources; for example, C:\W\Proj\Settings\a.xml with target M1 gives
            // C:\W\Proj\Targets\M1\Resources.
            char[] splitChar = { '\\' };
            string[] pathTokens = MainModel.Instance.Workspace.SettingsPath.Split(splitChar);
            String res = String.Join("\\", pathTokens, 0, pathTokens.Length - 2);
            res = Path.Combine(res, "Targets");
            res = Path.Combine(res, trg.Name);
            return (Path.Combine(res, "Resources"));
        }

        /// <summary>
        /// Downloads the resource file of the target's Resources folder to the Maestro through
        /// DownloadMaestroResourceAction; the model's status events end the wait in Execute.
        /// </summary>
        private void downloadEmptyResourceFile_DoWork(object sender, DoWorkEventArgs e)
        {
            // Handlers are subscribed before the action runs, so a status change raised during the
            // action reaches them.
            _upDownloadModel = new UpDownloadModel()
            {
                Target = _maestroTarget,
                Path = GetPathFolderGMASResource(_maestroTarget)
            };
            SubscribeDownlodEvents();
            // Polling is paused for the whole download; each status handler turns it back on.
            _maestroTarget.DisablePollingThreads = true;
            try
            {
                var downloadAction = ActionsRepository.Instance.GetIAction(typeof(DownloadMaestroResourceAction)) as IActionBaseExt<UpDownloadModel>;
                downloadAction.Execute(_upDownloadModel);
            }
            catch (Exception ex)
            {
                Log.Error("Exception = " + ex);
                // Records the failure on the model; this method never clears _endDownload itself,
                // so ending the wait depends on the model raising its failure notification.
                _upDownloadModel.Status = UpDownloadStaus.Failure;
            }
        }

        /// <summary>
        /// Returns true only when the value read is 1 and false for any other value. It returns
        /// true when the call reports a nonzero errorID, and null when the call throws, which
        /// includes Communication not being an IGMASCommunication, because the cast then yields
        /// null.
        /// </summary>
        private bool? IsGmasEtherCAT(MaestroTargetModel maestro)
        {
            try
            {
                UInt32 data;
                GMAS_ERROR gmasError = new GMAS_ERROR();

                ((maestro.Communication) as IGMASCommunication).ReadGlobalBoolParameter(
                    DraleLix.GMAS.MMCLibDotNET.MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_CONNECTION_TYPE_PARAM,
                    0,
                    out data,
                    ref gmasError);

                if (gmasError.errorID != 0)
                {
                    Log.Error("Error reading GMAS parameter, MMC_CONNECTION_TYPE_PARAM. mmcError= " + gmasError);
                    return true;
                }

                return (data == 1);
            }
            catch (Exception)
            {
                Log.Error("Error reading GMAS parameter, MMC_CONNECTION_TYPE_PARAM");
                return null;
            }

        }

        private void StartUpdateTimer()
        {
            _statusUpdateTimer = new System.Timers.Timer() {Interval = 1000.0};
            _statusUpdateTimer.Start();
        }

        /// <summary>
        /// StatusExit and StatusCanceled are routed to the failure handler, so only StatusSuccess
        /// counts as success.
        /// </summary>
        private void SubscribeDownlodEvents()
        {
            _upDownloadModel.StatusSuccess += HandleFinishDownloadEvents;
            _upDownloadModel.StatusFailure += HandleFailedDownloadEvents;
            _upDownloadModel.StatusExit += HandleFailedDownloadEvents;
            _upDownloadModel.StatusCanceled += HandleFailedDownloadEvents;
        }

        /// <summary>
        /// Detaches the same four handlers, so a later notification from this model cannot run them
        /// again.
        /// </summary>
        private void UnsubscribeDownlodEvents()
        {
            _upDownloadModel.StatusSuccess -= HandleFinishDownloadEvents;
            _upDownloadModel.StatusFailure -= HandleFailedDownloadEvents;
            _upDownloadModel.StatusExit -= HandleFailedDownloadEvents;
            _upDownloadModel.StatusCanceled -= HandleFailedDownloadEvents;
        }

        /// <summary>
        /// Handles failure, exit and cancel; like a success it ends the wait loops in Execute,
        /// which then disconnect the Maestro since _isSucceeded is false.
        /// </summary>
        private void HandleFailedDownloadEvents()
        {
            _isSucceeded = false;
            if (_statusUpdateTimer != null)
                _statusUpdateTimer.Close();
            Log.Error("Failed download resource file");
            _maestroTarget.DisablePollingThreads = false;
            UnsubscribeDownlodEvents();

            // Cleared last, after polling is re-enabled and the handlers are detached, so Execute
            // resumes only once this cleanup is done.
            _endDownload = false;
        }
        
        private void HandleFinishDownloadEvents()
        {
            // Set explicitly, so the finally block in Execute leaves the connection open.
            _isSucceeded = true;
            if (_statusUpdateTimer != null)
            {
               _statusUpdateTimer.Close();
            }          
            Log.Info("Done download resource file");
            _maestroTarget.DisablePollingThreads = false;
            UnsubscribeDownlodEvents();

            _endDownload = false;
        }

        #endregion
    }
}
