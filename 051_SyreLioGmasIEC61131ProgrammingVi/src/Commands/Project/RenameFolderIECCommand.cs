namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;

    /// <summary>
    /// Command to launch rename folder dialog.
    /// </summary>
    public class RenameFolderIECCommand : BaseCommandEx
    {
        #region BaseCommandEx members

        /// <summary>
        /// Executes logic.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public override void Execute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return;
            }

            var folder = this.GetFolderModel(parameter);
            if (folder == null)
            {
                return;
            }

            // This only asks the tree to start an in-place rename. The new name is handled
            // elsewhere.
            tool.FireRenamehProjectsTreeItem(folder);
        }

        /// <summary>
        /// Determines whether a command can be executed in its current state.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if this command can be exectued otherwise false.</returns>
        public override bool CanExecute(object parameter)
        {
            var tool = this.GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }

            var folder = this.GetFolderModel(parameter);
            if (folder == null)
            {
                return false;
            }

            // The project comes from the parameter rather than from folder.Project, unlike the
            // remove-folder command.
            var project = this.GetProjectModelEx(parameter);
            if (project == null || project.ReadOnly)
            {
                return false;
            }

            // Renaming is allowed only while the project is writable and not connected.
            return project.IsProjectNotConnected;
        }

        #endregion
    }
}
