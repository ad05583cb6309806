/*
 * Writes the signal selections from a signals-setup editor into the recorder's recording setups,
 * then re-runs the buffer-length and available-duration adjustments on the recorder's current
 * setup. Execute picks the target setups from the editor type: for the non-set-target editor it
 * uses the single-axis and group setups of the general setup, and otherwise the setup of the
 * selected target. SaveSetupList rebuilds each setup's chart signals, analyses and chart names,
 * and puts analysis inputs that no chart already shows on the hidden chart -1. X-axis signals are
 * added only after every setup is rebuilt, and the recording duration is restored after the
 * duration adjustment.
 */
using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using DraleLix.GMAS.MMCLibDotNET.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SaveSignalsSetupAction : IActionBaseExt<SignalsSetupEditorModel>
    {
        /// <summary>
        /// Holds the analysis input signals that the current SaveSetupList call put on chart -1. It
        /// is recreated at the start of each call and read by IsSingalExist, so a signal that is
        /// already hidden is not added a second time.
        /// </summary>
        private List<SignalSetupBase> _unShownSignals;

        public void Execute(SignalsSetupEditorModel editorModel)
        {
            var recorder = editorModel.ToolModel;
            // Ends up pointing at the last setup saved, which the X-axis step below relies on: the
            // group setup in the non-set-target case, and the selected target's setup otherwise.
            RecordingSetup recordingSetup;

            if (editorModel is SignalsSetupEditorModelForNonSetTarget)
            {
                //Normal recording
                recordingSetup = recorder.GmasGeneralRecordingSetup.SingleAxisSetup;
                SaveSetupList(editorModel.SignalsSetupList, editorModel.XAxisSignals, editorModel.ChartsNames, recorder, recordingSetup);

                //Group recording
                recordingSetup = recorder.GmasGeneralRecordingSetup.GroupSetup;
                // The group pass uses the group-specific signal list and chart names, but the same
                // X-axis signals as the single-axis pass.
                SaveSetupList((editorModel as SignalsSetupEditorModelForNonSetTarget).SignalsSetupListForGroup, editorModel.XAxisSignals, (editorModel as SignalsSetupEditorModelForNonSetTarget).ChartsNamesForGroup, recorder, recordingSetup);
            }
            else
            {
                recordingSetup = recorder.RecordingSetups[recorder.SelectedTarget];
                SaveSetupList(editorModel.SignalsSetupList, editorModel.XAxisSignals, editorModel.ChartsNames, recorder, recordingSetup);
            }

            //X signals
            var xAxisTargets = editorModel is SignalsSetupEditorModelForNonSetTarget
                ? new RecordingSetup[] { recorder.GmasGeneralRecordingSetup.SingleAxisSetup, recordingSetup }
                : new RecordingSetup[] { recordingSetup };
            foreach (var xAxisTarget in xAxisTargets)
            foreach (var chart in editorModel.XAxisSignals.Keys)
            {
                // X-axis signals are added only after SaveSetupList, which resets XAxisSignals, so
                // they are not wiped; in the non-set-target case they go to both the single-axis
                // and the group setups.
                var deveSignalSetup = editorModel.XAxisSignals[chart] as SignalSetup;
                // Developer signals are renumbered against each target just before they are added.
                // In the non-set-target case the same object is visited twice, so it keeps the ID
                // counted on the group setup.
                if (deveSignalSetup != null && deveSignalSetup.MetaData != null && deveSignalSetup.MetaData.NameUser == "Developer")
                {
                    deveSignalSetup.DeveloperID = xAxisTarget.GetDeveloperSignalCount(deveSignalSetup);
                }
                // The chart key is new in each target, because SaveSetupList gave every target an
                // empty XAxisSignals and the editor's keys are unique.
                xAxisTarget.XAxisSignals.Add(chart, editorModel.XAxisSignals[chart]);
            }

            //Adjust buffers
            IActionBaseExt<RecordingSetup> adjustBufferLengthAction = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderBufferLengthAction)) as IActionBaseExt<RecordingSetup>;
            // Both adjustment actions come from the shared repository and are skipped when it
            // returns nothing of the expected type.
            if (adjustBufferLengthAction != null)
                adjustBufferLengthAction.Execute(recorder.CurrentRecordingSetup);

            //Keep the current recording duration
            double savedDuration = recorder.CurrentRecordingSetup.RecordingDuration;

            //Adjust Recording Duration Durations
            IActionBaseExt<RecordingSetup> adjustDurationsAction = ActionsRepository.Instance.GetIAction(typeof(AdjustRecorderAvailableDurationsAction)) as IActionBaseExt<RecordingSetup>;
            if (adjustDurationsAction != null)
            {
                adjustDurationsAction.Execute(recorder.CurrentRecordingSetup);
            }

            // Writing back the value read before the adjustment undoes any change that action made
            // to RecordingDuration, while its other effects stay.
            recorder.CurrentRecordingSetup.RecordingDuration = savedDuration;
        }

        /// <summary>
        /// Rebuilds one recording setup from the editor lists. It clears the setup's signal data,
        /// X-axis signals and chart names, copies the chart names, and then adds each SignalSetup
        /// to its chart. Each valid AnalysisSetupModel is added to its chart too, and so are its
        /// input signals that no visible chart, X-axis entry or earlier hidden input already holds;
        /// those go to chart -1. Invalid analyses are dropped together with their inputs.
        /// </summary>
        private void SaveSetupList(Dictionary<int, List<SignalSetupBase>> signalsSetupList, Dictionary<int, SignalSetupBase> xAxisSignals, Dictionary<int, string> chartsNames, RecorderToolModel toolModel, RecordingSetup recordingSetup)
        {
            recordingSetup.ClearSignalData();
            recordingSetup.XAxisSignals = new SerializableDictionary<int, SignalSetupBase>();

            // Resetting this per call means the duplicate check sees only signals hidden in this
            // setup, not those hidden in the setup saved before it.
            _unShownSignals = new List<SignalSetupBase>();


            // A null chartsNames leaves the setup with an empty name map rather than null.
            recordingSetup.ChartsNames = new Dictionary<int, string>();
            if (chartsNames != null)
            {
                foreach (var deveSignalSetup in chartsNames.Keys)
                {
                    recordingSetup.ChartsNames[deveSignalSetup] = chartsNames[deveSignalSetup];
                }
            }

            // Sorting fixes the insertion order by chart number. For example, keys {3, 0, -1} are
            // visited as -1, 0, 3, and -1 is then skipped by the check below.
            foreach (var chart in signalsSetupList.Keys.OrderBy(s =>  s))
            {
                if (chart > -1)
                {
                    for (int j = 0; j < signalsSetupList[chart].Count; j++)
                    {
                        if ((signalsSetupList[chart][j] as SignalSetup) != null)
                            recordingSetup.AddSignalSetup(chart, signalsSetupList[chart][j] as SignalSetup);

                        if ((signalsSetupList[chart][j] as AnalysisSetupModel) != null)
                        {
                            AnalysisSetupModel analysis = signalsSetupList[chart][j] as AnalysisSetupModel;
                            if (analysis.IsValid)
                            {
                                recordingSetup.AddAnalysisSetup(chart, analysis);

                                foreach (var signal in analysis.CollectionOne)
                                {
                                    // Developer signals are matched by reference. Other signals
                                    // are matched by target plus PI data or metadata index, so a
                                    // distinct object describing the same variable still counts as
                                    // shown.
                                    if (new SignalsUtils().IsDeveloperSignal(signal))
                                    {
                                        if (!IsRefSingalExist(signalsSetupList, xAxisSignals, signal))//RefSignal not found in other charts
                                        {
                                            recordingSetup.AddSignalSetup(-1, signal);
                                            // Recording the signal here lets a later analysis that
                                            // shares this input find it through IsSingalExist and
                                            // skip a second add.
                                            _unShownSignals.Add(signal);
                                        }
                                    }
                                    else
                                    {
                                        if (!IsSingalExist(signalsSetupList, xAxisSignals, signal)) //not shown in other chart
                                        {
                                            recordingSetup.AddSignalSetup(-1, signal);
                                            _unShownSignals.Add(signal);
                                        }
                                    }
                                }

                                foreach (var signal in analysis.CollectionTwo)
                                {
                                    if (new SignalsUtils().IsDeveloperSignal(signal))
                                    {
                                        if (!IsRefSingalExist(signalsSetupList, xAxisSignals, signal))//RefSignal not found in other charts
                                        {
                                            recordingSetup.AddSignalSetup(-1, signal);
                                            _unShownSignals.Add(signal);
                                        }
                                    }
                                    else
                                    {
                                        if (!IsSingalExist(signalsSetupList, xAxisSignals, signal)) //not shown in other chart
                                        {
                                            recordingSetup.AddSignalSetup(-1, signal);
                                            _unShownSignals.Add(signal);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Returns true only if this exact object sits on a chart with key 0 or above, or is one of
        /// the X-axis signals. An equal but distinct object does not count.
        /// </summary>
        private bool IsRefSingalExist(Dictionary<int, List<SignalSetupBase>> signalsSetupList, Dictionary<int, SignalSetupBase> xAxisSignals, SignalSetup signalSetup)
        {
            foreach (var chart in signalsSetupList)
            {
                if (chart.Key > -1)
                {
                    List<SignalSetupBase> signalDataList = chart.Value;
                    if (signalDataList.Any(s => s == signalSetup))
                        return true;
                }
            }

            foreach (var signalSetupTemp in xAxisSignals.Values)
            {
                if (signalSetupTemp as SignalSetup != null)
                {
                    if (signalSetupTemp as SignalSetup == signalSetup)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for an equivalent signal in three places, in order: charts with key 0 or above,
        /// signals already hidden in the current SaveSetupList call, and the X-axis signals. The
        /// X-axis test repeats the per-entry rule of the list overload below.
        /// </summary>
        private bool IsSingalExist(Dictionary<int, List<SignalSetupBase>> signalsSetupList, Dictionary<int, SignalSetupBase> xAxisSignals, SignalSetup signalSetup)
        {
            foreach (var chart in signalsSetupList)
            {
                if (chart.Key > -1)
                {
                    List<SignalSetupBase> signalDataList = chart.Value;

                    if (IsSingalExist(signalDataList, signalSetup))
                        return true;
                }
            }

            // Relies on _unShownSignals, which SaveSetupList assigns before any call reaches this
            // point.
            if (IsSingalExist(_unShownSignals, signalSetup))
                return true;

            foreach (var signalSetupTemp in xAxisSignals.Values)
            {
                var signalSetupTempObj = signalSetupTemp as SignalSetup;
                if (signalSetupTempObj != null)
                {
                    if (signalSetupTempObj.Target == signalSetup.Target)
                    {
                        if (signalSetupTempObj.PIData != null && signalSetup.PIData != null &&
                        signalSetupTempObj.PIData.InOutType == signalSetup.PIData.InOutType &&
                        signalSetupTempObj.PIData.VarOffset == signalSetup.PIData.VarOffset)
                            return true;

                        if (signalSetupTempObj.MetaData != null && signalSetup.MetaData != null &&
                        signalSetupTempObj.MetaData.SignalIndex == signalSetup.MetaData.SignalIndex)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Two signals are equivalent when they share the same Target and also either both have
        /// PIData with equal InOutType and VarOffset, or both have MetaData with equal SignalIndex.
        /// For example, two setups on one target with no PIData and SignalIndex 5 match, but if
        /// only one side has MetaData and their PIData differs, they do not.
        /// </summary>
        private bool IsSingalExist(List<SignalSetupBase> signalDataList, SignalSetup signalSetup)
        {
            bool signalExist = signalDataList.Any(s => s is SignalSetup && (s as SignalSetup).Target == signalSetup.Target && 
            (((s as SignalSetup).PIData != null && signalSetup.PIData != null &&
            (s as SignalSetup).PIData.InOutType == signalSetup.PIData.InOutType &&
            (s as SignalSetup).PIData.VarOffset == signalSetup.PIData.VarOffset) ||

            ((s as SignalSetup).MetaData != null && signalSetup.MetaData != null &&
            (s as SignalSetup).MetaData.SignalIndex == signalSetup.MetaData.SignalIndex)));

            return signalExist;
        }

        #region Not Implemented
        /// <summary>
        /// Only the typed overload is supported; calling this one throws NotSupportedException.
        /// </summary>
        public void Execute()
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
