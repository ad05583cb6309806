/*
 * Implements WPF commands for the workspace tree: commands that create, connect, disconnect or
 * convert Maestro controllers, their gateway drives and target groups, plus commands that open
 * firmware and parameter download dialogs. Most CanExecute methods cast the parameter to a
 * WorkspaceTreeNodeModel and combine its node type and target state with the global
 * MainModel.Instance.Workspace data. Most Execute methods do no work of their own: they hand the
 * node, its target or a name to an action stored in a settable property, so that property has to
 * be assigned before Execute is called. The download commands instead build a model, view model
 * and dialog, and make the dialog modal and owned by the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.Base.Collections;

namespace SyreLio.Workspace.Command
{
    /// <summary>
    /// Gives a new gateway drive a CAN-through-Maestro communication setting copied from its parent
    /// Maestro's IP settings; CanExecute is unconditional, so every check happens inside Execute.
    /// </summary>
    public class CreateMaestroCanGatewayCommInfoFromParentCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Set parent gmas info
            var newTarget = parameter as TargetModel;
            if (newTarget == null)
                return;
            // The parent is found by the name stored on the new target; if no workspace target has
            // that name, the command returns and changes nothing.
            var parentGmasTarget = MainModel.Instance.Workspace.Targets.GetTarget(newTarget.ParentGMASName);

            if (parentGmasTarget == null)
                return;
            var commInfo = parentGmasTarget.CommunicationInfo;
            if (commInfo == null)
                return;
            var ipInfo = commInfo.IpInfo;
            if (ipInfo == null)
                return;
            // If parent is not connected to gateway then return
            if (ipInfo.HostAddress ==null || ipInfo.Address == null)
                return;

            // Set new target communication
            var daxisTargetName = WorkspaceUtils.GetAxisNameWithoutGmasPrefix(newTarget.Name, newTarget.ParentGMASName);

            // Address goes into the host IP argument and HostAddress into the host port argument,
            // in that order, matching the two null checks above.
            var hostIp = ipInfo.Address;
            var hostPort = ipInfo.HostAddress;

            // The drive flavour string is "SIMPLIQ" only for TargetType.DriveSimpleIQGMASHost;
            // every other type, for example a DriveNGGMASHost target, gets "GOLD".
            var driveComInfo = SyreLio.Communication.Base.CommunicationInfo.CreateDriveCANGMASCommunication(hostIp, hostPort,
                daxisTargetName, newTarget.TargetType == TargetType.DriveSimpleIQGMASHost ? "SIMPLIQ" : "GOLD");
            // This is the only assignment; any of the early returns above leaves the target's
            // previous CommunicationInfo unchanged.
            newTarget.CommunicationInfo = driveComInfo;
        }
    }

    /// <summary>
    /// Enabled only for the workspace root node of a workspace whose Path is set; Execute ignores
    /// the parameter and runs the injected Action.
    /// </summary>
    public class CreateMaestroCommand : ICommand
    {
        #region Public Fields

        public static string CreateGmasCanId = "CreateGmasCanCommand";
        public static string CreateGmasEthercatId = "CreateGmasEthercatCommand";
        public static string CreatePmasCanId = "CreatePmasCanCommand";
        public static string CreatePmasEthercatId = "CreatePmasEthercatCommand";

        #endregion

        public bool CanExecute(object parameter)
        {
            // A null, empty or whitespace workspace path disables the command whatever node is
            // passed.
            if (string.IsNullOrWhiteSpace(MainModel.Instance.Workspace.Path))
                return false;
            var structure = parameter as WorkspaceTreeNodeModel;
            if (structure == null)
                return false;
            if (structure.NodeType != Core.UI.Tree.TreeNodeType.Workspace)
                return false;
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Execute does not re-run the CanExecute checks, and a null Action makes it a no-op.
            if (Action != null)
            {
                Action.Execute();
            }
        }

        #region Properties

        public IActionBase Action { get; set; }

        #endregion
    }

    /// <summary>
    /// Enabled when the selected Maestro has at least one connected gateway target, checking CAN
    /// gateways first and then EtherCAT ones; Execute comes from the base class.
    /// </summary>
    public class DisconnectGatewaysCommand : WorkspaceTreeNodeCommand
    {
        public static string DisconnectGatewaysId = "DisconnectGatewaysCommand";

        public override bool CanExecute(object parameter)
        {
            // Check workspace tree node model
            var wtnModel = parameter as WorkspaceTreeNodeModel;
            if (wtnModel == null || wtnModel.Target == null)
                return false;
            // Check is maestro
            if (!wtnModel.Target.IsMaestro())
                return false;
            // IsMaestro alone is not enough: the target must also be a MaestroTargetModel instance
            // to be looked up by name below.
            var mestro = wtnModel.Target as MaestroTargetModel;
            if (mestro == null)
                return false;
            // Get gateways
            TargetModelsCollection gateways = new TargetModelsCollection();
            var targets = MainModel.Instance.Workspace.Targets;
            {
                // Fills the collection through the ref parameter with the Maestro's CAN gateway
                // targets.
                targets.GetMaestroGatewayCANTargets(mestro.Name, ref gateways, false);
                // If not empty then check if connected to gw
                if (gateways.Count > 0)
                {
                    var devices = gateways.ToArray();
                    // Returns as soon as any CAN gateway is connected, so the EtherCAT lookup is
                    // then skipped.
                    if (devices.Any(p => p.Connected))
                    {
                        return true;
                    }
                }
            }
            {
                // The same collection object is passed again, so this check sees whatever the
                // EtherCAT lookup leaves in it.
                targets.GetMaestroGatewayEthercatTargets(mestro.Name, ref gateways);
                if (gateways.Count > 0)
                {
                    var devices = gateways.ToArray();
                    if (devices.Any(p => p.Connected))
                    {
                        return true;
                    }
                }
            }

            // Reached when no gateways are found or none is connected, for example two
            // disconnected CAN gateways and no connected EtherCAT ones.
            return false;
        }
    }

    /// <summary>
    /// Mirror of DisconnectGatewaysCommand: enabled when the Maestro has at least one gateway that
    /// is not connected; Execute forwards the Maestro target to the action.
    /// </summary>
    public class ConnectGatewaysCommand : ICommand
    {

        #region Public Fields

        public static string ConnectGatewaysId = "ConnectGatewaysCommand";

        #endregion

        public bool CanExecute(object parameter)
        {
            var wtnModel = parameter as WorkspaceTreeNodeModel;

            if (wtnModel == null || wtnModel.Target == null)
                return false;

            if (!wtnModel.Target.IsMaestro())
                return false;

            var mestro = wtnModel.Target as MaestroTargetModel;
            if (mestro == null)
                return false;

            // Only CAN Maestros need a communication setting that is set and not Offline; other
            // Maestros skip this check.
            if (mestro.IsCanMaestro())
            {
                if (mestro.CommunicationInfo == null || mestro.CommunicationInfo.Type == SenderTypes.Offline)
                    return false;
            }


            TargetModelsCollection gateways = new TargetModelsCollection();
            var targets = MainModel.Instance.Workspace.Targets;

            {// CAN connections

                targets.GetMaestroGatewayCANTargets(mestro.Name, ref gateways, false);

                // If not empty then check if connected to gw
                if (gateways.Count > 0)
                {
                    var devices = gateways.ToArray();

                    // One disconnected gateway is enough, for example one of three CAN gateways
                    // being offline enables the command.
                    if (devices.Any(p => !p.Connected))
                    {
                        return true;
                    }
                }
            }

            { // Ethercat
                targets.GetMaestroGatewayEthercatTargets(mestro.Name, ref gateways);

                if (gateways.Count > 0)
                {
                    var devices = gateways.ToArray();

                    if (devices.Any(p => !p.Connected))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {


            var nodeModel = parameter as WorkspaceTreeNodeModel;

            if (nodeModel == null)
                return;

            if (nodeModel.Target == null)
                return;

            // The Action must also implement IActionBaseExt<TargetModel>; a plain IActionBase is
            // silently ignored, and the action receives the target rather than the tree node.
            if (this.Action != null && this.Action is SyreLio.Controller.Action.IActionBaseExt<TargetModel>)
            {
                (this.Action as SyreLio.Controller.Action.IActionBaseExt<TargetModel>).Execute(nodeModel.Target);
            }
        }

        #region Properties

        public IActionBase Action { get; set; }

        #endregion
    }

    /// <summary>
    /// Turns a network drive under an offline CAN Maestro into a virtual device by changing its Nnc
    /// parameter.
    /// </summary>
    public class ConvertExistDeviceToVirtualDeviceCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            var wtnModel = parameter as WorkspaceTreeNodeModel;
            if (wtnModel == null || wtnModel.Target == null)
                return false;

            // Must be of type drive
            if (wtnModel.Target.TargetType != TargetType.DriveNGGMASNetwork && wtnModel.Target.TargetType != TargetType.DriveSimpleIQGMASNetwork)
                return false;
            // The owning Maestro node is located through the tree, not through the target's stored
            // parent name.
            var parentNode = WorkspaceCommandUtils.GetParentGmasNode(wtnModel);

            if (parentNode == null)
                return false;

            if (!parentNode.Target.IsCanMaestro())
                return false;
            // Must not be connected
            if (parentNode.Target.Connected)
                return false;
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Execute repeats none of the type or parent checks and depends on CanExecute having been
        /// honoured.
        /// </summary>
        public void Execute(object parameter)
        {

            var wtnModel = parameter as WorkspaceTreeNodeModel;
            if (wtnModel == null || wtnModel.Target == null)
                return;
            // Setting Nnc to Vdm is the whole conversion; nothing else on the target or its
            // communication setting is changed here.
            wtnModel.Target.Parameters.Nnc = NNC.Vdm;
        }
    }

    /// <summary>
    /// Creates a drive either at the top level of the workspace or under a Maestro, choosing the
    /// action from the selected node's type.
    /// </summary>
    public class CreateDriveCommand : WorkspaceTreeNodeCommand
    {
        #region CreateDrive

        public static string CreateSimplIQDriveId = "CreateSimplIQDriveCommand";
        public static string CreateGoldDriveId = "CreateGoldDriveCommand";

        #endregion

        public override bool CanExecute(object parameter)
        {
            if (string.IsNullOrWhiteSpace(MainModel.Instance.Workspace.Path))
                return false;
            var wtnModel = parameter as WorkspaceTreeNodeModel;
            if (wtnModel == null)
                return false;
            // The workspace root node is enabled without further checks, once the workspace path
            // is set.
            if (wtnModel.NodeType == Core.UI.Tree.TreeNodeType.Workspace)
                return true;
            {
                var devTarget = wtnModel.Target;
                if (devTarget != null)
                {
                    // Any other node is enabled only when its target is a CAN Maestro that is not
                    // connected.
                    if (devTarget.IsCanMaestro())
                    {
                        if (!devTarget.Connected)
                            return true;
                    }
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            var wtnModel = parameter as WorkspaceTreeNodeModel;
            if (wtnModel == null)
                return;
            // Only Workspace, CANNetwork and GMAS nodes lead to an action; every other node type
            // falls through with no effect.
            switch (wtnModel.NodeType)
            {
                case Core.UI.Tree.TreeNodeType.Unknown:
                    break;
                case Core.UI.Tree.TreeNodeType.Workspace:
                    {
                        // Create drive in Level 1
                        if (CreateLevel1DriveAction != null)
                            CreateLevel1DriveAction.Execute();
                    }
                    break;
                case Core.UI.Tree.TreeNodeType.Target:
                    break;
                case Core.UI.Tree.TreeNodeType.GroupsRoot:
                    break;
                case Core.UI.Tree.TreeNodeType.CANNetwork:
                // CANNetwork and GMAS share one path: the Maestro name is resolved from the node
                // and passed to CreateGmasChildDriveAction.
                case Core.UI.Tree.TreeNodeType.GMAS:
                    {
                        // Get parent gmas name
                        var parentGmasName = WorkspaceCommandUtils.GetParentGmasName(wtnModel);
                        if (this.CreateGmasChildDriveAction != null)
                            this.CreateGmasChildDriveAction.Execute(parentGmasName);
                    }
                    break;
                case Core.UI.Tree.TreeNodeType.IEC61131Target:
                    break;
                case Core.UI.Tree.TreeNodeType.IEC61131ProjectsRoot:
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Used for workspace-root nodes; left null, those nodes do nothing.
        /// </summary>
        public IActionBase CreateLevel1DriveAction { get; set; }

        /// <summary>
        /// Receives the parent Maestro name for nodes under a Maestro; left null, those nodes do
        /// nothing.
        /// </summary>
        public IActionBaseExt<string> CreateGmasChildDriveAction { get; set; }

    }

    /// <summary>
    /// Adds a target group to a disconnected Maestro, up to 16 groups per Maestro.
    /// </summary>
    public class CreateTargetGroupCommand : ICommand
    {
        #region Public Fields

        public static string CreateTargetGroupId = "CreateTargetGroupCommand";

        #endregion
        public bool CanExecute(object parameter)
        {
            var wtnModel = parameter as WorkspaceTreeNodeModel;
            if (wtnModel == null)
                return false;
            if (wtnModel.Target == null)
                return false;
            if (!wtnModel.Target.IsMaestro())
            {
                return false;
            }
            TargetModelsCollection targets = new TargetModelsCollection();
            // Collects the Maestro's existing group targets by the Maestro's name to count them.
            MainModel.Instance.Workspace.Targets.GetMaestroGroupTargets(wtnModel.Target.Name, ref targets);
            // With 15 existing groups the command is still enabled; a 16th disables it.
            if (targets.Count >= 16) // Max number of groups is 16
            {
                return false;
            }
            // A Maestro that passes the group limit is enabled only while it is disconnected.
            return !wtnModel.Target.Connected;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var wtnModel = parameter as WorkspaceTreeNodeModel;
            if (wtnModel == null)
                return;
            if (this.Action == null)
                return;
            // The Action must be a CreateTargetGroupAction, otherwise Execute returns quietly, and
            // it receives the node's display Text rather than the target name.
            var action = Action as CreateTargetGroupAction;

            if (action == null)
                return;
            action.Execute(wtnModel.Text);

        }

        #region Properties

        public IActionBase Action { get; set; }

        #endregion
    }

    /// <summary>
    /// Enabled for a node that WorkspaceCommandUtils treats as connectable whose target is
    /// currently connected; Execute comes from the base class.
    /// </summary>
    public class DisconnectDeviceCommand : WorkspaceTreeNodeCommand
    {
        #region Public Fields

        public static string DisconnectDeviceId = "DisconnectDeviceCommand";

        #endregion
        public override bool CanExecute(object parameter)
        {
            var targetNodeModel = parameter as WorkspaceTreeNodeModel;
            if (!WorkspaceCommandUtils.IsTargetConnectable(targetNodeModel))
                return false;
            return targetNodeModel.Target.Connected;
        }
    }

    /// <summary>
    /// Disconnects a connected Maestro through the injected action and, depending on the target's
    /// DisconnectWithGateway flag, also runs DisconnectGatewaysAction itself.
    /// </summary>
    public class DisconnectMaestroAndGatewaysCommand : WorkspaceTreeNodeCommand
    {
        public override bool CanExecute(object parameter)
        {
            var targetNodeModel = parameter as WorkspaceTreeNodeModel;

            if (targetNodeModel == null || targetNodeModel.Target == null)
                return false;
            if (!targetNodeModel.Target.Connected)
                return false;
            return targetNodeModel.Target.IsMaestro();
        }

        public override void Execute(object parameter)
        {
            var targetNodeModel = parameter as WorkspaceTreeNodeModel;
            if (targetNodeModel != null)
            {
                // The Maestro action runs first, before any gateway disconnection this command
                // triggers.
                if (this.Action != null && this.Action is SyreLio.Controller.Action.IActionBaseExt<TargetModel>)
                {
                    (this.Action as SyreLio.Controller.Action.IActionBaseExt<TargetModel>).Execute(targetNodeModel.Target);
                }

                // Only when DisconnectWithGateway is false does this command make its own
                // DisconnectGatewaysAction call; when it is true, that call is skipped.
                if (!targetNodeModel.Target.DisconnectWithGateway)
                {
                    DisconnectGatewaysAction.Execute(targetNodeModel.Target);
                }
            }
        }

        #region Properties

        public DisconnectGatewaysAction DisconnectGatewaysAction { get; set; }

        #endregion
    }

    /// <summary>
    /// Opens the firmware download dialog for one single-axis drive on the UI dispatcher and blocks
    /// the calling thread until the dialog closes.
    /// </summary>
    class DownloadFirmwareBootModeStateLauncherCommand : ICommand
    {
        /// <summary>
        /// One event per command instance, reset at the start of each launch and set when the
        /// dialog closes.
        /// </summary>
        private System.Threading.ManualResetEvent mre = new System.Threading.ManualResetEvent(false);

        public bool CanExecute(object parameter)
        {
            var target = parameter as SingleAxisTargetModel;
            return target != null ? true : false;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Parameter is TargetModel for drive and for maestro
            var trgModel = parameter as SingleAxisTargetModel;
            if (trgModel == null)
            {
                return;
            }
            UploadsAndDownloads.Model.UploadDownloadWorkingMode DefaultWorkingMode;
            // DriveNG maps to the Gold firmware mode and DriveSimpleIQ to the SimplIQ mode; any
            // other single-axis type is logged and no dialog is shown.
            if (trgModel.TargetType == TargetType.DriveNG)
            {
                DefaultWorkingMode = UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadDriveFirmwareGold;
            }
            else if (trgModel .TargetType == TargetType.DriveSimpleIQ)
            {
                DefaultWorkingMode = UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq;
            }
            else
            {
                log.Error("Target Type is not supported in this action, TargetType = " + trgModel.TargetType);
                return;
            }

            // Resetting first stops a signal left over from an earlier launch from releasing the
            // wait below at once.
            mre.Reset();
            StartDialog(DefaultWorkingMode, trgModel);
            // Dispatcher.Invoke is synchronous and Set is its last step, so the event is already
            // set by the time Invoke returns.
            mre.WaitOne();
        }

        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(DownloadFirmwareBootModeStateLauncherCommand));
        private delegate void StartDialogDelegate(UploadsAndDownloads.Model.UploadDownloadWorkingMode workingMode,SingleAxisTargetModel trg);

        private void StartDialog(UploadsAndDownloads.Model.UploadDownloadWorkingMode workingMode, SingleAxisTargetModel trg)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                UploadsAndDownloads.Model.UpDownloadModelBase model =
               new UploadsAndDownloads.Model.UpDownloadModelBase(workingMode);

                UploadsAndDownloads.ViewModel.UpDownloadViewModelBase vm = new UploadsAndDownloads.ViewModel.MultiActionViewModel();

                UploadsAndDownloads.View.UpDownloadContainerDialog dlg
                    = new UploadsAndDownloads.View.UpDownloadContainerDialog(
                        new UploadsAndDownloads.View.MultiActionControl());
                // The dialog gets the single target as its only choice and as the preselected one.
                model.AvailableTargets = new List<TargetModel>() { trg };
                model.WorkspaceSelectedTarget = trg;
                vm.Model = model;
                dlg.DataContext = vm;

                // The main window's native handle is read so the dialog can be given an owner
                // through interop.
                IntPtr handle = new System.Windows.Interop.WindowInteropHelper(Core.UI.MainWindowHolder.Instance.MainWindow).Handle;
                // The helper object exists only to set the dialog's owner handle before
                // ShowDialog.
                new System.Windows.Interop.WindowInteropHelper(dlg) { Owner = handle };
                dlg.ShowDialog();
                // Without this function don't set evnet because I used NonActive dialogs.
                mre.Set();
            }));

        }
    }

    /// <summary>
    /// Opens the FoE firmware download dialog for a list of targets, modally on the calling thread
    /// without going through the dispatcher.
    /// </summary>
    public class DownloadFirmwareFoEBootModeStateLauncherCommand : ICommand
    {

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Parameter is TargetModel for drive and for maestro
            var availableTargetList = parameter as List<TargetModel>;
            // The parameter has to be a List<TargetModel>; other collection types fail the cast
            // and, like an empty list, end the command without a dialog.
            if ((availableTargetList == null) || (availableTargetList.Count == 0))
            {
                return;
            }

            UploadsAndDownloads.Model.UploadDownloadWorkingMode DefaultWorkingMode;
            DefaultWorkingMode = UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadFoeFirmware;

            // A FoE-specific model is created but held through the base type, which the view model
            // accepts.
            UploadsAndDownloads.Model.UpDownloadModelBase upDwonMode = new UploadsAndDownloads.Model.UpDownloadFoeModel(DefaultWorkingMode);

            UploadsAndDownloads.ViewModel.UpDownloadViewModelBase upDownlodVM = new UploadsAndDownloads.ViewModel.FoeActionViewModel();

            UploadsAndDownloads.View.UpDownloadContainerDialog dlg
                = new UploadsAndDownloads.View.UpDownloadContainerDialog(
                    new UploadsAndDownloads.View.FoeActionControl());

            upDwonMode.AvailableTargets = availableTargetList;
            // The first list entry is preselected; the whole list stays available in the dialog.
            upDwonMode.WorkspaceSelectedTarget = availableTargetList.First();

            upDownlodVM.Model = upDwonMode;
            dlg.DataContext = upDownlodVM;

            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(Core.UI.MainWindowHolder.Instance.MainWindow).Handle;
            new System.Windows.Interop.WindowInteropHelper(dlg) { Owner = handle };
            dlg.ShowDialog();
        }
    }




    /// <summary>
    /// Always enabled; each Execute opens a new parameters-handling dialog modally over the main
    /// window.
    /// </summary>
    public class DownloadParametersHandlingDialogCommand : ICommand
    {

        public bool CanExecute(object parameter)
        {
            return true;
        }
        SyreLio.UploadsAndDownloads.View.ParametersHandling.DownloadHandlingParamsDialog dlg;


        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The field is overwritten on every call, so it refers only to the most recently
            // opened dialog.
            dlg = new SyreLio.UploadsAndDownloads.View.ParametersHandling.DownloadHandlingParamsDialog();

            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(Core.UI.MainWindowHolder.Instance.MainWindow).Handle;
            new System.Windows.Interop.WindowInteropHelper(dlg) { Owner = handle };
            dlg.ShowDialog();
        }
    }


}
