/*
 * Prepares a move-and-settle experiment and records each test on a GMAS recorder. The
 * before-experiment step builds the step list: it resets every step result and, when RecordTests
 * is set, creates a recorder tool model and GmasRecorderBL for the selected Maestro target. Both
 * are stored in the ExperimentRecorderRuntimeModel, which every later step here reads, so that
 * initialisation must run first. For each test, InitRecorederForTestProcessCommandStep fills the
 * shared recording setup with cloned preset signals, sizes the buffer and subscribes to recorder
 * events. StartRecordingCommandStep then starts the recording and blocks on the runtime reset
 * event. SaveRecordingCommandStep stops the recorder, waits for the target to leave recording mode
 * and writes an .edv file when the data was flagged as accepted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Threading;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.Model.ExperimentProcess;
using SyreLio.ExperimentBaseTool.ViewModel.ExperimentProcess.ExperimentCommandSteps;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.Model.ExperimentProcess;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET.Recording;

namespace SyreLio.MoveAndSettle.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    public class MoveAndSettleBeforeExperimentCommandStep : BeforeExperimentCommandStep
    {
        /// <summary>
        /// Starts from the base step list. The reset step is always appended. The recorder init is
        /// appended only when the settings are move-and-settle settings with RecordTests true, so
        /// settings of another type simply run without recording.
        /// </summary>
        protected override IList<ICommandStep> GetCommandsToExecute(IList<ITargetModel> experimentTargets)
        {
            IList<ICommandStep> commands = base.GetCommandsToExecute(experimentTargets);

            var experimentSettingsModel = ExperimentModel.ExperimentSettings as MoveAndSettleExperimentSettingsModel;

            commands.Add(new ResetExperimentStepListCommandStep());

            if (experimentSettingsModel != null && experimentSettingsModel.RecordTests)
                commands.Add(new InitRecorderBeforeExperimentCommandStep());

            return commands;
        }
        /// <summary>
        /// Base targets come first, then tested targets not already present, with one entry per
        /// target. The cast throws InvalidCastException if the settings are not
        /// MoveAndSettleExperimentSettingsModel.
        /// </summary>
        protected override IList<ITargetModel> GetExperimentTargets()
        {
            return ExperimentModel.ExperimentSettings.BaseTargets.Union(((MoveAndSettleExperimentSettingsModel)ExperimentModel.ExperimentSettings).TestedTargets).Distinct().ToList();
        }
    }

    public class ResetExperimentStepListCommandStep : CommandStep
    {
        /// <summary>
        /// Always reports success, because the reset has no failure path of its own.
        /// </summary>
        protected override bool ExecuteStep()
        {
            ResetExperimentStepList();
            return true;
        }

        private void ResetExperimentStepList()
        {
            // Runs the whole loop through DispatchService.Invoke as a single delegate instead of
            // directly on the step's own thread.
            DispatchService.Invoke(
                new System.Action(() =>
                {
                    // The foreach casts every result to MoveAndSettleExpStepResultModel, so a
                    // result of another type throws InvalidCastException.
                    foreach (MoveAndSettleExpStepResultModel experimentStepResult in RuntimeModel.ExperimentModel.ExperimentData.ExperimentStepsResults)
                    {
                        ResetExperimentStep(experimentStepResult);
                    }
                }));
        }

        /// <summary>
        /// Zeroes the repetition counter and every measured figure, then marks the step NotRunning,
        /// so a rerun starts from an empty row.
        /// </summary>
        private void ResetExperimentStep(MoveAndSettleExpStepResultModel experimentStepResult)
        {
            experimentStepResult.CurrentRepetition = 0;
            experimentStepResult.ProfTime = 0;
            experimentStepResult.AvgMT = 0;
            experimentStepResult.MinMT = 0;
            experimentStepResult.MaxMT = 0;
            experimentStepResult.PassPercent = 0;
            experimentStepResult.SettlingTime = 0;
            SetStepState(experimentStepResult, TestProcessState.NotRunning);
        }
    }

    public class InitRecorderBeforeExperimentCommandStep : CommandStep
    {
        /// <summary>
        /// Casts on every read, so it throws InvalidCastException whenever the runtime model is not
        /// a MoveAndSettleExperimentRuntimeModel.
        /// </summary>
        private ExperimentRecorderRuntimeModel RecorderRuntimeModel
        {
            get { return ((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentRecorderRuntimeModel; }
        }

        protected override bool ExecuteStep()
        {
            // With no experiment model nothing is set up, yet the step still returns true.
            if (ExperimentModel != null)
            {
                var maestexp = RuntimeModel as MoveAndSettleExperimentRuntimeModel;
                if (maestexp != null)
                {
                    // Takes the group and single-axis presets from the recorder tool model. The
                    // per-test step later clones its signals from exactly these two setups.
                    RecorderRuntimeModel.GroupTestSetup = maestexp.RecorderToolModel.GmasGeneralRecordingSetup.GroupSetup;
                    RecorderRuntimeModel.SingleAxisTestSetup = maestexp.RecorderToolModel.GmasGeneralRecordingSetup.SingleAxisSetup;
                }
                // InitRecorder reads Version and Parameters from this target directly, so the
                // selected target has to be a Maestro target.
                InitRecorder(RuntimeModel.SelectedTarget as MaestroTargetModel);
            }
            return true;
        }

        /// <summary>
        /// Creates a fresh tool model and GmasRecorderBL and links them in both directions. It then
        /// replaces whatever tool model and BL the recorder runtime model held before.
        /// </summary>
        private bool InitRecorder(MaestroTargetModel maestroTarget)
        {
            var newRecorderToolModel = new SyreLio.Recorder.Model.RecorderToolModel();
            SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL recorderBL = new SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL();

            // The personality is looked up by the TocoloPC device type together with the target's
            // version.
            newRecorderToolModel.Personality = Target.Model.PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.TocoloPC, maestroTarget.Version);
            RecorderRuntimeModel.RecorderModel = newRecorderToolModel;
            newRecorderToolModel.RecorderBL = recorderBL;
            RecorderRuntimeModel.RecorderBL = newRecorderToolModel.RecorderBL;

            recorderBL.ToolModel = newRecorderToolModel;
            newRecorderToolModel.SelectedTarget = maestroTarget;

            // Sets a manual trigger on target memory with no delay, and a TimeResolution of 1. For
            // example, a CycleTime of 1000 gives a SamplingTime of 0.001.
            var currentRecordingSetup = new SyreLio.Recorder.Model.Setup.RecordingSetup
            {
                Target = maestroTarget,
                AddTimeSignal = false,
                TriggerSetup =
                {
                    Delay = 0,
                    Low = 0,
                    High = 1,
                    TrigMode = SyreLio.Recorder.Model.Setup.TriggerMode.Manual,
                    Type = TriggerSetupType.TargetMemory
                },
                TimeResolution = 1,
                SamplingTime = maestroTarget.Parameters.CycleTime * 0.000001//to sec
            };
            newRecorderToolModel.CurrentRecordingSetup = currentRecordingSetup;
            // NewScopeAction becomes the recorder's data copy action; the "as" cast yields null if
            // the registered action has another type.
            recorderBL.DataCopyAction = ActionsRepository.Instance.GetIAction(typeof(NewScopeAction)) as IActionBaseExt<SyreLio.Recorder.Model.RecorderToolModel>;
            return true;
        }
    }

    public class SaveRecordingCommandStep : CommandStep
    {
        /// <summary>
        /// The placeholders are {0} for the experiment name, {1} for the step index and {2} for a
        /// timestamp.
        /// </summary>
        private const string RECORDING_FILE_NAME_FORMAT = "{0}_RecordingData_{1}_{2}.edv";

        public override string CommandDescription { get { return Properties.Resources.SaveRecording_CommandDescription; } }

        protected override bool ExecuteStep()
        {
            try
            {
                ExpStepModel expStep = RuntimeModel.CurrentExperimentStep.ExpStepModel;
                ExperimentSettingsModel experimentSettings = RuntimeModel.ExperimentModel.ExperimentSettings;
                SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL recorderBL = ((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentRecorderRuntimeModel.RecorderBL as SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL;

                // Builds the file name inside ExperimentPath. Underscores replace the colons in
                // the timestamp, keeping it valid in a file name, and the invariant culture keeps
                // the format independent of the machine locale.
                string edvFullPath = Path.Combine(
                   experimentSettings.ExperimentPath,
                 string.Format(RECORDING_FILE_NAME_FORMAT, RuntimeModel.ExperimentName, expStep.Index, DateTime.Now.ToString("yyyy-MM-dd hh_mm_ss", CultureInfo.InvariantCulture)));

                ExperimentModel.ExperimentProcess.CurrentProcessProgress.Status = Properties.Resources.ProgressStatus_SaveRecording;

                // Only a recorder still in RECORD_MODE is stopped; in any other record step it is
                // left as it is.
                if (recorderBL.RecordStep == MaestroRecordStep.RECORD_MODE)
                    recorderBL.StopRecording();

                // The wait keeps going while the selected target still reports recording mode. If
                // the wait returns false, the step ends with false and nothing is saved.
                Func<bool> waitCondition = () => recorderBL.ToolModel.SelectedTarget.IsInRecordingMode;

                if (!ExperimentExecutor.WaitWhileConditionAndThreadNotStop(waitCondition, RuntimeModel, 50, null))
                    return false;

                // Saves only when the accepted flag is set. InitRecorederForTestProcessCommandStep
                // clears this flag for each test, and its recorder handlers may set it again.
                if (((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentRecorderRuntimeModel.RecorderDataAccepted == true)
                {
                    // Prepares the scope data for EDV, dequeues one recording from the tool
                    // model's queue and writes it to the path. A false result from Save is turned
                    // into an IOException that carries the path.
                    var prepareSaveScopeDataAction = new PrepareSaveScopeDataForEdvAction();
                    prepareSaveScopeDataAction.Execute(recorderBL.ToolModel);
                    var saveInEvd = new SaveRecording();
                    if (!saveInEvd.Save(recorderBL.ToolModel.RecordingDataModelQueue.Dequeue(), edvFullPath))
                        throw new IOException(edvFullPath);
                }
            }
            catch
            {
                // A failed save fails the step through the step's error handling.
                throw;
            }
            return true;
        }

        protected override string GetStatusMassage()
        {
            return Properties.Resources.WaitingToRecordingCompletion;
        }
    }

    public class StartRecordingCommandStep : CommandStep
    {
        protected override bool ExecuteStep()
        {
            // Uses the BL stored by InitRecorderBeforeExperimentCommandStep; its ToolModel carries
            // the setup filled by the per-test init step.
            SyreLio.Recorder.Model.IRecorderBL recorderBL = ((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentRecorderRuntimeModel.RecorderBL;

            IActionBaseExt<SyreLio.Recorder.Model.RecorderToolModel> executeSetupSignalsAction = ActionsRepository.Instance.GetIAction(typeof(SetupRecordingSignalsAction)) as IActionBaseExt<SyreLio.Recorder.Model.RecorderToolModel>;
            executeSetupSignalsAction.Execute(recorderBL.ToolModel);


            // Progress is stopped while the start action runs and is started again right after it.
            ExperimentExecutor.ProcessProgressManager.StopProgress(false);

            IActionBaseExt<SyreLio.Recorder.Model.IRecorderBL> startRecordAction = ActionsRepository.Instance.GetIAction(typeof(SyreLio.Recorder.Action.RecordingAction.StartRecordingAction)) as IActionBaseExt<SyreLio.Recorder.Model.IRecorderBL>;
            startRecordAction.Execute(recorderBL);

            ExperimentExecutor.ProcessProgressManager.StartProgress();
            bool hasRecordingStateProblem = false;

            var experimentState = GetExperimentState();
            // A stop is checked before an error. On a stop the recording is stopped and the step
            // returns false. On an error the recording is stopped but the step still goes on to
            // wait.
            if (ExperimentModel.ExperimentProcess.IsExperimentStopped)
            {
                recorderBL.StopRecording();
                return false;
            }
            if (experimentState == ExperimentState.Error)
            {
                recorderBL.StopRecording();
                hasRecordingStateProblem = true;
            }

            // Blocks until ResetEvent is signalled, so the step does not finish before then.
            RuntimeModel.ResetEvent.WaitOne();

            return true;
        }
    }

    public class InitRecorederForTestProcessCommandStep : CommandStep
    {
        public override string CommandDescription { get { return Properties.Resources.PrepareRecordingForCurrentTest_CommandDescription; } }

        private ExperimentRecorderRuntimeModel _recorderRuntimeModel;

        /// <summary>
        /// Reuses the recording setup created by InitRecorderBeforeExperimentCommandStep and
        /// retargets its trigger to this test's axis.
        /// </summary>
        protected override bool ExecuteStep()
        {
            _recorderRuntimeModel = ((MoveAndSettleExperimentRuntimeModel)RuntimeModel).ExperimentRecorderRuntimeModel;
            var expStep = (MoveAndSettleExpStepModel)RuntimeModel.CurrentExperimentStep.ExpStepModel;
            var selectedTarget = expStep.Target as GMASChildTargetModel;

            SyreLio.Recorder.Model.Setup.RecordingSetup recordingSetup = _recorderRuntimeModel.RecorderModel.CurrentRecordingSetup;
            // Clearing the flag stops SaveRecordingCommandStep from saving a previous test's data
            // until a recorder handler sets it again.
            _recorderRuntimeModel.RecorderDataAccepted = false;
            recordingSetup.TriggerSetup.Target = selectedTarget;

            // Subscribes on each test. The completion and cancel handlers unsubscribe themselves,
            // so a finished or cancelled recording leaves no handler behind.
            RegisterRecorderEvents();


            var dataDisplayed = new SyreLio.Recorder.Model.RecordingData();
            // Drops the previous test's signals before the new ones are added.
            recordingSetup.ClearSignalData();
            recordingSetup.ClearRequired = true;

            AddSignalsByTarget(_recorderRuntimeModel, expStep, selectedTarget, recordingSetup);

            CalcRecordingLengthAndResolution(expStep, recordingSetup);

            _recorderRuntimeModel.RecorderModel.DispData.RecordingData = dataDisplayed;

            return true;
        }

        /// <summary>
        /// Keeps the preset's colours, metadata and PI data but binds the copy to recordedAxis and
        /// prefixes its name. For example, axis "X" with signal "Pos" gives "X.Pos".
        /// </summary>
        private SyreLio.Recorder.Model.Setup.SignalSetup CloneSignalSetup(SyreLio.Recorder.Model.Setup.SignalSetup signalSetup, GMASChildTargetModel recordedAxis)
        {
            var newSignalSetup = new SyreLio.Recorder.Model.Setup.SignalSetup();

            newSignalSetup.HtmlColor = signalSetup.HtmlColor;
            newSignalSetup.LineColor = signalSetup.LineColor;
            newSignalSetup.MetaData = signalSetup.MetaData;
            newSignalSetup.Name = String.Format("{0}.{1}", recordedAxis.Name, signalSetup.Name);
            newSignalSetup.PIData = signalSetup.PIData;
            newSignalSetup.Target = recordedAxis;
            newSignalSetup.TargetName = recordedAxis.Name;
            return newSignalSetup;
        }

        /// <summary>
        /// Example: RecordingTime 500, SamplingTime 0.5 and TimeResolution 1 give 500/0.5 + 1 =
        /// 1001 samples. If LengthBuffer[0] is 801, the length is capped at 801 and TimeResolution
        /// becomes ceil(500/(0.5*800)) = 2.
        /// </summary>
        private void CalcRecordingLengthAndResolution(MoveAndSettleExpStepModel expStep, SyreLio.Recorder.Model.Setup.RecordingSetup recordingSetup)
        {
            // The buffer lengths are adjusted first, so LengthBuffer[0] holds the limit used
            // below. This is skipped if no action of that type is registered.
            var adjustRecorderBufferLength = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderBufferLengthAction)) as IActionBaseExt<SyreLio.Recorder.Model.Setup.RecordingSetup>;
            if (adjustRecorderBufferLength != null)
            {
                adjustRecorderBufferLength.Execute(recordingSetup);
            }

            int meterialTimeInMs = expStep.RecordingTime;
            // The +1 counts both ends of the recorded interval; the cast truncates any fraction.
            int recordingLength = (int)(meterialTimeInMs / (recordingSetup.SamplingTime * recordingSetup.TimeResolution)) + 1;

            if (recordingLength > recordingSetup.LengthBuffer[0])
            {
                recordingLength = recordingSetup.LengthBuffer[0];
                recordingSetup.TimeResolution = (int)Math.Ceiling(meterialTimeInMs / (recordingSetup.SamplingTime * (recordingLength - 1)));
            }

            recordingSetup.RecordingLength = recordingLength;
        }

        private void AddSignalsByTarget(ExperimentRecorderRuntimeModel recorderRuntimeModel, MoveAndSettleExpStepModel expStep, GMASChildTargetModel recordedAxis, SyreLio.Recorder.Model.Setup.RecordingSetup recordingSetup)
        {
            int totalSize = 0;

            // A group test first adds the group preset against recordedAxis. It then adds the
            // single-axis preset for each group axis that has a base axis of the same name. One
            // totalSize runs across every call, so the size limit covers the whole setup.
            if (expStep.SingleTestModel.IsGroupTarget)
            {
                var signalsUtils = new SyreLio.Recorder.Action.SignalsUtils();
                var maestroBaseAxes = GetBaseAxes(RuntimeModel.SelectedTarget as MaestroTargetModel);


                AddSignalsByPreset(recordedAxis, recordingSetup, recorderRuntimeModel.GroupTestSetup, ref totalSize);

                if (signalsUtils.IsGmasTotalSignalsSizeIsValid(totalSize))
                {
                    // Uses the first base axis whose name matches. A group axis with no match adds
                    // nothing, and the loop stops once the running total is no longer valid.
                    foreach (var axis in (expStep.Target as GMASGroupTargetModel).Axes.Values)
                    {
                        foreach (var targetModel in maestroBaseAxes)
                        {
                            if (targetModel.Name == axis.Name)
                            {
                                AddSignalsByPreset(targetModel as GMASChildTargetModel, recordingSetup, recorderRuntimeModel.SingleAxisTestSetup, ref totalSize);
                                break;
                            }
                        }

                        if (signalsUtils.IsGmasTotalSignalsSizeIsValid(totalSize) == false)
                            break;
                    }
                }
            }
            else
            {
                // A single-axis test records only the single-axis preset for its own axis.
                AddSignalsByPreset(recordedAxis, recordingSetup, recorderRuntimeModel.SingleAxisTestSetup, ref totalSize);
            }
        }

        /// <summary>
        /// Walks the preset's keys and signals in order, cloning each one for recordedAxis. The
        /// signal that makes the total invalid is not added, but its size stays counted in
        /// totalSize, and both loops stop there.
        /// </summary>
        private void AddSignalsByPreset(GMASChildTargetModel recordedAxis, SyreLio.Recorder.Model.Setup.RecordingSetup recordingSetup, SyreLio.Recorder.Model.Setup.RecordingSetup nonTargetPreset, ref int totalSize)
        {
            var signalsUtils = new SyreLio.Recorder.Action.SignalsUtils();
            bool tooManySignals = false;
            foreach (int key in nonTargetPreset.SignalData.Keys)
            {
                var signalSetupList = nonTargetPreset.SignalData[key];
                foreach (var signalSetup in signalSetupList)
                {
                    totalSize += signalsUtils.GetGmasSignalVectorSize(signalSetup);
                    if (signalsUtils.IsGmasTotalSignalsSizeIsValid(totalSize))
                    {
                        recordingSetup.AddSignalSetup(key, CloneSignalSetup(signalSetup, recordedAxis));
                    }
                    else
                    {
                        tooManySignals = true;
                        break;
                    }
                }
                if (tooManySignals)
                    break;
            }
        }

        /// <summary>
        /// Returns the Maestro's children of the three GMAS axis types. A null Maestro gives an
        /// empty list, so a group test then gets only the group preset.
        /// </summary>
        private IList<ITargetModel> GetBaseAxes(MaestroTargetModel maestro)
        {
            IList<ITargetModel> myAxes = new List<ITargetModel>();

            if (maestro != null)
            {
                TargetModelsCollection tempTargets = new TargetModelsCollection();
                myAxes.Clear();
                // GetMaestroChildren fills tempTargets through the ref parameter.
                Main.Model.MainModel.Instance.Workspace.Targets.GetMaestroChildren(maestro.Name, ref tempTargets);
                foreach (var target in tempTargets)
                {
                    if (target.TargetType == TargetType.DriveNGGMASNetwork ||
                        target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                        target.TargetType == TargetType.MpMotionViriualAxisGmas)
                    {
                        myAxes.Add(target);
                    }
                }
            }
            return myAxes;
        }

        private double GetTheoreticalMotionTime()
        {
            uint dwellTimeInMs =
                RuntimeModel.ExperimentModel.ExperimentSettings.DwellTime;

            var singleTestModel = ((MoveAndSettleExpStepModel)RuntimeModel.CurrentExperimentStep.ExpStepModel).SingleTestModel;

            double targetTimeInMs = 0;

            var moveAndSettleMeasurement = singleTestModel as MoveAndSettleSingleTestModel;
            if (moveAndSettleMeasurement != null)
                targetTimeInMs = moveAndSettleMeasurement.TargetTime * 1000;
            return dwellTimeInMs + targetTimeInMs;
        }

        /// <summary>
        /// ERR_MODE, INIT_DELAY and ON_TRIG go to the cancel handler and FINISH_MODE to the
        /// completion handler; every other step is ignored.
        /// </summary>
        private void RecordingStatusUpdated(MaestroRecordStep recorderStep, int total, int current)
        {
            MaestroRecordStep totalRecordingStates = recorderStep;
            switch (totalRecordingStates)
            {
                case MaestroRecordStep.ERR_MODE:
                case MaestroRecordStep.INIT_DELAY:
                case MaestroRecordStep.ON_TRIG:
                    RecorderCancelled();
                    break;

                case MaestroRecordStep.FINISH_MODE:
                    RecorderCompleted();
                    break;
            }
        }

        /// <summary>
        /// Also handles RecordedDataAccepted. It stops the recorder and then unsubscribes both
        /// handlers.
        /// </summary>
        private void RecorderCompleted()
        {
            _recorderRuntimeModel.RecorderBL.StopRecording();
            UnRegisterRecorderEvents();
        }

        private void RecorderCancelled()
        {
            _recorderRuntimeModel.RecorderDataAccepted = true;
            UnRegisterRecorderEvents();
        }

        /// <summary>
        /// Casts to GmasRecorderBL, so another IRecorderBL implementation throws
        /// InvalidCastException here.
        /// </summary>
        private void RegisterRecorderEvents()
        {
            ((SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL)_recorderRuntimeModel.RecorderBL).RecordedDataAccepted += RecorderCompleted;
            ((SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL)_recorderRuntimeModel.RecorderBL).UpdateEvent += RecordingStatusUpdated;
        }

        /// <summary>
        /// Removing both handlers keeps this step instance from reacting to later recordings.
        /// </summary>
        private void UnRegisterRecorderEvents()
        {
            ((SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL)_recorderRuntimeModel.RecorderBL).RecordedDataAccepted -= RecorderCompleted;
            ((SyreLio.Recorder.Action.RecordingAction.GmasRecorderBL)_recorderRuntimeModel.RecorderBL).UpdateEvent -= RecordingStatusUpdated;
        }
    }
}
