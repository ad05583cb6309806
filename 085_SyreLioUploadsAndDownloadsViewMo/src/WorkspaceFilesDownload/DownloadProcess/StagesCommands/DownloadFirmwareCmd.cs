/*
 * Downloads a firmware or PAL file to a Maestro controller, to a single-axis drive, or to the
 * drive networks under a Maestro, and reports each step to a DownloadPageModel. Execute picks the
 * path from the FirmwareTarget, starts it, and then blocks, polling every 100 ms until the shared
 * commandCompleted flag is set or no download event has arrived for 90 seconds. Drive progress
 * comes through IUploadDownloadModel events, and Maestro progress comes through start, progress
 * and finish callbacks. Network downloads run one firmware-file group at a time. When a Maestro
 * finishes or cannot start, the next group begins, and each DownloadFOE_Cmd's finish event starts
 * the group after it. The stopwatch and the reboot lists are handed to every DownloadFOE_Cmd so
 * that all groups share them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using SyreLio.Workspace.Action;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using Common.Logging;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    /// <summary>
    /// One instance holds the state of a single run. Execute never resets commandCompleted,
    /// currentGroupIndex, userCanceled or _maestroStarted, so a second Execute on the same instance
    /// begins with the values the previous run left behind.
    /// </summary>
    public class DownloadFirmwareCmd : System.Windows.Input.ICommand
    {
        ILog log = LogManager.GetLogger(typeof(DownloadFirmwareCmd));
        /// <summary>
        /// Every message, error and done notice goes through this model. It must be set before
        /// Execute, because the cancel check, the timeout and every handler dereference it.
        /// </summary>
        public DownloadPageModel DownloadModel;
        private Dictionary<string, bool> downloadVersionsFinished = new Dictionary<string, bool>();
        /// <summary>
        /// Selects the PAL path for drive and network downloads and changes the stage name in
        /// Maestro messages. When networks carry files, it also skips the Maestro's own file and
        /// goes straight to the network groups.
        /// </summary>
        public bool IsPAL = false;
        /// <summary>
        /// These three lists are handed to each DownloadFOE_Cmd, so entries from every group
        /// collect in the same instances. A PAL drive download also adds to TargetsNeedReboot and
        /// MessagesOfReboot, so they must be non-null in PAL mode.
        /// </summary>
        public List<TargetModel> TargetsNeedReboot;
        public List<MaestroTargetModel> MaestroNeedReset;
        public List<string> MessagesOfReboot;
        #region ICommand Members

        /// <summary>
        /// Always true, and CanExecuteChanged is never raised in this class, so the command is
        /// always enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute's wait loop exits once this is true. The download handlers also check it first,
        /// so events that arrive after completion or after the timeout are ignored.
        /// </summary>
        bool commandCompleted = false;
        /// <summary>
        /// Filled only in Execute when at least one child network has a file. DownloadNextFoeGroup
        /// walks it by currentGroupIndex.
        /// </summary>
        List<IGrouping<string, FirmwareTarget>> groupByFirmwareVersion;
        /// <summary>
        /// Starts at -1 because DownloadNextFoeGroup increments before indexing, so the first call
        /// reads group 0.
        /// </summary>
        int currentGroupIndex = -1;
        FirmwareTarget firmwareModel;

        IUploadDownloadModel singleDownloadModel = null;
        /// <summary>
        /// Set only by CheckUserCanceledProcess. Once it is true, a finished or failed Maestro
        /// download no longer continues to the network groups.
        /// </summary>
        bool userCanceled = false;
        bool hasNetworkWithFirmware;
        /// <summary>
        /// Measures the time since the last download activity. Execute fails the run when it
        /// reaches 90 seconds while running. Maestro start and progress callbacks restart it, drive
        /// INITIALIZE starts it, and DownloadFOE_Cmd receives it as well.
        /// </summary>
        Stopwatch _downloadEventTimer = new Stopwatch();

        /// <summary>
        /// Remembers the last Maestro stage reported, so a stage line is written only when the
        /// stage changes, not on every progress callback.
        /// </summary>
        DraleLix.GMAS.MMCLibDotNET.Stage _lastStage;
        private DownloadFOE_Cmd _downloadFoeCmd;
        /// <summary>
        /// Makes sure the "started" notice is written once, even though the start callback can fire
        /// more than once.
        /// </summary>
        bool _maestroStarted = false;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Returns at once, without waiting, when the parameter is not a FirmwareTarget or when
        /// neither the target nor any child network has a file. Otherwise it starts one download
        /// path and then blocks the calling thread until completion or timeout.
        /// </summary>
        public void Execute(object parameter)
        {
            firmwareModel = parameter as FirmwareTarget;
            if (firmwareModel == null)
            {
                return;
            }
            // True when at least one child network carries a file. This decides whether the run
            // ends with the Maestro download or continues through the network groups.
            hasNetworkWithFirmware = firmwareModel.Children != null && firmwareModel.Children.Any(nw => nw.HasFile());

            if (!firmwareModel.HasFile() && !hasNetworkWithFirmware)
            {
                return;
            }

            // Gateways are disconnected before any Maestro or network download. Every exception
            // here is swallowed, so a failed disconnect does not stop the download.
            if (hasNetworkWithFirmware || (firmwareModel.FirmwareType == FirmwareTargetTypeEnum.GMAS &&
                                          firmwareModel.HasFile()))
            {
                try
                {
                    MaestroTargetModel maestro = firmwareModel.FirmwareTargetModel as MaestroTargetModel;
                    if (maestro != null)
                    {
                        IActionBase action = ActionsRepository.Instance.GetIAction(typeof(DisconnectGatewaysAction));
                        (action as DisconnectGatewaysAction).Execute(maestro);
                    }
                }
                catch (Exception)
                {
                }

            }
            if (hasNetworkWithFirmware)
            {
                // Networks are grouped by file name so that each distinct file is downloaded once
                // for all networks sharing it. For example, files a, a and b give two groups: a
                // with two networks and b with one.
                groupByFirmwareVersion =
                    firmwareModel.Children.GroupBy(nw => nw.FirmwareVersion.FileName).ToList();

                // In non-PAL mode the Maestro's own file goes first, and its finish or failure
                // path then starts the first network group. In PAL mode, or when the Maestro has
                // no file, the groups start straight away.
                if (firmwareModel.HasFile() && !IsPAL)
                {
                    DownloadVersionMaestro();
                }
                else
                {
                    DownloadNextFoeGroup();
                }
            }
            else
            {
                // With no network files, only GMAS and DriveUSB_RS232 targets start a download.
                switch (firmwareModel.FirmwareType)
                {
                    case FirmwareTargetTypeEnum.GMAS:
                        DownloadVersionMaestro();
                        break;
                    case FirmwareTargetTypeEnum.DriveUSB_RS232:
                        DownloadDriveVersion();
                        break;
                }
            }

            // The 90-second limit counts only while the stopwatch runs, so time spent in the
            // Maestro's confirmation dialogs before the download starts is not counted. For
            // example, if a progress callback restarts the timer at 30 s and nothing arrives
            // afterwards, the timeout fires at about 120 s of wall time.
            while (!commandCompleted)
            {
                if (_downloadEventTimer.IsRunning)
                {
                    if (_downloadEventTimer.Elapsed.TotalSeconds >= 90)
                    {
                        string name = firmwareModel.FirmwareTargetName;
                        if (_downloadFoeCmd != null)
                        {
                            // Marks the active network command as completed so its own handlers
                            // stop. The error then names that command's networks instead of the
                            // parent target.
                            _downloadFoeCmd.CommandCompleted = true;
                            name = _downloadFoeCmd.NetworkNames;
                        }

                        DownloadModel.SetError(string.Format(Resource.LogFirmwareTimeout, name));
                        _downloadEventTimer.Stop();
                        commandCompleted = true;
                        break;
                    }
                }
                Thread.Sleep(100);
            }
        }
        #endregion

        /// <summary>
        /// This marks a cancel once the user has stopped the overall download. It is checked
        /// before each network group starts.
        /// </summary>
        public void CheckUserCanceledProcess()
        {
            // The overall download is treated as cancelled only when its status has reached
            // Closing. Earlier statuses leave userCanceled unchanged.
            if (DownloadModel != null && DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
            {
                userCanceled = true;
            }
        }
        private void DownloadDriveVersion()
        {
            // Only SingleAxisTargetModel targets can take this path. Any other target ends the
            // command at once, with no error message.
            var target = firmwareModel.FirmwareTargetModel as SingleAxisTargetModel;

            if (target == null)
            {
                commandCompleted = true;
                return;
            }

            string error = null;

            if (IsPAL)
            {
                PalSettings palSettings;
                bool mismatchPalVersion, mismatchPalHwType;
                // In PAL mode the file's version is checked against the drive first. A version
                // mismatch ends the command without starting a download, while the hardware-type
                // result is not used here.
                DownloadUtils.CheckPalVersionMatchDirectAccess(firmwareModel.FirmwareVersion.FileProp.FullName, target, out palSettings, out mismatchPalVersion, out mismatchPalHwType);
                if (mismatchPalVersion)
                {
                    DownloadModel.SetError(string.Format(Resource.LogFirmwareDriveVersionMismatchFirmwareVersion, target.Name));
                    commandCompleted = true;
                    return;
                }
                // This only prepares the transfer. Nothing runs until Start is called below, after
                // the handlers are attached.
                singleDownloadModel = target.DownloadPAL(firmwareModel.FirmwareVersion.FileProp.FullName, palSettings, out error);
                DownloadModel.EndlessLoopIncrement();
            }
            else
            {
                var c = target.Communication;
                singleDownloadModel = target.DownloadFirmware(firmwareModel.FirmwareVersion.FileProp.FullName, out error);
                DownloadModel.EndlessLoopIncrement();
            }
            // A null model means the download could not be prepared, and the out error text is
            // included in the message.
            if (singleDownloadModel == null)
            {
                DownloadModel.SetError(string.Format(Resource.LogFirmwareDriveError, target.Name, error));
                commandCompleted = true;
                commandCompleted = true;
                return;
            }

            // All five events go to the same handler, which tells them apart by the model's
            // OperationStatus rather than by which event fired.
            singleDownloadModel.OnFailed += DriveEvent;
            singleDownloadModel.OnFinish += DriveEvent;
            singleDownloadModel.OnProgress += DriveEvent;
            singleDownloadModel.OnStart += DriveEvent;
            singleDownloadModel.OnCancel += DriveEvent;

            IDriveErrorObject errObj;
            // If Start fails, the handlers stay attached, but commandCompleted is already true, so
            // DriveEvent ignores anything they deliver.
            if (!singleDownloadModel.Start(out errObj))
            {
                DownloadModel.SetError(string.Format(Resource.LogFirmwareDriveError, target.Name, errObj));
                commandCompleted = true;
                return;
            }
        }

        /// <summary>
        /// Writes a progress line for each status change, then acts on the status. INITIALIZE
        /// starts the timeout, and CANCELED, FINISHED and FAILED end the command through
        /// UnregisterDriveEvent.
        /// </summary>
        private void DriveEvent(object sender, EventArgs e)
        {
            if (commandCompleted) return;

            IUploadDownloadModel model = sender as IUploadDownloadModel;
            StatusDescriptionType statusType = StatusDescriptionType.Process;

            // Lines are written only for statuses other than RUNNING. In PAL mode the FINISHED
            // line is suppressed because success is reported below by SetDone with a reboot
            // notice.
            if (model.OperationStatus != OPERATION_STATUS.RUNNING)
            {
                if (!IsPAL || (IsPAL && model.OperationStatus != OPERATION_STATUS.FINISHED))
                {
                    switch (model.OperationStatus)
                    {
                        case OPERATION_STATUS.INITIALIZE:
                            if (model.OperationStatus == OPERATION_STATUS.INITIALIZE)
                                statusType = StatusDescriptionType.Important;
                            break;
                        case OPERATION_STATUS.FINISHED:
                            statusType = StatusDescriptionType.Success;
                            break;
                        case OPERATION_STATUS.STATUS_FAILED:
                            statusType = StatusDescriptionType.Failed;
                            break;
                    }

                    DownloadModel.SetText(new ProgressListItemModel(string.Format("[{0}] {1}",
                                                                                  firmwareModel.FirmwareTargetName,
                                                                                  model.Description), statusType));
                }
            }


            // FINISHED and STATUS_FAILED both disconnect the drive before the handlers are
            // removed. STATUS_CANCELED only removes them.
            switch (model.OperationStatus)
            {
                case OPERATION_STATUS.INITIALIZE:
                    if (!_downloadEventTimer.IsRunning)
                    {
                        _downloadEventTimer.Start();
                    }
                    break;
                case OPERATION_STATUS.STATUS_CANCELED:
                    this.UnregisterDriveEvent();
                    break;
                case OPERATION_STATUS.FINISHED:
                    var disconnectTargetAction = ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction)) as DisconnectAnyTargetAction;
                    disconnectTargetAction.Execute(firmwareModel.FirmwareTargetModel);
                    // A PAL drive must be rebooted, so the target and its message are queued in
                    // the shared lists for later handling.
                    if (IsPAL)
                    {
                        TargetsNeedReboot.Add(firmwareModel.FirmwareTargetModel);
                        MessagesOfReboot.Add(string.Format(Resource.LogFirmwareDriveReboot, firmwareModel.FirmwareTargetName));
                        DownloadModel.SetDone(string.Format(Resource.LogFirmwareDriveCompletedAndReboot, firmwareModel.FirmwareTargetName));
                    }
                    this.UnregisterDriveEvent();
                    break;
                case OPERATION_STATUS.STATUS_FAILED:
                    disconnectTargetAction = ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction)) as DisconnectAnyTargetAction;
                    disconnectTargetAction.Execute(firmwareModel.FirmwareTargetModel);
                    this.UnregisterDriveEvent();
                    break;
            }
            // Elapsed.Seconds is the seconds component (0–59), not the total. The spinner advances
            // and the timer restarts when an event arrives at least one second after the last
            // restart.
            if (_downloadEventTimer.IsRunning)
            {
                if (_downloadEventTimer.Elapsed.Seconds >= 1)
                {
                    DownloadModel.EndlessLoopIncrement();
                    _downloadEventTimer.Restart();
                }
            }
        }

        /// <summary>
        /// Must run only after singleDownloadModel has been assigned. Setting commandCompleted here
        /// is what lets Execute's wait loop return on the drive path.
        /// </summary>
        private void UnregisterDriveEvent()
        {
            singleDownloadModel.OnFailed -= DriveEvent;
            singleDownloadModel.OnFinish -= DriveEvent;
            singleDownloadModel.OnProgress -= DriveEvent;
            singleDownloadModel.OnStart -= DriveEvent;
            singleDownloadModel.OnCancel -= DriveEvent;
            commandCompleted = true;
            _downloadEventTimer.Stop();
        }

        /// <summary>
        /// Checks the file extension, clears the IEC 61131 runtime and the startup script as
        /// needed, and then hands the file to the communication layer with three callbacks that
        /// report start, progress and finish. A target that is not a Maestro, or a connection that
        /// is not GMASCommunicationTCP, returns before anything is started.
        /// </summary>
        private void DownloadVersionMaestro()
        {
            var maestro = firmwareModel.FirmwareTargetModel as MaestroTargetModel;
            if (maestro == null)
                return;
            var maestroComm = maestro.Communication as SyreLio.Communication.GMAS.GMASCommunicationTCP;
            if (maestroComm == null)
                return;
            try
            {
                {
                    string fileExtention = Path.GetExtension(firmwareModel.FirmwareVersion.FileProp.FullName);
                    // PMAS units need a .pms file and GMAS units a .gms file. The comparison is
                    // exact and case-sensitive, so "fw.GMS" is rejected on a GMAS.
                    if ((maestro.IsPMAS() && fileExtention != ".pms") ||
                        (maestro.IsGMAS() && fileExtention != ".gms"))
                    {
                        string message = string.Format(Resource.FirmwareFileSystem_WrongExtension, fileExtention);
                        DownloadModel.SetError(string.Format(Resource.LogFirmwareDownloadCannotBeStarted, maestro.Name, message));
                        // This path does not simply end the run. When networks carry files and the
                        // user has not cancelled, it continues with the next network group.
                        DownloadToMaestroCannotStart();
                        return;
                    }

                    GMASStartOperationCallback gmasStart = new GMASStartOperationCallback(StartEventMaestro);
                    GMASProgressOperationCallback gmasProgress = new GMASProgressOperationCallback(ProgressEventMaestro);
                    GMASFinishOperationCallback gmasFinish = new GMASFinishOperationCallback(FinishEventMaestro);

                    // download firmware
                    log.Debug("calling iGMASCommunication.DownloadFirmware");

                    // Before a firmware download, an embedded IEC 61131 runtime and its startup
                    // flag must be cleared, and any startup script removed. Either step can end
                    // the download on an error or when the user cancels.
                    if (MaestroTargetHelper.IsIec61131Embedded(maestro))
                    {
                        // A false result ends the run here even when network groups are pending,
                        // because the network chain is not started on this path.
                        if (!DisableIecRuntime(maestro, maestroComm))
                        {
                            commandCompleted = true;
                            return;
                        }
                    }
                    if (!DeleteGmasStartupScript(maestro, maestroComm))
                    {
                        commandCompleted = true;
                        return;
                    }

                    // The timer starts only after the dialogs above, so the time the user spends
                    // answering them does not count toward the 90-second limit.
                    _downloadEventTimer.Start();
                    // A false return is handled like a wrong extension: the timer stops and the
                    // run moves on to the network groups, if any.
                    if (!maestroComm.DownloadFirmware(firmwareModel.FirmwareVersion.FileProp.FullName, gmasStart, gmasProgress,
                                                     gmasFinish))
                    {
                        log.Error("Maestro download error iGMASCommunication.DownloadFirmware() func return false");
                        DownloadModel.SetError(string.Format(Resource.LogFirmwareMaestroCantStart, maestro.Name));
                        DownloadToMaestroCannotStart();
                        return;
                    }
                }
            }
            catch (MMCException mmcEx)
            {
                log.Error("{0} Download failed, with the exception= " + mmcEx.What, mmcEx);
                DeviceErrorMessage errorMessagesEntity;
                // The library exception is translated into a device error entry, and its details
                // and code are shown to the user.
                DeviceErrorProcessor.Instance.CreateMaestroError(mmcEx, maestro.Version, out errorMessagesEntity);
                DownloadModel.SetError(string.Format(Resource.LogFirmwareMessageErrorDownloadFailed, maestro.Name,
                                                    errorMessagesEntity.Details.Trim(), errorMessagesEntity.CodeID));
                DownloadToMaestroCannotStart();
            }
        }

        /// <summary>
        /// Returns true when the download may proceed. If the IEC startup flag is set, the user is
        /// asked, the parameter is written and saved, and the runtime is stopped if it is running.
        /// If the flag is clear but the runtime is running, the user is asked and the runtime is
        /// stopped. A cancel sets commandCompleted itself, and every other false result leaves that
        /// to the caller.
        /// </summary>
        private bool DisableIecRuntime(MaestroTargetModel maestro, SyreLio.Communication.GMAS.GMASCommunicationTCP maestroComm)
        {
            try
            {
                uint value;
                var error = new SyreLio.Communication.GMAS.GMAS_ERROR();
                var result = maestroComm.ReadGlobalBoolParameter(DraleLix.GMAS.MMCLibDotNET.MMC_BOOLEAN_PARAMETER_LIST_ENUM.STARTUP_SCRIPT_IEC_STARTUP, 0,
                                                                 out value, ref error);
                if (result != SyreLio.Communication.Base.COMMAND_RESULT.COMMAND_OK)
                {
                    DownloadModel.SetError(string.Format("Read Parameters error {0}", error.errorID));
                    return false;
                }
                if (value != 0)
                {
                    if (MessagePanel.ShowWarningMessagePanel(Resource.DeleteGmasStartupScriptMessageTitle,
                                                             string.Format(Resource.DeleteIec61131StartupScriptMessageText, maestro.Name), MessageBoxButtons.OKCancel)
                        == DialogResult.OK)
                    {
                        // The written value lasts beyond a controller restart only after
                        // SaveParameters succeeds. A failed save ends the download.
                        maestroComm.WriteGlobalBoolParameterBase(0, DraleLix.GMAS.MMCLibDotNET.
                                                                    MMC_BOOLEAN_PARAMETER_LIST_ENUM.STARTUP_SCRIPT_IEC_STARTUP, 0, 1);
                        result = maestroComm.SaveParameters(ref error);
                        if (result != SyreLio.Communication.Base.COMMAND_RESULT.COMMAND_OK)
                        {
                            DownloadModel.SetError(string.Format("Save Parameters error {0}", error.errorID));
                            return false;
                        }
                        var iecEmbedded =
                            new DraleLix.GMAS.MMCLibDotNET.MMCIECRuntimeControl(maestroComm.ConnectionHandle);
                        if (iecEmbedded.IsRuntimeStarted)
                        {
                            iecEmbedded.StopRuntime();
                            iecEmbedded.StopRuntime();
                            int i;
                            // Waits at most 10 × 200 ms, about 2 seconds, for the runtime to
                            // report stopped. i equals 10 only when the loop ran out without a
                            // break.
                            for (i = 0; i < 10; i++)
                            {
                                Thread.Sleep(200);
                                if (iecEmbedded.IsRuntimeStopped)
                                {
                                    break;
                                }
                            }
                            if (i == 10)
                            {
                                DownloadModel.SetError(string.Format("Stop IEC Runtime failed for {0}", maestro.Name));
                                return false;
                            }
                        }
                        return true;
                    }
                    DownloadModel.SetError(string.Format("[{0}] {1} download firmware version", maestro.Name, Resource.Canceled));
                    commandCompleted = true;
                    return false;
                }
                // The startup flag is already clear here, but a runtime that is still running must
                // still be stopped, with the user's consent, before the download.
                var iecRuntimeActive = new DraleLix.GMAS.MMCLibDotNET.MMCIECRuntimeControl(maestroComm.ConnectionHandle);
                if (iecRuntimeActive.IsRuntimeStarted)
                {
                    if (MessagePanel.ShowWarningMessagePanel(Resource.DeleteGmasStartupScriptMessageTitle,
                                                             string.Format(Resource.DeleteIec61131StartupScriptMessageText, maestro.Name), MessageBoxButtons.OKCancel)
                        == DialogResult.OK)
                    {
                        iecRuntimeActive.StopRuntime();
                        iecRuntimeActive.StopRuntime();
                        int i;
                        for (i = 0; i < 10; i++)
                        {
                            Thread.Sleep(200);
                            if (iecRuntimeActive.IsRuntimeStopped)
                            {
                                break;
                            }
                        }
                        if (i == 10)
                        {
                            DownloadModel.SetError(string.Format("Stop IEC Runtime failed for {0}", maestro.Name));
                            return false;
                        }
                    }
                    else
                    {
                        DownloadModel.SetError(string.Format("[{0}] {1} download firmware version", maestro.Name, Resource.Canceled));
                        commandCompleted = true;
                        return false;
                    }
                }
                return true;
            }
            catch (MMCException ex)
            {
                DownloadModel.SetError(string.Format("[{0}] {1}", maestro.Name, ex.What));
                return false;
            }
        }

        /// <summary>
        /// Runs only when the Maestro's personality has the user-application feature. Otherwise it
        /// returns true without checking. When UserStartUp.sh exists, a Telnet session reads the
        /// lines that mention .gexe. If any are found, the user must agree to remove the script, or
        /// the download is cancelled.
        /// </summary>
        private bool DeleteGmasStartupScript(TargetModel maestro, SyreLio.Communication.GMAS.IGMASCommunication maestroCommunication)
        {
            var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, maestro.Version) as MaestroPersonality;
            if (personality != null && personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_UserAppRunFunc))
            {
                MMCUserCommand maestroFileSystem = new MMCUserCommand(maestroCommunication.ConnectionHandle);
                try
                {
                    if (maestroFileSystem.IsFileExist("UserStartUp.sh"))
                    {
                        // Port 23 is the standard Telnet port. The address comes from the target's
                        // communication settings.
                        TcpClient tcpcl = new TcpClient(maestro.CommunicationInfo.IpInfo.Address.ToString().ToString(), 23);
                        TelnetUtil telnetUtil = new TelnetUtil(tcpcl);
                        Thread.Sleep(100);
                        telnetUtil.WriteLine("user", tcpcl);
                        Thread.Sleep(100);
                        telnetUtil.WriteLine("user", tcpcl);
                        Thread.Sleep(100);
                        // This first read consumes the login output, so the next read returns only
                        // the reply to the grep command.
                        string recieveString = telnetUtil.Read(tcpcl);
                        telnetUtil.WriteLine("cat UserStartUp.sh | grep .gexe", tcpcl);
                        Thread.Sleep(400);
                        recieveString = null;
                        recieveString = telnetUtil.Read(tcpcl);
                        string[] returnLine = recieveString.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        tcpcl.Close();
                        // The reply is split on CRLF. Three or more pieces are treated as at least
                        // one matching line, while two or fewer mean the script is left in place.
                        if (returnLine.Length > 2)
                        {
                            if (MessagePanel.ShowWarningMessagePanel(Resource.DeleteGmasStartupScriptMessageTitle,
                                                                    string.Format(Resource.DeleteGmasStartupScriptMessageText, maestro.Name), MessageBoxButtons.OKCancel) ==
                                DialogResult.OK)
                            {
                                maestroFileSystem.RemoveFile("UserStartUp.sh");
                            }
                            else
                            {
                                DownloadModel.SetError(string.Format(Resource.LogFirmwareMaestroCanceled, maestro.Name, Resource.Canceled));
                                commandCompleted = true;
                                return false;
                            }
                        }
                    }
                }
                catch (MMCException mmcEx)
                {
                    DownloadModel.SetError(string.Format("[{0}] {1}", maestro.Name, mmcEx.What));
                    return false;
                }
                catch (Exception)
                {
                    DownloadModel.SetError(string.Format(Resource.LogFirmwareMaestroNetworkingFault, maestro.Name));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The shared exit for a Maestro download that never started. It stops the timer and either
        /// continues with the network groups or ends the command, using the same rule as
        /// FinishEventMaestro.
        /// </summary>
        private void DownloadToMaestroCannotStart()
        {
            if (_downloadEventTimer.IsRunning)
            {
                _downloadEventTimer.Stop();
            }
            if (hasNetworkWithFirmware && !userCanceled)
            {
                DownloadNextFoeGroup();
            }
            else
            {
                commandCompleted = true;
            }
        }

        private void StartEventMaestro(int handle, DraleLix.GMAS.MMCLibDotNET.LoadType type)
        {
            if (commandCompleted)
                return;
            // Each start callback resets the inactivity timer, so a slow but active download is
            // not cut off at 90 seconds.
            _downloadEventTimer.Restart();
            if (!_maestroStarted)
            {
                DownloadModel.SetImportant(string.Format(Resource.LogFirmwareMaestroStarted, firmwareModel.FirmwareTargetModel.Name));
                _maestroStarted = true;
            }
            DownloadModel.EndlessLoopIncrement();
        }
        private void ProgressEventMaestro(int comHandle, DraleLix.GMAS.MMCLibDotNET.LoadType type, uint dataSize, DraleLix.GMAS.MMCLibDotNET.Stage stage)
        {
            if (commandCompleted)
                return;
            // Progress restarts the timer on every callback. A new stage line is written only when
            // the stage differs from _lastStage.
            _downloadEventTimer.Restart();
            if (_lastStage != stage)
            {
                DownloadModel.SetText(string.Format("[{0}] {1}", firmwareModel.FirmwareTargetModel.Name,
                    DownloadUtils.EnumToString(DeviceType.Maestro, stage)));
                _lastStage = stage;
            }
            DownloadModel.EndlessLoopIncrement();
        }
        /// <summary>
        /// Stops the timer and reports either the error or success. On success it waits for the
        /// Maestro to reconnect and picks the done message by the result. The finally block then
        /// decides whether the network groups follow.
        /// </summary>
        private void FinishEventMaestro(int comHandle, DraleLix.GMAS.MMCLibDotNET.LoadType type, DraleLix.GMAS.MMCLibDotNET.Error error)
        {
            try
            {
                if (commandCompleted)
                    return;
                _downloadEventTimer.Stop();
                DownloadModel.EndlessLoopIncrement();
                var maestro = firmwareModel.FirmwareTargetModel;

                if (error != DraleLix.GMAS.MMCLibDotNET.Error.NoError)
                {
                    // On a transfer timeout the Maestro is also disconnected, and the more
                    // specific error below is still written.
                    if (error == DraleLix.GMAS.MMCLibDotNET.Error.TFTPTimeout)
                    {
                        DownloadModel.SetError(string.Format(Resource.LogFirmwareMaestroTimeout, IsPAL ? Resource.PAL_Stage : Resource.FirmwareStage, maestro.Name));
                        maestro.Disconnect();
                    }

                    // The connection's last transfer error text is used verbatim only for
                    // ProductCodeNotUnique or code -2. For other codes the error enum's text is
                    // used, even when a message is present.
                    var msg = DraleLix.GMAS.MMCLibDotNET.MMCConnection.GetLastTftpError(comHandle);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        if (error == DraleLix.GMAS.MMCLibDotNET.Error.ProductCodeNotUnique
                            || (int)error == -2)
                        {
                            DownloadModel.SetError(string.Format("[{0}] {1}", maestro.Name, msg));
                        }
                        else
                        {
                            DownloadModel.SetError(string.Format("[{0}] {1}", maestro.Name, DownloadUtils.EnumToString(DeviceType.Maestro, error)));
                        }
                    }
                    else
                    {
                        DownloadModel.SetError(string.Format("[{0}] {1}", maestro.Name, DownloadUtils.EnumToString(DeviceType.Maestro, error)));
                    }
                }
                else
                {
                    // download successful
                    if (DownloadUtils.WaitGmasToConnect(maestro, null, DownloadModel, false, true, true))
                    {
                        DownloadModel.SetDone(string.Format(Resource.LogFirmwareMaestroCompletedSuccessfully, maestro.Name, IsPAL ? Resource.PAL_Stage : Resource.FirmwareStage));
                    }
                    else
                    {
                        DownloadModel.SetDone(string.Format(Resource.LogFirmwareMaestroCompleted, maestro.Name, IsPAL ? Resource.PAL_Stage : Resource.FirmwareStage));
                    }

                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            finally
            {
                // A finally block also runs after the early return above and after exceptions
                // caught here, so this continuation is reached on every path through the method.
                if (hasNetworkWithFirmware && !userCanceled)
                {
                    DownloadNextFoeGroup();
                }
                else
                {
                    commandCompleted = true;
                }
            }
        }
       
        /// <summary>
        /// Advances to the next group and returns when the groups are used up or the user has
        /// cancelled. The group keyed NotationConventions.None is skipped. Networks that fail their
        /// checks are dropped, and the rest go to one DownloadFOE_Cmd. If none remain, the method
        /// recurses to the next group. For groups [None, a, b], the first call skips None and
        /// starts a, and a's finish event later starts b.
        /// </summary>
        private void DownloadNextFoeGroup()
        {
            currentGroupIndex++;

            CheckUserCanceledProcess();

            if (currentGroupIndex >= groupByFirmwareVersion.Count || userCanceled)
            {
                commandCompleted = true;
                return;
            }

            var group = groupByFirmwareVersion[currentGroupIndex];

            if (group.Key == NotationConventions.None)
            {
                DownloadNextFoeGroup();
                return;
            }
            // Group downloads run through the parent Maestro, so a disconnected Maestro ends the
            // whole run, not just this group.
            if (!firmwareModel.FirmwareTargetModel.Connected)
            {
                DownloadModel.SetError(string.Format(Resource.LogFirmwareTrgetDisconnected, firmwareModel.FirmwareTargetModel.Name));
                commandCompleted = true;
                return;
            }

            string palVersionPath = string.Empty;
            string palTypePath = string.Empty;
            string palFileVersion = string.Empty;

            var networksToDownload = new List<GMASNetworkTargetModel>();

            foreach (var fileToDownload in group)
            {
                // Path and PAL details come from the first file of the group. Every member shares
                // the same file name, because that is the grouping key.
                if (string.IsNullOrEmpty(palVersionPath))
                {
                    var file = fileToDownload.FirmwareVersion as DriveFileVersion;
                    palVersionPath = fileToDownload.FirmwareVersion.FileProp.FullName;
                    palTypePath = file.PalGconType;
                    palFileVersion = file.PalFileVersion;
                }


                var copNetwork = fileToDownload.FirmwareTargetModel as GMASNetworkTargetModel;
                if (copNetwork != null)
                {
                    if (IsPAL)
                    {
                        bool mismatchPALVersion, mismatchPALHwType;
                        // In PAL mode, a network whose hardware type does not fit the PAL type is
                        // reported and left out. The other networks in the group still proceed.
                        DownloadUtils.CheckPALVersionMatchNetworkHardwareType(palTypePath, copNetwork, out mismatchPALVersion, out mismatchPALHwType);
                        if (mismatchPALVersion)
                        {
                            DownloadModel.SetError(string.Format(Resource.LogFirmwareDriveVersionMismatchHW_Type, copNetwork.ParentGMASName, copNetwork.Name));
                            continue;
                        }
                    }

                    // A non-PAL file that carries a PAL type, sent to DC_SYNMME hardware, only
                    // produces a warning that does not fail the stage. The network is still
                    // downloaded.
                    if (!IsPAL && copNetwork.HardwareType == HardwareType.DC_SYNMME && !string.IsNullOrWhiteSpace(((DriveFileVersion)fileToDownload.FirmwareVersion).PalGconType))
                    {
                        DownloadModel.SetErrorWithoutFailedStage(string.Format(Resource.LogFirmwareFOE_ReadHW_Type, copNetwork.ParentGMASName, copNetwork.Name));
                    }

                    string error = string.Empty;

                    if (copNetwork.Axis == null)
                    {
                        DownloadModel.SetError(string.Format(Resource.LogFirmwareFOE_CommunicationNull, copNetwork.ParentGMASName, copNetwork.Name));
                        continue;
                    }

                    string result;
                    // If the reply does not parse, TryParse leaves state at 0 and only an
                    // informational line is written. CheckNetworkState then runs with that 0.
                    copNetwork.SendCommand("SR", out result, 1000);
                    int state;
                    if (!Int32.TryParse(result, out state))
                    {
                        DownloadModel.SetText(string.Format(Resource.LogFirmwareFOE_ReadDriveStatus, copNetwork.ParentGMASName, copNetwork.Name));
                    }
                    bool isAmpOn, isProgramRunning, isWriteFOE_RegularPalFileMissing;
                    error = DownloadUtils.CheckNetworkState(copNetwork,
                                                            state,
                                                            out isAmpOn,
                                                            out isProgramRunning,
                                                            out isWriteFOE_RegularPalFileMissing);

                    // Networks with the amplifier on, or missing the regular PAL file, are skipped
                    // with a message rather than an error, so the stage is not failed.
                    if (isAmpOn || isWriteFOE_RegularPalFileMissing)
                    {
                        DownloadModel.SetText(string.Format(Resource.LogFirmwareFOE_CantStartDueTo,
                                                            copNetwork.ParentGMASName, copNetwork.Name, error));
                        continue;
                    }

                    // A running program needs the user's consent. Cancel skips this network, and
                    // OK sends KL. A library exception from that command is only logged, and the
                    // network is still downloaded.
                    if (isProgramRunning)
                    {
                        if (MessagePanel.ShowWarningMessagePanel(Resource.StopProgramDialogTitle,
                                                            string.Format(Resource.StopProgramDialogText, copNetwork.Name), MessageBoxButtons.OKCancel) ==
                            DialogResult.Cancel)
                        {
                            DownloadModel.SetText(string.Format(Resource.LogFirmwareFOE_CantStartDueTo,
                                                            copNetwork.ParentGMASName, copNetwork.Name, error));
                            continue;
                        } 
                        try
                        {
                            copNetwork.Axis.SendVoidCmdViaSDO("KL", 1000);
                        }
                        catch (MMCException ex)
                        {
                            log.Warn(ex.Message);
                        }
                    }

                    try
                    {
                        // CP is sent to every network that reaches this point. A failure is only
                        // logged and does not remove the network from the list.
                        copNetwork.Axis.SendVoidCmdViaSDO("CP", 1000);
                    }
                    catch (MMCException ex)
                    {
                        log.Warn(ex.Message);
                    }

                    networksToDownload.Add(copNetwork);
                }
            }


            if (networksToDownload.Count > 0)
            {
                // The command receives the same timer and lists, so its events keep the 90-second
                // timeout alive and its reboot entries collect in this command's lists.
                _downloadFoeCmd = new DownloadFOE_Cmd()
                {
                    DownloadModel = DownloadModel,
                    NetworksToDownload = networksToDownload,
                    VersionPath = palVersionPath,
                    PalFileVersion = palFileVersion,
                    IsPAL = IsPAL,
                    DownloadEventTimer = _downloadEventTimer,
                    TargetsNeedReboot = TargetsNeedReboot,
                    MaestroNeedReset = MaestroNeedReset,
                    MessagesOfReboot = MessagesOfReboot
                };
                _downloadFoeCmd.DowloadFoeFinishEvent += DowloadFoeFinishEvent;
                _downloadFoeCmd.Execute(firmwareModel);
            }
            else
            {
                DownloadNextFoeGroup();
            }
        }

        /// <summary>
        /// Unsubscribes first, so the finished command cannot trigger a second advance. It then
        /// starts the next group, which also performs the cancel check.
        /// </summary>
        void DowloadFoeFinishEvent(object sender, EventArgs e)
        {
            if (_downloadFoeCmd != null)
            {
                _downloadFoeCmd.DowloadFoeFinishEvent -= DowloadFoeFinishEvent;
            }
            DownloadNextFoeGroup();
        }
    }
}
