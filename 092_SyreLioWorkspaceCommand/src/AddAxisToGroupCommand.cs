/*
 * Lets the workspace tree add one drive node to a group node as an axis. CanExecute expects a
 * tuple of (drive node, group node). It allows the action only for an EtherCAT or CAN network
 * drive paired with a group root, where both targets share the same ParentGMASName and the group's
 * parent is disconnected and holds fewer than 16 axes. Execute then hands a three-string tuple to
 * the injected Action.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class AddAxisToGroupCommand : ICommand
    {
        public static string AddAxisToGroupId = "AddAxisToGroup";
        public bool CanExecute(object parameter)
        {
            Tuple<TreeNodeModel, TreeNodeModel> tuple = parameter as Tuple<TreeNodeModel, TreeNodeModel>;
            TreeNodeModel nodeDrive = tuple.Item1;
            TreeNodeModel nodeGroup = tuple.Item2;

            // ok holds only the node-type check. Both nodes must also be WorkspaceTreeNodeModel
            // and share a GMAS name, or the method ends up returning false.
            bool
                ok = (nodeDrive.NodeType == TreeNodeType.EtherCATNetworkDrive || nodeDrive.NodeType == TreeNodeType.CANNetworkDrive) &&
                     nodeGroup.NodeType == TreeNodeType.GroupRoot;
            if (nodeDrive is WorkspaceTreeNodeModel && nodeGroup is WorkspaceTreeNodeModel)
            {
                TargetModel tmDrive = ((WorkspaceTreeNodeModel)nodeDrive).Target;
                TargetModel tmGroup = ((WorkspaceTreeNodeModel)nodeGroup).Target;

                if (!ok || (tmDrive.ParentGMASName != tmGroup.ParentGMASName))
                    return false;

                GMASGroupTargetModel asGroup = tmGroup as GMASGroupTargetModel;
                // A group with 15 axes still passes and one with 16 is refused. A target that is
                // not a GMASGroupTargetModel is also refused.
                if (asGroup != null && !asGroup.Parent.Connected && asGroup.Axes.Count < 16)
                    return true;
            }

            return false;
        }


        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)

        {
            Tuple<TreeNodeModel, TreeNodeModel> tuple = parameter as Tuple<TreeNodeModel, TreeNodeModel>;
            TreeNodeModel nodeDrive = tuple.Item1;
            TreeNodeModel nodeGroup = tuple.Item2;
            if (Action != null)
                if (nodeGroup.ParentNode != null && nodeGroup.ParentNode.ParentNode != null)
                {
                    // The tuple order is (text of the group's grandparent node, group text, drive
                    // text). Nothing is sent if Action is unset or the group has no grandparent.
                    Tuple<string, string, string> axisInfo = new Tuple<string, string, string>(
                        nodeGroup.ParentNode.ParentNode.Text,
                        nodeGroup.Text, nodeDrive.Text);
                    Action.Execute(axisInfo);
                }
        }

        public IActionBaseExt<Tuple<string, string, string>> Action { get; set; }
    }
}
