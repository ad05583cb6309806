#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Saves the tool's active project (the selected one while none is active), whatever node was
    /// right-clicked last; the ribbon's save button runs it.
    /// </summary>
    public class SaveActiveProjectCommand : SaveProjectCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            SaveProject(toolModel, GetActiveProject(toolModel));
        }

        public override bool CanExecute(object parameter)
        {
            var toolModel = parameter as DriveUPtoolModel;
            return toolModel != null && !toolModel.DebugModel.IsRunning() && IsChanged(toolModel, GetActiveProject(toolModel));
        }

        private static DriveProjectModel GetActiveProject(DriveUPtoolModel toolModel)
        {
            return toolModel.ActiveProject ?? toolModel.SelectedProject;
        }
    }
}
