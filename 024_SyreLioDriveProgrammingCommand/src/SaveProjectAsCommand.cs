#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System;
    using System.IO;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;

    /// <summary>
    /// Saves the right-clicked or selected project under the name and folder chosen in the project
    /// dialog: its program (with the editor's unsaved text) is written as the new project's program
    /// and the new project takes the old one's place in the solution. The old files stay as they
    /// were last saved.
    /// </summary>
    public class SaveProjectAsCommand : NoneRuntimeCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            DriveProjectModel project = GetProjectModel(toolModel);
            string location = Path.GetDirectoryName(project.ProjectDirectory) ?? project.ProjectDirectory;
            INewProjectViewModel dialog = NewProjectCommand.ShowProjectDialog(toolModel, location, project.ProjectName, project.Mode, true);
            if (dialog == null)
            {
                return;
            }

            string oldProgram = project.ActiveProgramPath;
            IProgramEditorModel editor = toolModel.GetProgramEditorModel(oldProgram);
            string newProjectPath = Path.Combine(dialog.ProjectFolder, dialog.ProjectName + ".GallerexPRJ");
            if (string.Equals(Path.GetFullPath(newProjectPath), Path.GetFullPath(Path.Combine(project.ProjectDirectory, project.ProjectName + ".GallerexPRJ")), StringComparison.OrdinalIgnoreCase))
            {
                // The same name in the same folder is a plain save.
                if (editor != null && editor.IsChanged)
                {
                    editor.Save();
                }
                project.SaveModel();
                return;
            }

            DriveProjectModel newProject = NewProjectCommand.CreateProject(toolModel, dialog, project);
            if (newProject == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(oldProgram))
            {
                string newProgram = dialog.ProgramPath;
                if (editor != null)
                {
                    File.WriteAllText(newProgram, editor.EditorContent ?? string.Empty);
                }
                else if (File.Exists(oldProgram) && !string.Equals(Path.GetFullPath(oldProgram), Path.GetFullPath(newProgram), StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(oldProgram, newProgram, true);
                }
                newProject.AddProgram(newProgram);
                newProject.EntryPoint = project.EntryPoint;
                toolModel.CloseBeforeRemove(oldProgram);
            }
            newProject.SaveModel();

            toolModel.Solution.RemoveProject(project);
            NewProjectCommand.AddToSolution(toolModel, newProject);
        }
    }
}
