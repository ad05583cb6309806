/*
 * Runs one identification step for the selected target. It turns off pause and stop, shows the
 * step in the status list and starts a progress activity. It then subscribes to the velocity
 * completion event and executes the identification command. The thread polls every 500 until the
 * completion handler clears the waiting flag or the experiment enters Stopping. The handler stores
 * the new plant and a pass or fail state on the current step result. Once the wait ends, the step
 * writes its data-file row, turns pause and stop back on, and ends the progress activity in the
 * finally block.
 */
#region USING

using System;
using Common.Logging;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel.Commands;
using SyreLio.AutomatedIdentification.ViewModel.Properties;
using SyreLio.Core;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Workspace.Model;
using System.Threading;
using SyreLio.AutomatedIdentification.Model.ExperimentProcess;

#endregion

namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    class ActualIdentificationCommandStep : CommandStep
    {
        /// <summary>
        /// Set just before the command runs; cleared by VelocityExperimentCompletedEvent or by the
        /// wait loop once the experiment is stopping.
        /// </summary>
        bool _waitingToExperimentCommand;

        /// <summary>
        /// Pause and stop stay off for the whole command, so a stop request is seen only through
        /// the ExperimentState check in the wait loop.
        /// </summary>
        protected override bool ExecuteStep()
        {
            ProgressBaseModel progress = null;
            this.ExperimentExecutor.CanPause = false;
            this.ExperimentExecutor.CanStop = false;

            try
            {
                this.ExperimentModel.ExperimentProcess.CurrentProcessProgress.Status = Resources.ExecuteExperiment;
                AutomatedIdentificationExperimentSettingsModel experimentSettings = (AutomatedIdentificationExperimentSettingsModel)this.ExperimentModel.ExperimentSettings;
                AutomatedIdentificationExperimentProcessModel autoIdExpProcessModel = (AutomatedIdentificationExperimentProcessModel)this.ExperimentModel.ExperimentProcess;
                string process = Resources.ResourceManager.GetString("ExperimentType_" + experimentSettings.ExperimentType) + " #" + this.RuntimeModel.CurrentExperimentStep.ExpStepModel.Index;
                autoIdExpProcessModel.SetText(new ProgressListItemModel(process));
                progress = ((ProcessProgressManager)this.ExperimentExecutor.ProcessProgressManager).UpdateActivityStart(this.RuntimeModel.SelectedTarget, ExperimentActivityType.ExperimentStep);

                // Subscribing before Execute means a completion raised during Execute is still
                // caught.
                autoIdExpProcessModel.VelocityGeneralData.ExperimentCompletedEvent += VelocityExperimentCompletedEvent;
                _waitingToExperimentCommand = true;
                ((AutomatedIdentificationExperimentRuntimeModel)this.RuntimeModel).AIExperimentCommand.Execute(this.RuntimeModel.SelectedTarget);

                // Checks the state before each sleep, so a stop ends the wait after at most one
                // more 500 sleep.
                while (_waitingToExperimentCommand)
                {
                    if (this.ExperimentModel.ExperimentProcess.ExperimentState == ExperimentState.Stopping)
                    {
                        // Unsubscribing on stop keeps a late completion from writing into this
                        // step's result.
                        autoIdExpProcessModel.VelocityGeneralData.ExperimentCompletedEvent -= VelocityExperimentCompletedEvent;
                        _waitingToExperimentCommand = false;
                    }
                    else
                    {
                        Thread.Sleep(500);
                    }
                }

                if (this.ExperimentModel.ExperimentProcess.ExperimentState == ExperimentState.Stopping)
                {
                    autoIdExpProcessModel.SetText(Resources.ExperimentStopped);
                }

                // The row is written even when the step was stopped, using whatever values the
                // step holds.
                WriteToExperimentDataFile(this.RuntimeModel.CurrentExperimentStep as AutomatedIdentificationExpStepResultModel);
                this.ExperimentExecutor.CanPause = true;
                this.ExperimentExecutor.CanStop = true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                ((ProcessProgressManager)ExperimentExecutor.ProcessProgressManager).UpdateActivityEnd(progress);
            }

            return true;
        }

        /// <summary>
        /// Unsubscribes first, so each step's result is set by one event only. A success or warning
        /// with a plant marks the step Success; one without a plant marks it Fail with PassPercent
        /// 0. A failure outside Stopping marks Fail and sets the experiment state to Error on the
        /// dispatcher if it is not already Error; a failure while stopping leaves the result as it
        /// is.
        /// </summary>
        private void VelocityExperimentCompletedEvent(object sender, VelocityExperimentCompletedEventArgs e)
        {
            AutomatedIdentificationExperimentProcessModel processModel = this.ExperimentModel.ExperimentProcess as AutomatedIdentificationExperimentProcessModel;
            processModel.VelocityGeneralData.ExperimentCompletedEvent -= VelocityExperimentCompletedEvent;
            AutomatedIdentificationExperimentRuntimeModel runtimeModel = this.RuntimeModel as AutomatedIdentificationExperimentRuntimeModel;
            AutomatedIdentificationExpStepResultModel expStepResultModel = this.RuntimeModel.CurrentExperimentStep as AutomatedIdentificationExpStepResultModel;
            if (e.CompletedSuccessfully || e.CompletedWithWarnings)
            {
                if (e.NewPlant != null)
                {
                    expStepResultModel.Plant = e.NewPlant;
                    this.RuntimeModel.CurrentExperimentStep.TestProcessState = TestProcessState.Success;
                }
                else
                {
                    expStepResultModel.PassPercent = 0.0;
                    this.RuntimeModel.CurrentExperimentStep.TestProcessState = TestProcessState.Fail;
                }
            }
            else if (this.ExperimentModel.ExperimentProcess.ExperimentState != ExperimentState.Stopping)
            {
                this.RuntimeModel.CurrentExperimentStep.TestProcessState = TestProcessState.Fail;
                expStepResultModel.PassPercent = 0.0;

                if (runtimeModel.ExperimentModel.ExperimentProcess.ExperimentState != ExperimentState.Error)
                {
                    DispatchService.Invoke(() =>
                    {
                        runtimeModel.ExperimentModel.ExperimentProcess.ExperimentState = ExperimentState.Error;
                    });
                }
            }

            // Cleared in every branch, so the wait loop in ExecuteStep always ends once the event
            // fires.
            _waitingToExperimentCommand = false;
        }

        /// <summary>
        /// Does nothing when the data file is not open. Otherwise it writes one tab-separated row:
        /// the step index, the target name, then the step's value for each base target. For
        /// example, step 3 on target X with values 1.5 and 2 gives "3\tX\t1.5\t2".
        /// </summary>
        private void WriteToExperimentDataFile(AutomatedIdentificationExpStepResultModel stepResultModel)
        {
            char seperator = '\t';
            if (this.RuntimeModel.IsExperimentDataOpen)
            {
                string line = stepResultModel.ExpStepModel.Index.ToString() + seperator + this.RuntimeModel.SelectedTarget.Name + seperator;
                foreach (ExperimentBaseTarget baseTarget in this.ExperimentModel.ExperimentSettings.FlatBaseTargetsView)
                {
                    line = line + stepResultModel.ExpStepModel.Values[baseTarget].Value + seperator;
                }
                line = line.TrimEnd(seperator);
                this.RuntimeModel.ExperimentDataWriter.WriteLine(line);
            }
        }

        /// <summary>
        /// Status text shown for this step, the same resource string ExecuteStep sets at its start.
        /// </summary>
        protected override string GetStatusMassage()
        {
            return Resources.ExecuteExperiment;
        }
    }
}
