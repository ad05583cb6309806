/*
 * Runs the firmware stage of a workspace download in two parts, firmware first and then PAL, each
 * taken from a FirmwareModel collection of FirmwareTarget items. For each part that has at least
 * one item or child with a file, Execute connects the disconnected targets and then calls
 * RunDownloadTasksSync, which runs a DownloadFirmwareCmd for each connected item. Those commands
 * fill three lists that this class reads after the loop. When any target needs a reboot, Maestros
 * are disconnected, a dialog lists the reboot messages, and each Maestro that needs a reset is
 * reconnected and reset by a method chosen from its version. DownloadModel.Begin is called before
 * the loop and End after it.
 */
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using System;
using System.Collections.Generic;
using System.Threading;
using SyreLio.Communication.GMAS;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Enums;
using SyreLio.UploadsAndDownloads.Model;
using System.Collections.ObjectModel;
using SyreLio.Controller.Command;
using SyreLio.Target.Model;
using System.Linq;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Workspace.Action;
using SyreLio.ErrorProcessing;
using SyreLio.ErrorMapping.ViewModel;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using SyreLio.Communication.Base;
using SyreLio.Target.Model.ErrorHandling;
using System.Windows.Forms;
using ProcessStatusEnum = SyreLio.Core.Base.Enums.ProcessStatusEnum;
using SyreLio.Controller.Action;
using System.Windows.Input;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    /// <summary>
    /// The command for the firmware stage
    /// </summary>
    public class FirmwareStageCommand : StageCommandBase
    {
        #region Members

        /// <summary>
        /// Targets that need a reboot, filled by DownloadFirmwareCmd. If this list is not empty
        /// after the loop, the reboot dialog and the Maestro handling run.
        /// </summary>
        private List<TargetModel> targetsNeedReboot;
        /// <summary>
        /// Maestros to reset after the reboot dialog. They are handled only when targetsNeedReboot
        /// is not empty.
        /// </summary>
        private List<MaestroTargetModel> maestroNeedReset;
        /// <summary>
        /// Reboot notes collected from each download and joined, one per line, into the single
        /// dialog shown at the end of the part.
        /// </summary>
        private List<string> messagesOfReboot;

        #endregion //Members

        #region ICommand Members

        /// <summary>
        /// Runs the firmware part, then the PAL part, then finishes the stage. Early returns on a
        /// failed connection, on abort or on a blocking firmware error call StageFinished but skip
        /// base.Execute. A parameter that is not a FirmwareModel goes straight to base.Execute
        /// without StageFinished.
        /// </summary>
        public override void Execute(object parameter)
        {
            // flag indicating selection of targets to copy to
            bool SelectionOccured = false;
            bool isAtLeastOneCollectionHasFiles;

            FirmwareModel FirmwareModel = parameter as FirmwareModel;
            if (FirmwareModel != null)
            {
                // FIRMWARE

                isAtLeastOneCollectionHasFiles =
                    (FirmwareModel.FirmwareCollection != null) &&
                    (FirmwareModel.FirmwareCollection.Children != null) &&
                    (FirmwareModel.FirmwareCollection.Children.Any(x => x.HasFile() || (x.Children != null && x.Children.Any(child => child.HasFile()))));

                // A part counts as selected when an item has a file or any of its children does.
                // For example, an item with no file of its own but one child with a file
                // qualifies.
                if (isAtLeastOneCollectionHasFiles)
                {
                    SelectionOccured = true;
                    DownloadModel.SetImportant(Resource.LogFirmwareHeader);

                    // Only disconnected targets that carry files are connected. A false result
                    // ends the whole stage before any download starts.
                    bool connect = ConnectTargetsOfCollect(FirmwareModel.FirmwareCollection.Children, Properties.Resource.FirmwareStage);
                    if (!connect)
                    {
                        StageFinished();
                        return;
                    }

                    RunDownloadTasksSync(FirmwareModel.FirmwareCollection.Children);
                }

                // Checks for abort between the two parts, so the PAL part never starts once the
                // download is closing.
                if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                {
                    StageFinished();
                    return;
                }

                // PAL

                isAtLeastOneCollectionHasFiles =
                    (FirmwareModel.PALCollection != null) &&
                    (FirmwareModel.PALCollection.Children != null) &&
                    (FirmwareModel.PALCollection.Children.Any(x => x.HasFile() || (x.Children != null && x.Children.Any(child => child.HasFile()))));

                if (isAtLeastOneCollectionHasFiles)
                {
                    SelectionOccured = true;
                    ExtendedStageModelDownload extendedStageParam = DownloadModel.CurrentStage as ExtendedStageModelDownload;
                    // An error left by the firmware part stops the stage before PAL unless
                    // WFD_ContinueProcessAfterStageErrors allows continuing after Firmware-stage
                    // errors. When it stops, the extended stage is marked ProcessFailed.
                    if (DownloadModel.CurrentStage.Error && !DownloadUtils.WFD_ContinueProcessAfterStageErrors(DownloadStageEnum.Firmware))
                    {
                        if(extendedStageParam != null)
                        {
                            extendedStageParam.ProcessFailed = true;
                        }
                        StageFinished();
                        return;
                    }
                    if (extendedStageParam != null)
                    {
                        // Clears the part-level error flag so the PAL part starts with its own
                        // error state.
                        extendedStageParam.CurrentPartError = false;
                    }

                    DownloadModel.SetImportant(Resource.LogPAL_Header);

                    bool connect = ConnectTargetsOfCollect(FirmwareModel.PALCollection.Children, Resource.PAL_Stage);
                    if(!connect)
                    {
                        StageFinished();
                        return;
                    }

                    // Passing true selects the PAL stage name in the reboot dialog and is handed
                    // on to each DownloadFirmwareCmd as IsPAL.
                    RunDownloadTasksSync(FirmwareModel.PALCollection.Children, true);
                }

                // Reached with no selection when neither collection had any item, or child of an
                // item, with a file.
                if (!SelectionOccured)
                {
                    DownloadModel.SetImportant(Resource.StageDoneNoTargetsMessageLog);
                }
                
                StageFinished();
            }

            base.Execute(parameter);
        }

        /// <summary>
        /// Downloads each item of the collection in order, then handles reboots and Maestro resets.
        /// Returns true unless an exception reached either catch or the download was closing. The
        /// three shared lists are recreated on every call, so entries from the firmware part do not
        /// carry into the PAL part.
        /// </summary>
        public bool RunDownloadTasksSync(ObservableCollection<FirmwareTarget> firmwareCollect, bool isPAL = false)
        {
            bool stepLoopRetValue = true;

            // reboot targets after firmware download
            targetsNeedReboot = new List<TargetModel>();
            maestroNeedReset = new List<MaestroTargetModel>();

            // we need to show this to the user only at the end of all uploads
            messagesOfReboot = new List<string>();

            try
            {
                DownloadModel.Begin();
                foreach (var data in firmwareCollect)
                {
                    // Abort is checked before each item, so a closing download stops between items
                    // rather than in the middle of one.
                    if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                        return false;
                    // ignore steps with no files and no children that have files
                    if (!data.HasFile() && (data.Children == null || data.Children.Any(x=>x.HasFile()) == false))
                    {
                        continue;
                    }
                    // ignore steps with no target
                    if (data.FirmwareTargetModel != null)
                    {
                        // An item whose target has lost its connection is logged as an error and
                        // skipped, and the loop goes on with the remaining items.
                        if (!data.FirmwareTargetModel.Connected)
                        {
                            DownloadModel.SetError(string.Format(Resource.LogFirmwareConnectionLost, data.FirmwareTargetName));
                        }
                        else
                        {
                            try
                            {
                                // The three lists are passed by reference, so anything the command
                                // adds to them is visible here after the loop.
                                DownloadFirmwareCmd downloadfirmware = new DownloadFirmwareCmd()
                                    {
                                        DownloadModel = DownloadModel,
                                        IsPAL = isPAL,
                                        TargetsNeedReboot = targetsNeedReboot,
                                        MaestroNeedReset = maestroNeedReset,
                                        MessagesOfReboot = messagesOfReboot,
                                    };
                                downloadfirmware.Execute(data);
                            }
                            catch (Exception exp)
                            {
                                // A failure on one item is logged with its target name and the
                                // exception message, and the loop continues with the next item.
                                DownloadModel.SetError(string.Format(Resource.LogFirmwareErrorDownloadFailed, data.FirmwareTargetName, exp.Message));
                            }
                        }

                    }

                }

                #region Error Packaging
                try
                {
                    // Error packing - close
                    if (targetsNeedReboot.Count > 0)
                    {
                        // Maestros among the rebooting targets are disconnected before the reboot
                        // dialog is shown.
                        var maestros = targetsNeedReboot.Where(target => target.IsMaestro());

                        if (maestros != null)
                        {
                            // disconnect maestro
                            foreach (var m in maestros)
                            {
                                if (m.Connected)
                                {
                                    m.Disconnect();
                                }
                            }
                        }

                        // failure of showing dialog will cause not being able to continue
                        MessagePanel.ShowInfoMessagePanel(Resource.WFDTitle, string.Format(Resource.FirmwareRebootMessage,
                            isPAL ? Resource.PAL_Stage : Resource.FirmwareStage, Environment.NewLine,
                            string.Join(Environment.NewLine, messagesOfReboot.Select(x => x)), Environment.NewLine), new DialogButtonModel(Resource.ContinueMessage, DialogResult.OK, true, true, false));

                        // Logged after the info dialog call returns. The dialog text contains the
                        // stage name and the collected reboot messages, one per line.
                        DownloadModel.SetText(Resource.LogFirmwareRebootCompleted);

                        // Reset Maestro
                        // (to be applied only if maestro completed reboot successfully after error packaging download)

                        // for Maestros, we get the target communication and send reset

                        bool isLowerVersionExist = false;
                        // Both flags are cleared for each Maestro, so each one gets only the
                        // reset that matches its own version.
                        bool isNewVersionExists = false;
                        // Each Maestro first waits in DownloadUtils.WaitGmasToConnect. A Maestro
                        // that is still disconnected afterwards is logged as an error and gets no
                        // reset.
                        foreach (var maestro in maestroNeedReset)
                        {
                            isLowerVersionExist = false;
                            isNewVersionExists = false;
                            DownloadUtils.WaitGmasToConnect(maestro, wfdDownloadModel: DownloadModel);

                            if (!maestro.Connected)
                            {
                                DownloadModel.SetError(string.Format(Resource.LogFirmwareConnectingMaestroFailed, maestro));
                            }
                            else
                            {
                                // Versions at or above GmasNewConfigFileFormatVersion get the
                                // critical-error reset action, and lower versions get a
                                // ResetControl command over their GMAS connection. Each connected
                                // Maestro therefore takes exactly one of the two branches below.
                                if (maestro.GetComparableVersion() >= NotationConventions.GmasNewConfigFileFormatVersion)
                                {
                                    isNewVersionExists = true;
                                }
                                else
                                {
                                    isLowerVersionExist = true;
                                }

                                if (isLowerVersionExist)
                                {
                                    DownloadModel.EndlessLoopIncrement();
                                    DownloadModel.SetText(string.Format(Resource.LogFirmwareResettingMaestro, maestro));
                                    IGMASCommunication gmasCommunication = maestro.Communication as IGMASCommunication;
                                    GMAS_ERROR newError = new GMAS_ERROR();
                                    // The GMAS call fills newError when it fails. Any exception
                                    // thrown anywhere in this block is handled by the catch below.
                                    COMMAND_RESULT resetSuccess = gmasCommunication.ResetControl(gmasCommunication.ConnectionHandle, ref newError);

                                    DownloadModel.EndlessLoopIncrement();
                                    if (resetSuccess != COMMAND_RESULT.COMMAND_OK)
                                    {
                                        DeviceErrorMessage deviceErrorMessage = new DeviceErrorMessage();
                                        // Maps the GMAS error id to a device error message for
                                        // this Maestro's version, then logs the message details
                                        // together with the raw id.
                                        DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(newError.errorID, maestro.Version, out deviceErrorMessage);
                                        DownloadModel.SetError(string.Format(Resource.LogFirmwareResettingMaestroFailed,maestro,deviceErrorMessage.Details, newError.errorID));
                                    }
                                    else
                                    {
                                        // Making sure we start to send commands only when GMAS is connected
                                        DownloadUtils.WaitGmasToConnect(maestro, wfdDownloadModel: DownloadModel, waitOpMode: true);
                                    }
                                }
                                // Resetting the critical error of the maestro after reset
                                if (isNewVersionExists)
                                {
                                    DownloadModel.EndlessLoopIncrement();
                                    DownloadModel.SetText(string.Format(Resource.LogFirmwareResettingMaestroErrors, maestro));
                                    ResetMaestroCriticalErrorAction resetAction = new ResetMaestroCriticalErrorAction();
                                    // The action's own error display is turned off, and its
                                    // ErrorMessage is written to the download log instead.
                                    resetAction.ShowErrorMessage = false;
                                    resetAction.Execute(maestro);

                                    DownloadModel.EndlessLoopIncrement();
                                    if (!string.IsNullOrEmpty(resetAction.ErrorMessage))
                                    {
                                        DownloadModel.SetError(string.Format("[{0}] {1}", maestro, resetAction.ErrorMessage));
                                    }
                                    else
                                    {
                                        // Wait for Maestro disconnection
                                        DownloadModel.EndlessLoopIncrement();
                                        // Blocks the calling thread for one second, and only after
                                        // a reset action that reported no error.
                                        Thread.Sleep(1000);
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception exp)
                {
                    // After this handler runs, control still falls through to the Closing check
                    // and the End call below.
                    stepLoopRetValue = false;
                    DownloadModel.SetError(exp.Message);
                    DownloadModel.End();
                }

                // A closing download returns false here, without reaching the End call that
                // follows.
                if (DownloadModel.DownloadStatus == ProcessStatusEnum.Closing)
                    return false;

                DownloadModel.End();
                #endregion //Error Packaging
            }
            catch (Exception)
            {
                stepLoopRetValue = false;
                DownloadModel.End();
            }

            return stepLoopRetValue;

        }

        /// <summary>
        /// Connect the disconnected targets of the collection that have files to download
        /// </summary>
        /// <param name="collect">targets to connect</param>
        /// <param name="collectCategory">collection name for logging</param>
        /// <returns>false if connecting the targets failed</returns>
        private bool ConnectTargetsOfCollect(ObservableCollection<FirmwareTarget> collect, string collectCategory)
        {

            // A null collection counts as success, as does a collection with no disconnected
            // targets that have files.
            if (collect != null)
            {
                // Picks the target models of items that have a file, or a child with a file, and
                // whose target is not yet connected. Items without a target model are left out.
                IEnumerable<TargetModel> targets =
                        collect
                            .Where(x => (x.FirmwareTargetModel != null)
                                 && (!x.FirmwareTargetModel.Connected)
                                 && (x.HasFile() || (x.Children != null && x.Children.Any(nw => nw.HasFile()))))
                            .Select(y => y.FirmwareTargetModel);

                if (targets != null && targets.Count() > 0 &&
                        !ConnectTargets(targets, collectCategory))
                {
                                return false;
                }
            }
           

            return true;
        }

        #endregion //ICommnad Members 

    }
}
