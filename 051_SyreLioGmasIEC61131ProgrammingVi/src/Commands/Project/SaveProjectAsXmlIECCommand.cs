/*
 * Exports a project to an XML file chosen through a save dialog. GetDestinationPath starts the
 * dialog in the last remembered file location. When that location is empty or not an existing
 * directory, it falls back to the load/save folder. It proposes the project name as the file name
 * and returns an empty string unless the dialog is confirmed. Execute checks write access on the
 * chosen file's directory, raises FireProjectSave and processes pending UI messages, then calls
 * SaveProjectAsXML. Success stores the path through SetLoadSaveFile, and failure shows an error.
 * CanExecute accepts any opened project, like the directory variant.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using System.IO;
    using System.Windows.Forms;
    
    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
    using SyreLio.GmasIEC61131Programming.Helper.Tools;

    /// <summary>
    /// SaveProjectAsXmlIECCommand Class.
    /// </summary>
    public class SaveProjectAsXmlIECCommand : BaseCommandEx
    {
        #region Private Methods

        /// <summary>
        /// Returns destination path.
        /// </summary>
        /// <param name="tool">Programming Model.</param>
        /// <param name="project">To save the project.</param>
        /// <returns>Destination path.</returns>
        private string GetDestinationPath(ProgrammingModel tool, ProjectModel project)
        {
            // The file location remembered by SetLoadSaveFile is tried first; it is used only when
            // it is non-empty and Directory.Exists confirms it.
            var location = tool.GetLoadSaveFileLocation();
            if (string.IsNullOrEmpty(location) || !Directory.Exists(location))
            {
                // The folder setting shared with SaveProjectAsDirIECCommand is the fallback
                // starting directory.
                location = tool.GetLoadSaveFolder();
            }

            // CheckFileExists false lets the user type a new file name, and CheckPathExists true
            // makes the dialog reject a path whose directory does not exist. With AddExtension and
            // DefaultExt, a typed name such as Line1 without an extension becomes Line1.xml.
            var sfd = new SaveFileDialog
                    {
                        Filter = Resources.SaveProjectAsXmlIECCommand_GetDestinationPath_XML_Files_Filter,
                        Title = Resources.SaveProjectAsXmlIECCommand_GetDestinationPath_Save_Project_As_XML_file,
                        DefaultExt = "xml",
                        AddExtension = true,
                        InitialDirectory = location,
                        FileName = project.Name,
                        CheckFileExists = false,
                        CheckPathExists = true
                    };

            // Any result other than OK, for example Cancel, yields an empty string; the dialog is
            // disposed before the path is returned.
            var path = sfd.ShowDialog() == DialogResult.OK ? sfd.FileName : string.Empty;
            sfd.Dispose();
            return path;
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

            var path = this.GetDestinationPath(tool, prj);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // FileInfo is used only to split the path, and DirectoryName gives the folder that the
            // access check needs.
            var info = new FileInfo(path);
            var folder = info.DirectoryName;

            if (!FileHelper.HasAccessRightsToFolder(folder))
            {
                // An inaccessible folder stops the export before the project is saved or written.
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Destination_folder_is_inaccessible, folder), "EAS II");
                return;
            }

            // FireProjectSave and DoEvents run before SaveProjectAsXML, so pending save handling
            // is processed before the export.
            tool.FireProjectSave(prj);
            Application.DoEvents();

            // Save project as XML.  
            if (prj.SaveProjectAsXML(path))
            {
                // save to settings
                tool.SetLoadSaveFile(path);
            }
            else
            {
                // On failure the remembered file location is left unchanged, and the message names
                // the full target path.
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.SaveProjectAsXmlIECCommand_Execute_Can_not_to_export_project, path), "EAS II");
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

            // Only IsProjectOpened is checked here; neither ReadOnly nor the connection state
            // blocks the export.
            return prj.IsProjectOpened;
        }
        #endregion
    }
}
