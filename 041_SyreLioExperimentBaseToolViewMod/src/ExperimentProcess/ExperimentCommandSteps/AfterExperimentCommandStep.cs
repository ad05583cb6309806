/*
 * Runs after an experiment to power off the targets that the runtime model recorded as powered
 * during the run. It does this through one PowerOffMultipleTargetsCommandStep that handles group
 * children only. The work is wrapped in an Other progress activity that the finally block ends.
 * When the power-off fails, the names collected in the failed list are joined into a single error
 * message.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.Enums;
using SyreLio.Target.Model;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    /// <summary>
    /// This command step triggers different after experiment actions such as:
    ///     1. PowerOff all axes the were powered by this experiment (and power off the groups)
    /// </summary>
    public class AfterExperimentCommandStep : CommandStep
    {
        protected override bool ExecuteStep()
        {
            bool result = true;
            ProgressBaseModel progress = null;

            try
            {
                progress = ExperimentExecutor.ProcessProgressManager.UpdateActivityStart(null, ExperimentActivityType.Other, 0);

                IList<ICommandStep> commandSteps = new List<ICommandStep>();

                IList<ITargetModel> powerOffAxes = RuntimeModel.TargetsPoweredDuringExperiment;
                commandSteps.Add(new PowerOffMultipleTargetsCommandStep(powerOffAxes, false, GroupPowerMode.ChildrenOnly));
                // Cleared first so the list holds only failures from this power-off run.
                RuntimeModel.TargetsPoweredOffFailed.Clear();
                result = ExperimentExecutor.RunCommandStepsAsync(commandSteps);

                if (!result)
                {
                    StringBuilder failedAxes = new StringBuilder();
                    foreach (ITargetModel target in RuntimeModel.TargetsPoweredOffFailed)
                    {
                        failedAxes.AppendFormat(" {0},", target.Name);
                    }

                    if (failedAxes.Length > 0)
                    {
                        // Drops the trailing comma: targets A and B build " A, B," and become " A,
                        // B".
                        failedAxes.Remove(failedAxes.Length - 1, 1);
                    }

                    // Chooses axis for exactly one failure and axes for any other count, including
                    // zero.
                    string format = RuntimeModel.TargetsPoweredOffFailed.Count == 1 ? "axis" : "axes";
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, false, "MultiPowerOffFaild", format, failedAxes.ToString());
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                ExperimentExecutor.ProcessProgressManager.UpdateActivityEnd(progress);
            }

            return result;
        }        
    }
}
