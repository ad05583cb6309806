/*
 * Duplicates a project. It asks the user for a new name in a modal dialog that validates the name
 * as it is typed, then checks the name again against the model's rules and the tool's projects. It
 * copies the project folder next to the original and opens the copy as a new project that becomes
 * active. The dialog's validation handler reads ProjectsNameList, which Execute fills from the
 * tool before it shows the dialog. If the copied folder cannot be opened, the command tries to
 * delete it again.
 */
using System;
using System.IO;
using System.Linq;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.UI;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class DuplicateProjectIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Uses the project from the parameter, or the active project if there is none. It stops
        /// without a message when the tool, the project or the dialog is missing or cancelled, and
        /// it shows an error for each later failure.
        /// </summary>
        public override void Execute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return ;
            }
            var project = GetProjectModel(parameter) ?? tool.ActiveProject;
            if (project == null)
            {
                return;
            }
            // Must be set before GetProjectCopyName runs, because ValidateName reads this list on
            // each text change to reject names already in use.
            ProjectsNameList = tool.ProjectsNameList;
            // Default suggestion: a project named "Pump" proposes "PumpCopy".
            string newName = project.Name + @"Copy";
            if(GetProjectCopyName(ref newName) == false)
            {
                return;
            }
            string message;
            // Checks the name against the model's own rules even though the dialog already checked
            // it, and ContainsProject then checks it against the tool's current projects.
            if(ProjectModel.ValidateProjectName(newName, out message) == false)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(ViewModel.Properties.Resources.Invalid_project_name, newName)+"\n"+ViewModel.Properties.Resources.ValidateName_Note + message, "EAS II");
                return ;
            }
            if (tool.ContainsProject(newName))
            {
                MessageModelHelper.ShowErrorMessage(string.Format(ViewModel.Properties.Resources.Project_with_name_already_exist, newName), "EAS II");
                return;
            }
            // The copy becomes a sibling of the original folder: a project in X\Pump copied as
            // PumpCopy goes to X\PumpCopy.
            string newFolder = FileHelper.CombineFolders(FileHelper.GetParentFolder(project.Folder), newName);
            if (project.CopyProject(newFolder) == false)
            {
                MessageModelHelper.ShowErrorMessage(
                    string.Format(
                        ViewModel.Properties.Resources.DuplicateProjectIECCommand_Execute_Cannot_copy,
                        project.Folder, newFolder), "EAS II");
                return ;
            }
            ProjectModel newProject;
            if ((newProject = tool.AddProjectFromDir(newFolder)) == null)
            {
                MessageModelHelper.ShowErrorMessage(string.Format(ViewModel.Properties.Resources.DuplicateProjectIECCommand_Execute_Cannot_open_Project, newFolder), "EAS II");
                try
                {
                    // Recursive delete of the copied folder that could not be opened; if the
                    // delete throws, the user only gets a second error message.
                    System.IO.Directory.Delete(newFolder, true);
                }
                catch
                {
                    MessageModelHelper.ShowErrorMessage(
                        string.Format(
                            ViewModel.Properties.Resources.DuplicateProjectIECCommand_Execute_Folder_can_not_be_removed,
                            newFolder), "EAS II");
                }
                return;
            }
            // Only after a successful open is the copy made active and the tree rebuilt.
            tool.ActiveProjectName = newName;
            tool.FireBuildTree();
        }
        /// <summary>
        /// Enabled only when a project resolves the same way as in Execute, is not read-only and
        /// reports IsProjectNotConnected.
        /// </summary>
        public override Boolean CanExecute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }
            var project = GetProjectModel(parameter) ?? tool.ActiveProject;
            if (project == null || project.ReadOnly)
            {
                return false;
            }
            return project.IsProjectNotConnected;
        }
        /// <summary>
        /// Updates copyName only when the dialog ends with OK, and returns true only in that case,
        /// so a cancelled dialog leaves the suggested name as it was.
        /// </summary>
        private bool GetProjectCopyName(ref string copyName)
        {
            InputTextPanel copyNamePanel = new InputTextPanel();

            ControlHostWindow controlHost = new ControlHostWindow(copyNamePanel, MessageResult.Cancel);
            controlHost.Title = ViewModel.Properties.Resources.DuplicateProjectIECCommand_Duplicate_Project;
            controlHost.Result = MessageResult.Ok;
            controlHost.ResizeMode = System.Windows.ResizeMode.NoResize;
            // Button 2 is OK here, which is the button that OpenEnter and CloseEnter enable and
            // disable.
            controlHost.DefineButtons(ViewModel.Properties.Resources.ShowModal_Cancel,
                                      ViewModel.Properties.Resources.ShowModal_OK, "");

            // The lambda captures controlHost so that each validation can switch the OK button and
            // the Enter key on or off.
            copyNamePanel.ValidateText += (value, errorProvider) => ValidateName(value, errorProvider, controlHost);
            copyNamePanel.Title = ViewModel.Properties.Resources.DuplicateProjectIECCommand_New_Project_Name;
            copyNamePanel.Text = copyName;

            Boolean isDone = (controlHost.ShowMessageDialog() == MessageResult.Ok);
            if (isDone)
            {
                copyName = copyNamePanel.Text;
            }

            return isDone;
        }
        /// <summary>
        /// Runs the checks in order and stops at the first failure. That failure sets the error
        /// text and disables OK and Enter. Only a name that passes every check enables them again.
        /// For example, "1Pump" fails the first-letter check and "Pump Copy" fails the symbol check
        /// because of its space.
        /// </summary>
        private void ValidateName(String value, IDataErrorProvider errorProvider, ControlHostWindow controlHost)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = ViewModel.Properties.Resources.DuplicateProjectIECCommand_ValidateName_Project_name_is_empty;
                CloseEnter(controlHost);
                return;
            }
            if (value.Length > ProjectModel.MaxProjectNameLength)
            {
                errorProvider.Error = string.Format(ViewModel.Properties.Resources.DuplicateProjectIECCommand_ValidateName_Project_name_is_too_long, value);
                CloseEnter(controlHost);
                return ;
            }
            if (Char.IsLetter(value[0]) == false)
            {
                errorProvider.Error = string.Format(ViewModel.Properties.Resources.DuplicateProjectIECCommand_ValidateName_Project_name_must_to_start_from_letter, value);
                CloseEnter(controlHost);
                return ;
            }
            if (value.IndexOfAny(new[] {' ', '\t',
                                                    '+', '*', '/', '\\',
                                                    '\'', '"', '&', '~', '^', '<', '>',
                                                    '[', ']', '(', ')', 
                                                    '!', '?', '.', ',', ':', ';' }) != -1)
            {
                errorProvider.Error = string.Format(ViewModel.Properties.Resources.DuplicateProjectIECCommand_ValidateName_Project_name_have_invalid_symbol, value);
                CloseEnter(controlHost);
                return ;
            }
            // The comparison ignores case, so "pumpcopy" is rejected when "PumpCopy" exists. A
            // null list skips this check.
            if (ProjectsNameList != null && ProjectsNameList.Any(name => string.Compare(name, value, StringComparison.OrdinalIgnoreCase) == 0))
            {
                errorProvider.Error = ViewModel.Properties.Resources.DuplicateProjectIECCommand_ValidateName_Project_with_same_name_already_exist;
                CloseEnter(controlHost);
                return ;
            }
            OpenEnter(controlHost);
            return ;
        }
        /// <summary>
        /// Names of the tool's projects, taken from the tool on each Execute; ValidateName uses
        /// them to detect duplicates.
        /// </summary>
        protected String[] ProjectsNameList { get; set; }

        /// <summary>
        /// OpenEnter and CloseEnter always change OK and Enter together, so the dialog can't be
        /// confirmed by either one while the name is invalid.
        /// </summary>
        private static void OpenEnter(ControlHostWindow controlHost)
        {
            controlHost.IsButton2Enabled = true;
            controlHost.IsEnterCommandEnabled = true;
        }
        private static void CloseEnter(ControlHostWindow controlHost)
        {
            controlHost.IsButton2Enabled = false;
            controlHost.IsEnterCommandEnabled = false;
        }
    }
}
