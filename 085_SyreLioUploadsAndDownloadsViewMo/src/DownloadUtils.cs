/*
 * Helpers for the upload and download workflows that reset, reconnect and check Maestro and drive
 * targets, and turn device states into user text. WaitGmasToConnect disconnects a Maestro and
 * polls until it reconnects and, unless told otherwise, passes CheckOperationalMode. It then
 * reconnects the Maestro on the UI dispatcher through ConnectToGMASAndCheckError, which may report
 * a fatal error or start the EtherCAT configurator. Progress goes either to an UpDownloadModelBase
 * status or to a DownloadPageModel log, whose EndlessLoopIncrement is called during waits. Several
 * methods block the calling thread by sleeping or polling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using SyreLio.Communication.GMAS;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model.WorkspaceTree;
using Common.Logging;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using Application = System.Windows.Application;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    public static class DownloadUtils
    {
        /// <summary>
        /// Looks up a localized name under a key built from a device prefix, the enum type name and
        /// the value. For example, a Gmas device and the value Done of an enum type Stage give the
        /// key GmasStage_Done; any other device type uses the Drive prefix. A missing or blank
        /// resource falls back to the plain enum name.
        /// </summary>
        public static string EnumToString(DeviceType type, Object enumValue)
        {
            string typeStr = (type == DeviceType.Gmas) ? "Gmas" : "Drive";
            string key = string.Format("{0}{1}_{2}", typeStr, enumValue.GetType().Name, enumValue.ToString());
            ResourceManager resource = Resource.ResourceManager;
            if (resource != null)
            {
                string report = resource.GetString(key);

                if (string.IsNullOrWhiteSpace(report))
                {
                    return enumValue.ToString();
                }

                return report;
            }

            return enumValue.ToString();
        }

        private static ILog log = LogManager.GetLogger(typeof(DownloadUtils));

        /// <summary>
        /// Returns true once the Maestro has come back after a reset and been reconnected, or false
        /// after about 120 seconds without success; gmas must not be null. When both models are
        /// given, only gmasDownloadModel receives the resetting note, while wfdDownloadModel still
        /// gets loop increments and the timeout text. showComments only affects the wfd resetting
        /// line.
        /// </summary>
        public static bool WaitGmasToConnect(TargetModel gmas, UpDownloadModelBase gmasDownloadModel = null, DownloadPageModel wfdDownloadModel = null, bool checkErrors = true, bool waitOpMode = true, bool showComments = true)
        {
            if (gmasDownloadModel != null)
            {
                ProcessStatus processStatus = gmasDownloadModel.GetProcessStatus(gmas);
                processStatus.SetNote(Resource.GmasStage_Resetting);
                processStatus.Progress = 0;
                processStatus.IsProgressIndeterminate = true;
            }
            else
            {
                if (wfdDownloadModel != null)
                {
                    if (showComments)
                    {
                        wfdDownloadModel.SetText(string.Format(Resource.LogWFD_Resetting, gmas.Name));
                    }
                }
            }
            // Each loop pass calls Connect only while Connected is false, so the session is
            // dropped here before polling starts.
            gmas.Disconnect();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            while (true)
            {
                if (wfdDownloadModel != null)
                {
                    wfdDownloadModel.EndlessLoopIncrement();
                }

                // When waitOpMode is false, a connection alone ends the wait; otherwise the
                // operational mode check must also pass, followed by a one second pause.
                if (gmas.Connected || gmas.Connect())
                {
                    if (!waitOpMode)
                    {
                        break;
                    }
                    if (CheckOperationalMode(gmas, wfdDownloadModel))
                    {
                        if (wfdDownloadModel != null)
                        {
                            wfdDownloadModel.EndlessLoopIncrement();
                        }
                        Thread.Sleep(1000);

                        if (wfdDownloadModel == null)
                        {
                            break;
                        }
                        wfdDownloadModel.EndlessLoopIncrement();
                        break;
                    }
                }

                // The timeout is tested only after a pass that did not break out, so a pass that
                // succeeds late still ends the wait with success.
                if (stopwatch.Elapsed.TotalSeconds > 120)
                {
                    stopwatch.Stop();
                    if (wfdDownloadModel != null)
                    {
                        wfdDownloadModel.SetText(string.Format(Resource.LogWFD_TimeOut, gmas.Name));
                    }
                    return false;
                }

                Thread.Sleep(100);
            }

            stopwatch.Stop();

            // The polling session is closed and the target is reconnected through the connect
            // action on the UI thread; anything found there leaves the true result unchanged.
            gmas.Disconnect();
            ConnectToGMASAndCheckError(gmas, checkErrors, gmasDownloadModel, wfdDownloadModel);

            return true;
        }

        /// <summary>
        /// For an EtherCAT Maestro, queries network info for one index and requires a zero return
        /// with master state 8. Other Maestros just wait two seconds and pass. Missing
        /// communication, a zero connection handle, any other state or an MMCException yields
        /// false, so the caller keeps polling.
        /// </summary>
        private static bool CheckOperationalMode(TargetModel gmas, DownloadPageModel wfdModel)
        {
            if (gmas.IsEthercatMaestro())
            {
                MMCComStatisticsEx networkInfoEx = new MMCComStatisticsEx();
                MMCNetwork mmcNetwork;
                if (gmas.Communication != null)
                {
                    mmcNetwork = (gmas.Communication as GMASCommunicationTCP).GetMMCNetworkInterface();
                }
                else
                {
                    return false;
                }

                IGMASCommunication gmasComm = gmas.Communication as IGMASCommunication;

                if (gmasComm == null || gmasComm.ConnectionHandle == 0)
                {
                    return false;
                }

                try
                {
                    if (wfdModel != null)
                    {
                        wfdModel.EndlessLoopIncrement();
                    }
                    ushort[] indexNumber = new ushort[1];
                    if (mmcNetwork.GetNetworkInfoEx(indexNumber, 1, ref networkInfoEx) == 0 &&
                        networkInfoEx.ucMasterState == 8)
                    {
                        log.Debug("MasterState-" + networkInfoEx.ucMasterState);
                        return true;
                    }
                    if (wfdModel != null)
                    {
                        wfdModel.EndlessLoopIncrement();
                    }
                }
                catch (MMCException me)
                {
                    log.Error(" MMCException - ", me);
                    return false;
                }
            }
            else
            {
                if (wfdModel != null)
                {
                    wfdModel.EndlessLoopIncrement();
                }

                Thread.Sleep(2000); // Gateway waiting 2 seconds
                if (wfdModel != null)
                {
                    wfdModel.EndlessLoopIncrement();
                }

                return true;
            }

            return false;
        }

        private static void ConnectToGMASAndCheckError(TargetModel maestro, bool checkErrors,
            UpDownloadModelBase maestroDownloadModel = null, DownloadPageModel wfdDownloadModel = null)
        {
            // Dispatcher.Invoke runs the whole block synchronously on the UI thread, so the caller
            // waits for the connect, any dialog and the configurator command. The return
            // statements inside only leave this lambda.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ConnectToMaestroAction connectMaestroAction =
                    (ConnectToMaestroAction)
                        ActionsRepository.Instance.GetIAction(typeof(ConnectToMaestroAction));
                connectMaestroAction.ConnectWithoutGatewaysExecuteSilenceExecute(maestro);

                if (!checkErrors)
                {
                    return;
                }

                // regIsOK stays false on firmware older than GmaslowestVersionSupportFatalError,
                // so the last-error read and its reporting are skipped for those devices.
                bool regIsOK = false;
                try
                {
                    uint status;
                    GMAS_ERROR gmasError = new GMAS_ERROR();

                    if ((maestro as MaestroTargetModel).GetComparableVersion() >= NotationConventions.GmaslowestVersionSupportFatalError)
                    {
                        (maestro.Communication as IGMASCommunication).ReadGlobalBoolParameter(
                            MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_GLOBAL_IN_UPLOADDOWNLOAD, 0, out status, ref gmasError);

                        // The MMC_GLOBAL_IN_UPLOADDOWNLOAD flag must read exactly 1 for the last
                        // error to be examined.
                        regIsOK = status == 1;
                    }

                    if (regIsOK)
                    {
                        (maestro.Communication as IGMASCommunication).ReadGlobalBoolParameter(
                            MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_GN_LAST_ERROR, 0, out status, ref gmasError);

                        // The status is unsigned, so -472 is compared in its two's-complement
                        // form; this code is reported as an EtherCAT configuration mismatch rather
                        // than going through the personality.
                        if (status == unchecked((uint)-472))
                        {
                            log.Info("Maestro -472 error detected. opening EtherCAT configurator");

                            if (maestroDownloadModel != null)
                            {
                                // Declining the warning ends the check. Accepting hides the
                                // download window and, if the class factory supplies
                                // NewEtherCATConfigCommand, runs it on a workspace node for this
                                // Maestro.
                                DialogResult dialogResult = MessagePanel.ShowWarningMessagePanel(Resource.EtherCATConfigurationMismatchTitle, Resource.EtherCATConfigurationMismatchMessage, MessageBoxButtons.YesNo);

                                if (dialogResult != DialogResult.Yes)
                                {
                                    return;
                                }

                                maestroDownloadModel.IsWindowVisible = false;

                                ICommand command = ClassFactory.Instance.GetObject("NewEtherCATConfigCommand") as ICommand;

                                if (command != null)
                                {
                                    command.Execute(new WorkspaceTreeNodeModel()
                                    {
                                        Target = maestro,
                                        Tag = false
                                    });
                                }
                            }
                            else if (wfdDownloadModel != null)
                            {
                                wfdDownloadModel.SetError(string.Format(Resource.LogWFD_EtherCATConfigurationMismatch, maestro.Name));
                            }
                        }
                        else
                        {
                            DeviceErrorMessage deviceErrorMessage;
                            // Other codes are converted through the Maestro personality, and
                            // nothing is reported if no fatal error message results. With an
                            // UpDownloadModelBase the message is shown through the error service;
                            // otherwise the DownloadPageModel log gets a line prefixed with the
                            // device name, typed as error or warning.
                            if (DeviceErrorProcessor.Instance.CreateFatalErrorFromMaestroPersonality((int)status, maestro.Version, out deviceErrorMessage))
                            {
                                if (maestroDownloadModel != null)
                                {
                                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                                }
                                else if (wfdDownloadModel != null)
                                {
                                    wfdDownloadModel.SetText(new ProgressListItemModel(string.Format("[{0}] {1}", maestro.Name, deviceErrorMessage.Details), deviceErrorMessage.IsError ? StatusDescriptionType.Error : StatusDescriptionType.Warning));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading or reporting is only logged, so the caller never
                    // sees it.
                    log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Decodes the status register sr into three flags: bit 4 for motor on, bit 12 for program
        /// running and bit 16 for recording. Returns an empty string when none is set; otherwise it
        /// returns the matching error texts joined in that order.
        /// </summary>
        public static string CheckNetworkState(GMASNetworkTargetModel network, int sr,
            out bool isMotorOn, out bool isProgramRunning,
            out bool isRecordingOn)
        {
            string msg = string.Empty;
            BitHelper32 bitHelper = new BitHelper32(sr);
            isMotorOn = bitHelper.IsBitSet(4);
            isProgramRunning = bitHelper.IsBitSet(12);
            isRecordingOn = bitHelper.IsBitSet(16);

            // When the bit is clear and a network is given, the recording state comes from the
            // single-axis gateway child named ParentGMASName.Name, for example M1.N2 for network
            // N2 under M1. Any other child type leaves the flag unchanged.
            if (!isRecordingOn && network != null)
            {
                string deviceName = string.Format("{0}.{1}", network.ParentGMASName, network.Name);
                TargetModel trgMode = MainModel.Instance.Workspace.Targets.GetMaestroGatewayChild(network.ParentGMASName,
                                                                                                  deviceName);
                if (trgMode is SingleAxisTargetModel)
                {
                    isRecordingOn = trgMode.IsInRecordingMode;
                }
            }

            if (isMotorOn || isProgramRunning || isRecordingOn)
            {
                if (isMotorOn)
                {
                    msg += Resource.ErrorMotorIsOn;
                }

                if (isProgramRunning)
                {
                    msg += Resource.ErrorProgramIsRunning;
                }

                if (isRecordingOn)
                {
                    msg += Resource.ErrorRecordingRunning;
                }

                // After trimming, a single trailing comma, if present, is removed from the
                // combined text.
                msg = msg.Trim();
                if (msg.Last() == ',')
                {
                    msg = msg.Remove(msg.Length - 1);
                }
            }

            return msg;
        }

        /// <summary>
        /// Status 0 gives the normal downloading text. Any other code gives the personality error
        /// details followed by the formatted code. errorMessage stays null for status 0 and when no
        /// personality is found. If the conversion or formatting throws, a generic failure text
        /// with the code is returned.
        /// </summary>
        public static string GetDriveNote(TargetModel maestro, short status, out DeviceErrorMessage errorMessage)
        {
            errorMessage = null;
            if (status == 0)
            {
                return Resource.DownloadingMessage;
            }

            // The personality is not used further; it only shows whether a version-specific or
            // Default personality exists before conversion is attempted.
            PersonalityBase maestroPersonality = GetMaestroPersonality(maestro.Version);
            if (maestroPersonality == null)
            {
                return string.Format(Resource.FailedErrorDetails, status);
            }

            try
            {
                DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(status, maestro.Version, out errorMessage);

                return errorMessage.Details.Trim() + string.Format(" {0}", string.Format(Resource.ErrorDetails, status));
            }
            catch (Exception)
            {
                return string.Format(Resource.FailedErrorDetails, status);
            }
        }

        /// <summary>
        /// Falls back to the personality registered as Default when none matches the version; the
        /// result may still be null.
        /// </summary>
        private static PersonalityBase GetMaestroPersonality(string maestroVersion)
        {
            PersonalityBase maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, maestroVersion);
            if (maestroPersonality == null)
            {
                maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, "Default");
            }

            return maestroPersonality;
        }

        /// <summary>
        /// Polls the operation mode up to 45 times and returns true when it reads 0. A read error,
        /// or running out of attempts, ends the wait with false, and secondsRemainingTimeout stays
        /// -1 then. A null target or one without GMAS communication returns false at once.
        /// </summary>
        public static bool WaitMaestroToBeOperational(TargetModel maestroTrg, out int secondsRemainingTimeout, DownloadPageModel wfdDownloadModel = null)
        {
            secondsRemainingTimeout = -1;
            Stopwatch wStopwatch = new Stopwatch();
            wStopwatch.Start();

            if ((maestroTrg == null) || !(maestroTrg.Communication is IGMASCommunication))
            {
                wStopwatch.Stop();
                return false;
            }

            IGMASCommunication mComm = maestroTrg.Communication as IGMASCommunication;
            GMAS_ERROR gmasError = new GMAS_ERROR();

            const int timeoutRepeats = 45;

            for (int i = 0; i < timeoutRepeats; i++)
            {
                // The sleep comes before each read, so even a device already in mode 0 takes at
                // least one second.
                Thread.Sleep(1000);
                if (wfdDownloadModel != null)
                {
                    wfdDownloadModel.EndlessLoopIncrement();
                }
                int operationMode;
                mComm.GetGMASOperationMode(out operationMode, ref gmasError);
                if (gmasError.errorID != 0)
                {
                    log.Error("Error getting Maestro operational mode. error= " + gmasError.errorID);
                    wStopwatch.Stop();
                    return false;
                }

                if ((gmasError.errorID == 0) && (operationMode == 0))
                {
                    wStopwatch.Stop();
                    // Elapsed.Seconds is the seconds component of the elapsed time. For example,
                    // after 12 seconds the result is 80 - 12 = 68, and it never drops below 1.
                    secondsRemainingTimeout = 80 - wStopwatch.Elapsed.Seconds;
                    if (secondsRemainingTimeout < 1)
                    {
                        secondsRemainingTimeout = 1;
                    }
                    return true;
                }
            }

            wStopwatch.Stop();
            log.Error("Timeout waiting Maestro operational mode");
            return false;
        }

        /// <summary>
        /// Shows an OK/Cancel message for the named stage, then blocks the calling thread, polling
        /// every 50 ms with no timeout, until the message's IsClose becomes true. Returns false
        /// when the closed message has IsError set, otherwise true.
        /// </summary>
        public static bool WFD_ContinueProcessAfterStageErrors(DownloadStageEnum stageName)
        {
            // The message is borrowed from the factory, and its text comes from the resource
            // WFDStage_<stage>. IsClose is reset before showing so the wait below cannot end at
            // once.
            InternalErrorMessage stageErrorMessage = InternalErrorMessageFactory.Instance.BorrowErrorMessage(MessageCategoryEnum.WorkspaceFilesDownload, false, "ContinueProccess",
                Resource.ResourceManager.GetString(string.Format("WFDStage_{0}", stageName)));
            stageErrorMessage.IsOkCancelMessage = true;
            stageErrorMessage.OkCancelMessage = Resource.ProccessOKCancelMessage;
            stageErrorMessage.IsClose = false;
            ErrorDispatchingService.Instance.ShowErrorMessage(stageErrorMessage, null, false);

            while (!stageErrorMessage.IsClose)
            {
                Thread.Sleep(50);
            }
            // IsError is captured before ReturnErrorMessage hands the object back to the factory.
            bool isError = stageErrorMessage.IsError;
            InternalErrorMessageFactory.Instance.ReturnErrorMessage(stageErrorMessage);
            if (isError)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Connects each target in turn on the UI thread: Maestros without their gateways, other
        /// targets as single-axis drives. The first target that stays disconnected or throws gets a
        /// FailureConnectDevices error and a failure line in the page log, and false is returned
        /// without trying the rest. A null or empty list returns true.
        /// </summary>
        public static bool WFD_ConnectTargets(IEnumerable<TargetModel> targetsList, string stageDesc, DownloadPageModel downloadPageModel)
        {
            if (targetsList != null)
            {
                ConnectToMaestroAction connectMaestroAction = new ConnectToMaestroAction();
                ConnectSingleAxisTargetAction connectSingleAxisAction = new ConnectSingleAxisTargetAction();

                foreach (TargetModel target in targetsList)
                {
                    try
                    {
                        if (downloadPageModel != null)
                        {
                            downloadPageModel.SetText(string.Format(Resource.LogWFD_Connecting, target.Name));
                        }
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (target.IsMaestro())
                            {
                                connectMaestroAction.ConnectWithoutGatewaysExecuteSilenceExecute(target);
                            }
                            else
                            {
                                connectSingleAxisAction.ExecuteWithoutErrorMessage(target);
                            }
                        });
                        if (!target.Connected)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceFilesDownload, true, "FailureConnectDevices", stageDesc, target.Name);
                            downloadPageModel.SetErrorWithoutFailedStage(string.Format(Resource.LogWFD_ConnectingFailed, target.Name));

                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceFilesDownload, true, "FailureConnectDevices", stageDesc, target.Name);
                        downloadPageModel.SetErrorWithoutFailedStage(string.Format(Resource.LogWFD_ConnectingFailed, target.Name));

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the gcon type with the network's hardware type after
        /// GetNetwotkTargetParamsAction has run on it. A mismatch sets isHardwareMismatch when the
        /// type is known, and cantReadHardware when it is Undefined. A match or a null target
        /// leaves both false.
        /// </summary>
        public static void CheckPALVersionMatchNetworkHardwareType(string gconType, GMASNetworkTargetModel networkTarget, out bool isHardwareMismatch, out bool cantReadHardware)
        {
            isHardwareMismatch = false;
            cantReadHardware = false;
            if (networkTarget != null)
            {
                (ActionsRepository.Instance.GetIAction(typeof(GetNetwotkTargetParamsAction))
                                 as IActionBaseExt<GMASNetworkTargetModel>).Execute(networkTarget);
                if (!DownloadUtilsModel.IsPALMatchFoe(gconType, networkTarget.HardwareType))
                {
                    if (networkTarget.HardwareType != DraleLix.Drive.EASComponents.HardwareType.Undefined)
                    {
                        isHardwareMismatch = true;
                    }
                    else
                    {
                        cantReadHardware = true;
                    }
                }
            }
        }

        /// <summary>
        /// Analyzes the PAL file for its firmware version and PAL list. If analysis fails, only
        /// isFileCorrupted is set and drivePalSettings stays null. Otherwise drivePalSettings pairs
        /// the drive type with the key of the PAL matching the drive, and isVersionMismatch reports
        /// whether the file firmware fails to match the drive's.
        /// </summary>
        public static void CheckPalVersionMatchDirectAccess(string filePath, SingleAxisTargetModel singleAxisTrg,
            out DraleLix.Drive.EASComponents.UploadsAndDownloads.PalSettings drivePalSettings,
            out bool isVersionMismatch, out bool isFileCorrupted)
        {
            drivePalSettings = null;
            isVersionMismatch = false;
            isFileCorrupted = false;

            PalListByDriveTypeModel palListByDriveType = new PalListByDriveTypeModel();

            string fileFirmwareVersion = string.Empty;
            if (DownloadUtilsModel.AnalyzeFile(filePath, ref fileFirmwareVersion, false, palListByDriveType))
            {
                drivePalSettings = new DraleLix.Drive.EASComponents.UploadsAndDownloads.PalSettings(
                    singleAxisTrg.NGDriveType, palListByDriveType.GetMatchPal(singleAxisTrg).Key);
                if (!DownloadUtilsModel.IsPALMatchDrive(fileFirmwareVersion, singleAxisTrg.FirmwareVersion))
                {
                    isVersionMismatch = true;
                }
            }
            else
            {
                isFileCorrupted = true;
            }
        }
    }
}
