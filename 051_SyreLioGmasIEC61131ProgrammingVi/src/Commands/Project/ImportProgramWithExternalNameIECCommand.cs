/*
 * Imports a program from an .srcx file into a project under a name the user types, then places it
 * in the project tree. Execute and CanExecute find the target project the same way: from the
 * parameter directly, else from a folder or program carried in it. Execute then runs two modal
 * steps in order, a file picker and a name dialog, and stops at the first that returns an empty
 * string. The name dialog checks input through ValidateName, which reads the project from the
 * weakProject field that GetImportProgramName sets just before subscribing.
 */
using System;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class ImportProgramWithExternalNameIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Project whose programs ValidateName checks for duplicates; it is set on each name prompt
        /// and held weakly so the command does not keep the project alive.
        /// </summary>
        private WeakReference weakProject;

        #region Override

        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return;

            ProjectModel projectModelFromParameter = GetProjectModel(parameter);
            FolderModel folderModelFromParameter = GetFolderModel(parameter);
            ProgramModel programModelFromParameter = GetProgramModel(parameter);

            // The parameter may carry a project, a folder or a program; a folder's project is
            // preferred over a program's, and with neither there is no target, so nothing happens.
            if (projectModelFromParameter == null)
            {
                if (folderModelFromParameter != null)
                    projectModelFromParameter = folderModelFromParameter.Project;
                else if (programModelFromParameter != null)
                    projectModelFromParameter = programModelFromParameter.Project;

                if (projectModelFromParameter == null)
                    return;
            }

            //Program chooser file dialog
            string programFullPath = GetImportProgramPath(programmingModel);
            // An empty path means the file picker was not confirmed.
            if (String.IsNullOrEmpty(programFullPath))
                return;

            string importProgramName = GetImportProgramName(programFullPath, projectModelFromParameter);
            // Empty means the name dialog was not closed with OK.
            if (String.IsNullOrEmpty(importProgramName))
                return;

            string errorMessage;
            ProgramModel programModel = projectModelFromParameter.ImportProgram(programFullPath, importProgramName, out errorMessage, true);
            if (programModel == null)
            {
                // A null result signals a failed import; errorMessage then holds the reason shown
                // to the user, and IsOk is cleared.
                IsOk = false;
                MessageModelHelper.ShowErrorMessage(errorMessage, "EAS II");
                return;
            }

            // The new program goes into the folder the command was invoked on, else into the same
            // folder as the program it was invoked on, else into no folder.
            if (folderModelFromParameter != null)
                programModel.ProjectTreeFolder = folderModelFromParameter;
            else if (programModelFromParameter != null)
                programModel.ProjectTreeFolder = programModelFromParameter.ProjectTreeFolder;
            else
                programModel.ProjectTreeFolder = null;

            programmingModel.FireInsertProjectsItem(programModel);
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return false;

            ProjectModel projectModelFromParameter = GetProjectModel(parameter);
            FolderModel folderModelFromParameter = GetFolderModel(parameter);
            ProgramModel programModelFromParameter = GetProgramModel(parameter);

            if (projectModelFromParameter == null)
            {
                if (folderModelFromParameter != null)
                    projectModelFromParameter = folderModelFromParameter.Project;
                else if (programModelFromParameter != null)
                    projectModelFromParameter = programModelFromParameter.Project;

                if (projectModelFromParameter == null)
                    return false;
            }

            // Import is offered only while the project is not connected; the project is resolved
            // as in Execute, so enablement and Execute agree on the target.
            return projectModelFromParameter.IsProjectNotConnected;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the chosen full path, or an empty string for any dialog result other than OK;
        /// only existing .srcx files can be picked, starting in the model's load/save folder.
        /// </summary>
        private static string GetImportProgramPath(ProgrammingModel programmingModel)
        {
            OpenFileDialog openProgramDlg = new OpenFileDialog
            {
                Filter = "SRC files (*.srcx)|*.srcx",
                Title = Resources.ImportProgramWithInnerNameIECCommand_GetImportProgramPath_Import_Program,
                DefaultExt = "srcx",
                AddExtension = true,
                InitialDirectory = programmingModel.GetLoadSaveFileLocation(),
                CheckFileExists = true,
                CheckPathExists = true
            };

            // FileName is read before Dispose releases the dialog.
            string path = openProgramDlg.ShowDialog() == DialogResult.OK ? openProgramDlg.FileName : String.Empty;
            openProgramDlg.Dispose();

            return path;
        }

        private string GetImportProgramName(string path, ProjectModel project)
        {
            if (project == null)
                return String.Empty;

            // The file name is the suggested default, e.g. a path ending in Pump.srcx suggests
            // Pump.
            string programName = System.IO.Path.GetFileNameWithoutExtension(path);

            var inputTextPanel = new InputTextPanel(programName);
            var host = new ControlHostWindow(inputTextPanel, MessageResult.Button1)
                {
                    Title = Resources.ImportProgramWithExternalNameIECCommand_GetImportProgramName_Enter_Program_Name,
                    Result = MessageResult.Button2,
                    ResizeMode = System.Windows.ResizeMode.NoResize
                };
            // Button1 is Cancel and Button2 is OK, so only an OK close returns the edited text
            // below.
            host.DefineButtons(Resources.ShowModal_Cancel, Resources.ShowModal_OK, String.Empty);

            // Set before subscribing because ValidateName reads it whenever the panel validates;
            // the handler is removed afterwards so the panel holds no reference to this command.
            weakProject = new WeakReference(project);
            inputTextPanel.ValidateText += ValidateName;

            programName = host.ShowMessageDialog() == MessageResult.Button2 ? inputTextPanel.Text : String.Empty;

            inputTextPanel.ValidateText -= ValidateName;

            return programName;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure sets the error and stops: blank, too
        /// long, not starting with a letter, forbidden symbol, duplicate. No error set means the
        /// name is accepted.
        /// </summary>
        private void ValidateName(string value, IDataErrorProvider errorProvider)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Resources.ValidateName_Program_name_is_empty;
                return;
            }

            // Length, first letter and duplicate checks apply to the prepared name, the symbol
            // check to the raw text; the blank check above guarantees value[0] has text to read from.
            string rawValue = value;
            value = GraphicModel.PrepareNameWithoutExtension(value);

            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = String.Format(Resources.ValidateName_Program_name_is_too_long, value);
                return;
            }

            if (!char.IsLetter(value[0]))
            {
                errorProvider.Error = String.Format(Resources.Program_name_must_to_start_from_letter, value);
                return;
            }

            if (rawValue.IndexOfAny(new [] {' ', '\t', '-', '+', '*', '/', '\\', '\'', '"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', '.', ',', ':', ';'}) > -1)
            {
                errorProvider.Error = String.Format(Resources.Program_name_have_invalid_symbol, value);
                return;
            }

            // If the project has been collected, the duplicate check is skipped.
            ProjectModel project = weakProject.IsAlive ? (ProjectModel)weakProject.Target : null;
            if (project != null && project.ContainsProgram(value))
                errorProvider.Error = String.Format(Resources.ValidateName_Program_already_exist, value);
        }

        #endregion
    }
}
