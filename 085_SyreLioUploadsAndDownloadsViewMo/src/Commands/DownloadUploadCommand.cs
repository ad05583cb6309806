/*
 * Runs firmware, parameter, PAL and user-file transfers for the rows in an UpDownloadModelBase on
 * a background thread, and reports each row's progress, note and stage back to the model. Execute
 * hooks the model's stop event and starts LogicDispatcher, which resets every row to Running and
 * routes the working mode to one of three paths. The controller path handles TargetsData one row
 * at a time through the shared iterator field: each step starts an asynchronous transfer, and
 * FinishEvent or FailedEvent advance the iterator and call MaestroLogic again, so rows run
 * strictly in sequence. The FoE path checks the controller and each drive, then issues one
 * DownloadFOE for all accepted slave IDs, and FoeEvent and FinishEventFOE fill in the per-drive
 * results. The drive path starts one transfer per single-axis drive, keeps each started transfer
 * on a stack that the stop handler cancels, and lets DriveEvent update rows and drop finished
 * transfers from that stack.
 */
namespace SyreLio.UploadsAndDownloads.ViewModel.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;


    using global::Common.Logging;

    using SyreLio.Communication.Base;
    using SyreLio.Communication.GMAS;
    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Core.Base.Threading;
    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.ErrorProcessing;
    using DraleLix.GMAS.MMCLibDotNET;
    using SyreLio.Main.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.ErrorHandling;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.UploadsAndDownloads.Model;
    using SyreLio.Workspace.Action;
    using SyreLio.Workspace.Model;

    using ErrorItem = SyreLio.UploadsAndDownloads.Model.ErrorItem;
    using DraleLix.Common.EASComponents.Personality;
    using DraleLix.Drive.EASComponents;
    using DraleLix.Drive.EASComponents.UploadsAndDownloads;
    using DraleLix.GMAS.MMCLibDotNET.Personality;

    /// <summary>
    /// The download upload command.
    /// </summary>
    public class DownloadUploadCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// The model.
        /// </summary>
        private UpDownloadModelBase model;

        /// <summary>
        /// The upload download model.
        /// </summary>
        private Stack<IUploadDownloadModel> uploadDownloadModels;

        /// <summary>
        /// The start_cb.
        /// </summary>
        private DraleLix.GMAS.MMCLibDotNET.GMASStartOperationCallback StartCallBack;

        /// <summary>
        /// The progress_cb.
        /// </summary>
        private DraleLix.GMAS.MMCLibDotNET.GMASProgressOperationCallback ProgressCallBack;

        /// <summary>
        /// The finish_cb.
        /// </summary>
        private DraleLix.GMAS.MMCLibDotNET.GMASFinishOperationCallback FinishCallBack;

        /// <summary>
        /// The index of the target currently processed.
        /// </summary>
        private int iterator;

        /// <summary>
        /// The is finish event foe arrived.
        /// </summary>
        private bool IsFinishEventFOEArrived;

        /// <summary>
        /// The logger.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(DownloadUploadCommand));

        /// <summary>
        /// The lock object.
        /// </summary>
        private object lockObj = new object();

        #endregion Fields

        #region Events

        /// <summary>
        /// Occurs when can execute changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion Events

        #region Public Methods and Operators

        /// <summary>
        /// Check if can execute.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // The command reports itself as available whatever the parameter is, so the bound
            // control is never disabled through CanExecute and each Execute call runs the whole
            // sequence again on this same instance and its fields.
            return true;
        }

        /// <summary>
        /// Execute method.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        public void Execute(object parameter)
        {
            // Only an UpDownloadModelBase is accepted; null or any other parameter type is logged
            // as Fatal and nothing runs, and no rows are touched.
            this.model = parameter as UpDownloadModelBase;
            if (null == this.model)
            {
                this.log.Fatal("Model is Null");
                return;
            }

            // The stop handler only cancels transfers held in uploadDownloadModels, which
            // DriveLogic alone fills, so on the controller and FoE paths pressing Stop finds an
            // empty or null stack.
            this.model.StopButtonPressed += new EventHandler<EventArgs>(StopButtonPressed);

            // The work runs on a new thread because the logic methods block on device calls,
            // sleeps, polling loops and dialog results; Execute returns as soon as the thread has
            // started, and all later progress reaches the model through row updates and callbacks.
            var thread = new Thread(this.LogicDispatcher);
            thread.Start();
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// The stop button pressed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void StopButtonPressed(object sender, EventArgs e)
        {
            // Pops until the stack is empty and calls Cancel on each transfer, newest first; a
            // null stack, before any drive run, or an empty one makes the loop do nothing.
            while (null != this.uploadDownloadModels && this.uploadDownloadModels.Count > 0)
            {
                this.uploadDownloadModels.Pop().Cancel();
            }
        }

        /// <summary>
        /// The logic dispatcher.
        /// </summary>
        private void LogicDispatcher()
        {
            // The model is told the operation has started before any row is reset or any device is
            // contacted.
            this.model.OperationStartedUpdate();

            // Every row begins as Running at progress 0 with the starting note; each path later
            // moves a row to Idle, Failed or Failed_Warning, and rows that a path never touches
            // keep these values.
            foreach (var pstatus in this.model.TargetsData)
            {
                pstatus.ProcessStage = ProcessStage.Running;
                pstatus.SetNote(Properties.Resource.ProcessStatusStartingMessage);
                pstatus.Progress = 0;
            }

            // The iterator is reset so the controller chain starts at row 0; StartEvent,
            // ProgressEvent, FailedEvent and the helper methods all index TargetsData through it.
            this.iterator = 0;
            // Five GMAS modes go to MaestroLogic, the two FoE modes go to FoeLogic and thirteen
            // drive modes go to DriveLogic; the mode is read again inside each path to choose the
            // exact operation.
            switch (this.model.UploadDownloadWorkingMode)
            {
                case UploadDownloadWorkingMode.DownloadGmasUserFile:
                case UploadDownloadWorkingMode.DownloadGmasFirmware:
                case UploadDownloadWorkingMode.DownloadGmasParameters:
                case UploadDownloadWorkingMode.UploadGmasUserFile:
                case UploadDownloadWorkingMode.UploadGmasParameters:
                    {
                        this.MaestroLogic();
                        break;
                    }

                case UploadDownloadWorkingMode.DownloadFoeFirmware:
                case UploadDownloadWorkingMode.DownloadFoePal:
                    {
                        this.FoeLogic();
                        break;
                    }

                case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                case UploadDownloadWorkingMode.DownloadDrivePal:
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                    {
                        this.DriveLogic();
                        break;
                    }

                // An unknown mode is only logged, so every row stays in the Running stage set
                // above.
                default:
                    {
                        this.log.Fatal("model.UploadDownloadWorkingMode is not found");
                        break;
                    }
            }
        }

        /// <summary>
        /// The maestro logic.
        /// </summary>
        private void MaestroLogic()
        {
            // This bound is what ends the controller chain: FinishEvent and FailedEvent each
            // increment the iterator and call back in. With three rows the transfers run at 0, 1
            // and 2, and the call made with the iterator at 3 returns without doing anything.
            if (this.iterator >= this.model.TargetsData.Count)
            {
                return;
            }

            var maestro = this.model.TargetsData[this.iterator].Target;

            // A target whose Communication is not an IGMASCommunication, including a null one,
            // falls to the else branch, which fails the row with the disconnected message and
            // moves on to the next row through FailedEvent.
            var communication = maestro.Communication as IGMASCommunication;

            if (null != communication)
            {
                // The three callback delegates are created on first use and kept in fields, so
                // every later row and every later run of this command passes the same delegate
                // instances to the library.
                if (null == this.StartCallBack)
                {
                    this.StartCallBack = this.StartEvent;
                }

                if (null == this.ProgressCallBack)
                {
                    this.ProgressCallBack = this.ProgressEvent;
                }

                if (null == this.FinishCallBack)
                {
                    this.FinishCallBack = this.FinishEvent;
                }

                // Only MMCException is caught here; it is turned into a DeviceErrorMessage and the
                // row is failed, which also advances the chain. Other exception types leave
                // MaestroLogic on whichever thread called it.
                try
                {
                    // Each case ends either by starting a transfer, whose finish callback advances
                    // the chain, or by calling FailedEvent and returning; FailedEvent has already
                    // moved to the next row, so nothing after it may touch the current one.
                    switch (this.model.UploadDownloadWorkingMode)
                    {
                        case UploadDownloadWorkingMode.DownloadGmasUserFile:
                            {
                                this.log.Info("calling iGMASCommunication.DownloadUserFile");
                                // The user file at model.Path is sent as is, and FinishEvent
                                // checks afterwards whether it needs a permission change on the
                                // device.
                                communication.DownloadUserFile(this.model.Path, this.StartCallBack, this.ProgressCallBack, this.FinishCallBack);
                                break;
                            }

                        case UploadDownloadWorkingMode.UploadGmasParameters:
                            {
                                this.log.Info("calling iGMASCommunication.UploadParameter");
                                // Parameters are uploaded into a fixed file in the temp folder;
                                // any leftover file there is deleted first, and if that delete
                                // throws the row fails with the temporary-file message and no
                                // upload is started.
                                this.model.TmpPath = Path.Combine(Path.GetTempPath(), "MMCParameters.xml");
                                if (File.Exists(this.model.TmpPath))
                                {
                                    try
                                    {
                                        File.Delete(this.model.TmpPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        this.log.Error("Failed deleting file: " + this.model.TmpPath + " ex= " + ex);
                                        this.FailedEvent(string.Format(Properties.Resource.MaestroLogicFailedDeleteTemporaryFile, this.model.TmpPath));
                                        return;
                                    }
                                }

                                try
                                {
                                    var errObj = new GMAS_ERROR();
                                    // Parameters are saved on the device before the upload. Only
                                    // OBJECT_RETURNED_ERROR counts as failure here; every other
                                    // COMMAND_RESULT goes on to the upload.
                                    if (communication.SaveParameters(ref errObj) == COMMAND_RESULT.OBJECT_RETURNED_ERROR)
                                    {
                                        var failMessage = Properties.Resource.MaestroLogicFailedParamsSaving;

                                        DeviceErrorMessage errMsg;
                                        // The generic resource text is replaced only when the
                                        // personality maps the error ID, giving "ErrorMessage:
                                        // Details"; when the mapping fails the generic text is
                                        // logged and shown.
                                        if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(errObj.errorID, maestro.Version, out errMsg))
                                        {
                                            failMessage = string.Format("{0}: {1}", errMsg.ErrorMessage, errMsg.Details);
                                        }

                                        this.log.Error(failMessage);
                                        this.FailedEvent(failMessage);
                                        return;
                                    }
                                }
                                catch (Exception saveEx)
                                {
                                    this.log.Error(string.Format("Failed parameter saving: ex= {0}", saveEx.Message));
                                    this.FailedEvent(string.Format("{0}: {1}", Properties.Resource.MaestroLogicFailedParamsSaving, saveEx.Message));
                                    return;
                                }

                                // The upload writes into TmpPath, not into the user's path; on
                                // success FinishEvent copies TmpPath to model.Path and deletes the
                                // temporary file.
                                communication.UploadParameter(this.model.TmpPath, this.StartCallBack, this.ProgressCallBack, this.FinishCallBack);
                                break;
                            }

                        case UploadDownloadWorkingMode.DownloadGmasParameters:
                            {
                                this.log.Info("calling iGMASCommunication.DownloadGmasParameters");
                                // The chosen file is copied to a temp path, overwriting any older
                                // copy, and the download is sent from that copy, so the user's
                                // file itself is never passed to the library.
                                this.model.TmpPath = Path.Combine(Path.GetTempPath(), "MMCParameters.XML");
                                FileSystemUtil.Copy(this.model.Path, this.model.TmpPath, true);

                                bool isWrongStateWarning;
                                DeviceErrorMessage errorMessage;

                                // The download goes ahead only if the controller passes the state
                                // check for motors off, axes out of error and no running program.
                                // A warning result means the operator cancelled, and it is
                                // reported as Canceled rather than as a wrong state.
                                if (!GMASStateVerification.CheckMaestroStateUtil(maestro as MaestroTargetModel, out isWrongStateWarning, out errorMessage, VerificationStates.AxesMotorIsOff, VerificationStates.AxesClearErrorState, VerificationStates.NoGEXERunning))
                                {
                                    // The warning flag means the operator declined, so the row
                                    // shows Canceled; otherwise it shows the wrong-state text. In
                                    // both cases the DeviceErrorMessage is passed on, so
                                    // FailedEvent can append its code ID.
                                    if (isWrongStateWarning)
                                    {
                                        this.FailedEvent(Properties.Resource.Canceled, errorMessage);
                                    }
                                    else
                                    {
                                        this.FailedEvent(Properties.Resource.MaestroLogicFailedWrongState, errorMessage);
                                    }

                                    return;
                                }

                                (communication as GMASCommunication).DownloadParameters(this.model.TmpPath, this.StartCallBack, this.ProgressCallBack, this.FinishCallBack);
                                break;
                            }

                        case UploadDownloadWorkingMode.DownloadGmasFirmware:
                            {
                                this.log.Debug("calling iGMASCommunication.DownloadFirmware");

                                // Firmware download passes three gates in this order: stopping the
                                // IEC runtime when the controller embeds it, removing the startup
                                // script, then the state check. Each failing gate has already
                                // called FailedEvent, and changes made by earlier gates are kept
                                // even when a later gate fails.
                                var maestroDownload = maestro as MaestroTargetModel;
                                if (null != maestroDownload && maestroDownload.IsIec61131Embedded() && !this.DisableIecRuntime(maestroDownload))
                                {
                                    return;
                                }

                                if (!this.DeleteGmasStartupScript(communication))
                                {
                                    return;
                                }

                                bool isWrongStateWarning;
                                DeviceErrorMessage errorMessage;

                                // The firmware state check passes GmasIsNotRecording in place of
                                // NoGEXERunning, unlike the parameter download above.
                                if (!GMASStateVerification.CheckMaestroStateUtil(maestro as MaestroTargetModel, out isWrongStateWarning, out errorMessage, VerificationStates.AxesMotorIsOff, VerificationStates.AxesClearErrorState, VerificationStates.GmasIsNotRecording))
                                {
                                    if (isWrongStateWarning)
                                    {
                                        this.FailedEvent(Properties.Resource.Canceled, errorMessage);
                                    }
                                    else
                                    {
                                        this.FailedEvent(Properties.Resource.MaestroLogicFailedWrongState, errorMessage);
                                    }

                                    return;
                                }

                                // The bar stays indeterminate until the first progress callback,
                                // where ProgressEvent turns it off again.
                                this.model.TargetsData[this.iterator].IsProgressIndeterminate = true;
                                communication.DownloadFirmware(this.model.Path, this.StartCallBack, this.ProgressCallBack, this.FinishCallBack);
                                break;
                            }

                        case UploadDownloadWorkingMode.UploadGmasUserFile:
                            {
                                this.log.Info("calling iGMASCommunication.UploadGmasUserFile");
                                // The uploaded file lands in the folder given by model.Path under
                                // UploadedFileName, for example "C:\out" with "a.gexe" gives
                                // "C:\out\a.gexe"; an existing file there is deleted first, and a
                                // failed delete fails the row.
                                this.model.TmpPath = Path.Combine(this.model.Path, this.model.UploadedFileName);
                                if (File.Exists(this.model.TmpPath))
                                {
                                    try
                                    {
                                        File.Delete(this.model.TmpPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        this.log.Error(string.Format(Properties.Resource.MaestroLogicFailedDeleteFile, this.model.TmpPath) + " ex= " + ex);
                                        this.FailedEvent("Failed deleting temporary file: " + this.model.TmpPath);
                                        return;
                                    }
                                }

                                communication.UploadUserFile(this.model.TmpPath, this.StartCallBack, this.ProgressCallBack, this.FinishCallBack);
                                break;
                            }
                    }
                }
                catch (MMCException ex)
                {
                    // The log line carries the working mode and the library's What text together
                    // with the exception.
                    this.log.Error("Maestro " + this.model.UploadDownloadWorkingMode + " func failed, with the exception= " + ex.What, ex);
                    var msg = new DeviceErrorMessage();
                    // The message's Details become the row note; FailedEvent then adds the code ID
                    // unless the text already contains it.
                    DeviceErrorProcessor.Instance.CreateMaestroError(ex, maestro.Version, out msg);
                    this.FailedEvent(msg.Details, msg);
                }
            }
            else
            {
                // Reached when the row's target has no IGMASCommunication; the row is failed and
                // the chain moves on to the next row.
                this.log.Error("iGMASCommunication == null ");
                this.FailedEvent(Properties.Resource.MaestroLogicDisconnectedError);
            }
        }

        /// <summary>
        /// The disable iec runtime.
        /// </summary>
        /// <param name="maestro">
        /// The maestro.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool DisableIecRuntime(MaestroTargetModel maestro)
        {
            // Returns true when the IEC runtime ends up stopped or did not need stopping, and
            // false after FailedEvent has already been called. Only a GMASCommunicationTCP
            // connection is supported; any other kind fails at once with a logged error.
            var gmas = maestro.Communication as GMASCommunicationTCP;
            if (null == gmas)
            {
                this.log.Error("Invalid parameter GMASCommunicationTCP");
                return false;
            }
            uint value;
            GMAS_ERROR initError = new GMAS_ERROR();
            // The MMC_AUTO_START_IEC global boolean is read first; a non-OK result fails with the
            // library's error ID in the note.
            var result = gmas.ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_AUTO_START_IEC, 0, out value, ref initError);
            if (result != COMMAND_RESULT.COMMAND_OK)
            {
                this.FailedEvent(string.Format("Read Parameters error {0}", initError.errorID));
                return false;
            }

            // A non-zero value leads to an OK or Cancel prompt before anything is written. OK
            // writes the parameter through WriteGlobalBoolParameterBase, saves the parameters and
            // then stops the runtime if it is running; Cancel fails the row as Canceled.
            if (value != 0)
            {
                var dialogResult = MessagePanel.ShowWarningMessagePanel(
                     Properties.Resource.DeleteGmasStartupScriptMessageTitle,
                     string.Format(Properties.Resource.DeleteIec61131StartupScriptMessageText, this.model.TargetsData[this.iterator].Target.Name),
                     System.Windows.Forms.MessageBoxButtons.OKCancel);

                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        gmas.WriteGlobalBoolParameterBase(0, MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_AUTO_START_IEC, 0, 1);
                        
                        result = gmas.SaveParameters(ref initError);
                        if (result != COMMAND_RESULT.COMMAND_OK)
                        {
                            this.FailedEvent(string.Format("Save Parameters error {0}", initError.errorID));
                            return false;
                        }
                        
                        MMCIECRuntimeControl iecRuntime = new MMCIECRuntimeControl(gmas.ConnectionHandle);
                        if (iecRuntime.IsRuntimeStarted)
                        {
                            // The stop request is sent twice, then IsRuntimeStopped is polled
                            // every 200 ms at most 10 times. The counter is declared outside the
                            // loop, so reaching 10 means no poll saw the runtime stopped; a stop
                            // seen at the third poll leaves i at 2 and passes.
                            iecRuntime.StopRuntime();
                            //sending again for fool proof
                            iecRuntime.StopRuntime();
                            int i;
                            for (i = 0; i < 10; i++)
                            {
                                Thread.Sleep(200);
                                if (iecRuntime.IsRuntimeStopped)
                                {
                                    break;
                                }
                            }

                            if (10 == i) //if 2 sec passed and runtime status is not 'stopped', write down the error
                            {
                                this.FailedEvent(string.Format("Stop IEC Runtime failed, Timeout"));
                                return false;
                            }
                        }
                    }
                    catch (MMCException ex)
                    {
                        this.FailedEvent(ex.What);
                        return false;
                    }
                }
                else
                {
                    // The operator declined, so the firmware download for this row stops here with
                    // the Canceled note.
                    this.FailedEvent(Properties.Resource.Canceled);
                    return false;
                }
            }
            else
            {
                // With the auto-start value at zero, nothing is written; the operator is asked
                // only when the runtime is currently started, and a runtime that is not started
                // returns true with no dialog.
                try
                {
                    MMCIECRuntimeControl iecRuntime = new MMCIECRuntimeControl(gmas.ConnectionHandle);
                    if (iecRuntime.IsRuntimeStarted)
                    {
                        var warningDialogResult = MessagePanel.ShowWarningMessagePanel(
                            Properties.Resource.DeleteGmasStartupScriptMessageTitle,
                            string.Format(Properties.Resource.DeleteIec61131StartupScriptMessageText, this.model.TargetsData[this.iterator].Target.Name),
                            System.Windows.Forms.MessageBoxButtons.OKCancel);

                        if (warningDialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            // The same two stop requests and 10 polls of 200 ms as in the branch
                            // above, about two seconds in all before the timeout note.
                            iecRuntime.StopRuntime();
                            //sending again for fool proof
                            iecRuntime.StopRuntime();
                            int i;
                            for (i = 0; i < 10; i++)
                            {
                                Thread.Sleep(200);
                                if (iecRuntime.IsRuntimeStopped)
                                {
                                    break;
                                }
                            }

                            if (10 == i) //if 2 sec passed and runtime status is not 'stopped', write down the error
                            {
                                this.FailedEvent(string.Format("Stop IEC Runtime failed, Timeout"));
                                return false;
                            }
                        }
                        else
                        {
                            this.FailedEvent(Properties.Resource.Canceled);
                            return false;
                        }
                    }
                }
                catch (MMCException ex)
                {
                    this.FailedEvent(ex.What);
                    return false;
                }
            }

            // Reached when the runtime did not need stopping or was confirmed stopped within the
            // polling window.
            return true;
        }

        /// <summary>
        /// The delete gmas startup script.
        /// </summary>
        /// <param name="maestroCommunication">
        /// The maestro communication.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool DeleteGmasStartupScript(IGMASCommunication maestroCommunication)
        {
            // The check runs only when the personality registered for this controller version has
            // the UserAppRunFunc feature; without that personality or feature, true is returned
            // and the device is not touched.
            var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, this.model.TargetsData[this.iterator].Target.Version) as MaestroPersonality;
            
            if (null != personality && personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_UserAppRunFunc))
            {
                var uCommand = new MMCUserCommand(maestroCommunication.ConnectionHandle);

                try
                {
                    // When UserStartUp.sh exists, a telnet session to the target's IP on port 23
                    // logs in and lists the script's lines that match .gexe; the reply is split on
                    // CRLF.
                    if (uCommand.IsFileExist("UserStartUp.sh"))
                    {
                        TcpClient client = new TcpClient(this.model.TargetsData[this.iterator].Target.CommunicationInfo.IpInfo.Address.ToString().ToString(), 23);
                        TelnetUtil tel = new TelnetUtil(client);
                        // Fixed waits of 100 ms between writes and 400 ms before the last read
                        // give the device time to answer; the reply to the login read is
                        // discarded.
                        Thread.Sleep(100);
                        tel.WriteLine("user", client);
                        Thread.Sleep(100);
                        tel.WriteLine("<telnet-password>", client);
                        Thread.Sleep(100);
                        string result = tel.Read(client);
                        tel.WriteLine("cat UserStartUp.sh | grep .gexe", client);
                        Thread.Sleep(400);
                        result = null;
                        result = tel.Read(client);
                        string[] resultLines = result.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        client.Close();

                        // Only a reply of more than two lines leads to the delete prompt; with two
                        // lines or fewer the script is left in place and true is returned.
                        if (resultLines.Length > 2)
                        {
                            var dialogResult = MessagePanel.ShowWarningMessagePanel(
                                Properties.Resource.DeleteGmasStartupScriptMessageTitle,
                                string.Format(Properties.Resource.DeleteGmasStartupScriptMessageText, this.model.TargetsData[this.iterator].Target.Name),
                                System.Windows.Forms.MessageBoxButtons.OKCancel);

                            if (dialogResult == System.Windows.Forms.DialogResult.OK)
                            {
                                // The file is removed through MMCUserCommand on the library
                                // connection, not through the telnet session, which is already
                                // closed.
                                uCommand.RemoveFile("UserStartUp.sh");
                            }
                            else
                            {
                                this.FailedEvent(Properties.Resource.Canceled);
                                return false;
                            }
                        }
                    }
                }
                catch (MMCException ex)
                {
                    // A library failure shows its What text; any other exception, such as a failed
                    // TCP connect, shows the networking-fault note. Both return false, so the
                    // firmware download for this row is not started.
                    this.FailedEvent(ex.What);
                    return false;
                }
                catch (Exception)
                {
                    this.FailedEvent(Properties.Resource.MaestroLogicNetworkingFault);
                    return false;
                }
            }

            return true;
        }

        #region Maestro

        /// <summary>
        /// The fire communication event.
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        private void FireCommunicationEvent(CommunicationEventArgs args)
        {
            // Raises the event on the current row's target; FinishEvent uses it after a parameter
            // download so values shown for that target are refreshed.
            var maestro = this.model.TargetsData[this.iterator].Target;
            maestro.InvokeCommunicationEvent(args);
        }

        /// <summary>
        /// The load parameters command.
        /// </summary>
        /// <param name="maestro">
        /// The maestro.
        /// </param>
        /// <param name="isWarning">
        /// The is warning.
        /// </param>
        /// <param name="errorDetails">
        /// The error details.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool LoadMaestroParameters(MaestroTargetModel maestro, out bool isWarning, out DeviceErrorMessage errorDetails)
        {
            // Returns true only when LoadParameters returns COMMAND_OK and the error ID is 0. For
            // a non-zero ID the personality text is shown through ErrorDispatchingService and
            // handed back, and the sign picks the outcome: ID 5 gives a warning, ID -3 a plain
            // failure.
            errorDetails = null;
            var communication = maestro.Communication as IGMASCommunication;
            var gmasError = new GMAS_ERROR();
            var result = communication.LoadParameters(ref gmasError);
            if (result == COMMAND_RESULT.COMMAND_OK && gmasError.errorID == 0)
            {
                isWarning = false;
                errorDetails = null;
                return true;
            }

            if (gmasError.errorID != 0)
            {
                DeviceErrorMessage errorMessage;
                DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(gmasError.errorID, maestro.Version, out errorMessage);
                ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                isWarning = gmasError.errorID > 0;
                errorDetails = errorMessage;
            }
            else
            {
                // Here the error ID is 0 but the command result was not OK, so the comparison
                // yields false: a plain failure with no details.
                isWarning = gmasError.errorID > 0;
                errorDetails = null;
            }

            return false;
        }

        #endregion

        #region Foe

        /// <summary>
        /// The foe logic.
        /// </summary>
        private void FoeLogic()
        {
            /*
             * Checking if Maestro is in condition for start
             */
            (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(string.Empty);

            // The controller row's note is cleared before this check, so an empty table leaves
            // that row blank and starts nothing.
            if (0 == this.model.TargetsData.Count)
            {
                return;
            }

            // The FoE transfer goes through the controller held in SelectedGMAS; the rows in
            // TargetsData are the drives reached through it, identified by Target.ID.
            var maestro = (this.model as UpDownloadFoeModel).SelectedGMAS.Target;

            if (null == maestro)
            {
                return;
            }

            // Holds the IDs of drives that pass every check below; only these are sent to
            // DownloadFOE and set to Running.
            List<ushort> slavesIds = new List<ushort>();

            bool isWrongStateWarning;
            DeviceErrorMessage errorMessage;
            // The FoE download starts only when the controller passes the motors-off state
            // check. Otherwise every row is failed with the stop-program message.
            if (!GMASStateVerification.CheckMaestroStateUtil(maestro as MaestroTargetModel, out isWrongStateWarning, out errorMessage, VerificationStates.AxesMotorIsOff))
            {
                // A failed controller state check fails every row with the stop-program note,
                // whether or not the result was a warning, and no drive is contacted.
                foreach (var ps in this.model.TargetsData)
                {
                    ps.SetNote(Properties.Resource.FoeLogicFailedStopRunProgram);
                    ps.ProcessStage = ProcessStage.Failed;
                }
                return;
            }

            foreach (var ps in this.model.TargetsData)
            {
                // A row is rejected only when its PAL does not match and the hardware-type read
                // succeeded; a failed hardware-type read lets the row go on to the status checks.
                if (!ps.IsPalMatch && !ps.IsReadHardwareTypeFailed)
                {
                    ps.SetNote(Properties.Resource.FoeLogicFailedFileVersionMismatchHW);
                    ps.ProcessStage = ProcessStage.Failed;
                }
                else
                {
                    // Only GMASNetworkTargetModel rows are checked and added; rows of other target
                    // types are neither failed nor added to slavesIds.
                    var drv = ps.Target as GMASNetworkTargetModel;

                    if (null != drv)
                    {
                        string error;
                        // The SR reply comes back in the out string and is parsed as an integer
                        // status. If parsing fails, the row is marked failed and the drive is
                        // skipped.
                        drv.SendCommand("SR", out error, 1000);
                        int status;
                        if (!int.TryParse(error, out status))
                        {
                            ps.SetNote(Properties.Resource.FoeLogicCannotReadStatus);
                            ps.ProcessStage = ProcessStage.Failed;
                            continue;
                        }

                        string driveError;

                        bool hallErr, runErr, stoErr;

                        // CheckNetworkState returns a text and three flags; a hall or STO flag
                        // fails the row with that text, while a run flag alone asks the operator
                        // to stop the program first.
                        driveError = DownloadUtils.CheckNetworkState(drv, status, out hallErr, out runErr, out stoErr);

                        if (hallErr || stoErr)
                        {
                            ps.SetNote(string.Format(Properties.Resource.FoeLogicCannotStartDue, driveError));
                            ps.ProcessStage = ProcessStage.Failed;
                        }
                        else
                        {
                            if (runErr)
                            {
                                var stopDialogResult = MessagePanel.ShowWarningMessagePanel(
                                    Properties.Resource.StopProgramDialogTitle,
                                    string.Format(Properties.Resource.StopProgramDialogText, drv.Name),
                                    System.Windows.Forms.MessageBoxButtons.OKCancel);

                                // Cancel fails just this row and moves to the next drive. On OK,
                                // KL is sent over SDO and a library failure is only logged, so the
                                // drive is still added.
                                if (stopDialogResult == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    ps.SetNote(string.Format(Properties.Resource.FoeLogicCannotStartDue, driveError));
                                    ps.ProcessStage = ProcessStage.Failed;
                                    continue;
                                }

                                try
                                {
                                    drv.Axis.SendVoidCmdViaSDO("KL", 1000);
                                }
                                catch (MMCException dex)
                                {
                                    this.log.Warn(dex.Message);
                                }
                            }

                            try
                            {
                                // CP is sent to every drive that reaches this point, and a library
                                // failure is only logged.
                                drv.Axis.SendVoidCmdViaSDO("CP", 1000);
                            }
                            catch (MMCException ex)
                            {
                                this.log.Warn(ex.Message);
                            }

                            slavesIds.Add((ushort)drv.ID);
                        }
                    }
                }
            }

            // With no accepted drive nothing is sent; the rejected rows already show their own
            // Failed notes.
            if (0 == slavesIds.Count)
            {
                return;
            }
            
            var communication = maestro.Communication as IGMASCommunication;

            if (null != communication)
            {
                GMASStartOperationCallback sc;
                GMASProgressOperationCallback pc;
                GMASFinishOperationCallback fc;
                GetFOEStatus foec;

                // result starts true so that, after an MMCException, the block for a false return
                // does not run a second time over rows that are already failed.
                bool result = true;

                sc = this.StartEventFOE;
                pc = this.ProgressEventFOE;
                fc = this.FinishEventFOE;
                foec = this.FoeEvent;

                try
                {
                    // The flag is cleared before DownloadFOE so the first finish callback of this
                    // run is handled and any later one is ignored.
                    this.IsFinishEventFOEArrived = false;
                    (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.ProcessStatusStartingMessage);
                    (this.model as UpDownloadFoeModel).SelectedGMAS.ProcessStage = ProcessStage.Running;
                    (this.model as UpDownloadFoeModel).SelectedGMAS.Progress = 0;

                    // Only accepted drives are set back to Running; rejected rows keep their
                    // Failed stage and note.
                    foreach (var ps in this.model.TargetsData)
                    {
                        if (slavesIds.Contains((ushort) ps.Target.ID))
                        {
                            ps.ProcessStage = ProcessStage.Running;    
                        }
                    }
                    
                    this.log.Debug("calling iGMASCommunication.DownloadFOE");
                    // The accepted IDs go as one array with their count; progress per drive
                    // arrives through FoeEvent, and ProgressEventFOE does nothing.
                    result = communication.DownloadFOE(
                        this.model.Path,
                        (byte)slavesIds.Count,
                        slavesIds.ToArray(),
                        sc,
                        pc,
                        fc,
                        foec);
                }
                catch (MMCException ex)
                {
                    // The controller row gets the trimmed details and code ID, stage Failed and
                    // progress 1, and every drive row is failed.
                    DeviceErrorMessage msg = new DeviceErrorMessage();

                    DeviceErrorProcessor.Instance.CreateMaestroError(ex, (this.model as UpDownloadFoeModel).SelectedGMAS.Target.Version, out msg);
                    (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(string.Format(Properties.Resource.FoeLogicFailed, msg.Details.Trim(), msg.CodeID), msg);

                    (this.model as UpDownloadFoeModel).SelectedGMAS.ProcessStage = ProcessStage.Failed;
                    (this.model as UpDownloadFoeModel).SelectedGMAS.Progress = 1;

                    foreach (var ps in this.model.TargetsData)
                    {
                        ps.ProcessStage = ProcessStage.Failed;
                    }
                }

                // A false return means the transfer never started; the controller row and every
                // drive row are failed with the cannot-start note.
                if (!result)
                {
                    this.log.Error("Foe download error iGMASCommunication.DownloadFOE() func return false, probably TFTP ERROR");
                    (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.FoeLogicDownloadCannotStart);

                    (this.model as UpDownloadFoeModel).SelectedGMAS.ProcessStage = ProcessStage.Failed;
                    (this.model as UpDownloadFoeModel).SelectedGMAS.Progress = 1;

                    foreach (var ps in this.model.TargetsData)
                    {
                        ps.ProcessStage = ProcessStage.Failed;
                    }
                }
            }
        }

        #endregion

        #region Drive
        /// <summary>
        /// The drive logic.
        /// </summary>
        private void DriveLogic()
        {
            // A fresh stack replaces any stack from an earlier run, so Stop acts only on transfers
            // started by this run.
            this.uploadDownloadModels = new Stack<IUploadDownloadModel>();
            foreach (var ps in this.model.TargetsData)
            {
                // Only SingleAxisTargetModel rows are processed; rows of other target types are
                // skipped without a stage change.
                var drive = ps.Target as SingleAxisTargetModel;
                if (null != drive)
                {
                    // A drive with no communication is failed as disconnected and skipped; its row
                    // is looked up by target rather than taken from the loop variable.
                    if (null == drive.Communication)
                    {
                        var psDisconnected = this.model.GetProcessStatus(drive);
                        if (null != psDisconnected)
                        {
                            psDisconnected.ProcessStage = ProcessStage.Failed;
                            psDisconnected.SetNote(Properties.Resource.DriveLogicDisconnected);
                        }

                        continue;
                    }

                    string message = null;
                    IUploadDownloadModel uploadDownload = null;
                    bool isFirmware = false;
                    // Each mode asks the drive for a transfer object, which is either ready to
                    // start or null with the reason in message; SettingsObject is cast with as, so
                    // a settings object of another type reaches the drive as null.
                    switch (this.model.UploadDownloadWorkingMode)
                    {
                        case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                        case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                            uploadDownload = drive.DownloadFirmware(this.model.Path, out message);
                            isFirmware = true;
                            break;

                        case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                        case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                            uploadDownload = drive.UploadPersonality(this.model.Path, out message);
                            break;

                        case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                        case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                            // This runs for each drive in the loop, so the Errors list is cleared
                            // on the dispatcher before each drive's text-parameter transfer is
                            // created.
                            if (this.model is UpDownloadDwonloadTxtParametersModel)
                            {
                                DispatchService.Invoke(new Action(() => 
                                    (this.model as UpDownloadDwonloadTxtParametersModel).Errors.Clear()), System.Windows.Threading.DispatcherPriority.Normal);
                            }

                            uploadDownload = drive.DownloadTxtParameters(this.model.Path, this.model.SettingsObject as DownloadTxtSettings, out message);
                            break;

                        case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                        case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                            uploadDownload = drive.DownloadBinParameters(this.model.Path, this.model.SettingsObject as DownloadBinSettings, out message);
                            break;

                        case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                        case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                            uploadDownload = drive.UploadTxtParameters(this.model.Path, this.model.SettingsObject as UploadTxtSettings, out message);
                            break;

                        case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                        case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                            uploadDownload = drive.UploadBinParameters(this.model.Path, this.model.SettingsObject as UploadBinSettings, out message);
                            break;

                        case UploadDownloadWorkingMode.DownloadDrivePal:
                            {
                                // PAL settings come from the drive type and the key of the PAL
                                // chosen for this row; a row whose PAL does not match is failed
                                // and skipped before any transfer is created.
                                var setting = new PalSettings(drive.NGDriveType, ps.SelectedPal.Key);
                                var processStatus = this.model.GetProcessStatus(drive);
                                if (null != processStatus && !processStatus.IsPalMatch)
                                {
                                    processStatus.ProcessStage = ProcessStage.Failed;
                                    processStatus.SetNote(Properties.Resource.DriveLogicFailedFileVersionMismatchFirrmwareVersion);
                                    continue;
                                }

                                uploadDownload = drive.DownloadPAL(this.model.Path, setting, out message);
                                break;
                            }
                    }

                    // A null transfer fails the row with the message given back by the drive.
                    if (null == uploadDownload)
                    {
                        var psd = this.model.GetProcessStatus(drive);
                        if (null != psd)
                        {
                            psd.ProcessStage = ProcessStage.Failed;
                            psd.SetNote(message);
                        }
                    }
                    else
                    {
                        if (isFirmware)
                        {
                            // DataLoadOn is raised only for firmware; DriveEvent clears it on
                            // success, cancel or failure.
                            drive.DataLoadOn = true;
                        }

                        // All five transfer events go to DriveEvent, which reads OperationStatus
                        // to decide what each one means.
                        uploadDownload.OnFailed += this.DriveEvent;
                        uploadDownload.OnFinish += this.DriveEvent;
                        uploadDownload.OnProgress += this.DriveEvent;
                        uploadDownload.OnStart += this.DriveEvent;
                        uploadDownload.OnCancel += this.DriveEvent;

                        IDriveErrorObject driveError;
                        // A transfer that fails to start is marked Failed with its error text and
                        // is not pushed, so Stop will not cancel it.
                        if (!uploadDownload.Start(out driveError))
                        {
                            var psd = this.model.GetProcessStatus(drive);
                            if (null != psd)
                            {
                                psd.ProcessStage = ProcessStage.Failed;
                                psd.SetNote(driveError.ToString());
                            }
                        }
                        else
                        {
                            // Only transfers that started are pushed, and DriveEvent removes each
                            // one when it succeeds or is canceled.
                            this.uploadDownloadModels.Push(uploadDownload);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The drive event.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void DriveEvent(object sender, EventArgs e)
        {
            // The row is found through the transfer's Communication; events for a connection with
            // no matching row are ignored.
            var uploadDownload = sender as IUploadDownloadModel;
            var ps = this.model.GetProcessStatus(uploadDownload.Communication);

            if (null == ps)
            {
                return;
            }

            // Progress and note are copied on every event; a negative Percent turns the bar
            // indeterminate, so -1 shows a moving bar and 40 shows 40.
            ps.Progress = uploadDownload.Percent;
            ps.IsProgressIndeterminate = uploadDownload.Percent < 0;
            ps.Note = uploadDownload.Description;
            switch (uploadDownload.OperationStatus)
            {
                case OPERATION_STATUS.Success:
                case OPERATION_STATUS.Cancel:
                    {
                        // Success and Cancel both end the row as Idle; what differs between them
                        // is only the summary line added for text parameters below.
                        ps.ProcessStage = ProcessStage.Idle;

                        // Events are detached so the finished transfer stops updating the row. The
                        // transfer is then dropped from the stack; Where walks the stack top
                        // first, and Reverse restores the order, so with C on top of B and A and B
                        // finished, C,A reversed to A,C rebuilds a stack with C on top again.
                        uploadDownload.OnFailed -= this.DriveEvent;
                        uploadDownload.OnFinish -= this.DriveEvent;
                        uploadDownload.OnProgress -= this.DriveEvent;
                        uploadDownload.OnStart -= this.DriveEvent;
                        uploadDownload.OnCancel -= this.DriveEvent;
                        // Only this transfer is removed from the stack, so Stop can still cancel
                        // transfers to other drives that are still running.
                        this.uploadDownloadModels = new Stack<IUploadDownloadModel>(this.uploadDownloadModels.Where(x => x != uploadDownload).Reverse());

                        // After success or cancel, the target is disconnected when the model
                        // requires it for any mode, and reconnected on the dispatcher when the
                        // model says that target needs it.
                        if (this.model.IsOperationRequireDisconnect)
                        {
                            var action = ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction)) as DisconnectAnyTargetAction;
                            action.Execute(ps.Target);
                        }
                        
                        if (this.model.IsOperationRequireReconnect(ps.Target))
                        {
                            // This must be on UI thread due to target's selection
                            DispatchService.Invoke(() =>
                            {
                                ConnectTargetAction connectSingleAction =
                                    (ConnectTargetAction)ActionsRepository.Instance.GetIAction(typeof(ConnectSingleAxisTargetAction));
                                connectSingleAction.Execute(ps.Target);
                            });
                        }

                        // For text parameters, success adds a summary line that counts this
                        // device's error entries, 0 giving CompletedSuccessfully and 3 giving
                        // CompletedXParametersFailed with 3; cancel adds Canceled. Summary lines
                        // are added with isError false, so they never count as errors themselves.
                        if (this.model is UpDownloadDwonloadTxtParametersModel)
                        {
                            if (uploadDownload.OperationStatus == OPERATION_STATUS.Success)
                            {
                                ObservableCollection<ErrorItem> items = (this.model as UpDownloadDwonloadTxtParametersModel).Errors;
                                int failedParamsCount = items.Where(x => x.IsError && x.Device == ps.Target.Name).Count();
                                string completedString = failedParamsCount == 0 ? Properties.Resource.CompletedSuccessfully : string.Format(Properties.Resource.CompletedXParametersFailed, failedParamsCount);
                                AddErrorToDownloadTxtParamsModel(model, ps.Target.Name, completedString, false);
                            }
                            else
                            {
                                AddErrorToDownloadTxtParamsModel(model, ps.Target.Name, Properties.Resource.Canceled, false);
                            }
                        }

                        // DataLoadOn is cleared whatever the mode was, not only after a firmware
                        // transfer.
                        var drive = ps.Target as SingleAxisTargetModel;
                        if (null != drive)
                        {
                            drive.DataLoadOn = false;
                        }

                        break;
                    }

                case OPERATION_STATUS.Fail:
                    {
                        // On failure the row is Failed, and a disconnect happens only for the two
                        // firmware modes, unlike success, where any mode that requires it
                        // disconnects.
                        ps.ProcessStage = ProcessStage.Failed;

                        if (this.model.IsOperationRequireDisconnect)
                        {
                            if (this.model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadDriveFirmwareGold
                                || this.model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq)
                            {
                                var action = ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction)) as DisconnectAnyTargetAction;
                                action.Execute(ps.Target);
                            }
                        }

                        if (this.model is UpDownloadDwonloadTxtParametersModel)
                        {
                            // The failure description is added as an error entry, since isError
                            // defaults to true.
                            AddErrorToDownloadTxtParamsModel(model, ps.Target.Name, uploadDownload.Description);
                        }

                        var drive = ps.Target as SingleAxisTargetModel;
                        if (null != drive)
                        {
                            drive.DataLoadOn = false;
                        }

                        break;
                    }

                // Progress and message events keep the row Running; any status not listed only
                // updates progress and note above.
                case OPERATION_STATUS.Progress:
                case OPERATION_STATUS.Message:
                    ps.ProcessStage = ProcessStage.Running;
                    break;
            }
        }

        /// <summary>
        /// Adds an entry to the errors list of the download text parameters model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="targetName">The target name.</param>
        /// <param name="error">The entry text.</param>
        /// <param name="isError">Whether the entry is an error.</param>
        private void AddErrorToDownloadTxtParamsModel(UpDownloadModelBase model, string targetName, string error, bool isError = true)
        {
            // Models other than the text-parameter model are ignored. The entry is added through
            // DispatchService.Invoke at Normal priority, as the clearing in DriveLogic is, so the
            // collection is changed on the dispatcher rather than on the callback thread.
            UpDownloadDwonloadTxtParametersModel dlTxtModel = model as UpDownloadDwonloadTxtParametersModel;
            if (null == dlTxtModel)
            {
                return;
            }

            DispatchService.Invoke(new Action(() =>
                dlTxtModel.Errors.Add(new ErrorItem(targetName, error, isError))), System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion

        #region Process events

        /// <summary>
        /// The finish event.
        /// </summary>
        /// <param name="comHandle">
        /// The com_handle.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="error">
        /// The error.
        /// </param>
        public void FinishEvent(int comHandle, LoadType type, Error error)
        {
            // The starting index is kept so the finally block advances only when nothing inside
            // has done so already; FailedEvent increments the iterator and starts the next row
            // itself, and advancing again would skip a row.
            var startIterator = this.iterator;
            try
            {
                // A callback that arrives past the last row returns at once; the finally block
                // still increments the iterator, and the MaestroLogic call it makes then returns
                // at once.
                if (this.iterator >= this.model.TargetsData.Count)
                {
                    return;
                }
                
                if (null == this.model)
                {
                    this.log.Fatal("Model IS NULL");
                    return;
                }

                var target = this.model.TargetsData[this.iterator].Target;
                // On error, a firmware download with a communication error or an unreachable host
                // disconnects the target first. Otherwise, a flash erase or write failure with a
                // TFTP error text shows that text, and any other error shows the error enum's
                // text.
                if (error != Error.E_SUCCESS)
                {
                    if (this.model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadGmasFirmware)
                    {
                        if (error == Error.E_COM_ERROR || !MMCConnection.PingHost(comHandle))
                        {
                            target.Disconnect();
                            this.FailedEvent(Properties.Resource.MaestroFinishEventNoCommunication);
                            return;
                        }
                    }

                    string tftpError = MMCConnection.GetLastTftpError(comHandle);
                    if (!string.IsNullOrEmpty(tftpError))
                    {
                        if (error == Error.E_FLASH_ERASE_FAILED || error == Error.E_FLASH_WRITE_FAILED)
                        {
                            this.FailedEvent(tftpError);
                            return;
                        }
                    }

                    this.FailedEvent(DownloadUtils.EnumToString(DeviceType.GMAS, error));
                    return;
                }
                else
                {
                    // On success each mode may run a follow-up step; steps that return skip the
                    // completed marking below, but the finally block still moves on to the next
                    // row.
                    switch (this.model.UploadDownloadWorkingMode)
                    {
                        case UploadDownloadWorkingMode.DownloadGmasParameters:
                            {
                                bool warning;
                                DeviceErrorMessage errorDetails;
                                // Parameters are loaded on the device after the transfer; a
                                // failure sets progress to 90 and uses the personality details as
                                // the note when there are any.
                                if (!this.LoadMaestroParameters(target as MaestroTargetModel, out warning, out errorDetails))
                                {
                                    var failedParamsPs = this.model.GetProcessStatus(target);
                                    if (null != failedParamsPs)
                                    {
                                        // 90 marks that the transfer worked but loading the
                                        // parameters did not. A warning then ends the row as
                                        // Failed_Warning at 100, and still raises a value
                                        // refresh.
                                        failedParamsPs.Progress = 90;
                                        if (null == errorDetails)
                                        {
                                            failedParamsPs.SetNote(Properties.Resource.MaestroFinishEventFailedLoadParams);
                                        }
                                        else
                                        {
                                            failedParamsPs.SetNote(errorDetails.Details.Trim(), errorDetails);
                                        }

                                        if (warning)
                                        {
                                            failedParamsPs.ProcessStage = ProcessStage.Failed_Warning;
                                            failedParamsPs.Progress = 100;

                                            this.FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.RefreshValue));
                                        }
                                        else
                                        {
                                            failedParamsPs.ProcessStage = ProcessStage.Failed;
                                        }
                                    }

                                    return;
                                }

                                // A successful load raises a value refresh for the target before
                                // the row is marked completed.
                                this.FireCommunicationEvent(new CommunicationEventArgs(CommunicationEventType.RefreshValue));
                                break;
                            }

                        case UploadDownloadWorkingMode.DownloadGmasFirmware:
                            {
                                // After firmware, the code waits for the controller to reconnect
                                // and asks it for its download status; any non-empty text ends the
                                // row as Failed_Warning at 100 with that text.
                                DownloadUtils.WaitGmasToConnect(target, this.model, null, true, true, true);

                                var maestroTarget = target as MaestroTargetModel;
                                if (null != maestroTarget)
                                {
                                    string msg = maestroTarget.CheckDownloadStatus();
                                    if (!String.IsNullOrEmpty(msg))
                                    {
                                        var ps = this.model.GetProcessStatus(target);
                                        if (null != ps)
                                        {
                                            ps.SetNote(msg);
                                            ps.ProcessStage = ProcessStage.Failed_Warning;
                                            ps.Progress = 100;
                                        }

                                        return;
                                    }
                                }

                                break;
                            }

                        case UploadDownloadWorkingMode.DownloadGmasUserFile:
                            {
                                // A permission change is attempted only when the local file exists
                                // with a .gexe or .pexe extension and the target has the SCARA
                                // robot feature; a non-zero result ends the row as Failed_Warning
                                // with the file and target names.
                                FileInfo fi = new FileInfo(this.model.Path);
                                if (IsMaestroExeExists(fi))
                                {
                                    var maestroSpec = target as MaestroTargetModel;
                                    if (null != maestroSpec && maestroSpec.IsContainsFeature(NotationConventions.MaestroFeatureVersion_SCARA_ROBOT_SUPPORT))
                                    {
                                        MMCUserCommand mmcUserCommand = new MMCUserCommand(comHandle);

                                        if (mmcUserCommand.ChangeFilePermissions(fi.Name) != 0)
                                        {
                                            var ps = this.model.GetProcessStatus(target);
                                            if (null != ps)
                                            {
                                                ps.SetNote(string.Format(Properties.Resource.MaestroFinishEventCannotChangePermission, fi.Name, maestroSpec.Name));
                                                ps.ProcessStage = ProcessStage.Failed_Warning;
                                                ps.Progress = 100;
                                                return;
                                            }
                                        }
                                    }
                                }

                                break;
                            }

                        case UploadDownloadWorkingMode.UploadGmasParameters:
                            {
                                // The uploaded parameters in TmpPath are copied over model.Path,
                                // overwriting it, and the temporary file is then deleted.
                                if (File.Exists(this.model.TmpPath))
                                {
                                    FileSystemUtil.Copy(this.model.TmpPath, this.model.Path, true);
                                    FileSystemUtil.Delete(this.model.TmpPath);
                                }

                                break;
                            }
                    }

                    // The generic success marking: progress 100, completed note and stage Idle.
                    var processStatus = this.model.GetProcessStatus(target);
                    if (null != processStatus)
                    {
                        processStatus.Progress = 100;
                        processStatus.SetNote(Properties.Resource.CompletedSuccessfully);
                        processStatus.ProcessStage = ProcessStage.Idle;
                    }
                }
            }
            finally
            {
                ////end from logic
                // This runs on every exit, including the early returns and exceptions above, so
                // one finish callback always moves the chain on by exactly one target.
                if (this.iterator == startIterator)
                {
                    // MaestroLogic is called on the thread that delivered this callback, so the
                    // next row's transfer is started from there.
                    this.iterator++;
                    this.MaestroLogic();
                }
            }
        }

        /// <summary>
        /// The is maestro exe exists.
        /// </summary>
        /// <param name="fi">
        /// The fi.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        public static bool IsMaestroExeExists(FileInfo fi)
        {
            // Null or missing files give false. The extension is compared without case, so
            // "a.GEXE" matches, while "a.gexe.bak" has the extension ".bak" and does not.
            if (null == fi)
            {
                return false;
            }

            if (!fi.Exists)
            {
                return false;
            }

            if (0 == string.Compare(fi.Extension, ".gexe", StringComparison.InvariantCultureIgnoreCase)
                   || 0 == string.Compare(fi.Extension, ".pexe", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The start event.
        /// </summary>
        /// <param name="comHandle">
        /// The com_handle.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        private void StartEvent(int comHandle, LoadType type)
        {
            if (null == this.model)
            {
                this.log.Fatal("Model IS NULL");
                return;
            }

            // Marks the current row as started at progress 0. When IsPMAS() is true and the host
            // does not answer a ping, the row is failed, but the iterator is not moved, so
            // advancing is left to the finish callback.
            var ps = this.model.TargetsData[this.iterator];
            if (null != ps)
            {
                ps.Progress = 0;
                ps.SetNote(Properties.Resource.ProcessStatusStartedMessage);
                ps.ProcessStage = ProcessStage.Running;

                if (ps.Target is MaestroTargetModel)
                {
                    var maestro = ps.Target as MaestroTargetModel;
                    if (maestro.IsPMAS() && !MMCConnection.PingHost(comHandle))
                    {
                        ps.ProcessStage = ProcessStage.Failed;
                        ps.SetNote(string.Format(Properties.Resource.MaestroStartEventEstablishConnection, maestro.Name));
                    }
                }
            }
        }

        /// <summary>
        /// The progress event.
        /// </summary>
        /// <param name="comHandle">
        /// The com_handle.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="dataSize">
        /// The data size.
        /// </param>
        /// <param name="stage">
        /// The stage.
        /// </param>
        private void ProgressEvent(int comHandle, LoadType type, uint dataSize, Stage stage)
        {
            if (null == this.model)
            {
                this.log.Fatal("Model IS NULL");
                return;
            }

            var ps = this.model.TargetsData[this.iterator];
            if (null != ps)
            {
                // The callback's dataSize is shown directly as the progress value; Convert.ToInt32
                // throws OverflowException for a uint above int.MaxValue. The stage enum becomes
                // the note, and the indeterminate bar set for firmware is turned off.
                ps.Progress = Convert.ToInt32(dataSize);
                ps.SetNote(DownloadUtils.EnumToString(DeviceType.GMAS, stage));
                ps.ProcessStage = ProcessStage.Running;
                ps.IsProgressIndeterminate = false;
            }
        }

        /// <summary>
        /// The failed event.
        /// </summary>
        /// <param name="error">
        /// The error.
        /// </param>
        /// <param name="errorMessage">
        /// The error message.
        /// </param>
        private void FailedEvent(string error, DeviceErrorMessage errorMessage = null)
        {
            // Fails the current row and always advances the chain. Because it increments the
            // iterator and calls MaestroLogic, it belongs only to the controller path; the FoE and
            // drive paths set row stages directly.
            if (null == this.model)
            {
                this.log.Fatal("Model IS NULL");
                return;
            }
            
            if (this.model.TargetsData.Count > this.iterator)
            {
                var ps = this.model.TargetsData[this.iterator];
                if (null != ps)
                {
                    if (null != errorMessage)
                    {
                        // With an error message given, text that already contains the code ID,
                        // compared in invariant culture, is used with newlines removed; otherwise
                        // the FailedError resource joins the text and the code. "Timeout 1234"
                        // with code 1234 stays as it is, while "Timeout" is formatted together
                        // with 1234.
                        if (error.Contains(errorMessage.CodeID.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                        {
                            ps.SetNote(error.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace("\n", ""), errorMessage);
                        }
                        else
                        {
                            ps.SetNote(string.Format(Properties.Resource.FailedError,
                                                    error.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace("\n", ""),
                                                    errorMessage.CodeID), errorMessage);
                        }
                    }
                    else
                    {
                        // Without an error message the text is used unchanged, newlines included.
                        ps.SetNote(error.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }

                    ps.ProcessStage = ProcessStage.Failed;
                }
            }

            ////end from logic
            this.iterator++;
            // At the last row this call finds the iterator past the end and returns, which ends
            // the chain.
            this.MaestroLogic();
        }
        #endregion

        #region Foe event login

        /// <summary>
        /// The start event foe.
        /// </summary>
        /// <param name="handle">
        /// The handle.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        private void StartEventFOE(int handle, LoadType type)
        {
            // Only the controller row's note changes here, to the PAL or the firmware text
            // depending on the mode; the drive rows are left to FoeEvent.
            if (!(this.model is UpDownloadFoeModel))
            {
                return;
            }
            var ps = (this.model as UpDownloadFoeModel).SelectedGMAS;

            if (null == ps)
            {
                return;
            }

            if (this.model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadFoePal)
            {
                ps.SetNote(Properties.Resource.ProcessStatusDownloadPalToDrives);
            }
            else
            {
                ps.SetNote(Properties.Resource.ProcessStatusDownloadFirmwareToDrives);
            }
        }

        /// <summary>
        /// The progress event foe.
        /// </summary>
        /// <param name="comHandle">
        /// The com_handle.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="dataSize">
        /// The data size.
        /// </param>
        /// <param name="stage">
        /// The stage.
        /// </param>
        private void ProgressEventFOE(int comHandle, LoadType type, uint dataSize, Stage stage)
        {
        }

        /// <summary>
        /// The finish event foe.
        /// </summary>
        /// <param name="comHandle">
        /// The com_handle.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="error">
        /// The error.
        /// </param>
        public void FinishEventFOE(int comHandle, LoadType type, Error error)
        {
            // The lock and flag let only the first finish callback of a run through, even when two
            // arrive on different threads; FoeLogic clears the flag before each DownloadFOE.
            lock (this.lockObj)
            {
                if (this.IsFinishEventFOEArrived)
                {
                    return;
                }

                this.IsFinishEventFOEArrived = true;
            }
            // The controller row first shows the text of the reported error code, whether it means
            // success or failure.
            var maestro = (this.model as UpDownloadFoeModel).SelectedGMAS.Target as MaestroTargetModel;
            
            (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(DownloadUtils.EnumToString(DeviceType.GMAS, error));
            // On success, rows whose progress is above 97 get the changing-state note and an
            // indeterminate bar; FoeEvent sets progress to 100 minus ucProgress, so a ucProgress
            // of 2 gives 98 and qualifies.
            if (error == Error.E_SUCCESS)
            {
                //// Search every device for update 97% and set ChangingState
                foreach (var p in this.model.TargetsData)
                {
                    if (p.Progress > 97)
                    {
                        p.SetNote(Properties.Resource.ChangingStateOpMessage);
                        p.IsProgressIndeterminate = true;
                    }
                }

                (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.WaitMaestroOpStateMessage);
                (this.model as UpDownloadFoeModel).SelectedGMAS.IsProgressIndeterminate = true;
                (this.model as UpDownloadFoeModel).SelectedGMAS.Progress = 1;

                int timeout;
                // Continues only once the controller reports operational; the timeout returned is
                // then used as a count of one-second polls of the drives' network state, so 30
                // allows up to 30 polls.
                if (DownloadUtils.WaitMaestroToBeOperational((this.model as UpDownloadFoeModel).SelectedGMAS.Target, out timeout, null))
                {
                    MMCNetwork network = (maestro.Communication as GMASCommunicationTCP).GetMMCNetworkInterface();
                    MMCComStatisticsEx stat = new MMCComStatisticsEx();

                    // IDs are taken in row order, so pucAxesState[i] in the statistics lines up
                    // with TargetsData[i].
                    ushort[] axisIds = new ushort[this.model.TargetsData.Count()];
                    for (int i = 0; i < this.model.TargetsData.Count(); i++)
                    {
                        axisIds[i] = (ushort)this.model.TargetsData[i].Target.ID;
                    }

                    while (timeout > 0)
                    {
                        Thread.Sleep(1000);
                        timeout--;
                        try
                        {
                            // A non-zero result is logged and the next second tries again;
                            // exceptions are logged and the loop also goes on.
                            int result = network.GetNetworkInfoEx(axisIds, (byte)axisIds.Length, ref stat);
                            if (result != 0)
                            {
                                this.log.Error("Error returned from func GetNetworkInfoEx, error num = " + result);
                                continue;
                            }
                            else
                            {
                                // arrived stays true only when every row was already Idle, Failed
                                // or Failed_Warning at the start of this pass. Two running rows
                                // that both reach the operational state in the first pass become
                                // Idle, yet the loop ends only at the second pass.
                                bool arrived = true;
                                for (int i = 0; i < this.model.TargetsData.Count(); i++)
                                {
                                    var p = this.model.TargetsData[i];
                                    if (p.ProcessStage != ProcessStage.Idle
                                      && p.ProcessStage != ProcessStage.Failed
                                      && p.ProcessStage != ProcessStage.Failed_Warning)
                                    {
                                        arrived = false;
                                        if (stat.pucAxesState[i] == /*Operational*/ 0x8)
                                        {
                                            p.ProcessStage = ProcessStage.Idle;
                                            p.SetNote(
                                            this.model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadFoePal ?
                                            string.Format("{0}, {1}", Properties.Resource.CompletedSuccessfully, Properties.Resource.DriveRebootMessage) : Properties.Resource.CompletedSuccessfully);
                                        }
                                    }
                                }

                                if (arrived)
                                {
                                    break;
                                }
                            }
                        }
                        catch (Exception ee)
                        {
                            this.log.Error(ee);
                        }
                    }

                    // After the polling ends, every bar becomes determinate, and a row that is
                    // still not Idle and has no LastError becomes Failed_Warning with the reboot
                    // note; rows with a LastError keep their stage.
                    foreach (var p in this.model.TargetsData)
                    {
                        p.IsProgressIndeterminate = false;
                        if (p.ProcessStage != ProcessStage.Idle && p.LastError == null)
                        {
                            p.ProcessStage = ProcessStage.Failed_Warning;
                            p.SetNote(Properties.Resource.DriveRebootMessage);
                        }
                    }

                    //// Drives that rebooted after print drive version
                    foreach (var p in this.model.TargetsData)
                    {
                        // Each row that is not failed is asked for its PAL version; when the model
                        // has a non-blank PalFileVersion that does not contain the reply, the row
                        // is failed with the mismatch note, and a blank PalFileVersion skips the
                        // comparison.
                        if (p.ProcessStage != ProcessStage.Failed &&
                            p.ProcessStage != ProcessStage.Failed_Warning)
                        {
                            string palVersion;

                            (p.Target as GMASNetworkTargetModel).SendCommand(p.Target.GetDrivePalVersionCommand(), out palVersion, 1000);
                            if (!string.IsNullOrWhiteSpace((this.model as UpDownloadFoeModel).PalFileVersion) &&
                                !(this.model as UpDownloadFoeModel).PalFileVersion.Contains(palVersion))
                            {
                                this.log.Error("The Drive's VP parameter = [" + palVersion + "] value is different from the expected file value");
                                p.SetNote(Properties.Resource.DriveVpParamValMismatchFileVal);
                                p.ProcessStage = ProcessStage.Failed;
                            }
                        }
                    }

                    // Failed_Warning rows set containsCanceled; both flags pick the controller
                    // row's closing note and stage below.
                    bool containsFailed = false;
                    bool containsCanceled = false;
                    foreach (var ps in this.model.TargetsData)
                    {
                        if (ps.ProcessStage == ProcessStage.Failed)
                        {
                            containsFailed = true;
                        }
                        else if (ps.ProcessStage == ProcessStage.Failed_Warning)
                        {
                            containsCanceled = true;
                        }
                    }

                    if (containsFailed || containsCanceled)
                    {
                        // The controller version picks between two wordings of the
                        // incomplete-download note.
                        if (maestro.GetComparableVersion() >= NotationConventions.GmasNewConfigFileFormatVersion)
                        {
                            (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.DownloadHasnotCompletedCheckRebootAndResetMaestroErrors);
                        }
                        else
                        {
                            (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.DownloadHasnotCompletedCheckRebootAndResetMaestro);
                        }
                    }
                    else
                    {
                        // On the newer version, a clean run also resets the controller's system
                        // errors, and a failed reset changes the note to the reboot advice.
                        if (maestro.GetComparableVersion() >= NotationConventions.GmasNewConfigFileFormatVersion)
                        {
                            if (maestro.ResetSystemErrors())
                            {
                                (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.LogFirmwareDownloadCompletedSuccessfully);
                            }
                            else
                            {
                                (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.DownloadCompletedRebootDriveAndMaestro);
                                this.log.Error("maestro.ResetSystemErrors() failed");
                            }
                        }
                        else
                        {
                            (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.LogFirmwareFOEDownloadCompleted);
                        }
                    }

                    (this.model as UpDownloadFoeModel).SelectedGMAS.IsProgressIndeterminate = false;
                    (this.model as UpDownloadFoeModel).SelectedGMAS.Progress = 100;
                    // The controller row takes the worst drive outcome: Failed before
                    // Failed_Warning before Idle.
                    if (containsFailed)
                    {
                        (this.model as UpDownloadFoeModel).SelectedGMAS.ProcessStage = ProcessStage.Failed;
                    }
                    else if (containsCanceled)
                    {
                        (this.model as UpDownloadFoeModel).SelectedGMAS.ProcessStage = ProcessStage.Failed_Warning;
                    }
                    else
                    {
                        (this.model as UpDownloadFoeModel).SelectedGMAS.ProcessStage = ProcessStage.Idle;
                    }
                }
                else
                {
                    (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.ProcessStatusMaestroFailedToRestart);
                    (this.model as UpDownloadFoeModel).SelectedGMAS.IsProgressIndeterminate = false;
                    (this.model as UpDownloadFoeModel).SelectedGMAS.Progress = 50;
                    (this.model as UpDownloadFoeModel).SelectedGMAS.ProcessStage = ProcessStage.Failed;
                }

                // This runs after both branches above, so even when the controller did not come
                // back, drive rows that are not failed end as Idle.
                foreach (var ps in this.model.TargetsData)
                {
                    if (ps.ProcessStage != ProcessStage.Failed
                        && ps.ProcessStage != ProcessStage.Failed_Warning)
                    {
                        ps.ProcessStage = ProcessStage.Idle;
                    }
                }
            }
            else
            {
                //// Sets every device ProcessStage in the table
                foreach (var ps in this.model.TargetsData)
                {
                    // Any error other than E_SUCCESS fails every row; the controller row's note
                    // already holds the error text set above.
                    ps.ProcessStage = ProcessStage.Failed;
                }
            }
        }

        /// <summary>
        /// The fail event foe.
        /// </summary>
        /// <param name="comHandle">
        /// The com_handle.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <param name="error">
        /// The error.
        /// </param>
        public void FailEventFOE(int comHandle, LoadType type, Error error)
        {
            (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(DownloadUtils.EnumToString(DeviceType.GMAS, error));

            //// Sets every device ProcessStage in the table
            foreach (var p in this.model.TargetsData)
            {
                // Every row is failed, and the controller row's note shows the error code's text.
                p.ProcessStage = ProcessStage.Failed;
            }
        }

        /// <summary>
        /// The foe event.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        public bool FoeEvent(ref FOEStatus data)
        {
            // A null status is treated as lost connection: the controller row gets the note, every
            // row is failed, and false is returned; every other call returns true.
            if (null == data)
            {
                this.log.Error("Foe download error connection to maestro lost");

                if (this.model is UpDownloadFoeModel)
                {
                    (this.model as UpDownloadFoeModel).SelectedGMAS.SetNote(Properties.Resource.FoeEventLostConnectionMaestro);
                }

                foreach (var ps in this.model.TargetsData)
                {
                    ps.ProcessStage = ProcessStage.Failed;
                }

                return false;
            }

            // Each reported slave entry is matched to a row by Target.ID, and entries with no
            // matching row are ignored; the note comes from GetDriveNote for that slave's error
            // ID.
            for (int i = 0; i < data.ucNumOfSlaves; i++)
            {
                var slaveId = data.pstSlavesErrorID[i].usSlaveID;

                var ps = this.model.TargetsData
                  .Where(x => x.Target.ID == slaveId)
                  .FirstOrDefault();

                if (null != ps)
                {
                    DeviceErrorMessage driveErrorMessage;
                    var driveNote = DownloadUtils.GetDriveNote((this.model as UpDownloadFoeModel).SelectedGMAS.Target, data.pstSlavesErrorID[i].sErrorID, out driveErrorMessage);
                    ps.SetNote(driveNote, driveErrorMessage);
                    if (data.pstSlavesErrorID[i].sErrorID != 0)
                    {
                        ps.ProcessStage = ProcessStage.Failed;
                    }
                    else
                    {
                        // A zero error ID leaves the row running and sets its progress to 100
                        // minus ucProgress, so a ucProgress of 30 shows 70; a non-zero ID fails
                        // the row instead.
                        ps.Progress = 100 - data.ucProgress;
                    }
                }
            }

            return true;
        }
        #endregion
        #endregion
    }
}
