/*
 * Runs a firmware FOE download to one or more drive networks behind a Maestro target and reports
 * the outcome to a DownloadPageModel. Execute checks the FirmwareTarget parameter and hands the
 * network IDs and four callbacks to IGMASCommunication.DownloadFOE; the library then calls
 * StartEventFOE, ProgressEventFOE, FoeEvent and FinishEventFOE, each of which touches
 * DownloadEventTimer so it tracks time since the last activity. FinishEventFOE waits for the
 * Maestro to become operational, polls each network's state, checks the drive VP version, and
 * fills TargetsNeedReboot, MaestroNeedReset and MessagesOfReboot. Each early failure, a lost
 * connection and each handled finish callback end by raising DowloadFoeFinishEvent. The caller
 * must set DownloadModel, NetworksToDownload, DownloadEventTimer and the three lists before
 * calling Execute.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Elements;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using DraleLix.Common.EASComponents.Personality;
using Common.Logging;
using System.Windows.Input;
using SyreLio.Core.Base.Strings;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;


namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    public class DownloadFOE_Cmd : ICommand
   {
        private readonly ILog log = LogManager.GetLogger(typeof(DownloadFOE_Cmd));
        /// <summary>
        /// Guards the start and finish flags so only the first StartEventFOE and the first
        /// FinishEventFOE do their work.
        /// </summary>
        private readonly object finishLockObj = new object();
        /// <summary>
        /// Serializes FoeEvent status callbacks; FoeEvent reads _finishEventArrived under this
        /// lock, not under finishLockObj.
        /// </summary>
        private readonly object foeLockObj = new object();
        /// <summary>
        /// One entry per requested network, rebuilt in Execute in the same order as
        /// NetworksToDownload.
        /// </summary>
        private List<NetworksStatusModel> _networkStatuses = new List<NetworksStatusModel>();
        /// <summary>
        /// Last error code reported per slave ID, so a repeated status carrying the same error logs
        /// only one message.
        /// </summary>
        private Dictionary<ushort, short> _lastErrors = new Dictionary<ushort, short>();
        /// <summary>
        /// Filled by FinishEventFOE with the Maestro when a reset or reboot is needed; must be
        /// non-null and is shared with the caller.
        /// </summary>
        public List<TargetModel> TargetsNeedReboot;
        public List<MaestroTargetModel> MaestroNeedReset;
        public List<string> MessagesOfReboot;
        private FirmwareTarget firmwareModel;
        public string NetworkNames { get; set; }
        /// <summary>
        /// Started by the start callback, restarted by progress and status callbacks, stopped by
        /// the finish callback.
        /// </summary>
        public Stopwatch DownloadEventTimer { get; set; }
        /// <summary>
        /// Set by FoeEvent when the connection is lost; once true, later callbacks return without
        /// acting.
        /// </summary>
        public bool CommandCompleted { get; set; }
        public DownloadPageModel DownloadModel { get; set; }
        public List<GMASNetworkTargetModel> NetworksToDownload { get; set; }
        public string VersionPath { get; set; }
        /// <summary>
        /// Expected VP version; a drive passes only if the value it reports is contained in this
        /// string.
        /// </summary>
        public string PalFileVersion { get; set; }
        public bool IsPAL { get; set; }

        // ReSharper disable once InconsistentNaming
        public event EventHandler DowloadFoeFinishEvent;

        private bool _startEventArrived;
        private bool _finishEventArrived;
        /// <summary>
        /// Same order as NetworksToDownload; GetNetworkInfoEx fills its axis states in this order,
        /// so index i of the state array matches NetworksToDownload[i].
        /// </summary>
        private ushort[] _idsToDownload;

        #region Implementation of ICommand

        public bool CanExecute(object parameter)
        {
            // Always true, and CanExecuteChanged is never raised, so the command is always
            // enabled.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            firmwareModel = parameter as FirmwareTarget;
            if (firmwareModel == null)
            {
                // NetworkNames is not yet rebuilt here, so the message uses whatever value the
                // caller set.
                DownloadModel.SetError(String.Format(Resource.LogModelNull, NetworkNames));
                RaiseDowloadFoeFinishEvent();
                return;
            }
            try
            {
                var iGMASCommunication = firmwareModel.FirmwareTargetModel.Communication as IGMASCommunication;

                // Example: target "M1" with networks "A" and "B" gives "M1.A, M1.B".
                NetworkNames = String.Join(", ", NetworksToDownload.Select(x => $"{firmwareModel.FirmwareTargetName}.{x.Name}"));
                if (iGMASCommunication != null)
                {
                    GMASStartOperationCallback startOperationCallback = StartEventFOE;
                    GMASProgressOperationCallback progressOperationCallback = ProgressEventFOE;
                    GMASFinishOperationCallback finishOperationCallback = FinishEventFOE;
                    GetFOEStatus foeEventDelegate = FoeEvent;
                    // The network count is passed to DownloadFOE as a byte next to this array.
                    _idsToDownload = NetworksToDownload.Select(x => (ushort)x.ID).ToArray();
                    _networkStatuses = NetworksToDownload.Select(x => new NetworksStatusModel() { NetworkTarget = x, Succeeded = false }).ToList();
                    DownloadModel.SetImportant(String.Format(Resource.LogFirmwareStarting, NetworkNames));
                    log.Debug("calling iGMASCommunication.DownloadFOE");
                    // When this returns true, completion is reported only through the callbacks;
                    // Execute returns without raising the finish event.
                    var isStarted = iGMASCommunication.DownloadFOE(VersionPath, (byte)_idsToDownload.Length, _idsToDownload, startOperationCallback, progressOperationCallback, finishOperationCallback, foeEventDelegate);

                    if (!isStarted)
                    {
                        log.Error("Foe download error iGMASCommunication.DownloadFOE() func return false, probably TFTP ERROR");
                        DownloadModel.SetError(String.Format(Resource.LogFirmwareFOECantStart, NetworkNames));
                        RaiseDowloadFoeFinishEvent();
                    }

                }
                else
                {
                    DownloadModel.SetError(String.Format(Resource.LogFirmwareCommunicationNull, NetworkNames));
                    RaiseDowloadFoeFinishEvent();
                }

            }
            catch (MMCException mmcEx)
            {
                DeviceErrorMessage deviceErrorMessage;
                // Turns the library exception into a device message whose details and code go into
                // the error text.
                DeviceErrorProcessor.Instance.CreateMaestroError(mmcEx, firmwareModel.FirmwareTargetModel.Version, out deviceErrorMessage);
                DownloadModel.SetError(String.Format(Resource.LogFirmwareMessageErrorDownloadFailed, NetworkNames, deviceErrorMessage.Details.Trim(), deviceErrorMessage.CodeID));
                RaiseDowloadFoeFinishEvent();
            }
            catch (Exception ex)
            {
                DownloadModel.SetError(String.Format(Resource.LogFirmwareMessageErrorDownloadFailed, NetworkNames, ex.Message));
                RaiseDowloadFoeFinishEvent();
            }

        }

        #endregion


        /// <summary>
        /// Status callback: reports new per-slave errors and returns false once the download has
        /// finished, been completed, or lost its connection, true otherwise.
        /// </summary>
        private bool FoeEvent(ref FOEStatus data)
        {
            lock (foeLockObj)
            {
                if (_finishEventArrived || CommandCompleted) return false;
                DownloadEventTimer.Restart();
                // A null status is treated as a lost Maestro connection and ends the command.
                if (data == null)
                {
                    log.Error("Foe download error connection to maestro lost");
                    DownloadModel.SetError(string.Format(Resource.LogFirmwareConnectionLostMaestro, NetworkNames, firmwareModel.FirmwareTargetName));
                    CommandCompleted = true;
                    RaiseDowloadFoeFinishEvent();
                    return false;
                }
                DownloadModel.EndlessLoopIncrement();
                // A zero error ID means that slave has no error.
                for (var i = 0; i < data.ucNumOfSlaves; i++)
                {
                    var error = data.pstSlavesErrorID[i].sErrorID;
                    if (error != 0)
                    {
                        var networkID = data.pstSlavesErrorID[i].usSlaveID;
                        // Example: slave 3 reporting error 5 twice logs once; a later error 7 logs
                        // again.
                        if (!_lastErrors.ContainsKey(networkID) || _lastErrors[networkID] != error)
                        {
                            DeviceErrorMessage deviceError;
                            var driveNote = DownloadUtils.GetDriveNote(firmwareModel.FirmwareTargetModel, error, out deviceError);

                            // The slave ID is looked up among the requested networks to get its
                            // name.
                            var networkName = NetworksToDownload.First(x => x.ID == networkID).Name;

                            DownloadModel.SetError(string.Format(Resource.LogFirmwareFOE_Error, firmwareModel.FirmwareTargetName, networkName, driveNote));
                            _lastErrors[networkID] = error;
                            // HasError excludes this network from the operational polling and
                            // leaves it not succeeded, which leads to the reboot branch.
                            _networkStatuses.First(x => x.NetworkTarget.ID == networkID).HasError = true;
                        }
                    }
                }
                return true;
            }

        }

        #region FOE callbacks

        private void StartEventFOE(int handle, LoadType type)
        {
            var lockTaken = false;
            try
            {
                // The ref lockTaken form lets the finally block release the lock only if it was
                // actually acquired.
                Monitor.Enter(finishLockObj, ref lockTaken);
                if (_startEventArrived || CommandCompleted) return;
                _startEventArrived = true;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(finishLockObj);
            }
            // Runs outside the lock; only the first start callback reaches this point.
            DownloadEventTimer.Start();
            DownloadModel.SetText(String.Format(Resource.LogFirmwareDownloading, NetworkNames));
            DownloadModel.EndlessLoopIncrement();
        }

        private void ProgressEventFOE(Int32 comHandle, LoadType type, UInt32 dataSize, Stage stage)
        {
            // Progress is used only as a sign of activity.
            DownloadEventTimer.Restart();
        }

        private void FinishEventFOE(Int32 comHandle, LoadType type, Error error)
        {
            lock (finishLockObj)
            {

                // Only the first finish callback proceeds; later ones return without raising the
                // finish event.
                if (_finishEventArrived || CommandCompleted) return;
                _finishEventArrived = true;
            }

            DownloadEventTimer.Stop();
            DownloadModel.EndlessLoopIncrement();

            // Treated as a MaestroTargetModel in all following steps.
            var maestro = firmwareModel.FirmwareTargetModel as MaestroTargetModel;

            var result = $"[{NetworkNames}] {DownloadUtils.EnumToString(DeviceType.Maestro, error)}";
            DownloadModel.SetText(result);

            // Any other result only shows the error text and goes straight to raising the finish
            // event.
            if (error == Error.SucceedsFinish)
            {
                DownloadModel.SetText(string.Format(Resource.LogFirmwareMaestroToOperational, NetworkNames));

                int maestroOperationalTimeout;
                // The remaining timeout in seconds comes back as an out value and is reused below
                // as the polling budget.
                var isOperational = DownloadUtils.WaitMaestroToBeOperational(maestro, out maestroOperationalTimeout, DownloadModel);
                if (isOperational)
                {
                    DownloadModel.EndlessLoopIncrement();
                    //After reset wait for maestro to load all drives in ANet network because it takes a time
                    var mmcNetwork = ((GMASCommunicationTCP)maestro.Communication).GetMMCNetworkInterface();
                    var com = new MMCComStatisticsEx();
                    // One poll per second; a timeout of 30 allows at most 30 polls.
                    while (maestroOperationalTimeout > 0)
                    {
                        DownloadModel.EndlessLoopIncrement();
                        Thread.Sleep(1000);
                        maestroOperationalTimeout--;

                        try
                        {
                            var returnCode = mmcNetwork.GetNetworkInfoEx(_idsToDownload, (Byte) _idsToDownload.Length, ref com);
                            // A failed query skips this round, but the second has already been
                            // used.
                            if (returnCode != 0)
                            {
                                log.Error("Error returned from func GetNetworkInfoEx, error num = " + returnCode);
                                continue;
                            }

                            // Reset to false whenever any network is still pending at the start of
                            // a pass, even if it turns operational in that pass, so the loop
                            // breaks on the next pass after the last one succeeds.
                            var allDrivesInOperational = true;
                            for (var i = 0; i < NetworksToDownload.Count; i++)
                            {
                                var network = NetworksToDownload[i];
                                var networkCom = _networkStatuses.FirstOrDefault(x => x.NetworkTarget == network);
                                // Networks with an error or already succeeded are not polled
                                // again.
                                if (networkCom != null && !networkCom.HasError && !networkCom.Succeeded )
                                {
                                    allDrivesInOperational = false;
                                    if (com.pucAxesState[i] == (byte)LinkLayerState.Operational)
                                    {
                                        DownloadModel.SetText(string.Format(Resource.LogFirmwareFOE_CompletedSuccesfully, firmwareModel.FirmwareTargetName, network.Name));
                                        networkCom.Succeeded = true;
                                    }
                                }
                            }
                            if (allDrivesInOperational) break;
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                    }

                    // Receives each succeeded drive's reported VP value in turn.
                    var fw = "";
                    for (int i = 0; i < _networkStatuses.Count; i++)
                    {
                        if (_networkStatuses[i].Succeeded)
                        {
                            //Check the Download if the VP param of the drive as same as the expacted VP param
                            _networkStatuses[i].NetworkTarget.SendCommand(_networkStatuses[i].NetworkTarget.GetDrivePalVersionCommand(), out fw, 1000);
                            DownloadModel.EndlessLoopIncrement();
                            // With no expected version the check is skipped; a mismatch marks the
                            // network as failed.
                            if (!string.IsNullOrWhiteSpace(PalFileVersion) && !PalFileVersion.Contains(fw))
                            {
                                log.Error($"The Drive's VP parameter = [{fw}] value is different from the expected file value");
                                DownloadModel.SetError(string.Format(Resource.LogFirmwareVP_ParameterDifferent, maestro.Name, _networkStatuses[i].NetworkTarget.Name));
                                _networkStatuses[i].Succeeded = false;
                            }
                        }
                    }

                    bool isReset = false;
                    string message;
                    // Decides the message and whether the Maestro must be reset or the drives
                    // rebooted.
                    var allIsSucceeded = _networkStatuses.All(x => x.Succeeded);
                    if (allIsSucceeded)
                    {
                        // From this Maestro version on, resetting system errors is enough for
                        // plain firmware, while a PAL download still marks a reset.
                        if (maestro.GetComparableVersion() >= NotationConventions.GmasNewConfigFileFormatVersion)
                        {
                            //No need for reboot, only to reset the maestro: not as the process for PAL download,
                            // when after PAL download reboot is required due to PAL drive state change (Disable->
                            // Initializing)
                            if (IsPAL)
                            {
                                isReset = true;
                            }
                            // If the error reset fails, a reboot is required whatever the download
                            // type.
                            if (maestro.ResetSystemErrors())
                            {
                                message = IsPAL ? Resource.LogFirmwareDownloadCompletedSuccessfullyAndReboot : Resource.LogFirmwareDownloadCompletedSuccessfully;
                                if (IsPAL)
                                    MessagesOfReboot.Add(string.Format(Resource.LogFirmwareFOE_RebootDrive, NetworkNames));
                            }
                            else
                            {
                                isReset = true;
                                log.Error("maestro.ResetSystemErrors() failed");
                                message = Resource.LogFirmwareFOERebbotRequired;
                                MessagesOfReboot.Add(string.Format(Resource.LogFirmwareFOE_RebootDriveMaestro, NetworkNames));
                            }
                        }
                        else
                        {
                            // On older Maestro versions a PAL download needs a reboot and a plain
                            // download is simply complete.
                            if (IsPAL)
                            {
                                isReset = true;
                                message = Resource.LogFirmwareFOERebbotRequired;
                                MessagesOfReboot.Add(string.Format(Resource.LogFirmwareFOE_RebootDrive, NetworkNames));
                            }
                            else
                            {
                                message = Resource.LogFirmwareFOEDownloadCompleted;
                            }
                        }
                    }
                    else
                    {
                        // Any failed or errored network requires a reboot and records the Maestro
                        // in MaestroNeedReset, without duplicates.
                        isReset = true;
                        message = Resource.LogFirmwareFOECheckNetworkAndReboot;
                        MessagesOfReboot.Add(string.Format(Resource.LogFirmwareFOE_RebootDrive, NetworkNames));
                        if (!MaestroNeedReset.Contains(maestro)) MaestroNeedReset.Add(maestro);
                    }

                    DownloadModel.SetDone($"[{NetworkNames}] {message}");

                    // Disconnects before waiting for the Maestro to reconnect; the reconnect
                    // result is only reported and does not change the outcome.
                    maestro.Disconnect();

                    if (isReset && !TargetsNeedReboot.Contains(maestro)) TargetsNeedReboot.Add(maestro);

                    DownloadUtils.WaitGmasToConnect(maestro, null, DownloadModel, false, false, false);
                    if (!maestro.Connected)
                    {
                        DownloadModel.SetError(String.Format(Resource.LogFirmwareConnectingMaestroFailed, NetworkNames));
                    }

                }
                else
                {
                    // The Maestro did not become operational, so no network checks or reboot lists
                    // are updated.
                    DownloadModel.SetError(String.Format(Resource.LogFirmwareFailedRestartMaestro, NetworkNames, maestro.Name));
                }
            }
            // Raised once per handled finish callback, whatever the result.
            RaiseDowloadFoeFinishEvent();
        }

        #endregion

        private void RaiseDowloadFoeFinishEvent()
        {
            // Copying to a local avoids a null call if the last handler unsubscribes between the
            // check and the call.
            var handler = DowloadFoeFinishEvent;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Per-network outcome; both flags start false, and HasError and Succeeded are set
        /// separately during the download and the polling.
        /// </summary>
        private class NetworksStatusModel
        {
            public GMASNetworkTargetModel NetworkTarget { get; set; }
            public bool Succeeded { get; set; }
            public bool HasError { get; set; }
        }
    }
}
