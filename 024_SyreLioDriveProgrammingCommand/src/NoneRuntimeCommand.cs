/*
 * Base command enabled only when a project can be resolved and no debug session is running.
 * GetProjectModel prefers the project of a right-clicked project node and otherwise returns the
 * selected project; ChangeEntryPointCommand inherits this check.
 */
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.WPF;
using SyreLio.DriveProgramming.Model;

namespace SyreLio.DriveProgramming.Command
{
    public class NoneRuntimeCommand : CommandImpl
    {
        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel == null)
            {
                return false;
            }
            DriveProjectModel project = GetProjectModel(toolModel);
            if (project == null || toolModel.DebugModel.IsRunning())
            {
                return false;
            }
            return true;
        }

        protected DriveProjectModel GetProjectModel(DriveUPtoolModel toolModel)
        {
            DriveProjectModel project = null;
            if (toolModel.RightClickSelectionResults != null && toolModel.RightClickSelectionResults.SelectedNodeType == TreeNodeType.TreeNodeProjectItem)
            {
                project = toolModel.Solution.GetProjectByName(toolModel.RightClickSelectionResults.SelectedNodeName);
            }
            else
            {
                project = toolModel.SelectedProject;
            }
            return project;
        }
    }
}
