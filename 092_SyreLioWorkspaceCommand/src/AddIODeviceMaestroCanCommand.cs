/*
 * Enables adding an IO device under a CAN Maestro and forwards the request to a
 * CreateMaestroIODeviceTargetAction. For IO-GMAS and CAN network nodes, CanExecute finds the
 * Maestro target through the parent GMAS node; for any other node it uses the node's own target.
 * That target must be a CAN Maestro that is not connected.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class AddIODeviceMaestroCanCommand : ICommand
    {
        public static string AddIODeviceMaestroCanId = "AddIODeviceMaestroCanCommand";
        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null || node.Target == null)
            {
                return false;
            }

            TargetModel maestroTarget = null;
            // Network nodes sit below the Maestro, so their Maestro is looked up through the tree.
            // In that branch, a missing parent makes the method return true without the Maestro
            // checks.
            if (node.NodeType == TreeNodeType.IOGMASNetwork || node.NodeType == TreeNodeType.CANNetwork)
            {
                WorkspaceTreeNodeModel nodeMaestro = WorkspaceCommandUtils.GetParentGmasNode(node);
                if (nodeMaestro == null)
                {
                    // maybe we are in the interrupt event that the tree built, no biggie
                    return true;
                }
                maestroTarget = nodeMaestro.Target;
            }
            else
            {
                maestroTarget = node.Target;
            }

            if (maestroTarget == null)
            {
                return false;
            }

            if (!maestroTarget.IsCanMaestro())
            {
                return false;
            }

            return !maestroTarget.Connected;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null)
            {
                return;
            }
            if (Action == null)
            {
                return;
            }

            // Only a CreateMaestroIODeviceTargetAction is acted on, and any other assigned action
            // is silently ignored. It receives the node's text, not a target.
            CreateMaestroIODeviceTargetAction ioTarget = Action as CreateMaestroIODeviceTargetAction;
            if (ioTarget == null)
            {
                return;
            }

            ioTarget.Execute(node.Text);
        }


        public IActionBase Action { get; set; }
    }
}
