/*
 * Copies a program within its own project or into another open project, with the target project
 * and new name taken from a modal dialog. A same-project copy is made by the program model itself
 * and placed in the source's tree folder. A cross-project copy exports the saved source to a fixed
 * temporary file, imports that file into the target under the new name, and makes the target the
 * active project. Both paths end by inserting the new program into the projects view. The dialog's
 * validator rejects names already used in the selected project through innerProjects, which is set
 * only while the dialog is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Wrappers;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class CopyProgramIECCommand : BaseCommandEx
    {
        /// <summary>
        /// The path is rebuilt on each read but is always the same file in the user's temp folder.
        /// Every cross-project copy writes to this file and then deletes it.
        /// </summary>
        public string TempSrcFile
        {
            get { return Path.Combine(Path.GetTempPath(), "Temp.src"); }
        }

        /// <summary>
        /// Holds the open projects only while GetNewName shows the dialog, so that ValidateName can
        /// check names in the chosen project. It is null at all other times.
        /// </summary>
        private ProjectsCollection innerProjects;

        public override void Execute(object parameter)
        {
            ProgrammingModel progModel = GetProgrammingModel(parameter);

            if (progModel == null)
                return;

            ProgramModel prg = GetProgramModel(parameter);
            if (prg == null || prg.Project == null)
                return;

            //Save file before copy
            progModel.FireSaveFile(prg);

            string projectName = prg.Project.Name;
            // The suggested name is only the dialog's starting text, and projectName starts as the
            // source's project.
            string programName = ProgramModel.PrepareNewName(prg, "");

            //Get program Name
            if (!GetNewName(progModel.Projects, ref projectName, ref programName))
                return;

            ProgramModel newProgram;
            // Names are compared case-insensitively, so a project name that differs only in case
            // counts as the source's own project.
            if (String.Compare(projectName, prg.Project.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // The copy keeps the source's comment, section and parent ID. A null result is
                // reported as a name that already exists.
                newProgram = prg.CopyProgram(programName, prg.Comment, prg.ProgramSection, prg.ParentID, true);
                if (newProgram == null)
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.ValidateName_Program_already_exist, programName), "EAS II");
                    return;
                }

                FolderModel folder = prg.ProjectTreeFolder;
                if (folder != null)
                    newProgram.ProjectTreeFolder = folder;
            }
            else
            {
                //Project name is incorrect
                if (!progModel.ContainsProject(projectName))
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.Invalid_Project, projectName), "EAS II");
                    return;
                }

                //other project

                ProjectModel iecProject = progModel.Projects[projectName];
                //program name already use
                if (iecProject.ContainsProgram(programName))
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.ValidateName_Program_already_exist, programName), "EAS II");
                    return;
                }

                // Exporting to the temp file is the transfer format between projects. If the
                // export fails, nothing is imported.
                if(!prg.ExportProgram(TempSrcFile))
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.CopyProgramIECCommand_Execute_Can_not_to_export_Program, prg.Name), "EAS II");
                    return;
                }

                newProgram = iecProject.ImportProgram(TempSrcFile, programName, false);

                // The temp file is deleted once ImportProgram returns, whether or not it produced
                // a program.
                File.Delete(TempSrcFile);

                if (newProgram == null)
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.CopyProgramIECCommand_Execute_Can_not_to_import_Program, programName), "EAS II");
                    return;
                }

                // Only the cross-project path changes the active project. The insert below runs
                // for both paths.
                progModel.ActiveProject = iecProject;
            }

            progModel.FireInsertProjectsItem(newProgram);
        }

        /// <summary>
        /// Determines whether a command can execute in its current state
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null</param>
        /// <returns>true, if this command can be executed; otherwise, false</returns>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel progModel = GetProgrammingModel(parameter);

            if (progModel == null)
                return false;

            ProgramModel prog = GetProgramModel(parameter);
            if (prog == null)
                return false;

            ProjectModel iecProject = prog.Project;
            if (iecProject == null || iecProject.ReadOnly)
                return false;

            // Copying is enabled only when the source's project is writable and not connected.
            return iecProject.IsProjectNotConnected;
        }

        private bool GetNewName(ProjectsCollection projects, ref string projectName, ref string programName)
        {
            innerProjects = projects;
            // The collection's keys fill the dialog's combo, so only projects already open can be
            // chosen.
            List<string> keys = projects.Select(pair => pair.Key).ToList();

            //Show dialog
            InputTextComboPanel pan = new InputTextComboPanel(keys, projectName, programName);
            ControlHostWindow win = new ControlHostWindow(pan, Properties.Resources.ShowModal_Cancel, Properties.Resources.ShowModal_OK, "", MessageResult.Ok)
            {
                Title = Properties.Resources.CopyProgramIECCommand_GetNewName_Copy_Program,
                ResizeMode = System.Windows.ResizeMode.NoResize,
            };


            pan.ValidateText += ValidateName;
            MessageResult dr = win.ShowMessageDialog();

            bool result = dr == MessageResult.Ok;

            // programName and projectName are written only on OK. On cancel Execute stops with
            // nothing changed.
            if (result)
            {
                programName = pan.Text;
                projectName = pan.ComboSelected;
            }

            // After the dialog closes, the handler is detached and innerProjects is cleared.
            pan.ValidateText -= ValidateName;

            innerProjects = null;
            return result;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. The length and leading-letter checks
        /// use the name after PrepareNameWithoutExtension, while the symbol check scans the raw
        /// text with '.' in the list. So "Main.x" is rejected for its dot even if the stripped name
        /// passes the first checks.
        /// </summary>
        void ValidateName(string value, IDataErrorProvider errorProvider)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Properties.Resources.ValidateName_Program_name_is_empty;
                return;
            }

            string rawValue = value;
            value = GraphicModel.PrepareNameWithoutExtension(value);
            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = String.Format(Properties.Resources.ValidateName_Program_name_is_too_long, value);
                return;
            }

            if (!Char.IsLetter(value[0]))
            {
                errorProvider.Error = String.Format(Properties.Resources.Program_name_must_to_start_from_letter, value);
                return;
            }

            if (rawValue.IndexOfAny(new[] { ' ', '\t', '-', '+', '*', '/', '\\', '\'', '\"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', '.', ',', ':', ';' }) != -1)
            {
                errorProvider.Error = String.Format(Properties.Resources.Program_name_have_invalid_symbol, value);
                return;
            }

            InputTextComboPanel panel = errorProvider as InputTextComboPanel;
            // If the panel or innerProjects is missing, or the selected project is not in the
            // collection, the existing-name check is skipped.
            if (panel != null && innerProjects != null)
            {
                //Project name exist
                if (innerProjects.ContainsKey(panel.ComboSelected))
                {
                    //program name exist
                    if (innerProjects[panel.ComboSelected].ContainsProgram(value))
                        errorProvider.Error = String.Format(Properties.Resources.ValidateName_Program_already_exist, value);
                }
            }

        }
    }
}
