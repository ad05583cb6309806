/*
 * Handles leaving the EtherCAT configuration tool: it asks the user and checks the bus before
 * exit, stops the master configuration, reconnects the target, and switches the activity to
 * another toolset. Execute stores the tool model in a field, which the private checks then read.
 * ReturnToSystemConfiguration decides whether exit may go ahead; it uses ContinueQuestion,
 * ValidBoot, ValidAllInOPMode and ValidMandatory, and on success it turns polling and background
 * reading off. The finally block turns them back on once the EtherCAT configuration toolset is no
 * longer current, then empties and refreshes the workspace tree.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using System.Collections.Generic;
using Common.Logging;

//Dynamic Dialog
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.DynamicDialog;

//EAS
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Activity.Model;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.Base;
using SyreLio.Workspace.ViewModel;
using SyreLio.Activity.Action.Toolset;

//Communication
using SyreLio.Core.Model;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.UI.Tree;

//EtherCAT
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCAT.Slave_XML;

using SyreLio.Target.Model.TargetDevices;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Activity.Action;

using SyreLio.Workspace.Action;
using SyreLio.EtherCATConfig.Model;
using SyreLio.ErrorProcessing;

/// <summary>
///Command/ExitEtherCATConfigCommand.cs
/// </summary>

namespace SyreLio.EtherCATConfig.Command
{
    public class ExitEtherCATConfigCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExitEtherCATConfigCommand));

        /// <summary>
        /// Set from the parameter at the start of each Execute; ReturnToSystemConfiguration and its
        /// helpers read it and assume it is non-null.
        /// </summary>
        EtherCATConfigToolModel _etherCATToolModel;
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Reference time for every TimeHelper.LogDuration call below, so each logged duration
            // is measured from the start of Execute, not from the previous step.
            DateTime start = DateTime.Now;

            try
            {
                Log.Info("Execute on ExitEtherCATConfigCommand");

                _etherCATToolModel = parameter as EtherCATConfigToolModel;
                if (_etherCATToolModel == null)
                {
                    Log.Error("ExitEtherCATConfigCommand error: etherCATToolModel == null");
                    return;
                }

                // A false result means the user cancelled or a check failed, so nothing is
                // stopped; the finally block still runs.
                if (!ReturnToSystemConfiguration())
                    return;

                // Init commands are cleared and ExitConfig is set before the master configuration
                // is stopped, so the stop command sees the model in its exiting state.
                _etherCATToolModel.ConfigMain.ClearInitCmds();
                _etherCATToolModel.ExitConfig = true;

                ICommand stopMasterConfigCommand = CommandRepository.Instance.GetCommand(typeof(StopMasterConfigCommand));
                stopMasterConfigCommand.Execute(_etherCATToolModel);

                // If the current activity is not an ActivityModel, the method returns here without
                // reconnecting or changing toolset, but the finally block still refreshes the
                // tree.
                ActivityModel activityModel = MainModel.Instance.CurrentActivity as ActivityModel;
                if (activityModel == null)
                    return;


                IToolsetModel toolset = null;
                TimeHelper.LogDuration(Log, "ExitEtherCATConfigCommand 2", start);
                ConnectMaestroAfterConfigAction connectRemoteAction = (ConnectMaestroAfterConfigAction)ActionsRepository.Instance.GetIAction(typeof(ConnectMaestroAfterConfigAction));
                connectRemoteAction.Execute(_etherCATToolModel.GMASTarget);
                TimeHelper.LogDuration(Log, "ExitEtherCATConfigCommand 3", start);

                // Picks the first toolset whose name differs from the current one; if every
                // toolset has the current name, toolset stays null and null is passed to the
                // change action.
                foreach (IToolsetModel item in activityModel.GetToolsets())
                {
                    if (item.Name != activityModel.CurrentToolset.Name)
                    {
                        toolset = item;
                        break;
                    }
                }

                ChangeToolsetAction changingAction = ActionsRepository.Instance.GetIAction(typeof(ChangeToolsetAction)) as ChangeToolsetAction;
                if (changingAction != null)
                {
                    changingAction.Execute(toolset);
                    // Deactivation is flagged only when the change action was found and executed.
                    activityModel.ReadyForDeactivation = true;
                }
                TimeHelper.LogDuration(Log, "ExitEtherCATConfigCommand 10", start);
            }
            finally
            {
                // The settings are restored only after the configuration toolset has actually been
                // left, meaning the activity is no longer a SystemConfigActivityModel or its
                // toolset name has no "ethercatconfig" in it, in any letter case. On a cancelled
                // exit the toolset is unchanged, so the block is skipped and nothing is
                // re-enabled.
                if (!(MainModel.Instance.CurrentActivity is SystemConfigActivityModel) || !MainModel.Instance.CurrentActivity.CurrentToolset.Name.ToLower().Contains("ethercatconfig"))
                {
                    // Null when the parameter was not an EtherCATConfigToolModel; the restore
                    // needs the model's target and slave list.
                    if (_etherCATToolModel != null)
                    {
                        _etherCATToolModel.GMASTarget.DisablePollingThreads = false;
                        _etherCATToolModel.GMASTarget.GMASEtherCATConfigMode = false;
                        _etherCATToolModel.ConfigMain.ClearSlaveConfigList();
                        EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBusDiagnosticEnable = true;
                        EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsSRReadingThreadEnable = true;
                        EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBulkReadingThreadEnable = true;
                    }
                }

                WorkspaceModel workspace = MainModel.Instance.Workspace;
                // Only the first tree model of the now-current toolset is emptied before the
                // workspace tree is rebuilt.
                WorkspaceTreeModel treeModel = MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0] as WorkspaceTreeModel;
                if (treeModel != null)
                    treeModel.RemoveAllTreeNodes(treeModel.Root as WorkspaceTreeNodeModel);
                workspace.RefreshWorkspaceTree();
                TimeHelper.LogDuration(Log, "ExitEtherCATConfigCommand exit", start);
            }
        }

        /// <summary>
        /// Returns true when exit may continue. In offline mode every question is skipped. Online,
        /// exactly one branch applies, in this order: general error, incomplete configuration,
        /// wrong configuration, normal case. On a true result that reaches the end, the polling
        /// threads and the bus diagnostic, SR reading and bulk reading settings are switched off.
        /// The early "return true" exits after a failed ValidBoot skip that step.
        /// </summary>
        private bool ReturnToSystemConfiguration()
        {
            if (!_etherCATToolModel.OfflineMode)
            {
                // Cleared only when ContinueQuestion has already handled changed parameters, so
                // the mandatory-object check is then skipped.
                bool modify = true;//modify is true if the returned question_yes so cancel return no
                       

                if (_etherCATToolModel.GeneralError)
                {
                    DialogResult result = MessagePanel.ShowMessagePanel(Properties.Resources.EtherCAT_Configuration, Properties.Resources.TheConfiguration_process_GeneralError, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    // In this dialog, Yes cancels the exit and No lets it continue.
                    if (result == DialogResult.Yes)
                        return false;
                }
                else if (!_etherCATToolModel.FullConfiguration)
                {
                    if (!ContinueQuestion())
                        return false;
                }
                else if (_etherCATToolModel.WrongConfiguration != 0)
                {
                    // When bootloader slaves are present, ValidBoot has already shown the error,
                    // and the exit proceeds without further questions.
                    if (!ValidBoot())
                        return true;//send the user also to PreOperational

                    // Either way the user gets a Yes/No warning, and No cancels. The message
                    // depends on whether master and slaves reached state value 8 within the retry
                    // period.
                    if (ValidAllInOPMode())
                    {
                        DialogResult result = MessagePanel.ShowMessagePanel(Properties.Resources.EtherCAT_Configuration, Properties.Resources.WrongConfiguration, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.No)
                            return false;
                    }
                    else
                    {
                        DialogResult result = MessagePanel.ShowMessagePanel(Properties.Resources.EtherCAT_Configuration, Properties.Resources.SlaveFailedToOperation, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.No)
                            return false;
                    }
                }
                else
                {
                    if (!ValidBoot())
                        return true;//send the user also to PreOperational

                    // The state check runs only while the master is online. Otherwise this warning
                    // is skipped.
                    if (_etherCATToolModel.OnlineMaster && !ValidAllInOPMode())
                    {
                        DialogResult result = MessagePanel.ShowMessagePanel(Properties.Resources.EtherCAT_Configuration, Properties.Resources.SlaveFailedToOperation, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.No)
                            return false;
                    }

                    if (_etherCATToolModel.ChangedConfigurationParameter)
                    {
                        if (!ContinueQuestion())
                            return false;
                        modify = false;
                    }

                    // Runs only if no changed parameters were handled above. A slave missing its
                    // mandatory entries cancels the exit, after the error has been shown.
                    if (modify && !ValidMandatory(_etherCATToolModel))
                        return false;
                }
            }

            // Runs again for offline mode and for paths that passed the earlier checks. Its result
            // is ignored; any bootloader slaves are only reported.
            ValidBoot();
            _etherCATToolModel.GMASTarget.DisablePollingThreads = true;
            EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBusDiagnosticEnable = false;
            EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsSRReadingThreadEnable = false;
            EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBulkReadingThreadEnable = false;
            return true;
        }

        /// <summary>
        /// Download maps to DialogResult.No and Discard to DialogResult.Yes. Cancel, or a download
        /// whose command leaves StatusICommand false, returns false. Discard, or a successful
        /// download, returns true.
        /// </summary>
        private bool ContinueQuestion()
        {
            DialogResult res = MessagePanel.ShowQuestionMessagePanel
                (
                    Properties.Resources.EtherCAT_Configuration, Properties.Resources.ContinueQuestion_,
                    new DialogButtonModel(Properties.Resources.Download, DialogResult.No, true, false, true),
                    new DialogButtonModel(Properties.Resources.Discard, DialogResult.Yes, true, true, false),
                    new DialogButtonModel(Properties.Resources.Cancel, DialogResult.Cancel)
                );
            switch (res)
            {
                case DialogResult.Cancel:
                    //Cancel action
                    return false;
                case DialogResult.No:
                    // AllFocused is true only while the download command runs, and is reset right
                    // after so the flag does not persist.
                    _etherCATToolModel.AllFocused = true;
                    ICommand command = CommandRepository.Instance.GetCommand(typeof(MenuCommands.DownloadConfigFileMenuCommand));
                    command.Execute(_etherCATToolModel);
                    _etherCATToolModel.AllFocused = false;
                    if (!_etherCATToolModel.StatusICommand) return false;
                    break;
                case DialogResult.Yes:
                default:
                    break;
            }
            return true;
        }

        private bool ValidAllInOPMode()
        {
            // Tries up to 10 times with a 500 ms sleep after each failure, so a state that never
            // matches costs about 10 × 500 = 5000 ms before false is returned.
            for (int i = 0; i < 10; i++)
            {
                if (ValidAllInOPModeWt())
                    return true;

                //sleep and try again
                System.Threading.Thread.Sleep(500);
                // Processes pending window messages between attempts, since Sleep blocks the
                // calling thread.
                Application.DoEvents();
            }
            return false;
        }

        /// <summary>
        /// Single check with no retry. The master must report state value 8. After that, only
        /// slaves whose cached SlaveState is not 8 are queried live, and the first one that still
        /// reports a value other than 8 makes the result false. An empty slave list passes once the
        /// master matches.
        /// </summary>
        private bool ValidAllInOPModeWt()
        {
            //validate master
            byte masterState = 0;
            EtherCATClient.GetMasterState(_etherCATToolModel.MasterHandle, ref masterState);
            Log.Debug("Master state=" + masterState);
            if (masterState != 8)
                return false;

            //validate slave
            List<SlaveConfig> list = _etherCATToolModel.ConfigMain.SlaveConfigList;
            foreach (SlaveConfig slaveConfig in list)//if at least one is on E_Op break and retrun false
            {
                if (slaveConfig.SlaveMain.SlaveState != 8)
                {
                    // The slave is queried by its negated auto-increment address. For example, an
                    // AutoIncAddr of -3 gives position 3.
                    short position = (short)-slaveConfig.SlaveMain.AutoIncAddr;
                    // masterState is reused to receive the slave's state, so the log line and the
                    // comparison below refer to the slave.
                    EtherCATClient.GetSlaveStateByPosIndex(_etherCATToolModel.MasterHandle, 1, ref position, ref masterState);
                    Log.Debug("Slave state=" + masterState);
                    if (masterState != 8)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        ///validBoot        
        /// </summary>
        private bool ValidBoot()
        {
            // Collects the names of all matching slaves so they can be shown in one error message.
            // It returns false when any are found, and true for an empty list.
            List<SlaveConfig> list = _etherCATToolModel.ConfigMain.SlaveConfigList;
            List<string> slaveList = new List<string>();
            foreach (SlaveConfig slaveConfig in list)
            {
                // Flags a slave only when both its revision equals the bootloader enum value and
                // its vendor matches GallerexVendorID.
                if ((slaveConfig.SlaveMain.RevisionNumberReal == ((int)SilverLightDevicesEnum.Bootloader)) && (Utility.GallerexVendorID == (slaveConfig.SlaveMain.VendorID)))
                    slaveList.Add(slaveConfig.SlaveMain.SlaveName);
            }

            if (slaveList.Count!=0)
            {
                string str = String.Empty;
                // The first name gets a leading space and later ones a comma. For example, slaves
                // A and B give " A,B".
                string begin = " ";
                foreach (string slave in slaveList)
                {
                    str = str + begin + slave;
                    begin = ",";
                }
                string message = String.Format(Properties.Resources.SlaveBootMode, str);
                MessagePanel.ShowMessagePanel(Properties.Resources.EtherCAT_Configuration, message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks only slaves with a non-null device and DsType ds402. Gallerex-vendor slaves go to
        /// ValidMandatoryGallerex and all others to ValidMandatoryOtherDevice. Each helper adds the
        /// slave name when entries are missing. If any names were collected, one "MandatoryObjects"
        /// error listing them is dispatched and false is returned.
        /// </summary>
        public static bool ValidMandatory(EtherCATConfigToolModel etherCATToolModel)
        {
            List<SlaveConfig> objList = etherCATToolModel.ConfigMain.SlaveConfigList;
            List<string> notMandatoryList = new List<string>();
            foreach (SlaveConfig obj in objList)
            {
                DeviceEtherCAT device = obj.SlaveMain.Device;
                if (device != null)
                {
                    if (obj.SlaveMain.DsType == DsTypeEnum.ds402)
                    {
                        if (Utility.GallerexVendorID == obj.SlaveMain.VendorID)
                            ValidMandatoryGallerex(obj, device, notMandatoryList);
                        else
                            ValidMandatoryOtherDevice(obj, device, notMandatoryList);
                    }
                }
            }
            if (notMandatoryList.Count != 0)
            {
                string  str = string.Empty;
                // Same joining as in ValidBoot: a leading space, then commas between names.
                string begin = " ";
                foreach (string slave in notMandatoryList)
                {
                    str = str + begin + slave;
                    begin = ",";
                }

                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.CommunicationError, true, "MandatoryObjects", str);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks every PDO name in the slave's process image and looks it up in both the Tx and Rx
        /// lists of the device. Each entry with subindex 0 and index 0x6041 or 0x6064 in a Tx PDO,
        /// or 0x6040 or 0x607A in an Rx PDO, adds one to the count. Fewer than 4 hits marks the
        /// slave.
        /// </summary>
        private static void ValidMandatoryGallerex(SlaveConfig obj, DeviceEtherCAT device, List<string> notMandatoryList)
        {
            int number = 0;
            foreach (KeyValuePair<int, List<string>> pair in obj.SlaveMain.ProcessImageDictionary)
            {
                foreach (string pdoName in pair.Value)
                {
                    RxTxPdoEtherCAT txpdo = SlaveMain.GetPDO(pdoName, device, device.TxPdoList);
                    if (txpdo != null)
                    {
                        foreach (EntryEtherCAT entry in txpdo.EntryList.Values)
                        {   //24641
                            if (entry.Index == 0x6041 && entry.SubIndex == 0)
                            {
                                number++;
                            }
                            //24676
                            if (entry.Index == 0x6064 && entry.SubIndex == 0)
                            {
                                number++;
                            }
                        }
                    }
                    RxTxPdoEtherCAT Rxpdo = SlaveMain.GetPDO(pdoName, device, device.RxPdoList);
                    if (Rxpdo != null)
                    {
                        foreach (EntryEtherCAT entry in Rxpdo.EntryList.Values)
                        {  //24640
                            if (entry.Index == 0x6040 && entry.SubIndex == 0)
                            {
                                number++;
                            }
                            //24698
                            if (entry.Index == 0x607A && entry.SubIndex == 0)
                            {
                                number++;
                            }
                        }
                    }
                }
            }
            // For example, a slave whose mapped PDOs hold only 0x6041 and 0x6040 counts 2 and is
            // listed.
            if (number < 4)
            {
                notMandatoryList.Add(obj.SlaveMain.SlaveName);
            }
        }

        /// <summary>
        /// Same walk as ValidMandatoryGallerex, but it counts only index 0x6041 in Tx PDOs and
        /// 0x6040 in Rx PDOs, both at subindex 0. Fewer than 2 hits marks the slave.
        /// </summary>
        private static void ValidMandatoryOtherDevice(SlaveConfig obj, DeviceEtherCAT device, List<string> notMandatoryList)
        {
            int Entry_24641_0 = 0;
            foreach (KeyValuePair<int, List<string>> pair in obj.SlaveMain.ProcessImageDictionary)
            {
                foreach (string pdoName in pair.Value)
                {
                    RxTxPdoEtherCAT txpdo = SlaveMain.GetPDO(pdoName, device, device.TxPdoList);
                    if (txpdo != null)
                    {
                        foreach (EntryEtherCAT entry in txpdo.EntryList.Values)
                        {
                            if (entry.Index == 0x6041 && entry.SubIndex == 0)
                            {
                                Entry_24641_0++;
                            }
                        }
                    }
                    RxTxPdoEtherCAT Rxpdo = SlaveMain.GetPDO(pdoName, device, device.RxPdoList);
                    if (Rxpdo != null)
                    {
                        foreach (EntryEtherCAT entry in Rxpdo.EntryList.Values)
                        {
                            if (entry.Index == 0x6040 && entry.SubIndex == 0)
                            {
                                Entry_24641_0++;
                            }
                        }
                    }
                }
            }
            if (Entry_24641_0 < 2)
            {
                notMandatoryList.Add(obj.SlaveMain.SlaveName);
            }
        }
    }
}
