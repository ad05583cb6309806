/*
 * Sets the Start button tooltip to a resource key chosen from the experiment state.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel;

namespace SyreLio.AutomatedIdentification.ViewModel
{
    public class StartAIExperimentVMCommand : StartExperimentVmCommand
    {
        protected override void OnExperimentStateChanged(ExperimentState experimentState)
        {
            // Started maps to a continue key, StoppedInMiddle to a continue-running-line key, and
            // every other state to the start key.
            switch (experimentState)
            {
                case ExperimentState.Started:
                    base.ToolTip = "ExperimentTool_Continue";
                    break;
                case ExperimentState.StoppedInMiddle:
                    base.ToolTip = "ExperimentTool_ContinueRunningLine_ToolTipText";
                    break;
                default:
                    base.ToolTip = "ExperimentTool_Start";
                    break;
            }
        }
    }
}
