/*
 * Clears the device targets from the open workspace after a Yes/No confirmation, and shows a modal
 * loading control while the work runs on a separate STA thread. Execute snapshots the workspace
 * targets into _allTargets, which DoWork then iterates, so Execute must fill that field first.
 * DoWork runs the injected Action for each device target, saves through the command repository
 * when the directory is writable, and closes the loading control by posting back to its
 * dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class ClearWorkspaceCommand : System.Windows.Input.ICommand
    {
        public static string ClearWorkspaceId = "ClearWorkspaceCommand";


        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null)
            {
                return false;
            }

            if (node.NodeType != TreeNodeType.Workspace)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(MainModel.Instance.Workspace.Path))
            {
                return false;
            }

            return true;
        }

        private List<TargetModel> _allTargets;
        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            bool hasConnectedTargets = false;
            // ToList copies the collection, so DoWork iterates a fixed snapshot even if the
            // workspace's target collection changes while targets are being processed.
            _allTargets = MainModel.Instance.Workspace.Targets.ToList();
            foreach (TargetModel tm in _allTargets)
            {
                if (tm.Connected)
                {
                    hasConnectedTargets = true;
                    break;
                }
            }

            System.Windows.Forms.DialogResult result;
            // The prompt text differs only by whether any target is connected; both prompts offer
            // Yes and No.
            if (hasConnectedTargets)
            {
                result = MessagePanel.ShowMessagePanel(Properties.Resource.ClearWorkspace, Properties.Resource.ThereAreConnectedDevices, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            else
            {
                result = MessagePanel.ShowMessagePanel(Properties.Resource.ClearWorkspace, Properties.Resource.ClearWorkspaceAreYouSure, MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            }

            // Only an explicit No cancels; any other result goes ahead with the clear.
            if (result == DialogResult.No)
            {
                return;
            }
         
            System.Windows.Application.Current.Dispatcher.Invoke((System.Action) (() =>
            {
                LoadingControl loadingControl = new LoadingControl();
                loadingControl.LoadingText = Properties.Resource.ClearingWorkspace; 
                System.Threading.Thread thread = new Thread(() =>
                {
                    DoWork(loadingControl);
                });
                // ShowDialog below blocks this dispatcher call until DoWork posts Close. The
                // worker thread is therefore started before the dialog opens.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                VisualHelper.CenterInMainWindow(loadingControl);
                loadingControl.ShowDialog();
                loadingControl = null;
            }));
        }

        private void DoWork(LoadingControl loadingControl)
        {
            // OnClear stays true for the whole Action loop and is reset before the save step.
            MainModel.Instance.Workspace.OnClear = true;

            foreach (TargetModel targetModel in _allTargets)
            {
                switch (targetModel.TargetType)
                {
                    case TargetType.DriveSimpleIQ:
                    case TargetType.DriveNG:
                    case TargetType.GMAS:
                    case TargetType.GMASCAN:
                    case TargetType.PMAS:
                    case TargetType.PMASCAN:
                        Action.Execute(targetModel);
                        break;
                    // DriveIOGMASNetwork targets, and any type not listed in this switch, get no
                    // Action call.
                    case TargetType.DriveIOGMASNetwork:
                        break;
                }
            }

            MainModel.Instance.Workspace.OnClear = false;
            if (MainModel.Instance.Workspace.IsWorkspaceDirectoryWritable)
            {
                System.Windows.Input.ICommand saveWorkspaceCommand = CommandRepository.Instance.GetCommand("SaveWorkspaceCommand");
                if (saveWorkspaceCommand != null)
                {
                    saveWorkspaceCommand.Execute(null);
                }
            }

            // The loading control was created on the UI thread, so this worker thread queues Close
            // on the control's dispatcher instead of calling it directly.
            loadingControl.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
            {
                loadingControl.Close();
            }));
        }


        public IActionBaseExt<TargetModel> Action { get; set; }
    }
}
