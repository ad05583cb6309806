/*
 * Prepares a Maestro target from the workspace tree for creating or editing an EtherCAT
 * configuration, then runs a wrapped command against it. CanExecute admits only online EtherCAT
 * Maestro targets. Execute refuses while the EtherCAT diagnostics tool is open and asks for
 * confirmation unless the node's Tag is false. It then starts DoWork on a background thread and
 * shows a waiting dialog. DoWork may save the workspace, stop recording, connect, upload the
 * personality, confirm enabled axes, switch the controller into EtherCAT configuration mode, set
 * network fields and disconnect. The _maestroTarget and rezDoWork fields carry state between
 * Execute and DoWork, and Command runs only when rezDoWork ends true.
 */
namespace SyreLio.Workspace.Command
{
    using Action;
    using Communication.Base;
    using Communication.GMAS;
    using Controller.Action;
    using Controller.Command;
    using Core.Base.Elements;
    using Core.Base.Strings;
    using Core.Model;
    using Core.UI;
    using Core.UI.DynamicDialog;
    using Core.UI.WPF;
    using DraleLix.Common.EASComponents.Personality;
    using DraleLix.GMAS.MMCLibDotNET;
    using ErrorProcessing;
    using GmasIEC61131Programming.Helper.Com;
    using Main.Model;
    using Model.WorkspaceTree;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Input;
    using SyreLio.Core.Controls.TargetEditor;
    using SyreLio.Settings.Model;
    using SyreLio.UploadsAndDownloads.Model;
    using SyreLio.UploadsAndDownloads.ViewModel;
    using System.Globalization;
    using Target.Model;
    using Target.Model.ErrorHandling;
    using Target.Model.TargetDevices;

    [CLSCompliant(false)]
    public class EtherCATConfigWorkspaceCommand : ICommand
    {
        public static string NewEtherCatCofigId = "NewEtherCATConfigCommand";
        public static string EditEtherCatCofigId = "EditEtherCATConfigCommand";

        /// <summary>
        /// Target being prepared; assigned by CanExecute and Execute on the calling thread and read
        /// by DoWork and CheckRecordingIsRunning on the worker thread.
        /// </summary>
        private MaestroTargetModel _maestroTarget;
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(EtherCATConfigWorkspaceCommand));
        private static readonly Common.Logging.ILog Log = Common.Logging.LogManager.GetLogger(typeof(EtherCATConfigWorkspaceCommand));

        #region ICommand Members

        /// <summary>
        /// Returns true only for a WorkspaceTreeNodeModel whose target is an EtherCAT Maestro
        /// MaestroTargetModel with non-null CommunicationInfo of a type other than Offline; as a
        /// side effect it stores that target in _maestroTarget.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            var workspaceTreeNode = parameter as WorkspaceTreeNodeModel;


            if (workspaceTreeNode == null || workspaceTreeNode.Target == null)
            {
                return false;
            }
            if (!workspaceTreeNode.Target.IsEthercatMaestro())
            {
                return false;
            }

            _maestroTarget = workspaceTreeNode.Target as MaestroTargetModel;

            if (_maestroTarget == null)
            {
                return false;
            }


            // This is a direct cast, so a non-null CommunicationInfo of another type throws
            // InvalidCastException instead of returning false.
            var commInfo = (CommunicationInfo)_maestroTarget.CommunicationInfo;

            if (commInfo == null)
            {
                return false;
            }

            if (commInfo.Type == SenderTypes.Offline)
            {
                return false;
            }
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion

        public void Execute(object parameter)
        {
            // When Command is unset, the log line ends after "Start - " and the method returns at
            // once.
            Log.Debug(" *************** Start - " + (Command != null ? Command.GetType().Name : null));

            if (Command == null)
            {
                return;
            }
            var workspaceTreeNode = parameter as WorkspaceTreeNodeModel;

            if (workspaceTreeNode == null)
            {
                return;
            }

            // Execute resolves the target again from its own parameter rather than using the value
            // CanExecute stored.
            _maestroTarget = workspaceTreeNode.Target as MaestroTargetModel;

            if (_maestroTarget == null)
            {
                return;
            }

            bool forbiddenApplication = false;
            // Any open floating tool whose ID is EtherCATDiagnosticsToolModel blocks the
            // operation; the user is told to close it and nothing else runs.
            foreach (var openedFloatingWindow in EASApplicationContext.Instance.CurrentSettingsModel.ViewSettings.OpenedFloatingTools)
            {
                if (openedFloatingWindow.ID == "EtherCATDiagnosticsToolModel")
                {
                    forbiddenApplication = true;
                    break;
                }
            }
            if (forbiddenApplication == true)
            {
                MessagePanel.ShowErrorMessagePanel(Properties.Resource.EtherCAT_Configuration, ( Properties.Resource.Close_EherCAT_Diagnostics), MessageBoxButtons.OK);
                return;
            }

            // Confirmation is asked by default; only a bool Tag overrides this, so Tag false skips
            // the question and a non-bool Tag keeps the default.
            var ForStartEditEtherCATConfigCommand = true;
            if (workspaceTreeNode.Tag is bool)
            {
                var ForStartEditEtherCATConfigCommandNullOrBool = workspaceTreeNode.Tag as bool?;
                if (ForStartEditEtherCATConfigCommandNullOrBool.HasValue)
                    ForStartEditEtherCATConfigCommand = (bool)ForStartEditEtherCATConfigCommandNullOrBool;
            }

            if (ForStartEditEtherCATConfigCommand == true)
            {
                // The wrapped command's type name picks the text: StartEditEtherCATConfigCommand
                // gets the edit question and any other name gets the new-configuration question,
                // with the target name filling {0}.
                var strMessage = Command.GetType().Name.Equals("StartEditEtherCATConfigCommand") ? Properties.Resource.Do_you_want_to_Edit__EtherCAT_Configuration__ : Properties.Resource.You_want_to_create_a__New_EtherCAT_Configuration_;


                var ret = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration,string.Format(strMessage, _maestroTarget.Name), MessageBoxButtons.YesNo);

                if (ret == DialogResult.No)
                {
                    return;
                }
            }

            // DoWork runs as a background thread, so it does not keep the process alive at exit;
            // each return inside DoWork is preceded by WaitingDialog.Stop.
            var thread = new Thread(() => this.DoWork()) {IsBackground = true, Name = "EtherCATConfigWorkspace Tread"};


            thread.Start();

            WaitingDialog.Start(Properties.Resource.Starting___);


            // rezDoWork is read after WaitingDialog.Start returns, and the wrapped command runs
            // with the target only when DoWork reached its final step.
            if (rezDoWork)
            {
                Command.Execute(_maestroTarget);
            }

        }

        /// <summary>
        /// Result of DoWork: cleared at its start and set true only at its last step.
        /// </summary>
        bool rezDoWork;

        /// <summary>
        /// Each failed check or declined question stops the waiting dialog and returns with
        /// rezDoWork still false.
        /// </summary>
        protected void DoWork()
        {
            rezDoWork = false;
            bool hasAccessRights;
            // A false result with hasAccessRights still true means an offline target, an unsaved
            // workspace or a missing Targets/<name>/Resources folder, so the workspace is saved
            // first; a false hasAccessRights aborts because the warning was already shown inside
            // the check.
            if (!ExistGMASResourcetDirectory(_maestroTarget, out hasAccessRights))
            {
                if (!hasAccessRights)
                {
                    WaitingDialog.Stop();
                    return;
                }
                var saveworkspace = ActionsRepository.Instance.GetIAction(typeof (SaveWorkspaceAction));
                saveworkspace.Execute();
            }

            // The same cast and online checks as CanExecute are repeated here on the worker
            // thread.
            var commInfo = (CommunicationInfo)_maestroTarget.CommunicationInfo;

            if (commInfo == null)
            {
                WaitingDialog.Stop();
                return;
            }

            if (commInfo.Type == SenderTypes.Offline)
            {
                WaitingDialog.Stop();
                return;
            }

            if (!CheckRecordingIsRunning())
            {
                WaitingDialog.Stop();
                return;
            }

            // EtherCATConfigChange is false for the edit command and true for every other command
            // type.
            if (Command.GetType().Name.Equals("StartEditEtherCATConfigCommand"))
            {
                _maestroTarget.EtherCATConfigChange = false;
            }
            else
            {
                _maestroTarget.EtherCATConfigChange = true;
            }

            _maestroTarget.Connect();
            Application.DoEvents();
            if (!_maestroTarget.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "Cannot_Create_Edit");
                Log.Error(string.Format("{0}: GMAS Connected error", _maestroTarget));
                WaitingDialog.Stop();
                return;
            }
            // The personality repository is queried right after this upload action has run.
            var action = (IActionBaseExt<MaestroTargetModel>)ActionsRepository.GetInstance().GetIAction(typeof(UploadMaestroPersonalityAction));
            action.Execute(_maestroTarget);

            // If the legacy EtherCAT master personality for the target version is not found at
            // once, the code waits 20 × 100 ms (about 2 s) and looks up once more before reporting
            // the file as corrupted.
            var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.MasterEthercatLegacy, _maestroTarget.Version);
            if (personality == null)
            {
                for (int j = 0; j < 20; j++)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                


                personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.MasterEthercatLegacy, _maestroTarget.Version);
                if (personality == null)
                {
                    Log.Error(Properties.Resource.G_MAS_Personality_file_is_corrupted__Please_fixed_and_try_again_);
                    MessagePanel.ShowMessagePanel(Properties.Resource.EtherCAT_Configuration, Properties.Resource.G_MAS_Personality_file_is_corrupted__Please_fixed_and_try_again_, MessageBoxButtons.OK,MessageBoxIcon.Information);
                    WaitingDialog.Stop();
                    return;
                }
            }

            // The connection is checked again after the upload and the wait above.
            if (!_maestroTarget.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "Cannot_Create_Edit");
                Log.Error(string.Format("{0}: GMAS Connected error", _maestroTarget));
                WaitingDialog.Stop();
                return;
            }
            // gmasError is passed by ref into each GMAS call, and its errorID is read after an
            // OBJECT_RETURNED_ERROR result.
            var gmasError = new GMAS_ERROR();
            var gmasCommunication = _maestroTarget.Communication as IGMASCommunication;

            if (gmasCommunication == null)
            {
                Log.Error("gmasCommunication is NULL");
                WaitingDialog.Stop();
                return;
            }

            int iOperationMode;

            // Any result other than COMMAND_OK aborts; the target fetch and servo checks run only
            // when the reported mode is 1, and any other mode value skips them.
            var Res = gmasCommunication.GetGMASOperationMode(out iOperationMode, ref gmasError);
            if (Res == COMMAND_RESULT.COMMAND_OK)
            {
                if (iOperationMode == 1)
                {
                    var fetchTargetAction = ActionsRepository.Instance.GetIAction(typeof(FetchMaestroTargetsAction)) as IActionBaseExt<MaestroTargetModel>;
                    fetchTargetAction.Execute(_maestroTarget);
                    List<string> listOfTargetsWithServoOnSDO;
                    var targesServo =
                        GMASStateVerification.GetAllTargesServoEnabledViaSDO(_maestroTarget, out listOfTargetsWithServoOnSDO);
                    // Axes flagged as enabled via SDO are checked before the plain enabled list,
                    // and continuing needs a Yes answer. The count picks singular or plural text,
                    // and names join into {0}, e.g. A1 and A2 become "A1, A2".
                    if (listOfTargetsWithServoOnSDO.Count > 0)
                    {
                        var message = listOfTargetsWithServoOnSDO.Count == 1 ? Properties.Resource.The_motor_of_axis__0__may_be_enabled__ : Properties.Resource.The_motor_of_axes__0__may_be_enabled__;
                        message += Properties.Resource.If_you_continue_the_operation_all_axes_will_be_disabled__Do_you_wish_to_continue_;

                        var ret = MessagePanel.ShowQuestionMessagePanel(
                            Properties.Resource.EtherCAT_Configuration,
                            string.Format(message,
                                          string.Join(", ", listOfTargetsWithServoOnSDO)),
                            MessageBoxButtons.YesNo);

                        if (ret != DialogResult.Yes)
                        {
                            WaitingDialog.Stop();
                            return;
                        }
                    }
                    else if (targesServo.Count > 0)
                    {
                        var message = targesServo.Count == 1 ? Properties.Resource.The_motor_of_axis__0__enabled__ : Properties.Resource.The_motor_of_axes__0__enabled__;
                        message += Properties.Resource.If_you_continue_the_operation_all_axes_will_be_disabled__Do_you_wish_to_continue_;

                        var ret = MessagePanel.ShowQuestionMessagePanel(
                            Properties.Resource.EtherCAT_Configuration,
                            string.Format(message,
                                          string.Join(", ", targesServo)),
                            MessageBoxButtons.YesNo);

                        if (ret != DialogResult.Yes)
                        {
                            WaitingDialog.Stop();
                            return;
                        }
                    }

                }
            }
            else
            {
                Log.Warn("Failed on command GetGMASOperationMode");
                WaitingDialog.Stop();
                return;
            }

            // Only a command whose type name is StartNewEtherCATConfigCommand verifies the
            // hardware; the target must still be connected afterwards, and Communication is reread
            // so later calls use its current object.
            if (Command.GetType().Name.Equals("StartNewEtherCATConfigCommand"))
            {
                var verifiedVerifyThatMaestroHardwareIsEthercatCommand =
                CommandRepository.Instance.GetCommand("VerifyThatMaestroHardwareIsEthercatCommand");
                if (verifiedVerifyThatMaestroHardwareIsEthercatCommand != null)
                {
                    verifiedVerifyThatMaestroHardwareIsEthercatCommand.Execute(_maestroTarget);
                }
                else
                {
                    Log.Fatal("Command VerifyThatMaestroHardwareIsEthercatCommand not found");
                }

                if (_maestroTarget.Connected == false)
                {
                    Log.Warn("Failed on command VerifyThatMaestroHardwareIsEthercatCommand");
                    WaitingDialog.Stop();
                    return;
                }

                gmasCommunication = _maestroTarget.Communication as IGMASCommunication;
            }

            // EtherCAT gateway targets under this Maestro's name are collected and disconnected
            // before runtime is stopped and configuration mode is requested.
            var targets = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroGatewayEthercatTargets(_maestroTarget.Name,ref targets);

            foreach (var target in targets)
            {
                target.Disconnect();
            }

            // If the runtime status check or stop does not succeed, the operation is abandoned.
            if (!MaestroHelper.CheckStatusAndStopRuntime(_maestroTarget))
            {
                WaitingDialog.Stop();
                return;
            }
            
            // Outcomes: error -113 is logged as already being in the desired mode and work
            // continues; error -33 offers to force motors off, waits 100 ms and retries once;
            // other returned errors are mapped through the Maestro personality and shown;
            // LIBRARY_ERROR aborts; any other result continues.
            Res = gmasCommunication.EnableEthercatConfigMode(ref gmasError);
            if (Res == COMMAND_RESULT.OBJECT_RETURNED_ERROR && gmasError.errorID == -113)
            {
                Log.Error(String.Format("{0}: Already in desired mode ", _maestroTarget));

            }
            else if (Res == COMMAND_RESULT.OBJECT_RETURNED_ERROR)
            {
                if (gmasError.errorID == -33)
                {
                    var result = GMASStateVerification.TryToForceAllMotorOff(_maestroTarget,Communication.Base.Properties.Resources.Execute_Execute_Cannot_Change_to_Configuration_Mode);
                    if (result == DialogResult.No)
                    {
                        WaitingDialog.Stop();
                        return;
                    }
                    
                    Thread.Sleep(100);
                        
                    // A fresh GMAS_ERROR keeps the first attempt's errorID from being read after
                    // the retry.
                    gmasError = new GMAS_ERROR();
                    Res = gmasCommunication.EnableEthercatConfigMode(ref gmasError);

                    if (Res == COMMAND_RESULT.OBJECT_RETURNED_ERROR)
                    {
                        // A second -33 aborts with a message that appends the enabled-axes text
                        // from GetAllMotorOn.
                        if (gmasError.errorID == -33)
                        {
                            var strAxisEnabled = GMASStateVerification.GetAllMotorOn(_maestroTarget);
                            if (!strAxisEnabled.Equals(string.Empty))
                            {

                                MessagePanel.ShowErrorMessagePanel(Communication.Base.Properties.Resources.Execute_Execute_Cannot_Change_to_Configuration_Mode,
                                     Properties.Resource.Some_of_the_motors_are_enabled__  + strAxisEnabled, MessageBoxButtons.OK);
                                WaitingDialog.Stop();
                                return;
                            }
                            MessagePanel.ShowErrorMessagePanel(Communication.Base.Properties.Resources.Execute_Execute_Cannot_Change_to_Configuration_Mode,
                                 Properties.Resource.Some_of_the_motors_are_enabled__ + strAxisEnabled, MessageBoxButtons.OK);
                            WaitingDialog.Stop();
                            return;
                        }
                        // Any other retry error is shown only if the personality yields a message
                        // for that errorID; either way the operation aborts.
                        DeviceErrorMessage deviceErrorMessage;
                        if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(gmasError.errorID,_maestroTarget.Version, out deviceErrorMessage))
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                        }
                        
                        WaitingDialog.Stop();
                        return;
                    }
                }
                else
                {
                    DeviceErrorMessage deviceErrorMessage;
                    if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(gmasError.errorID, _maestroTarget.Version, out deviceErrorMessage))
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                    }
                    
                    WaitingDialog.Stop();
                    return;
                }
            }
            else if (Res == COMMAND_RESULT.LIBRARY_ERROR)
            {
                Log.Error(String.Format("{0}: EnableEthercatConfigMode returns NOT_PROCEED", _maestroTarget));
                WaitingDialog.Stop();
                return;
            }

            // Polling on the target and the global bus diagnostic, SR reading and bulk reading
            // settings are switched off before the network fields are set.
            this.DisableAllPollingThreads(_maestroTarget, true);
            var IpPC = commInfo.IpInfo.Address.ToString().Split('.');
            if (IpPC.Length == 4)
            {
                var lastOctet = 0;
                StringHelper.TryParseInt32(IpPC[3],out  lastOctet);
                IpPC[3] = (lastOctet + 1).ToString(CultureInfo.InvariantCulture);
                _maestroTarget.StartIPAddress = string.Join(".", IpPC);
            }
            // The host address becomes the default gateway, and the subnet mask is taken from the
            // local adapter whose first IP equals that address.
            _maestroTarget.DefaultGateway = commInfo.IpInfo.HostAddress.ToString();
            _maestroTarget.SubnetMask = GetSubnetMask(_maestroTarget.DefaultGateway);
            Application.DoEvents();

            // The configuration-mode flag is set before the target is disconnected and
            // ClearGallerexPI is called; only after these steps is rezDoWork set true.
            _maestroTarget.GMASEtherCATConfigMode = true;
            _maestroTarget.Disconnect();
            _maestroTarget.ClearGallerexPI();

            rezDoWork = true;
            WaitingDialog.Stop();
        }

        /// <summary>
        /// Check if recording is running and stop as necessary
        /// </summary>
        private bool CheckRecordingIsRunning()
        {
            
            // Returns true when no recording is active, or when the user agreed and recording
            // ended within 20 polls of 250 ms (about 5 s); returns false if the user declines or
            // recording is still active, in which case a warning is shown first.
            if (_maestroTarget.IsInRecordingMode)
            {
                var res = MessagePanel.ShowMessagePanel(Properties.Resource.CheckRecordingIsRunningWarningTitle, Properties.Resource.CheckRecordingIsRunningWarningMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (res == DialogResult.Yes)
                {
                    // The false-then-true sequence ensures the flag is written as true even when
                    // it was already set.
                    if (_maestroTarget.StopRecordingFlag)
                    {
                        _maestroTarget.StopRecordingFlag = false;//Clears all recording flags
                    }
                    _maestroTarget.StopRecordingFlag = true;// Force reset of flags
                    for (int i = 0; i < 20; i++)
                    {
                        Thread.Sleep(250);
                        Log.Debug("Step wait until TargetModel.IsInRecordingMode is False i=" + i);
                        if (!_maestroTarget.IsInRecordingMode)
                        {
                            break;
                        }
                    }
                    if (_maestroTarget.IsInRecordingMode)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "Cannot_Stop_Recording", _maestroTarget.Name); return false;
                    }
                    return true;
                }
                return false;
            }
            return true;
        }

        #region Properties

        /// <summary>
        /// Wrapped command whose type name selects edit or new behaviour and which Execute runs
        /// once DoWork succeeds; Execute does nothing when it is unset.
        /// </summary>
        public ICommand Command { get; set; }
        #endregion Properties


        #region Methods

        protected static string GetSubnetMask(string defaultGateway)
        {
            var retVal = @"255.255.255.0";

            // The buffer starts at one structure's size; on status 111 it is grown to the size now
            // held in bufferSize and the call is repeated once.
            long bufferSize = Marshal.SizeOf(typeof(IPHostTypeEditor.IP_ADAPTER_INFO));
            IntPtr pAdapterINFO = Marshal.AllocHGlobal(new IntPtr(bufferSize));
            int status = IPHostTypeEditor.GetAdaptersInfo(pAdapterINFO, ref bufferSize);
            if (status == 111)
            {
                pAdapterINFO = Marshal.ReAllocHGlobal(pAdapterINFO, new IntPtr(bufferSize));
                status = IPHostTypeEditor.GetAdaptersInfo(pAdapterINFO, ref bufferSize);
            }

            if (status == 0)
            {
                // Adapters are walked through Next until a zero pointer, and the buffer is freed
                // on both the success path and the throwing path.
                var pEntry = pAdapterINFO;
                do
                {
                    var adapterInfo =
                        (IPHostTypeEditor.IP_ADAPTER_INFO)
                        Marshal.PtrToStructure(pEntry, typeof(IPHostTypeEditor.IP_ADAPTER_INFO));

                    if (adapterInfo.IpAddressList.IpAddress.Address.Equals(defaultGateway))
                    {
                        retVal = adapterInfo.IpAddressList.IpMask.Address;
                        break;
                    }
                    pEntry = adapterInfo.Next;
                } while (pEntry != IntPtr.Zero);
                Marshal.FreeHGlobal(pAdapterINFO);
            }
            else
            {
                Marshal.FreeHGlobal(pAdapterINFO);
                throw new InvalidOperationException("GetAdaptersInfo failed: " + status);
            }

            return retVal;
        }



        /// <summary>
        /// Check that exist GMAS resourt directory  if not then save the workspace
        /// </summary>
        private static bool ExistGMASResourcetDirectory(MaestroTargetModel maestroTarget, out bool hasAccessRights)
        {
            // hasAccessRights turns false only when the workspace folder fails the write test.
            // Every other false result means a missing or unusable path, which leads DoWork to
            // save the workspace. Returns true only when <workspace folder>/Targets/<target
            // name>/Resources exists.
            hasAccessRights = true;
            var targetName = maestroTarget.Name;

            if (maestroTarget.CommunicationInfo == null)
            {
                return false;
            }

            if (maestroTarget.CommunicationInfo.Type == SenderTypes.Offline)
            {
                return false;
            }

            var workspacepath = MainModel.GetInstance().Workspace.Path;
            if (string.IsNullOrEmpty(workspacepath))
            {
                return false;
            }

            var currentDirectory = Path.GetDirectoryName(workspacepath);
            if (currentDirectory == null)
            {
                return false;
            }

            var accessRights = HasAccessRightsToFolderEx(currentDirectory);
            if (!accessRights)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "Cannot_Create_Or_Change");
                Log.Error("Cannot create or change the EtherCAT configuration. There are no write permissions in the workspace folder");
                hasAccessRights = false;
                return false;
            }
            currentDirectory = Path.Combine(currentDirectory,"Targets");



            if (!Directory.Exists(currentDirectory))
            {
                return false;
            }

            currentDirectory = Path.Combine(currentDirectory, targetName );
            if (!Directory.Exists(currentDirectory))
            {
                return false;
            }


            currentDirectory = Path.Combine(currentDirectory,"Resources" );
            if (!Directory.Exists(currentDirectory))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the folder is missing, when any exception occurs, or when a Deny rule
        /// applies to a role of the current Windows user and covers Read, Write or Delete;
        /// otherwise it returns true.
        /// </summary>
        public static bool HasAccessRightsToFolder(string path)
        {

            try
            {
                var user = WindowsIdentity.GetCurrent();
                if (user == null)
                {
                    return false;
                }
                var wp = new WindowsPrincipal(user);
                var dir = new DirectoryInfo(path);
                if (!dir.Exists)
                {
                    return false;
                }
                var accessControlList = dir.GetAccessControl();
                // Rules include both explicit and inherited entries, and identities are SIDs, so
                // IdentityReference.Value is a SID string passed to IsInRole.
                var accessRules = accessControlList.GetAccessRules(true, true, typeof(SecurityIdentifier));
                foreach (FileSystemAccessRule rule in accessRules)
                {
                    if (!wp.IsInRole(rule.IdentityReference.Value)) continue;
                    if (rule.AccessControlType != AccessControlType.Deny) continue;
                    // A Deny rule counts only when it holds every bit of the composite right, e.g.
                    // a Deny covering WriteData alone does not match Write.
                    if ((rule.FileSystemRights & FileSystemRights.Read) == FileSystemRights.Read) return false;
                    if ((rule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write) return false;
                    if ((rule.FileSystemRights & FileSystemRights.Delete) == FileSystemRights.Delete) return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Write access is tested by actually creating the file with DeleteOnClose, so it is
        /// removed when the stream is disposed; File.Create replaces a file of that name if one
        /// exists, and any exception, including a missing folder, yields false.
        /// </summary>
        public static bool HasAccessRightsToFolderEx(string path, string file = "AccessRightsTestFile.test")
        {
            try
            {
                using (var fac  = File.Create(Path.Combine(path, file), 1, FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// The enable argument sets DisablePollingThreads, and its negation sets the three global
        /// reading and diagnostic switches, so passing true (as DoWork does) turns all of them off.
        /// </summary>
        private void DisableAllPollingThreads(MaestroTargetModel maestroTarget, bool enable)
        {
            maestroTarget.DisablePollingThreads = enable;
            EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBusDiagnosticEnable = !enable;
            EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsSRReadingThreadEnable = !enable;
            EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBulkReadingThreadEnable = !enable;
        }
        #endregion
    }
}
