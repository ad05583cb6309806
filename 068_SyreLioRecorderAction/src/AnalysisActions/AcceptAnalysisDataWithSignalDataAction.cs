/*
 * Turns an analysis request from the view model into an AnalysisModel and runs the matching
 * analysis action on it. The result signal is then shown on the chosen chart. Y-axis signal
 * descriptors go into CollectionOne or CollectionTwo, while X-axis descriptors only set the
 * include flags. The X values come from a displayed signal, and the FFT sample range comes from
 * the cursors or from the first signal. Once the analysis has run, the result is stored in the
 * recording data and wrapped in a SignalDisplayDataEx with a free line colour. After that the
 * chart axes are reconfigured for FFT, chart visibility and column count are recomputed, and
 * limits, axis widths and zoom are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.Recorder.Action.RecorderToolAction;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// Action that handles analysis result
    /// </summary>
    public class AcceptAnalysisDataWithSignalDataAction : IActionBaseExt<AnalysisSignalViewModel>, IActionBase
    {
        /// <summary>
        /// Executes accept analysis of given data action
        /// </summary>
        /// <param name="analysisModelDescriptor">Analysis model descriptor</param>
        public void Execute(AnalysisSignalViewModel analysisModelDescriptor)
        {
            // DataModel must be a RecorderToolModel: the `as` cast gives null otherwise, and the
            // chart lookups below dereference it.
            RecorderToolModel dataModel = analysisModelDescriptor.DataModel as RecorderToolModel;
            AnalysisModel analysisModel = new AnalysisModel(analysisModelDescriptor.Type);
            analysisModel.Factor = analysisModelDescriptor.Factor;
            analysisModel.Offset = analysisModelDescriptor.Offset;
            // A descriptor that is not a Y axis adds no signal; it only marks that the shared X
            // values take part in this collection.
            foreach (var analyzedSignalDescriptor in analysisModelDescriptor.CollectionOne)
            {
                if (analyzedSignalDescriptor.IsYAxis)
                {
                    analysisModel.CollectionOne.Add(analyzedSignalDescriptor.Signal as SignalData);
                }
                else
                {
                    analysisModel.IncludeAxisXIntoCollectionOne = true;
                }
            }

            foreach (var analyzedSignalDescriptor in analysisModelDescriptor.CollectionTwo)
            {
                if (analyzedSignalDescriptor.IsYAxis)
                {
                    analysisModel.CollectionTwo.Add(analyzedSignalDescriptor.Signal as SignalData);
                }
                else
                {
                    analysisModel.IncludeAxisXIntoCollectionTwo = true;
                }
            }

            //Do this only on analysis with "second X axis" included
            if (analysisModel.IncludeAxisXIntoCollectionOne || analysisModel.IncludeAxisXIntoCollectionTwo)
            {
                // Takes the X list of the first signal on the first chart that has any displayed
                // signal, because X-axis-only inputs carry no data of their own.
                foreach (ChartData chartData in dataModel.DispData.ChartDataList.Values)
                {
                    if (chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0)
                    {
                        analysisModel.XValues = chartData.SignalDisplayDataList[0].SignalData.DataCollection.GetXList();
                        break;
                    }
                }
            }

            // Returns null for types with no analysis action; then nothing is added to any chart,
            // although the FFT range below is still computed.
            IActionBaseExt<AnalysisModel> analysisMethod = new AnalysisUtils().GetAnalysisActionByType(analysisModelDescriptor.Type);
            if (analysisModelDescriptor.Type == AnalysisType.Fft)
            {
                ChartData fftChart = dataModel.DispData.ChartDataList[dataModel.ActiveNumChart];
                // Cursor X positions are ordered with Min/Max, so a right cursor placed left of
                // the left cursor still gives StartIndex <= EndIndex.
                if (fftChart.ChartVolatile.HasMarkerCursor && analysisModelDescriptor.BetweenCursors)
                {
                    analysisModel.StartIndex = Math.Min(fftChart.ChartVolatile.CursorLeft.Position.X,
                        fftChart.ChartVolatile.CursorRight.Position.X);
                    analysisModel.EndIndex = Math.Max(fftChart.ChartVolatile.CursorLeft.Position.X,
                        fftChart.ChartVolatile.CursorRight.Position.X);
                }
                else
                {
                    // Without cursors, the range spans the first and last X values of the first
                    // CollectionOne signal, so FFT requires CollectionOne to hold at least one
                    // signal.
                    analysisModel.StartIndex =
                        analysisModel.CollectionOne[0].DataCollection.GetX(0);

                    analysisModel.EndIndex =
                        analysisModel.CollectionOne[0].DataCollection.GetX(analysisModel.CollectionOne[0].DataCollection.Count - 1);
                }
            }

            if (analysisMethod != null)
            {
                // Finds the first descriptor that actually carries SignalData, looking in
                // CollectionOne first and then in CollectionTwo.
                AnalyzedSignalDescriptor firstSignalDescriptor = analysisModelDescriptor.CollectionOne.FirstOrDefault(x => (x.Signal as SignalData) != null);
                if (firstSignalDescriptor == null)
                {
                    firstSignalDescriptor = analysisModelDescriptor.CollectionTwo.FirstOrDefault(x => (x.Signal as SignalData) != null);
                }

                if (firstSignalDescriptor != null)
                {
                    // When such a signal exists, its X list replaces any X values chosen from the
                    // charts above, so the result shares that signal's X axis.
                    analysisModel.XValues = (firstSignalDescriptor.Signal as SignalData).DataCollection.GetXList();
                }

                analysisMethod.Execute(analysisModel);
                // The same model instance is added before it is named; the name and metadata set
                // below still apply to the stored entry.
                dataModel.DispData.RecordingData.AnalysisSignalChartDataList.Add(analysisModel);
                
                analysisModel.ResultSignal.SignalMetaData = new SignalMetaData();
                analysisModel.ResultSignal.SignalMetaData.Name = analysisModelDescriptor.Name;
                analysisModel.ResultSignal.Name = analysisModelDescriptor.Name;
                SignalDisplayDataEx signalDisplayData = new SignalDisplayDataEx();
                signalDisplayData.ShowSignalName = true;
                // The colour is picked before the new display entry is added, so it is compared
                // only against signals already on the target chart.
                signalDisplayData.LineColor = GetFirstAvailableColor(dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex]);
                signalDisplayData.Name = analysisModel.ResultSignal.Name;
                analysisModel.Name = signalDisplayData.Name;
                signalDisplayData.AnalysisModel = analysisModel;
                signalDisplayData.SignalData = analysisModel.ResultSignal;
                // The signal must be added before AdjustChartsVisibility runs, so that the target
                // chart counts as non-empty and is made visible.
                dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex].SignalDisplayDataList.Add(signalDisplayData);

                if (analysisModelDescriptor.Type == AnalysisType.Fft)
                {
                    // An FFT result changes the whole target chart to a logarithmic frequency axis
                    // in Hz and flags it as a frequency chart.
                    dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex].ChartPersistent.XAxisName = Resources.XAXIS_NAME_FFT;
                    dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex].ChartPersistent.XAxisScale = ScaleTypeGallerex.Logarithmic;
                    dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex].ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_Hz;
                    dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex].ChartPersistent.XBaseName =  Resources.XBaseName_Frequency;
                    dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex].ChartPersistent.IsFrequencyChart = true;
                }

                AdjustChartsVisibility(dataModel);

                // The limits action is fetched from the repository by type and may be absent,
                // hence the null check.
                IActionBaseExt<ChartData> setChartDataLimitsAction =
                    ActionsRepository.GetInstance().GetIAction(typeof (SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;

                if (setChartDataLimitsAction != null)
                {
                    setChartDataLimitsAction.Execute(dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex]);
                }


                ChartsUtils.AdjustAxesWidth(dataModel);
                // Zoom is restarted last, after the limits and axis widths have been updated.
                ResetZooms(dataModel.DispData.ChartDataList[analysisModelDescriptor.ChartIndex], dataModel);
            }

        }

        /// <summary>
        /// Resets zooms on chart if some other zoom has already been executed
        /// </summary>
        /// <param name="chartData"></param>
        /// <param name="toolModel"></param>
        private static void ResetZooms(ChartData chartData, RecorderToolModel toolModel)
        {
            //Determine whether to restart zoom -> if some other zoom has already been applied
            if (toolModel.TimeResolution == toolModel.LastRecorderSetupDescriptor.TimeResolution &&
                toolModel.RecordingLength == toolModel.LastRecorderSetupDescriptor.RecordingLength)
            {
                // This runs only when the current time resolution and recording length both equal
                // the last recorder setup. Otherwise the zoom state is left as it is.
                chartData.RestartZoom(chartData.ChartVolatile.RestartZoomList);
            }
        }

        /// <summary>
        /// Gets first available color to use as result signal line color anywhere in tool (including Editor)
        /// </summary>
        private static Color GetFirstAvailableColor(ChartData chart)
        {
            // Defaults to the first configured signal colour and keeps it unless a signal already
            // on this chart uses a close colour.
            Color color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[0];
            List<System.Windows.Media.Color> usedColors = new List<System.Windows.Media.Color>();
            foreach (SignalDisplayDataEx signalDisplayDataEx in chart.SignalDisplayDataList)
            {
                // The System.Drawing colours are converted to WPF colours so that Color.AreClose
                // can compare them with a tolerance instead of exactly.
                usedColors.Add(System.Windows.Media.Color.FromArgb(signalDisplayDataEx.LineColor.A, signalDisplayDataEx.LineColor.R, signalDisplayDataEx.LineColor.G, signalDisplayDataEx.LineColor.B));
            }

            if (usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B))))
            {
                if (EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors
                    .Any(s => !usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(s.A, s.R, s.G, s.B)))))
                {//Found some color that is still not used on any chart in tool
                    // Takes the first configured colour, in list order, that is not close to any
                    // colour already used on the chart.
                    color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors
                        .First(s => !usedColors.Any(t => System.Windows.Media.Color.AreClose(t, System.Windows.Media.Color.FromArgb(s.A, s.R, s.G, s.B))));
                }
                else
                {//All colors are used - reuse an existing color picked by signal count
                    // If every configured colour is taken, the signal count picks one cyclically:
                    // with 8 colours and 10 signals, index 10 % 8 = 2 is used.
                    color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[
                        chart.SignalDisplayDataList.Count % EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Count];
                }
            }

            return color;
        }

        #region IActionBase implementation

        /// <summary>
        /// Calling an action, with <see cref="IActionBase.Execute"/> signature.
        /// For internal use, due to interface design issues.
        /// This method will always throw an NotSupportedException exception
        /// </summary>
        public void Execute()
        {
            throw new System.NotSupportedException();
        }

        #endregion

        private void AdjustChartsVisibility(RecorderToolModel toolModel)
        {
            // Every chart in the tool is re-evaluated, not just the target one.
            int visibleChartsCount = 0;
            foreach (ChartData chart in toolModel.DispData.ChartDataList.Values)
            {
                if (chart.SignalDisplayDataList.Count > 0)
                {
                    chart.ChartVolatile.Visible = true;
                    visibleChartsCount++;
                }
                else
                {
                    chart.ChartVolatile.Visible = false;
                    // Empty charts are also collapsed, so a hidden chart does not stay expanded.
                    chart.ChartVolatile.Expanded = false;
                }
            }

            // Four or more visible charts switch the layout to two columns; three or fewer use one
            // column.
            if (visibleChartsCount > 3)
            {
                toolModel.ColumnsCount = 2;
            }
            else
            {
                toolModel.ColumnsCount = 1;
            }
        }
    }
}
