using SyreLio.Controller.Action;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyreLio.Main.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.Command
{
    /// <summary>
    /// This command handles the command "Save" opened from main menu. 
    /// </summary>
    public class SaveCommand : ICommand
    {
        public static string SaveId = "SaveWorkspaceCommand";

        #region Command members

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Any tree node enables Save, provided the workspace has a path and has unsaved
            // changes.
            WorkspaceTreeNodeModel workspaceTreeItem = parameter as WorkspaceTreeNodeModel;
            if (workspaceTreeItem == null)
                return false;

            if (string.IsNullOrWhiteSpace(MainModel.Instance.Workspace.Path))
                return false;

            return MainModel.Instance.Workspace.Changed;

        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Saves the workspace.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            if (this.Action != null)
                Action.Execute();

            // A workspace still marked as changed after the action is taken as a failed save;
            // LastSaveError supplies the message argument.
            if (MainModel.Instance.Workspace.Changed)
            {
                // This check also runs when no action is assigned, so a missing action with
                // pending changes still shows the error.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Workspace, true, "CannotSaveTheWorkspace", new string[] { MainModel.Instance.Workspace.LastSaveError });
            }
        }

        /// <summary>
        /// Gets or sets the save action.
        /// </summary>
        /// <value>The save action.</value>
        public IActionBase Action { get; set; }

        #endregion
    }

}
