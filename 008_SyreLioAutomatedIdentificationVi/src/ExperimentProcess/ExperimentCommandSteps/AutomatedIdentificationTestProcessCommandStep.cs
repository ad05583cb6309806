/*
 * Runs one experiment step. It marks the step as running, reports the test start, builds a list of
 * sub-steps and hands it to ExperimentExecutor.RunCommandSteps, whose result it returns. If the
 * settings ask for the motor to be off first, it adds Monitor-mode and power commands aimed at
 * either the Maestro or the selected drive. Moving to the base positions and the actual
 * identification are added in every case, and always last.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.Model.ExperimentProcess;
using SyreLio.AutomatedIdentification.ViewModel.Commands;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Enums;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    /// <summary>
    /// Represents an automated identification command step
    /// </summary>
    public class AutomatedIdentificationTestProcessCommandStep : CommandStep
    {
        protected override bool ExecuteStep()
        {
            ExpStepResultModel expStep = RuntimeModel.CurrentExperimentStep;
            IList<ICommandStep> commandsToExecute = new List<ICommandStep>();
            // Dispatcher.Invoke blocks until the UI thread has set the state, so the step shows
            // Running before the progress start is reported.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SetStepState(expStep, TestProcessState.Running);
            });
            ExperimentExecutor.ProcessProgressManager.UpdateTestStart(expStep);
            AutomatedIdentificationExperimentSettingsModel settings =
                ExperimentModel.ExperimentSettings as AutomatedIdentificationExperimentSettingsModel;

            if (settings.MotorOffBeforeExperiment)
            {
                if(settings.MotionUnderMaestro)
                {
                    // Takes the text after the last dot of the drive name; for example, "A.B.C"
                    // gives "C", and a name without a dot is used whole.
                    string networkName = settings.SelectedDrive.Name.Split('.').Last();
                    ExperimentBaseTarget maestro = settings.FlatBaseTargets.FirstOrDefault(x => x.Target is GMASNetworkTargetModel && x.Target.Name == networkName);
                    // If no Maestro target with that name is found, no commands are added and the
                    // step goes on to the base move without powering off.
                    if (maestro != null)
                    {
                        commandsToExecute.Add(new SetUnitModeCommandStep(UnitMode.Monitor));
                        commandsToExecute.Add(new ResetErrorCommandStep(maestro.Target));
                        commandsToExecute.Add(new PowerOnCommandStep(maestro.Target, false, GroupPowerMode.Target));
                    }
                }
                else
                {
                    // Power commands are added only when the selected drive is one of the base
                    // targets. This branch has no reset-error step.
                    if (settings.BaseTargets.Contains(settings.SelectedDrive))
                    {
                        commandsToExecute.Add(new SetUnitModeCommandStep(UnitMode.Monitor));
                        commandsToExecute.Add(new PowerOnCommandStep(settings.SelectedDrive, false, GroupPowerMode.Target));
                    }
                }
            }
            commandsToExecute.Add(new MoveToBasePositionsCommandStep());
            commandsToExecute.Add(new ActualIdentificationCommandStep());
            // The list runs as one batch, so the step's result is the executor's result for all
            // sub-steps.
            return ExperimentExecutor.RunCommandSteps(commandsToExecute);
        }
    }
}
