/*
 * Runs one ResetErrorCommandStep for each target in the list through the experiment executor, as a
 * single step.
 */
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Target.Model;
using System.Collections.Generic;

namespace SyreLio.MoveAndSettle.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class ResetErrorMultipleTargetsCommandStep : CommandStep
    {
        private IList<ITargetModel> _targets;
        public ResetErrorMultipleTargetsCommandStep(IList<ITargetModel> targets)
        {
            _targets = targets;
        }

        protected override bool ExecuteStep()
        {
            IList<ICommandStep> commands = new List<ICommandStep>();
            foreach (TargetModel target in _targets)
            {
                commands.Add(new ResetErrorCommandStep(target));
            }
            // The executor's result is discarded, so this step returns true even when a reset
            // fails. Each list element must be a TargetModel for the loop cast to succeed.
            ExperimentExecutor.RunCommandStepsAsync(commands);
            return true;
        }
    }
}
