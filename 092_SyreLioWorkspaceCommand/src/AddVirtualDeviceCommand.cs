/*
 * Offers adding a virtual device under a Maestro target that is not connected, and passes the
 * Maestro's name as a string to the injected Action. Execute repeats only the node and target null
 * checks, not the Maestro or connection checks, so callers should consult CanExecute first.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    public class AddVirtualDeviceCommand : ICommand
    {
        public static string AddVirtualDeviceId = "AddVirtualDeviceCommand";

        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null || node.Target == null)
            {
                return false;
            }

            if (!node.Target.IsMaestro())
            {
                return false;
            }

            return !node.Target.Connected;
        }


        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            WorkspaceTreeNodeModel node = parameter as WorkspaceTreeNodeModel;
            if (node == null || node.Target == null)
            {
                return;
            }
            if (Action != null)
                Action.Execute(node.Target.Name);
        }

        public IActionBaseExt<string> Action { get; set; }
    }
}
