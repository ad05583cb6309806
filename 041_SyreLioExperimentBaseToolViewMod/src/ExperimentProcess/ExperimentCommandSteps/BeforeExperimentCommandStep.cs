/*
 * Prepares the hardware before an experiment runs. It gathers the experiment's base targets and
 * adds the network axes that belong to any group among them. It then builds three sub-steps: clear
 * errors on all those targets, power on the single-axis and network ones (children only), and
 * power off every group target known at runtime (group only). The executor runs these sub-steps as
 * one batch. A progress activity surrounds the whole operation and is closed in the finally block
 * even when a sub-step throws.
 */
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.Enums;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using SyreLio.MoveAndSettle.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class BeforeExperimentCommandStep : CommandStep
    {
        protected override bool ExecuteStep()
        {
            var result = false;
            ProgressBaseModel processProgress = null;
            try
            {
                // The activity is opened with a null target, so it stands for the whole
                // preparation rather than one axis. If this call throws, processProgress is still
                // null when UpdateActivityEnd runs in the finally block.
                processProgress = ExperimentExecutor.ProcessProgressManager.UpdateActivityStart(null, ExperimentActivityType.BeforeExperiment, 0, false);
                ExperimentModel.ExperimentProcess.EntireProcessProgress.Status = Resources.ProgressMessage_Initializing;

                var experimentTargets = GetExperimentFlatTargets();
                result = ExperimentExecutor.RunCommandSteps(GetCommandsToExecute(experimentTargets));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ExperimentExecutor.ProcessProgressManager.UpdateActivityEnd(processProgress);
            }
            return result;
        }

        /// <summary>
        /// Gets commands that need to be executed in the BeforeExperimentCommandStep operation.
        /// </summary>
        /// <returns></returns>
        protected virtual IList<ICommandStep> GetCommandsToExecute(IList<ITargetModel> experimentTargets)
        {
            // Only plain drives and network axes are powered on; group targets are left out here
            // and handled by the power-off step below.
            var singleAxisTargets = experimentTargets.Where(x => x is SingleAxisTargetModel || x is GMASNetworkTargetModel).ToList();
            // Group targets come from RuntimeModel.AvailableTargets, not from the experiment list,
            // so groups the experiment does not use are also powered off.
            var groupTargets = RuntimeModel.AvailableTargets.OfType<GMASGroupTargetModel>().ToList<ITargetModel>();

            var commandSteps = new List<ICommandStep>()
            {
                new ResetErrorMultipleTargetsCommandStep(experimentTargets),

                new PowerOnMultipleTargetsCommandStep(singleAxisTargets, true, GroupPowerMode.ChildrenOnly),
                new PowerOffMultipleTargetsCommandStep(groupTargets, true, GroupPowerMode.GroupOnly)
            };

            return commandSteps;
        }

        /// <summary>
        /// Gets targets that available only in experiment.
        /// </summary>
        /// <returns></returns>
        protected virtual IList<ITargetModel> GetExperimentTargets()
        {
            return ExperimentModel.ExperimentSettings.BaseTargets.ToList();
        }

        /// <summary>
        /// Gets desired targets by groups of targets, only targets in experiment.
        /// Example: Target: Group_XZ
        ///            (axes: X, Z) ,
        ///          return X and Z.
        /// </summary>
        private IList<ITargetModel> GetExperimentFlatTargets()
        {
            // The base implementation returns a fresh list from ToList, so the axes added below do
            // not change ExperimentSettings.BaseTargets.
            var result = GetExperimentTargets();
            var clientTargets = RuntimeModel.AvailableTargets;
            var groups = result.OfType<GMASGroupTargetModel>().ToList();
            foreach (var group in groups)
            {
                foreach (var axis in group.Axes.Values)
                {
                    // Axes are matched to runtime targets by Name alone. A match that is not a
                    // GMASNetworkTargetModel becomes null through the cast and is skipped.
                    var target = clientTargets.FirstOrDefault(_ => _.Name == axis.Name) as GMASNetworkTargetModel;
                    // The Contains check stops an axis from being added twice, whether it was
                    // already listed or is shared by two groups. The group entry itself stays in
                    // the result.
                    if (target != null && !result.Contains(target))
                    {
                        result.Add(target);
                    }
                }
            }
            return result;
        }
    }
}
