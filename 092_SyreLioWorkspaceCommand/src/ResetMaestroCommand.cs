/*
 * Enables a "Reset Maestro" tree context-menu command only for a workspace tree node whose target
 * is a connected maestro, and hands that node's target to an injected action. The Action property
 * must be assigned before Execute has any effect; CanExecute does not look at it.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Command
{
    /// <summary>
    /// This command handles the command "Reset Maestro" in tree context menu. 
    /// </summary>
    public class ResetMaestroCommand : ICommand
    {
        /// <summary>
        /// Public string key for this command; it is a mutable static field, not a constant.
        /// </summary>
        public static string ResetMaestroId = "ResetMaestroCommand";

        #region Command members

        public bool CanExecute(object parameter)
        {
            // Any parameter that is not a tree node, including null, becomes null here and
            // disables the command.
            WorkspaceTreeNodeModel workspaceTreeItem = parameter as WorkspaceTreeNodeModel;

            if (workspaceTreeItem == null || workspaceTreeItem.Target == null)
                return false;

            // The maestro check comes first, so a connected target that is not a maestro stays
            // disabled.
            if (!workspaceTreeItem.Target.IsMaestro())
                return false;
            else
                return workspaceTreeItem.Target.Connected;            
        }


        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            // With no Action assigned, Execute does nothing.
            if (this.Action != null && this.Action != null)
            {
                WorkspaceTreeNodeModel workspaceTreeItem = parameter as WorkspaceTreeNodeModel; 
                if (workspaceTreeItem != null)
                {
                    var target = workspaceTreeItem.Target;
                    // Execute does not repeat the CanExecute checks, so a node with no Target
                    // passes null on to the action.
                    Action.Execute(target);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reset action.
        /// </summary>
        /// <value>
        /// The reset action.
        /// </value>
        public IActionBaseExt<Target.Model.TargetModel> Action { get; set; }

        #endregion
    }
}
