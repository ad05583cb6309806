#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;

    /// <summary>
    /// Saves the right-clicked or selected project: the open editor of its program, then the
    /// project file. Enabled while either has unsaved changes and no debug session runs.
    /// </summary>
    public class SaveProjectCommand : NoneRuntimeCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            SaveProject(toolModel, GetProjectModel(toolModel));
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            var toolModel = parameter as DriveUPtoolModel;
            return IsChanged(toolModel, GetProjectModel(toolModel));
        }

        /// <summary>
        /// True when the project file or the open editor of its program has unsaved changes.
        /// </summary>
        protected static bool IsChanged(DriveUPtoolModel toolModel, DriveProjectModel project)
        {
            if (project == null)
            {
                return false;
            }
            IProgramEditorModel editor = toolModel.GetProgramEditorModel(project.ActiveProgramPath);
            return project.IsDirty || (editor != null && editor.IsChanged);
        }

        /// <summary>
        /// Writes the open editor of the project's program (when changed), which marks the project
        /// modified, and the project file (when dirty).
        /// </summary>
        protected static void SaveProject(DriveUPtoolModel toolModel, DriveProjectModel project)
        {
            if (project == null)
            {
                return;
            }
            IProgramEditorModel editor = toolModel.GetProgramEditorModel(project.ActiveProgramPath);
            if (editor != null && editor.IsChanged && editor.Save())
            {
                // A saved edit of a project's program is a modification of that project.
                project.ModificationTime = System.DateTime.Now;
            }
            project.SaveModel();
        }
    }
}
