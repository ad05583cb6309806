/*
 * Runs the same test command step once for each recorded experiment step, in list order. Before
 * each run it sets RuntimeModel.CurrentExperimentStep and updates the progress status. It stops at
 * the first false result unless a resume was requested. On a resume it jumps back to the step at
 * which the experiment resumes.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class TestListProcessCommandStep : CommandStep
    {
        private ICommandStep _testProcessCommandStep;

        public TestListProcessCommandStep(ICommandStep testProcessCommandStep)
        {
            _testProcessCommandStep = testProcessCommandStep;
        }

        protected override bool ExecuteStep()
        {
            var result = true;

            // If any of these objects is null, no step runs and the method returns true.
            if (ExperimentModel != null
                        && ExperimentModel.ExperimentData != null
                        && ExperimentModel.ExperimentData.ExperimentStepsResults != null
                        && ExperimentModel.ExperimentProcess != null)
            {
                // The loop condition checks result, so the first false ends the loop and becomes
                // the return value.
                for (int i = 0; i < ExperimentModel.ExperimentData.ExperimentStepsResults.Count && result != false; i++)
                {
                    ExpStepResultModel expStepResult = ExperimentModel.ExperimentData.ExperimentStepsResults[i];
                    result = StartTestProcess(expStepResult);

                    if (ExperimentModel.ExperimentProcess.ExperimentState == Model.ExperimentState.ResumeRequested)
                    {
                        result = true;

                        // Setting i to Index - 2 lets the loop's i++ land on Index - 1. For
                        // example, Index 5 sets i to 3, and the next run uses list position 4.
                        // Result is forced back to true so the loop continues, and the state
                        // returns to Running.
                        i = RuntimeModel.FirstExperimentStepOnResume.ExpStepModel.Index - 2;
                        ExperimentModel.ExperimentProcess.ExperimentState = Model.ExperimentState.Running;
                    }
                }
            }

            return result;
        }

        private bool StartTestProcess(ExpStepResultModel expStepResult)
        {
            RuntimeModel.CurrentExperimentStep = expStepResult;
            ExperimentModel.ExperimentProcess.EntireProcessProgress.Status = string.Format(Resources.ExecuteTestProgressMessage, expStepResult.ExpStepModel.Index, ExperimentModel.ExperimentData.ExperimentStepsResults.Count);

            // The same _testProcessCommandStep instance is reused for every step. Which step it
            // works on comes from CurrentExperimentStep, set just above.
            return ExperimentExecutor.RunCommandStep(_testProcessCommandStep);
        }
    }
}
