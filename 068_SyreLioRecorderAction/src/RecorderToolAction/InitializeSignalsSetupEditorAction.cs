/*
 * Fills a signals setup editor model from the tool model and a RecordingSetup. Every editor with a
 * tool model and a selected target gets the GMAS category and record-order lists, the GMAS axes
 * and the signal metadata; only a SignalsSetupEditorModel goes further. For it, per-chart signal
 * lists, x-axis signals and chart names are rebuilt into new dictionaries. A
 * SignalsSetupEditorModelForNonSetTarget gets them twice: from its single-axis preset into the
 * plain properties, and from its group preset into the ForGroup properties. Other editors take the
 * setup stored for the selected target.
 */
using System;
using System.Collections.Generic;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class InitializeSignalsSetupEditorAction : IActionBaseExt<SignalsSetupEditorBaseModel>
    {
        /// <summary>
        /// Execute Method
        /// </summary>
        /// <param name="editorModel">The signals setup editor model</param>
        public void Execute(SignalsSetupEditorBaseModel editorModel)
        {
            if (editorModel.ToolModel == null || editorModel.ToolModel.SelectedTarget == null)
            {
                return;
            }
            editorModel.GmasCategoriesList = editorModel.ToolModel.GetGmasCategoriesList();
            editorModel.GmasRecOrderList = editorModel.ToolModel.GetGmasRecOrderList();
          
            editorModel.GmasAxes = editorModel.ToolModel.GmasAxes; //for GMAS

            editorModel.SignalMetaDataList = editorModel.ToolModel.SignalSetupDictionary;            
            Dictionary<int, List<SignalSetupBase>> signalsSetupList = new Dictionary<int, List<SignalSetupBase>>();

            // A base editor model stops here with only the shared lists set; signalsSetupList is
            // not used for it.
            if (!(editorModel is SignalsSetupEditorModel))
            {
                return;
            }
            var SignleAxisEditorModel = (SignalsSetupEditorModel)editorModel;
            SignleAxisEditorModel.XAxisSignals = new Dictionary<int, SignalSetupBase>();
            SignleAxisEditorModel.ChartsNames = new Dictionary<int, string>();

            var signleNonSetTargetAxisEditorModel = SignleAxisEditorModel as SignalsSetupEditorModelForNonSetTarget;

            if (signleNonSetTargetAxisEditorModel != null)
            {
              
                signleNonSetTargetAxisEditorModel.XAxisSignalsForGroup = new Dictionary<int, SignalSetupBase>();

                var recordingSetup = signleNonSetTargetAxisEditorModel.SingleAxisPreset;

                SetSignalsByRecordingsetup(SignleAxisEditorModel, signalsSetupList, SignleAxisEditorModel.XAxisSignals, recordingSetup);

                SetChartsNamesBysetup(recordingSetup, SignleAxisEditorModel, SignleAxisEditorModel.ChartsNames);
              
                SignleAxisEditorModel.SignalsSetupList = signalsSetupList;
                
                recordingSetup = signleNonSetTargetAxisEditorModel.GroupPreset;

                // A fresh dictionary keeps the group lists apart from the single-axis lists
                // already assigned above.
                signalsSetupList = new Dictionary<int, List<SignalSetupBase>>();
				signleNonSetTargetAxisEditorModel.ChartsNamesForGroup = new Dictionary<int, string>();

                SetSignalsByRecordingsetup(SignleAxisEditorModel, signalsSetupList, signleNonSetTargetAxisEditorModel.XAxisSignalsForGroup, recordingSetup);

                signleNonSetTargetAxisEditorModel.SignalsSetupListForGroup = signalsSetupList;

                SetChartsNamesBysetup(recordingSetup, SignleAxisEditorModel, signleNonSetTargetAxisEditorModel.ChartsNamesForGroup);

            }
            else
            {
                // Uses the setup keyed by the selected target in RecordingSetups.
                var recordingSetup = editorModel.ToolModel.RecordingSetups[editorModel.ToolModel.SelectedTarget];

                SetSignalsByRecordingsetup(SignleAxisEditorModel, signalsSetupList, SignleAxisEditorModel.XAxisSignals, recordingSetup);

                SignleAxisEditorModel.SignalsSetupList = signalsSetupList;

                SetChartsNamesBysetup(recordingSetup,SignleAxisEditorModel, SignleAxisEditorModel.ChartsNames);
            }
        }

        /// <summary>
        /// Copies each chart name into the given dictionary, overwriting any name already stored
        /// under the same chart index. A null ChartsNames leaves the dictionary as it is, which
        /// here is the empty one just created.
        /// </summary>
        private static void SetChartsNamesBysetup(RecordingSetup recordingSetup, SignalsSetupEditorModel editorModel_, Dictionary<int,string> chartsNames)
        {

            if (recordingSetup.ChartsNames == null)
            {
                return;
            }

            foreach (var item in recordingSetup.ChartsNames)
            {
                chartsNames[item.Key] = item.Value;
            }
            
        }

        /// <summary>
        /// Merges a setup's signals into signalsSetupList, keyed by chart index. Each source list
        /// is copied into a new list, so changes to the editor's lists do not alter the setup's
        /// lists, though the signal objects are shared. Chart signals come first, and analysis
        /// models with the same index are appended: chart 2 holding A and B with analysis 2 holding
        /// C gives [A, B, C].
        /// </summary>
        private void SetSignalsByRecordingsetup(SignalsSetupEditorModel editorModel_, Dictionary<int, List<SignalSetupBase>> signalsSetupList, Dictionary<int, SignalSetupBase> xAxisSignals, RecordingSetup recordingSetup)
        {
            var signalUtils = new SignalsUtils();
            
            foreach (int chartIndex in recordingSetup.SignalData.Keys)
            {
                var tmpList = new List<SignalSetupBase>(recordingSetup.SignalData[chartIndex]);

                if (!signalsSetupList.ContainsKey(chartIndex))
                {
                    signalsSetupList.Add(chartIndex, tmpList);
                }
                else
                {
                    signalsSetupList[chartIndex].AddRange(tmpList);
                }

                // For Maestro targets, each signal in the chart's list that has a Target gets its
                // name refreshed through UpdateSignalNameByUU.
                if (editorModel_.ToolModel.SelectedTarget.IsMaestro())
                {
                    foreach (var item in signalsSetupList[chartIndex])
                    {
                        var item_ = item as SignalSetup;
                        if (item_.Target != null)//NULL EN GMAS
                        {
                            signalUtils.UpdateSignalNameByUU(item_, true);
                        }
                    }
                }
            }

            foreach (int index in recordingSetup.AnalysisSetupModels.Keys)
            {
                var tmpList = new List<SignalSetupBase>(recordingSetup.AnalysisSetupModels[index]);

                if (!signalsSetupList.ContainsKey(index))
                {
                    signalsSetupList.Add(index, tmpList);
                }
                else
                {
                    signalsSetupList[index].AddRange(tmpList);
                }

            }           

            // Only x-axis entries that are SignalSetup instances are kept, and their names are
            // refreshed for every target type, not only Maestro.
            if (recordingSetup.XAxisSignals != null)
            {
                foreach (var key in recordingSetup.XAxisSignals.Keys)
                {
                    var sigle = recordingSetup.XAxisSignals[key] as SignalSetup;
					if (sigle != null)//Null in GMAS!!!
					{
						signalUtils.UpdateSignalNameByUU(sigle, true);
						xAxisSignals.Add(key, sigle);
					}
                }
            }
        }


        #region Unsupported Methods

        public void Execute()
        {
            //Nothing to do intentionally
        }

        #endregion
    }
}
