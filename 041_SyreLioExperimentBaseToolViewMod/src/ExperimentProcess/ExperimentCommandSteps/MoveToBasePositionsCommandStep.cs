/*
 * Runs one activity that moves every target in the experiment settings' base-target view to its
 * base position. It builds one MoveToBasePositionCommandStep per target and hands the whole list
 * to the executor. Progress is bracketed by an activity start and end on the process progress
 * manager, and the process status text is set before any move runs.
 */
using System;
using System.Collections.Generic;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class MoveToBasePositionsCommandStep : CommandStep
    {
        #region Overrides
        protected override bool ExecuteStep()
        {
            IList<ICommandStep> commandsToExecute = new List<ICommandStep>();
            bool success = false;
            ProgressBaseModel prProgress = null;
            try
            {

                // Start is recorded first so the finally block has a progress entry to close. If
                // this call itself throws, prProgress stays null, and that null is what
                // UpdateActivityEnd receives.
                prProgress = ExperimentExecutor.ProcessProgressManager.UpdateActivityStart(null, ExperimentActivityType.MoveToBasePositions);
                ExperimentModel.ExperimentProcess.CurrentProcessProgress.Status = Resources.MoveToBasePositionsMessage;
                ICommandStep command;
                foreach (Target.Model.ITargetModel target in ExperimentModel.ExperimentSettings.BaseTargetsView)
                {
                    command = new MoveToBasePositionCommandStep(target);
                    commandsToExecute.Add(command);
                }
                double totalPosWaitTime;
                // The step's result is the executor's combined result for all moves; the total
                // wait time it reports through the out parameter is not used here.
                success = ExperimentExecutor.RunCommandStepsAsync(commandsToExecute, out totalPosWaitTime);
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the activity is ended even when
                // a move throws.
                ExperimentExecutor.ProcessProgressManager.UpdateActivityEnd(prProgress);
            }
            return success;
        }

        protected override string GetStatusMassage()
        {
            return Resources.MoveToBasePositionsMessage;
        }
        #endregion //Overrides
    }
}
