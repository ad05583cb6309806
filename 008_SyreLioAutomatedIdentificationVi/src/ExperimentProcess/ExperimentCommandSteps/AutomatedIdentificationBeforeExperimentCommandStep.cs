/*
 * Prepares an automated identification run before the shared before-experiment step continues.
 * ExecuteStep first clears the velocity plants and lets the settings react, then stores the
 * identification command on the runtime model, and only then calls the base step. The two
 * remaining overrides are hooks for the base class: one adds the Maestro or selected drive to the
 * target list without duplicates, the other puts the motion-parameter step at the head of the
 * command list.
 */
using System.Collections.Generic;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.Model.ExperimentProcess;
using SyreLio.AutomatedIdentification.ViewModel.Commands;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    /// <summary>
    /// Performs operations before running automated identification test
    /// </summary>
    internal class AutomatedIdentificationBeforeExperimentCommandStep : BeforeExperimentCommandStep
    {
        protected override bool ExecuteStep()
        {
            // Plants are cleared before the command is built so that the base step does not run
            // against old plants.
            RemoveAllPlants();
            SetActualIdentificationCommand();
            return base.ExecuteStep();
        }

        protected override IList<ICommandStep> GetCommandsToExecute(IList<ITargetModel> experimentTargets)
        {
            IList<ICommandStep> stepsList = base.GetCommandsToExecute(experimentTargets);
            // Index 0 places the motion-parameter step ahead of every step the base class
            // returned.
            stepsList.Insert(0, new SendDriveMotionParamsCommandStep());
            return stepsList;
        }

        protected override IList<ITargetModel> GetExperimentTargets()
        {
            IList<ITargetModel> experimentTargets = base.GetExperimentTargets();
            TargetModel selectedTarget = null;
            GMASNetworkTargetModel maestro;
            uint axisIndex;
            // If UseOpMode returns true, its Maestro output becomes the target. The axis index it
            // also returns is not used here.
            if (AutomatedIdentificationCommandUtils.UseOpMode(
                (AutomatedIdentificationExperimentSettingsModel)ExperimentModel.ExperimentSettings, out maestro, out axisIndex))
            {
                selectedTarget = maestro;
            }
            else
            {
                selectedTarget = RuntimeModel.SelectedTarget;
            }

            // The target is added only when it is missing, so a target the base list already has
            // is not listed twice.
            if (!experimentTargets.Contains(selectedTarget))
            {
                experimentTargets.Add(selectedTarget);
            }

            return experimentTargets;
        }

        private void SetActualIdentificationCommand()
        {
            AutomatedIdentificationExperimentProcessModel process = ExperimentModel.ExperimentProcess as AutomatedIdentificationExperimentProcessModel;
            AutomatedIdentificationExperimentSettingsModel settings = ExperimentModel.ExperimentSettings as AutomatedIdentificationExperimentSettingsModel;
            // Casting through object lets this cast compile even where the compiler cannot relate
            // the static type of RuntimeModel to the runtime model type. If the object is of
            // another type, the cast throws at run time.
            AutomatedIdentificationExperimentRuntimeModel runtimeExp = (AutomatedIdentificationExperimentRuntimeModel)(object)RuntimeModel;
            runtimeExp.AIExperimentCommand = AutomatedIdentificationCommandUtils.GetActualExperimentCommand(settings, process, false);
        }

        /// <summary>
        /// Removes all plants since they are not valid any more
        /// due to experiment settings changes\creation of new experiment.
        /// </summary>
        private void RemoveAllPlants()
        {
            AutomatedIdentificationExperimentSettingsModel settings = (AutomatedIdentificationExperimentSettingsModel)ExperimentModel.ExperimentSettings;
            // The settings are notified before the plants are cleared.
            settings.OnBeforeExperimentRunning();
            VelocityGeneralDataModel velocityGeneralModel = (ExperimentModel.ExperimentProcess as AutomatedIdentificationExperimentProcessModel).VelocityGeneralData;
            velocityGeneralModel.VelocityPlantIdents.Clear();
            // After the list is emptied, the change is raised so that anything bound to the plants
            // sees an empty set.
            velocityGeneralModel.OnVelocityPlantChanged();
        }
    }
}
