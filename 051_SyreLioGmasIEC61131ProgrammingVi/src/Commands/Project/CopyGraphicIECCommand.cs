/*
 * Copies a graphic either within its own project or into another open project, after a modal
 * dialog asks for the target project and a new name. Execute saves the source first and then takes
 * one of two paths. On the same-project path the graphic model makes the copy itself. On the
 * cross-project path an empty graphic is created in the target, the target project is closed, the
 * source file is copied onto the new graphic's path, and the project is reopened. The dialog's
 * validator reads the project list through a field that GetNewName sets only while the dialog is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Wrappers;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class CopyGraphicIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Set by GetNewName just before the dialog opens and reset to null after it closes, so
        /// ValidateName can look for name clashes in the project selected in the combo. While it is
        /// null, the clash check is skipped.
        /// </summary>
        private ProjectsCollection innerProjects;

        public override void Execute(object parameter)
        {
            ProgrammingModel progModel = GetProgrammingModel(parameter);

            if (progModel == null)
                return;

            GraphicModel graph = GetGraphicModel(parameter);
            if (graph == null || graph.Project == null)
                return;

            //Save file before copy

            progModel.FireSaveFile(graph);

            string projectName = graph.Project.Name;
            // The suggested name is only the dialog's starting text, and projectName starts as the
            // source's own project, so pressing OK at once gives a same-project copy.
            string graphName = GraphicModel.PrepareNewName(graph.DatabaseClient, graph.DatabaseProject, graph.Name);

            //Get graphic Name
            if (!GetNewName(progModel.Projects, ref projectName, ref graphName))
                return;

            // The validator checks the name without its extension, and the name used from here on
            // for creating and checking the graphic is the form with the extension.
            graphName = GraphicModel.PrepareNameWithExtension(graphName);

            GraphicModel newGraphic;
            // Names are compared case-insensitively, so choosing a project that differs from the
            // source's project only in case still takes the same-project path.
            if (String.Compare(projectName, graph.Project.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // A null result is reported to the user as a name that already exists.
                newGraphic = graph.CopyGraphic(graphName, "", true);
                if (newGraphic == null)
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.Graphic_with_name_already_exist, graphName), "EAS II");
                    return;
                }

                // The copy goes into the source's tree folder when the source has one. Otherwise
                // it keeps whatever folder CopyGraphic gave it.
                FolderModel folder = graph.ProjectTreeFolder;
                if (folder != null)
                    newGraphic.ProjectTreeFolder = folder;

                progModel.FireInsertProjectsItem(newGraphic);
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
                //graphic name already use
                if (iecProject.ContainsGraphic(graphName))
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.Graphic_with_name_already_exist, graphName), "EAS II");
                    return;
                }

                // This creates a graphic in the target project only so that it has a path. Its
                // content comes from the file copy below.
                newGraphic = iecProject.AddNewGraphic(graphName, "", true);
                if (newGraphic == null)
                {
                    MessageModelHelper.ShowErrorMessage(String.Format(Properties.Resources.CopyGraphicIECCommand_Execute_Can_not_to_create_Graphic, graphName), "EAS II");
                    return;
                }

                string grahicPath = newGraphic.Path;

                // The order matters. Editors are closed before the project is closed, the file is
                // copied while the project is closed, and the editors are restored only after the
                // project is reopened.
                progModel.FireTemporaryCloseAllProjectEditors(iecProject);
                iecProject.CloseProject();

                // The source file was saved at the start of Execute, so the copy includes any
                // unsaved edits.
                FileHelper.CopyFile(graph.Path, grahicPath, true);

                // ReSharper disable once RedundantArgumentName
                iecProject.OpenProject(handle: progModel.Handle);

                progModel.FireRestoreTemporaryClosedProjectEditors(iecProject);

                // After the copy, the target becomes the active project, the tree is rebuilt, and
                // an editor is opened for the graphic. That graphic is looked up by name in the
                // reopened project.
                progModel.ActiveProject = iecProject;

                progModel.FireBuildTree();

                progModel.FireProgrammingModelEventCrossThread(ProgrammingModelEventType.AddGraphicEditor, iecProject.GetGraphic(graphName), true);
            }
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

            GraphicModel graph = GetGraphicModel(parameter);
            if (graph == null)
                return false;

            ProjectModel iecProject = graph.Project;
            if (iecProject == null || iecProject.ReadOnly)
                return false;

            // Copying is enabled only when the source's project is writable and not connected.
            return iecProject.IsProjectNotConnected;
        }

        private bool GetNewName(ProjectsCollection projects, ref string projectName, ref string graphicName)
        {
            innerProjects = projects;
            // The collection's keys fill the dialog's combo, so only projects already open can be
            // chosen.
            List<string> keys = projects.Select(pair => pair.Key).ToList();

            //Show dialog
            InputTextComboPanel pan = new InputTextComboPanel(keys, projectName, graphicName);
            ControlHostWindow win = new ControlHostWindow(pan, Properties.Resources.ShowModal_Cancel, Properties.Resources.ShowModal_OK, "", MessageResult.Ok)
                {
                    Title = Properties.Resources.DuplicateGraphicIECCommand_GetNewName_Copy_Graphic,
                    ResizeMode = System.Windows.ResizeMode.NoResize,
                };

            MessageResult dr;
            // The handler is attached only while the dialog is shown. After the dialog closes it
            // is detached and innerProjects is cleared, so no state carries over to the next call.
            pan.ValidateText += ValidateName;
            dr = win.ShowMessageDialog();
            bool result = dr == MessageResult.Ok;
            if(result)
            {
                // The ref arguments are written only on OK. On cancel they keep their values, and
                // Execute returns without copying.
                graphicName = pan.Text;
                projectName = pan.ComboSelected;
            }

            pan.ValidateText -= ValidateName;
            innerProjects = null;
            return result;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which is stored in
        /// errorProvider.Error. Example: "1Plot" fails the leading-letter rule, and "My Plot" fails
        /// the symbol rule because of its space. Here the symbol list has no '.', and it is applied
        /// to the name after the extension is stripped.
        /// </summary>
        void ValidateName(string value, IDataErrorProvider errorProvider)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Properties.Resources.Graphic_name_is_empty;
                return;
            }

            value = GraphicModel.PrepareNameWithoutExtension(value);
            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = String.Format(Properties.Resources.Graphic_name_is_too_long, value);
                return;
            }

            if (!Char.IsLetter(value[0]))
            {
                errorProvider.Error = String.Format(Properties.Resources.Graphic_name_must_to_start_from_letter, value);
                return;
            }

            if (value.IndexOfAny(new[] { ' ', '\t', '-', '+', '*', '/', '\\', '\'', '\"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', ',', ':', ';' }) != -1)
            {
                errorProvider.Error = String.Format(Properties.Resources.Graphic_name_have_invalid_symbol, value);
                return;
            }

            // The clash check needs the panel, for its combo selection, and innerProjects. If
            // either is missing, or no open project has the selected name, no error is set here.
            InputTextComboPanel panel = errorProvider as InputTextComboPanel;
            if (panel != null && innerProjects != null)
            {
                //Project name exist
                if (innerProjects.ContainsKey(panel.ComboSelected))
                {
                    //gr name exist
                    if (innerProjects[panel.ComboSelected].ContainsGraphic(value))
                        errorProvider.Error = String.Format(Properties.Resources.Graphic_with_name_already_exist, value);
                }
            }



        }
    }
}
