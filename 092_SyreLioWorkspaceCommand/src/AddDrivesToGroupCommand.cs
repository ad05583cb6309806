/*
 * Opens a target selection dialog for a group root node and makes the group's axes match what the
 * user ticks. CanExecute accepts a GroupRoot node whose parent GMAS node is of type GMAS and not
 * connected. If no free axes exist, Execute shows an info panel and stops. After the dialog is
 * confirmed, AddAxes compares each listed target's IsInGroup flag with its existing group
 * reference. It calls ActionAdd for newly ticked targets and ActionDelete for unticked targets
 * that already belong to the group.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Controls.ViewModel;
using SyreLio.Core.Controls.Workspace.WPF;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class AddDrivesToGroupCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;

            if (node == null)
            {
                return false;
            }

            if (node.NodeType != TreeNodeType.GroupRoot)
            {
                return false;
            }

            WorkspaceTreeNodeModel nodeMaestro = WorkspaceCommandUtils.GetParentGmasNode(node);

            if (nodeMaestro == null)
            {
                return false;
            }

            if (nodeMaestro.NodeType != TreeNodeType.GMAS)
            {
                return false;
            }

            return !nodeMaestro.Connected;
        }


        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The parameter is the GroupRoot node that CanExecute checked. It seeds the view model
            // and serves as the group node in AddAxes.
            WorkspaceTreeNodeModel nodeMaestro = parameter as WorkspaceTreeNodeModel;
            if (nodeMaestro == null)
            {
                return;
            }

            if (!GroupTargetsViewModel.WorkspaceHasFreeAxesForTheGroup((nodeMaestro)))
            {
                MessagePanel.ShowInfoMessagePanel(Properties.Resource.GroupTargetsAddDrive_Title,
                    Properties.Resource.No_Targets_to_add_to_this_Group, MessageBoxButtons.OK);
                return;
            }


            GroupTargetsViewModel vm = new GroupTargetsViewModel(nodeMaestro) {Title = Properties.Resource.GroupTargetsAddDrive_Title};
            SelectTargetsDialog dialog = new SelectTargetsDialog()
            {
                DataContext = vm,
            };

            // ShowDialog returns a nullable bool. Cancel or close yields false or null, and the
            // group is left unchanged.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            AddAxes(vm, nodeMaestro);
        }

        private void AddAxes(GroupTargetsViewModel vm, WorkspaceTreeNodeModel nodeModel)
        {
            foreach (TragetViewModel target in vm.Targets)
            {
                // A ticked target that already has a group reference is skipped, and so is an
                // unticked target with none. Confirming the dialog without changes therefore runs
                // no actions.
                if (target.IsInGroup)
                {
                    if (ActionAdd != null)
                        if (nodeModel.ParentNode != null && nodeModel.ParentNode.ParentNode != null)
                        {
                            TargetModel tm = vm.GetGroupReference(target);
                            if (tm == null)
                            {
                                // The tuple order matches AddAxisToGroupCommand: (grandparent node
                                // text, group text, target name).
                                Tuple<string, string, string> info = new Tuple<string, string, string>(nodeModel.ParentNode.ParentNode.Text, nodeModel.Text, target.Name);
                                ActionAdd.Execute(info);
                            }
                        }
                }
                else if (ActionDelete != null)
                    if (nodeModel.ParentNode != null && nodeModel.ParentNode.ParentNode != null)
                    {
                        TargetModel tm = vm.GetGroupReference(target);
                        if (tm != null )
                        {
                            ActionDelete.Execute(tm);
                        }
                    }
            }
        }


        public IActionBaseExt<Tuple<string, string, string>> ActionAdd { get; set; }
        public IActionBaseExt<TargetModel> ActionDelete { get; set; }
    }
}
