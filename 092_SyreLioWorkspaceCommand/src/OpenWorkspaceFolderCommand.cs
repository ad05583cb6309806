/*
 * Enables itself only on workspace-tree nodes whose NodeType is Workspace. When run, it passes the
 * parameter unchanged to its Action, which Execute treats as an OpenTargetFolderAction. Whether
 * the node has a Target plays no part in availability here.
 */
using System;
using System.Windows.Input;
using SyreLio.Workspace.Command;

using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model.WorkspaceTree;



namespace SyreLio.Workspace.Command
{

    public class OpenWorkspaceFolderCommand : ICommand
    {
        public static string OpenWorkspaceFolderId = "OpenWorkspaceFolder";
        private EventHandler _canExecuteChanged;

        #region ICommand Members
        public bool CanExecute(object parameter)
        {

            WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;

            // Non-node parameters, including null, disable the command.
            if (wtn == null)
            {
                return false;
            }

            // Every other NodeType value leaves the command disabled.
            if (wtn.NodeType == TreeNodeType.Workspace)                
                return true;

            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler canExecuteChanged = this._canExecuteChanged;
                // Compare-and-swap loop: the combined delegate is published only if the field
                // still equals the snapshot; if another thread got there first, the loop retries
                // with the value it returned.
                do
                {
                    handler2 = canExecuteChanged;
                    EventHandler handler3 = (EventHandler)System.Delegate.Combine(handler2, value);
                    canExecuteChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChanged, handler3, handler2);
                }
                while (canExecuteChanged != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler canExecuteChanged = this._canExecuteChanged;
                do
                {
                    handler2 = canExecuteChanged;
                    EventHandler handler3 = (EventHandler)System.Delegate.Remove(handler2, value);
                    canExecuteChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._canExecuteChanged, handler3, handler2);
                }
                while (canExecuteChanged != handler2);
            }
        }

        public void Execute(object parameter)
        {
            // Execute does not repeat the NodeType check; an unassigned Action makes it a no-op.
            if (this.Action != null)
            {

                (this.Action as OpenTargetFolderAction).Execute(parameter);

            }
        }
        #endregion

        public IActionBase Action { get; set; }

    }
}
