/*
 * Saves a copy of a project's folder into a directory chosen by the user. Execute resolves the
 * project from GetProjectModelEx, or the active project as a fallback, and asks
 * GetDestinationFolder for a target. It then raises FireProjectSave and processes pending UI
 * messages before copying. The project folder is copied into a subfolder of the chosen directory
 * named after the project. A successful copy stores the chosen directory as the tool's load/save
 * folder, and a failed one shows an error. GetDestinationFolder returns an empty string both for a
 * cancelled browser and for an inaccessible folder, and Execute treats either as a stop.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using System.Windows.Forms;

    using SyreLio.Core.Base.Elements;
    using SyreLio.Core.UI.Tools;
    using SyreLio.GmasIEC61131Programming.Helper.Tools;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

    /// <summary>
    /// SaveProjectAsDirIECCommand Class.
    /// </summary>
    public class SaveProjectAsDirIECCommand : BaseCommandEx
    {
        #region Private Methods

        /// <summary>
        /// Returns destination folder.
        /// </summary>
        /// <param name="tool">Programming Model.</param>
        /// <returns>Destination folder.</returns>
        private string GetDestinationFolder(ProgrammingModel tool)
        {
            // The browser starts in the remembered load/save folder, which Execute updates after
            // each successful copy.
            var fb = new FolderBrowser(Resources.SaveProjectAsDirIECCommand_GetDestinationFolder_Select_Folder, tool.GetLoadSaveFolder());
            if (!fb.Show())
            {
                return string.Empty;
            }

            // Access rights are checked on the selected directory itself, not on the project
            // subfolder the copy will create.
            if (!FileHelper.HasAccessRightsToFolder(fb.SelectedPath))
            {
                // The error is shown here, so Execute only receives an empty string and returns
                // without a second message.
                ProgrammingModel.ShowError(string.Format(Resources.Destination_folder_is_inaccessible, fb.SelectedPath));
                return string.Empty;
            }

            return fb.SelectedPath;
        }

        #endregion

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

            var prj = this.GetProjectModelEx(parameter) ?? tool.ActiveProject;
            if (prj == null)
            {
                return;
            }

            var df = this.GetDestinationFolder(tool);
            if (string.IsNullOrEmpty(df))
            {
                return;
            }

            // The save is raised and pending UI messages are processed before CopyFolder reads
            // prj.Folder.
            tool.FireProjectSave(prj);
            Application.DoEvents();

            // The copy target combines the chosen directory with the project name; only the chosen
            // directory is remembered on success.
            var newFolder = FileHelper.CombineFolders(df, prj.Name);
            if (FileHelper.CopyFolder(prj.Folder, newFolder))
            {
                // save to settings
                tool.SetLoadSaveFolder(df);
            }
            else
            {
                // The message names the combined target path, not the chosen parent directory.
                ProgrammingModel.ShowError(string.Format(Resources.SaveProjectAsDirIECCommand_Execute_Can_not_to_copy_project, newFolder));
            }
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

            var prj = this.GetProjectModelEx(parameter) ?? tool.ActiveProject;
            if (prj == null)
            {
                return false;
            }

            // Enabled for any opened project, whatever its ReadOnly or connection state;
            // SaveProjectIECCommand sends read-only projects to this command.
            return prj.IsProjectOpened;
        }
        #endregion
    }
}
