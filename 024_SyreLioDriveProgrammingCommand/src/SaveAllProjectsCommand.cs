#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.Linq;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Saves every project of the solution (the open editor of its program and its project file),
    /// then the solution's project list. Enabled while any of them has unsaved changes and no debug
    /// session runs.
    /// </summary>
    public class SaveAllProjectsCommand : SaveProjectCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            foreach (DriveProjectModel project in toolModel.Solution.ProjectList.ToList())
            {
                SaveProject(toolModel, project);
            }
            toolModel.Solution.SaveModel();
        }

        public override bool CanExecute(object parameter)
        {
            var toolModel = parameter as DriveUPtoolModel;
            return toolModel != null && !toolModel.DebugModel.IsRunning() &&
                   toolModel.Solution.ProjectList.Any(project => IsChanged(toolModel, project));
        }
    }
}
