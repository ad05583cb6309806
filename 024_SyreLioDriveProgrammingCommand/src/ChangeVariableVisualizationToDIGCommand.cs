/*
 * Toggles the HexView flag of the right-clicked project. Execute reaches the toggle only when
 * CanExecute allows it, and CanExecute returns false for every parameter.
 */
using SyreLio.Core.UI.WPF;
using SyreLio.DriveProgramming.Model;

namespace SyreLio.DriveProgramming.Command
{
    public class ChangeVariableVisualizationToDIGCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            DriveProjectModel project = toolModel.Solution.GetProjectByName(toolModel.RightClickSelectionResults.SelectedNodeName);
            if (!project.HexView)
            {
               project.HexView = true;
            }
            else
            {
               project.HexView = false;
            }
        }

        public override bool CanExecute(object parameter)
        {
            return false;
        }
    }
}
