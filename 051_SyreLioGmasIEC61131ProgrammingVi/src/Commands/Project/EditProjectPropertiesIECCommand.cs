/*
 * Lets the user edit a project's properties in a modal dialog and apply them, renaming the project
 * on disk when the name changes. Execute finds the programming model and the project (the one
 * passed in, else the active one), saves it, and shows the dialog either read-only or editable.
 * When the user confirms a change, it stores and saves the properties. A name that differs
 * ignoring case goes through RenameProject. RenameProject checks the name with
 * ValidateProjectName, closes the editors, records and drops the target links, removes the
 * project, moves its folder and adds it back from the new folder. CanExecute uses the same project
 * lookup and allows the command only for an opened project that is not connected.
 */
using System;
using System.IO;
using System.Windows;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Edit project properties
    /// </summary>
    public class EditProjectPropertiesIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null) return;

            // When the parameter carries no project, the active project is used; CanExecute uses
            // the same lookup, so both agree on which project is meant.
            var projectModel = GetProjectModel(parameter);
            if (projectModel == null)
            {
                projectModel = programmingModel.ActiveProject;
                if (projectModel == null) return;
            }

            projectModel.SaveProject();

            // The title wording differs for a read-only project, and the same ReadOnly flag goes
            // to the dialog.
            var title = projectModel.ReadOnly ? String.Format(Resources.EditProjectPropertiesIECCommand_Execute_Properties_Read_Only, projectModel.Name) 
                : String.Format(Resources.EditProjectPropertiesIECCommand_Execute_Properties, projectModel.Name);
            var projectProperties = projectModel.Properties;

            // If the dialog returns false, the project is left untouched.
            if (!ProjectPropertiesControl.ShowModal(projectProperties, title, 480, 480, projectModel.ReadOnly))
                return;

            // If IsChanged is false there is nothing to apply, so the second save and every
            // message are skipped.
            if (!projectProperties.IsChanged)
                return;

            projectModel.Properties = projectProperties;
            projectModel.SaveProject();

            // The compare ignores case, so changing only letter case, e.g. "Motor" to "MOTOR",
            // counts as the same name and no folder move happens.
            if (String.Compare(projectModel.Name, projectProperties.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                PrintBuildMessage(programmingModel, Resources.EditProjectPropertiesIECCommand_Execute_Project_Properties_have_been_changed);
            else
                RenameProject(projectModel, projectProperties, programmingModel);

            // This runs after either branch, including a rename that was rejected or failed.
            programmingModel.FireUpdateAccessibility();
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return false;
         
            var projectModel = GetProjectModel(parameter);
            if (projectModel == null)
            {
                projectModel = programmingModel.ActiveProject;
                if (projectModel == null)
                    return false;
            }
         
            return projectModel.IsProjectOpened && projectModel.IsProjectNotConnected;
        }

        /// <summary>
        /// Moves the project folder to the new name and relinks targets; a failed move reopens the
        /// project from its old folder, and a failed reopen makes the first project active instead.
        /// </summary>
        private void RenameProject(ProjectModel oldProject, ProjectProperties projectProperties, ProgrammingModel programmingModel )
        {
            // The old name and folder are captured first because the recovery path needs them
            // after oldProject has been removed from the model.
            var oldName = oldProject.Name;
            var oldFolder = oldProject.Folder;

            var newName = projectProperties.Name;
            var newFolder = projectProperties.Folder;

            // A rejected name returns before any editor is closed or any link is removed, so the
            // loaded project stays as it is.
            if (!ValidateProjectName(programmingModel, newName))
                return;

            programmingModel.FireTemporaryCloseAllProjectEditors(oldProject);

            // The target links are recorded before unlinking, so they can be restored to whichever
            // folder the project ends up in.
            var linkedTargetsIds = programmingModel.GetLinkedTargets(oldProject);
            programmingModel.UnlinkProjectFromTargets(oldProject);

            // The project leaves the model before its folder is moved.
            programmingModel.RemProject(oldProject, true);

            var dirInfo = new DirectoryInfo(oldFolder);

            try
            {
                // DirectoryInfo.MoveTo throws if the destination already exists or the folder
                // cannot be moved, and that lands in the catch below.
                dirInfo.MoveTo(newFolder);
            }
            catch (Exception exception)
            {
                // If the move fails the project is added back from its old folder, relinked and its
                // editors restored.
                MessageModelHelper.ShowErrorMessage(Resources.RenameProject_Can_t_move_Project + oldName + " :\n" + exception.Message, "EAS II");

                if (programmingModel.AddProjectFromDir(oldFolder, "") != null)
                {
                    programmingModel.LinkProjectToTargets(linkedTargetsIds, oldFolder);
                    programmingModel.SaveLinksToTargets();
                    programmingModel.ActiveProjectName = oldName;
                    programmingModel.FireBuildTree();
                    programmingModel.FireRestoreTemporaryClosedProjectEditors(programmingModel.ActiveProject);
                }

                // IsOk is false even when the old project was added back and relinked.
                IsOk = false;
                return;
            }

            // Success means the moved folder could be loaded again as a project.
            IsOk = programmingModel.AddProjectFromDir(newFolder, "") != null;

            if (IsOk)
            {
                programmingModel.LinkProjectToTargets( linkedTargetsIds, newFolder );
            }

            // This runs on both outcomes, after the unlink above, so the saved links reflect
            // whether relinking happened.
            programmingModel.SaveLinksToTargets();

            if (IsOk)
            {
                programmingModel.ActiveProjectName = newName;
                programmingModel.FireBuildTree();

                programmingModel.FireRestoreTemporaryClosedProjectEditors(programmingModel.ActiveProject);

                PrintBuildMessage(programmingModel, String.Format(Resources.EditProjectPropertiesIECCommand_RenameProject_Project_have_been_renamed, oldName, newName));

            }
            else
            {
                // If the moved folder cannot be opened, the first project becomes active and an
                // error names the new folder; the folder stays at its new location.
                programmingModel.SetFirstProjectAsActive();
                programmingModel.FireBuildTree();

                MessageModelHelper.ShowErrorMessage(String.Format(Resources.EditProjectPropertiesIECCommand_RenameProject_Can_t_open_Project, newName) +
                                                    "\n" + Resources.EditProjectPropertiesIECCommand_RenameProject_from + newFolder,
                                                     "EAS II");
            }
        }

        /// <summary>
        /// Checks the name's validity first and then whether a loaded project already has it, shows
        /// an error for the first check that fails and returns false.
        /// </summary>
        private bool ValidateProjectName(ProgrammingModel programmingModel, string newName)
        {
            String failReason;

            if (!ProjectModel.ValidateProjectName(newName, out failReason))
            {
                // Invalid file name.
                MessageModelHelper.ShowErrorMessage(String.Format(Resources.Invalid_project_name, newName) +
                                                    "\n" + Resources.ValidateName_Note + failReason,
                                                    "EAS II");

                return false;
            }

            if (programmingModel.ContainsProject(newName))
            {
                MessageModelHelper.ShowErrorMessage(String.Format(Resources.Program_name_already_exist, newName),
                                                    "EAS II");

                return false;
            }

            return true;
        }
    }

}
