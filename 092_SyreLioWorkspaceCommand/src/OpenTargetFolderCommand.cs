/*
 * Enables itself for any workspace-tree node that has a target. When run, it forwards the raw
 * command parameter to its Action, viewed as an OpenTargetFolderAction. CanExecute ignores
 * connection state and node type, and Execute does not re-check it.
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

    /// <summary>
    /// Command for a workspace-tree node that runs its Action only for nodes with a target.
    /// </summary>
    public class OpenTargetFolderCommand : ICommand
    {
        public static string OpenTargetFolderId = "OpenTargetFolder";
        private EventHandler _canExecuteChanged;

        #region ICommand Members
        public bool CanExecute(object parameter)
        {

            WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;

            // A parameter that is not a WorkspaceTreeNodeModel, including null, leaves the command
            // disabled.
            if (wtn == null)
            {
                return false;
            }

       
            if (wtn.Target != null)
                return true;

            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler canExecuteChanged = this._canExecuteChanged;
                // Compare-and-swap loop: the combined delegate replaces the field only if no other
                // thread changed it since it was read; otherwise the loop repeats with the newer
                // value, so no subscriber is dropped.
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
            // With no Action assigned, the command does nothing; the parameter is passed on as it
            // came, not as the node's target.
            if (this.Action != null)
            {

                (this.Action as OpenTargetFolderAction).Execute(parameter);

            }
        }
        #endregion

        public IActionBase Action { get; set; }

    }
}
