/*
 * Runs an automated identification experiment by plugging its own before-experiment, test-process
 * and after-experiment command steps and its own progress manager into the base experiment thread.
 * OnBeforeStartRunning prepares the selected drive and keeps a backup value from PrepareCA68. It
 * then swaps the drive's recording setup for a fresh one, keeping the old one, and rebuilds the
 * per-step result list. OnStopRunning undoes this using the same two fields: it restores the saved
 * setup, clears the tuning flag and, if a backup exists and the drive is connected, powers the
 * drive off and sends the backup back. CloseFiles gathers the plants identified by the steps and
 * saves them to the plants file.
 */
#region ••••••••••••••••••••••••••••••••• USING •••••••••••••••••••••••••••••••••

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Common.Logging;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.Model.ExperimentProcess;
using SyreLio.AutomatedIdentification.ViewModel.Commands;
using SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;

#endregion

namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess
{
    internal class AutomatedIdentificationExperimentThread : ExperimentThread
    {
        #region ****************************** PRIVATE DATA *******************************

        private static readonly ILog log = LogManager.GetLogger(typeof(AutomatedIdentificationExperimentThread));

        /// <summary>
        /// Value captured by PrepareCA68 when a run starts; while it is empty, OnStopRunning skips
        /// both the power-off and the restore command.
        /// </summary>
        private string _ca68Backup = string.Empty;
        /// <summary>
        /// Recording setup the selected drive had before the run, or null when it had none; in that
        /// case OnStopRunning leaves the fresh setup in place.
        /// </summary>
        private RecordingSetup _originalRecordingSetup;
        #endregion ++++++++++++++++++++++++++++++++ PRIVATE DATA +++++++++++++++++++++++++++++++


        #region ***************************** CLASS METHOD ********************************

        protected override string GetThreadName()
        {
            return "Automated Identification Experiment Thread";
        }

        protected override ICommandStep GetBeforeExperimentCommandStep()
        {
            return new AutomatedIdentificationBeforeExperimentCommandStep();
        }

        protected override ICommandStep GetTestProcessCommandStep()
        {
            return new AutomatedIdentificationTestProcessCommandStep();
        }

        protected override ICommandStep GetAfterExperimentCommandStep()
        {
            return new AfterExperimentCommandStep();
        }

        /// <summary>
        /// Runs the base stop first and then reverses each change OnBeforeStartRunning made to the
        /// drive and the recorder.
        /// </summary>
        protected override void OnStopRunning()
        {
            base.OnStopRunning();
            AutomatedIdentificationExperimentSettingsModel experimentSettingsModel = (AutomatedIdentificationExperimentSettingsModel)this.RuntimeModel.ExperimentModel.ExperimentSettings;
            AutomatedIdentificationExperimentProcessModel processModel = (AutomatedIdentificationExperimentProcessModel)this.RuntimeModel.ExperimentModel.ExperimentProcess;

            if (_originalRecordingSetup != null)
            {
                // Puts back the setup saved at start, replacing the empty one installed for the
                // run.
                processModel.RecorderModel.RecordingSetups[experimentSettingsModel.SelectedDrive] = _originalRecordingSetup;
            }

            experimentSettingsModel.SelectedDrive.TuningInProgress = false;

            // The drive is powered off before the backed-up value is sent back as a "CA[68]="
            // command; the reply in lastDriveResult is not checked.
            if (experimentSettingsModel.SelectedDrive.Connected && !string.IsNullOrEmpty(_ca68Backup))
            {
                AutomatedIdentificationCommandUtils.PowerOffDrive(experimentSettingsModel, this.RuntimeModel);
                string lastDriveResult;
                ExperimentUtils.SendCommandToDrive(experimentSettingsModel.SelectedDrive, this.RuntimeModel, "CA[68]=" + _ca68Backup, out lastDriveResult, 1000);
            }
        }

        /// <summary>
        /// The order matters: if the base checks or PrepareCA68 fail, it returns false before the
        /// recording setup, status list or step results are touched, so nothing needs restoring.
        /// </summary>
        protected override bool OnBeforeStartRunning()
        {
            if (!base.OnBeforeStartRunning())
            {
                return false;
            }

            AutomatedIdentificationExperimentSettingsModel experimentSettingsModel = (AutomatedIdentificationExperimentSettingsModel)this.RuntimeModel.ExperimentModel.ExperimentSettings;
            if (!AutomatedIdentificationCommandUtils.PrepareCA68(experimentSettingsModel, out _ca68Backup, this.RuntimeModel))
            {
                return false;
            }

            AutomatedIdentificationExperimentProcessModel processModel = (AutomatedIdentificationExperimentProcessModel)this.RuntimeModel.ExperimentModel.ExperimentProcess;
            // TryGetValue leaves _originalRecordingSetup null when the drive has no setup yet.
            processModel.RecorderModel.RecordingSetups.TryGetValue(experimentSettingsModel.SelectedDrive, out _originalRecordingSetup); //save original setup
            processModel.RecorderModel.RecordingSetups[experimentSettingsModel.SelectedDrive] = new RecordingSetup(experimentSettingsModel.SelectedDrive); //init
            processModel.StatusList.Clear();
            // Replaces ExperimentData with a new model, so results from an earlier run are not
            // carried over.
            InitExperimentStepsResults();
            // Cleared again in OnStopRunning.
            experimentSettingsModel.SelectedDrive.TuningInProgress = true;
            return true;
        }


        /// <summary>
        /// Passes the previous manager on, so the new manager can reuse its time estimate instead
        /// of computing it again.
        /// </summary>
        protected override IProcessProgressManager CreateProcessProgressManager(ExperimentRuntimeModel runtimeModel, IProcessProgressManager oldProcessProgressManager = null)
        {
            return new AutomatedIdentificationProcessProgressManager(runtimeModel, oldProcessProgressManager);
        }

        /// <summary>
        /// Writes one tab-separated header line under the data-file lock. For targets A and B it
        /// writes "Exp. No.\tTarget Name\tA Start Pos.\tB Start Pos.".
        /// </summary>
        protected override void WriteExperimentDataColumnsHeaders()
        {
            try
            {
                char seperator = '\t';
                lock (this.RuntimeModel.ExperimentDataFileLocker)
                {
                    string header = "Exp. No." + seperator + "Target Name" + seperator;
                    foreach (ExperimentBaseTarget baseTarget in this.ExperimentModel.ExperimentSettings.FlatBaseTargetsView)
                    {
                        header += ExperimentBaseUtils.GetBaseNetWorkTargetName(baseTarget) + " Start Pos." + seperator;
                    }
                    // Drops the tab left after the last column. The row writer in
                    // ActualIdentificationCommandStep walks the same FlatBaseTargetsView, so its
                    // values line up with these headers.
                    header = header.TrimEnd(seperator);
                    this.RuntimeModel.ExperimentDataWriter.WriteLine(header);
                }
            }
            catch { }
        }

        /// <summary>
        /// After the base closes its files, this collects the plant of every step that produced
        /// one. Steps that failed or were stopped have no plant and are skipped, and no plants file
        /// is written when no step produced one.
        /// </summary>
        protected override void CloseFiles()
        {
            base.CloseFiles();
            AutomatedIdentificationExperimentSettingsModel experimentSetting = (AutomatedIdentificationExperimentSettingsModel)this.ExperimentModel.ExperimentSettings;
            List<SyreLio.Tuner.A.AG.VelocityPlantIdentWrapper> plants = new List<SyreLio.Tuner.A.AG.VelocityPlantIdentWrapper>();
            foreach (AutomatedIdentificationExpStepResultModel stepResult in this.ExperimentModel.ExperimentData.ExperimentStepsResults)
            {
                if (stepResult.Plant != null)
                {
                    plants.Add(stepResult.Plant);
                }
            }

            if (plants.Count > 0)
            {
                AutomatedIdentificationCommandUtils.SavePlantsFile(((AutomatedIdentificationExperimentRuntimeModel)this.RuntimeModel).ExperimentPlantsFilePath, experimentSetting.SelectedDrive, plants);
            }
        }

        /// <summary>
        /// Creates a fresh data model for this run: a sorted view of the flat targets and one
        /// result entry per configured experiment step.
        /// </summary>
        private void InitExperimentStepsResults()
        {
            AutomatedIdentificationExperimentDataModel experimentData = new AutomatedIdentificationExperimentDataModel();
            this.RuntimeModel.ExperimentModel.ExperimentData = experimentData;

            //init ExperimentStepsResults
            experimentData.FlatBaseTargetsView = CollectionViewSource.GetDefaultView(RuntimeModel.ExperimentModel.ExperimentSettings.FlatBaseTargets.ToList());
            // Sorts first by ParentGroup and then by target name, so targets in the same group
            // appear in alphabetical order.
            experimentData.FlatBaseTargetsView.SortDescriptions.Add(new SortDescription("ParentGroup", ListSortDirection.Ascending));
            experimentData.FlatBaseTargetsView.SortDescriptions.Add(new SortDescription("Target.Name", ListSortDirection.Ascending));
            experimentData.FlatBaseTargetsView.Refresh();

            // Each entry holds a Clone() of its step with PassPercent 0; its Plant and state are
            // filled in later by ActualIdentificationCommandStep when that step completes.
            experimentData.ExperimentStepsResults = new System.Collections.ObjectModel.ObservableCollection<ExpStepResultModel>();
            foreach (ExpStepModel expStep in this.RuntimeModel.ExperimentModel.ExperimentSettings.ExperimentSteps)
            {
                experimentData.ExperimentStepsResults.Add(new AutomatedIdentificationExpStepResultModel()
                {
                    ExpStepModel = (ExpStepModel)expStep.Clone(),
                    PassPercent = 0.0,
                });
            }
        }

        #endregion ############################## CLASS METHOD ##############################

    }
}
