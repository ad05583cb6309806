/*
 * Creates a folder in the project tree after asking the user for its name. A static
 * ProjectTreeReader, shared by the static helpers, reads the project's existing folders.
 * PrepareSubFolderName builds it to propose a default name. GetSubFolderName reuses it while
 * showing a text-input dialog whose ValidateFolderName handler turns the OK button on or off on
 * each validation, then re-checks the result and clears the reader. Execute saves the project,
 * runs these two steps in order and hands a new FolderModel to the programming model for
 * insertion.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core;
using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.Core.WPF.ControlHost;

using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class AddNewFolderIECCommand : BaseCommandEx
    {
        /// <summary>
        /// The reader belongs to one project at a time. It is rebuilt whenever it is null or
        /// IsTheOwner rejects the project, and GetSubFolderName sets it back to null when it
        /// returns, so the next use reads the tree afresh.
        /// </summary>
        private static ProjectTreeReader projectTree;
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            ProjectModel project = GetProjectModel(parameter);
            FolderModel folder = GetFolderModel(parameter);
            if (project == null && folder == null)
                return;

            // When the parameter gives only a folder, the project comes from that folder. The
            // folder, possibly null, becomes the parent of the new folder model.
            if (project == null)
                project = folder.Project;
            if (project == null)
                return;

            // The project is saved before the folder tree is read for the default name.
            project.SaveProject();

            string name = PrepareSubFolderName(project);

            var res = GetSubFolderName(Resources.AddNewFolderIECCommand_Execute_Create_New_Folder, project, ref name);

            if (!res)
                return;
            var folderModel = new FolderModel(name, project, folder);

            programming.FireInsertProjectsItem(folderModel);
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;
            ProjectModel project = GetProjectModel(parameter);
            FolderModel folder = GetFolderModel(parameter);
            if (project == null && folder == null)
                return false;

            if (project == null)
                project = folder.Project;

            if (project == null || project.ReadOnly)
                return false;

            if (!project.IsProjectOpened)
                return false;

            return project.IsProjectNotConnected;
        }

        public static string PrepareSubFolderName(ProjectModel project)
        {
            if (projectTree == null || !projectTree.IsTheOwner(project))
                projectTree = new ProjectTreeReader(project.Folder);
            // With no folders yet the proposal is "Folder1". Otherwise CheckAndChange derives it
            // from the base "Folder", starting from an empty string.
            if (projectTree.HasFolders)
            {
                string result = "";
                projectTree.CheckAndChange(ref result, "Folder");
                return result;
            }
            else
                return "Folder1";

        }
        public static bool GetSubFolderName(string title, ProjectModel project, ref string name)
        {
            if (projectTree == null || !projectTree.IsTheOwner(project))
                projectTree = new ProjectTreeReader(project.Folder);

            var inputPanel = new InputTextPanel();
            var controlHost = new ControlHostWindow(inputPanel, MessageResult.Cancel)
            {
                Title = title,
                Result = MessageResult.Ok,
                ResizeMode = ResizeMode.NoResize
            };
            // The second button is OK; OpenEnter and CloseEnter turn it on or off together with
            // the Enter key.
            controlHost.DefineButtons(Resources.ShowModal_Cancel, Resources.ShowModal_OK, "");

            inputPanel.ValidateText += (value, errorProvider) => ValidateFolderName(value, errorProvider, controlHost);

            inputPanel.Text = name;

            bool res = controlHost.ShowMessageDialog() == MessageResult.Ok;
            if (res)
            {
                name = inputPanel.Text;
                // The name is checked again after the dialog closes. A duplicate shows an error
                // and makes the method return false, as Cancel does.
                if (projectTree != null && projectTree.Contains(name))
                {
                    ErrorHelper.ShowErrorMessage(ErrorHelper.IdSameFolderName, new[] { name });
                    res = false;
                }
            }
            projectTree = null;
            return res;
        }

        private static void ValidateFolderName(string value, IDataErrorProvider errorProvider,
                                        ControlHostWindow controlHost)
        {
            // The checks run in a fixed order. The first one that fails sets the error, disables
            // OK and Enter, and returns; only text that passes all of them enables them again.
            // Blank text is rejected first, which also keeps value[0] and the last-character index
            // below within range.
            if (String.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Resources.Folder_name_is_empty;
                CloseEnter(controlHost);
                return;
            }

            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = String.Format(Resources.Folder_name_is_too_long, value);
                CloseEnter(controlHost);
                return;
            }

            // For example, "1Folder" fails here, and "Folder 2 " fails the next check because of
            // its trailing space.
            if (char.IsLetter(value[0]) == false)
            {
                errorProvider.Error = String.Format(Resources.Folder_name_must_to_start_from_letter, value);
                CloseEnter(controlHost);
                return;
            }

            if (char.IsWhiteSpace(value[value.Length - 1]))
            {
                errorProvider.Error = String.Format(Resources.Folder_name_have_invalid_last_symbol, value);
                CloseEnter(controlHost);
                return;
            }

            if (FileHelper.HasInvalidFileNameChars(value))
            {
                errorProvider.Error = String.Format(Resources.Folder_name_have_invalid_symbol, value);
                CloseEnter(controlHost);
                return;
            }
            if (FileHelper.HasNotLatinChars(value))
            {
                errorProvider.Error = String.Format(Resources.Folder_name_must_to_contains_only_Latin_symbols, value);
                CloseEnter(controlHost);
                return;
            }

            // This duplicate check runs only while the reader exists and is skipped when
            // projectTree is null.
            if (projectTree != null && projectTree.Contains(value))
            {
                errorProvider.Error = String.Format(Resources.Folder_with_name_already_exist, value);
                CloseEnter(controlHost);
                return;
            }

            OpenEnter(controlHost);
        }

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
