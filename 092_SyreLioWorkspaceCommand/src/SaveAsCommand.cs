using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    /// <summary>
    /// This command handles the command "Save As" opened from main menu. 
    /// </summary>
    public class SaveAsCommand : ICommand
    {
        public static string SaveASId = "SaveWorkspaceAsCommand";

        #region Command members

        /// <summary>
        /// Available only on the workspace root node, and only once the workspace has a path.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            WorkspaceTreeNodeModel workspaceTreeItem = parameter as WorkspaceTreeNodeModel;
            if (workspaceTreeItem == null)
                return false;

            if (workspaceTreeItem.NodeType != TreeNodeType.Workspace)
                return false;

            // An empty or whitespace path means the workspace has never been stored, so Save As
            // stays disabled.
            if (string.IsNullOrWhiteSpace(MainModel.Instance.Workspace.Path))
                return false;

            return true;

        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Saves the workspace as.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            // With no action assigned, Execute does nothing and reports nothing.
            if (this.Action != null)
                Action.Execute();
        }

        /// <summary>
        /// Gets or sets the save as action.
        /// </summary>
        /// <value>The save as action.</value>
        public IActionBase Action { get; set; }

        #endregion
    }

}
