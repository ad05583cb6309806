#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.DriveProgramming.Model;
    using SyreLio.DriveProgramming.Model.Interface;
    using SyreLio.ErrorProcessing;

    /// <summary>
    /// Removes the right-clicked or selected project from the solution; its files stay on disk. The
    /// open editor of its program is saved and closed first. Not while a debug session runs.
    /// </summary>
    public class RemoveProjectCommand : NoneRuntimeCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            DriveProjectModel project = GetProjectModel(toolModel);

            IProgramEditorModel editor = toolModel.GetProgramEditorModel(project.ActiveProgramPath);
            if (editor != null)
            {
                if (editor.IsChanged)
                {
                    editor.Save();
                }
                toolModel.CloseBeforeRemove(project.ActiveProgramPath);
            }
            project.SaveModel();

            if (!toolModel.Solution.RemoveProject(project))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "projectRemoveProject", project.ProjectName);
                return;
            }

            if (toolModel.SelectedProject == project)
            {
                toolModel.SelectedProject = null;
            }
            toolModel.Solution.SaveModel();
        }
    }
}
