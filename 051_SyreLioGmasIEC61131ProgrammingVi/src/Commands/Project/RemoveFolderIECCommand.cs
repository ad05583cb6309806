/*
 * Removes a folder and all of its content from the project tree once the user confirms. Execute
 * resolves the tool and the folder from the parameter and builds a yes/no question from the
 * folder's name. Only a positive answer raises the tool's remove-item event and then its
 * accessibility event. A null tool, a null folder or a declined question leaves everything
 * unchanged. CanExecute enables the command only for a folder whose project exists, is not
 * read-only and reports IsProjectNotConnected.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

    /// <summary>
    /// Remove Folder Command. 
    /// </summary>
    public class RemoveFolderIECCommand : BaseCommandEx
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

            // The folder name is passed as the format argument of the confirmation text.
            var message = string.Format(Resources.RemoveFolderIECCommand_Execute_Folder_and_all_its_content_will_be_removed, folder.Name);
            var result = MessageModelHelper.ShowQuestionMessage(message, Resources.RemoveFolderIECCommand_Execute_Remove_Folder);

            // A false result means the question was declined, so nothing is removed and
            // accessibility is not refreshed.
            if (!result)
            {
                return;
            }

            // The actual removal is handed to the tool through FireRemoveProjectsItem;
            // FireUpdateAccessibility follows only after it.
            tool.FireRemoveProjectsItem(folder);
            tool.FireUpdateAccessibility();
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

            // Execute never checks the folder's project, so only CanExecute guards against a
            // missing, read-only or connected project.
            var project = folder.Project;
            if (project == null || project.ReadOnly)
            {
                return false;
            }

            return project.IsProjectNotConnected;
        }

        #endregion
    }
}
