using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Detaches from the application of the active project: the project is disconnected from the
    /// target and the application keeps running there.
    /// </summary>
    public class DetachFromProjectIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null) return;

            var projectModel = programmingModel.ActiveProject;
            if (projectModel == null || !projectModel.IsProjectConnected) return;

            projectModel.DisconnectProjectCrossThread(programmingModel);
            PrintRuntimeMessage(programmingModel, Resources.DetachFromProjectIECCommand_Execute_Application_detached);
            programmingModel.FireUpdateAccessibility();
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null || programmingModel.ActiveProject == null)
                return false;

            return programmingModel.ActiveProject.IsProjectConnected;
        }
    }
}
