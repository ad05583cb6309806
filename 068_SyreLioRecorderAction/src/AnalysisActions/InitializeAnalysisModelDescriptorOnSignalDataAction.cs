/*
 * Prepares an analysis view model for editing from recorded data. It resolves the tool model, runs
 * InitializeAnalysisModelDescriptorGeneralDataAction for chart lists and type defaults, then fills
 * AvailableSignals and UsedNames. Non-FFT analyses, and edits started from a chart, are offered
 * all recorded signals plus non-FFT analysis results. An FFT started from the tool model is
 * offered only the non-FFT signals of the active chart. Finally a clashing Name gets the lowest
 * free numeric suffix.
 */
using System.Linq;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.Exceptions;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    public class InitializeAnalysisModelDescriptorOnSignalDataAction : IActionBaseExt<AnalysisSignalViewModel>
    {
        #region IActionBaseExt<AnalysisSignalViewModel> Members

        public void Execute(AnalysisSignalViewModel analysisModelDescriptor)
        {
            // A RecorderToolModel is used directly, a ChartEditorModel supplies its ToolModel and
            // marks the call as coming from a chart, and any other DataModel throws
            // ArgumentException.
            RecorderToolModel toolModel = analysisModelDescriptor.DataModel as RecorderToolModel;
            bool isFromChart = false;
            if (toolModel == null)
            {
                if (analysisModelDescriptor.DataModel is ChartEditorModel)
                {
                    toolModel = (analysisModelDescriptor.DataModel as ChartEditorModel).ToolModel;
                    isFromChart = true;
                }
                else
                {
                    throw new ArgumentException(
                        "DataModel member of AnalysisModelDescriptor has wrong instance - RecorderToolModel expected");
                }
            }

            var recordingData = toolModel.DispData.RecordingData;
            if (recordingData == null)
            {
                throw new NoRecordedDataException();
            }
            // The general action must run first because it replaces AvailableSignals with a new
            // empty collection, which would lose entries added earlier; it can also throw when an
            // FFT has no chart to use, and the step is skipped if the repository returns nothing
            // of the expected type.
            var actionBase =
                ActionsRepository.GetInstance().GetIAction(typeof (InitializeAnalysisModelDescriptorGeneralDataAction)) as
                IActionBaseExt<AnalysisSignalViewModel>;
            if (actionBase != null)
            {
                actionBase.Execute(analysisModelDescriptor);
            }
            // ShowChartIndex is only set when the call does not come from a chart; otherwise it
            // keeps its prior value.
            if (!isFromChart)
            {
                analysisModelDescriptor.ShowChartIndex = true;
            }
            if (isFromChart || analysisModelDescriptor.Type != AnalysisType.Fft)
            {
                foreach (var signal in recordingData.SignalDataList)
                {
                    analysisModelDescriptor.AvailableSignals.Add(new AnalyzedSignalDescriptor {
                        Name = signal.Name,
                        Signal = signal,
                        IsYAxis = true
                    });
                    analysisModelDescriptor.UsedNames.Add(signal.Name);
                }

                foreach (var analysisModel in recordingData.AnalysisSignalChartDataList)
                {
                    // A result whose name is already taken, by a recorded signal or an earlier
                    // result, removes the first available entry with that name; FirstOrDefault
                    // yields null when none is left, and Remove then finds nothing. Fft results
                    // trigger this removal too, though they are not added back.
                    if (analysisModelDescriptor.UsedNames.Contains(analysisModel.Name))
                    {
                        analysisModelDescriptor.AvailableSignals.Remove(analysisModelDescriptor.AvailableSignals.FirstOrDefault(x => x.Name == analysisModel.Name));
                    }
                    else
                    {
                        analysisModelDescriptor.UsedNames.Add(analysisModel.Name);
                    }
                    // add only analysis signals defined with analysis models, that are differnet from edited analysis model
                    if (analysisModel.Type != AnalysisType.Fft)
                    {
                        // The analysis being edited, matched with Equals, is kept out of its own
                        // inputs.
                        if (analysisModelDescriptor.AnalysisSignalDescriptor == null 
                            || !analysisModelDescriptor.AnalysisSignalDescriptor.AnalysisModel.Equals(analysisModel))
                        {
                            analysisModelDescriptor.AvailableSignals.Add(new AnalyzedSignalDescriptor {
                                Name = analysisModel.Name,
                                Signal = analysisModel.ResultSignal,
                                IsYAxis = true
                            });
                        }
                        
                    }
                }
            }
            else
            {
                // Names are still collected here so the uniqueness check below sees every recorded
                // and analysis name.
                foreach (var signal in recordingData.SignalDataList)
                {
                    analysisModelDescriptor.UsedNames.Add(signal.Name);
                }
                foreach (var analysisModel in recordingData.AnalysisSignalChartDataList)
                {
                    if (!analysisModelDescriptor.UsedNames.Contains(analysisModel.Name))
                    {
                        analysisModelDescriptor.UsedNames.Add(analysisModel.Name);
                    }
                }
                // The between-cursors scope is offered only when the active chart has both cursors
                // placed.
                analysisModelDescriptor.BetweenCursorsEnabled =
                    toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartVolatile.CursorLeft != null
                    && toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartVolatile.CursorRight != null;
                // This branch runs only when isFromChart is false, so only the chart at
                // ActiveNumChart is read and the loop breaks after it.
                for (var i = 0; i < toolModel.DispData.ChartDataList.Count; i++)
                {
                    if (isFromChart || toolModel.ActiveNumChart == i)
                    {
                        foreach (var t in toolModel.DispData.ChartDataList[i].SignalDisplayDataList)
                        {
                            // Signals that are themselves Fft results are not offered as inputs.
                            if (t.AnalysisModel == null || t.AnalysisModel.Type != AnalysisType.Fft)
                            {
                                var analysisSignalDescriptor = new AnalyzedSignalDescriptor();
                                analysisSignalDescriptor.IsYAxis = true;
                                analysisSignalDescriptor.Name = t.Name;
                                analysisSignalDescriptor.Signal = t.SignalData;
                                analysisModelDescriptor.AvailableSignals.Add(analysisSignalDescriptor);
                            }
                        }
                        if (!isFromChart)
                        {
                            break;
                        }
                    }
                }
            }
            if (!isFromChart && analysisModelDescriptor.UsedNames.Contains(analysisModelDescriptor.Name))
            {
                // Appends the smallest integer from 1 that gives an unused name, e.g. Sig with Sig
                // and Sig1 taken becomes Sig2; the new name is not added to UsedNames.
                var size = 1;
                while (
                    analysisModelDescriptor.UsedNames.Contains(string.Format("{0}{1}", analysisModelDescriptor.Name,
                        size)))
                {
                    size++;
                }
                analysisModelDescriptor.Name = string.Format("{0}{1}", analysisModelDescriptor.Name, size);
            }
        }

        #endregion

        #region IActionBaseExt Members

        /// <summary>
        /// Parameterless execution is not supported and always throws.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
