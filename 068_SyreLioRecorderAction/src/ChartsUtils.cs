/*
 * Static helpers for the recorder's charts. They size the Y axes across charts, copy a main
 * chart's zoom onto another chart, and snapshot recorded samples for a background save. They also
 * derive sample limits from the polling interval, and build analysis results such as FFT from
 * recorded signals, then attach them to a chart. The methods keep no state of their own and work
 * only through the RecorderToolModel and ChartData objects passed in. CalcMaxForSignal depends on
 * CalcPollingInterval, and ProcessAnalysis fills an analysis model's signal collections before
 * UpdateAnalysisXList picks its X values.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Model;
using SyreLio.Core.UI.Tree;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Tools.Model;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace SyreLio.Recorder.Action
{
    /// <summary>
    /// All members are static, so the class is used without creating an instance.
    /// </summary>
    public class ChartsUtils
    {
        /// <summary>
        /// Adjust Axes Width by finding the Max Value of the screen, so 
        /// minimize the space between TO ChartRecorder to the left side
        /// </summary>
        /// <param name="toolModel"></param>
        public static void AdjustAxesWidth(RecorderToolModel toolModel)
        {

            // Holds the longest formatted Y-range bound, in characters, over every chart that has
            // at least one signal; charts without signals are skipped here and again when widths
            // are written.
            int maxSize = 0;

            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                if (chartData.SignalDisplayDataList.Count > 0)
                {
                    string largestNumberFormat;
                    // Nonzero maxima below 0.001 in magnitude switch to scientific notation,
                    // because "0.####" would round them to "0" and understate the label width;
                    // 0.0002 becomes "2E-4", four characters. The format is chosen from the
                    // Maximum alone but is applied to the Minimum as well.
                    if (System.Math.Abs(chartData.ChartPersistent.YRange.Maximum) != 0 && System.Math.Abs(chartData.ChartPersistent.YRange.Maximum) < 0.001)
                    {
                        largestNumberFormat = "0.####E+0";
                    }
                    else
                    {
                        largestNumberFormat = "0.####";
                    }

                    // Magnitudes of 100000 or more use a two-digit exponent whatever the format
                    // above; 150000 becomes "1.5E+05", seven characters.
                    int maxStringLength = (System.Math.Abs(chartData.ChartPersistent.YRange.Maximum) >= 100000)
                        ? chartData.ChartPersistent.YRange.Maximum.ToString("0.####E+00").Length
                        : chartData.ChartPersistent.YRange.Maximum.ToString(largestNumberFormat).Length;

                    int minStringLength = (System.Math.Abs(chartData.ChartPersistent.YRange.Minimum) >= 100000)
                        ? chartData.ChartPersistent.YRange.Minimum.ToString("0.####E+00").Length
                        : chartData.ChartPersistent.YRange.Minimum.ToString(largestNumberFormat).Length;

                    // The wider of the two bound labels is what this chart needs.
                    int maxAxixLength = System.Math.Max(maxStringLength, minStringLength);

                    if (maxSize < maxAxixLength)
                    {
                        maxSize = maxAxixLength;
                    }
                }
            }

            // Converts characters to pixels at a fixed 7 per character; a widest label of 7
            // characters gives 49.
            maxSize *= 7;

            // Separate axes get 10 extra pixels, so the 49 above becomes 59; the floor of 40 is
            // applied after this step.
            if (!toolModel.DispData.DisplayMData.AxisScaleJoint)
                maxSize += 10;

            //The minimum size for the axes
            if (maxSize < 40)
            {
                maxSize = 40;
            }

            // The same width goes to every chart with signals, so the widest label on any chart
            // sets the axis width for all of them.
            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                if (chartData.SignalDisplayDataList.Count > 0)
                { 
                    chartData.ChartVolatile.YAxisMinWidth = maxSize;
                }
            }
        }

        /// <summary>
        /// Resets this chart's volatile X and Y ranges to its persistent ones, then rebuilds its
        /// restart-zoom list from the main chart's list. Only each rectangle's X and Width are
        /// copied, while Y and Height take defaults with type FullMinMax. The horizontal zoom
        /// therefore follows the main chart while the vertical extent is full.
        /// </summary>
        public static void AdjustZoomOfChart(ChartData chartData, ChartData mainChartData)
        {
            // The flag is raised for the updates and then restored to its earlier value rather
            // than cleared, so a caller that was already zooming keeps its state.
            bool isDuringZoom = chartData.ChartVolatile.IsDuringZoom;
            chartData.ChartVolatile.IsDuringZoom = true;

            chartData.ChartVolatile.XRange = chartData.ChartPersistent.XRange;
            chartData.ChartVolatile.YRange = chartData.ChartPersistent.YRange;

            ObservableCollection<ZoomRect> updateZoomRectList = new ObservableCollection<ZoomRect>();

            foreach (ZoomRect zoomRect in mainChartData.ChartVolatile.RestartZoomList)
            {
                updateZoomRectList.Add(new ZoomRect(zoomRect.X, ZoomRect.Default_X_Y, zoomRect.Width, ZoomRect.Default_Width_Height, ZoomType.FullMinMax));
            }

            // A new collection replaces the property value instead of editing the existing one;
            // the main chart's list is only read and stays unchanged.
            chartData.ChartVolatile.RestartZoomList = new ObservableCollection<ZoomRect>(updateZoomRectList);

            chartData.ChartVolatile.IsDuringZoom = isDuringZoom;
        }

        /// <summary>
        ///  After stop recording, prepare the data which will be save (by ScopeBaseRecorder)
        /// or by AutoSaveScopeAction
        /// </summary>
        public static void PrepareSave(RecorderToolModel toolModel, bool isAuto = false)
        {
            // This first pick only serves as a guard: if no chart has signals, nothing is saved
            // and the counter is not incremented.
            var selectedChart = toolModel.DispData.ChartDataList.Values.FirstOrDefault(ch => ch.SignalDisplayDataList != null && ch.SignalDisplayDataList.Count > 0);

            if (selectedChart != null)
            {
                int max = 0;
                // Picks the chart with the most signals; on a tie the earlier chart in enumeration
                // order is kept.
                foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
                {
                    if (chartData.SignalDisplayDataList.Count > max)
                    {
                        max = chartData.SignalDisplayDataList.Count;
                        selectedChart = chartData;
                    }
                }

                // Saving runs when isAuto is set, or when the first signal of that chart holds
                // more samples than RecordingLength plus MaxContinuousRecordedSamples. With a
                // RecordingLength of 1000 and a limit of 50000, a non-auto call saves only above
                // 51000 samples. In that case both snapshot variables stay null and are passed as
                // null.
                if (isAuto || (selectedChart.SignalDisplayDataList[0].SignalData.DataCollection.Count > toolModel.CurrentRecordingSetup.RecordingLength + EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.MaxContinuousRecordedSamples))
                {
                    List<Dictionary<int, IList<Sample<double, double>>>> saveData = null;
                    Dictionary<int, IList<Sample<double, double>>> unshownSaveData = null;

                    if (isAuto)
                    {
                        //Get data of all signals on all charts for further auto save
                        saveData = new List<Dictionary<int, IList<Sample<double, double>>>>();

                        // One dictionary per chart, in the enumeration order of
                        // ChartDataList.Values. Each key is the signal's position in that chart's
                        // SignalDisplayDataList, so keys can have gaps when a signal's data is not
                        // a sample list.
                        foreach (var chart in toolModel.DispData.ChartDataList.Values)
                        {
                            Dictionary<int, IList<Sample<double, double>>> signalsData = new Dictionary<int, IList<Sample<double, double>>>();

                            for (int i = 0; i < chart.SignalDisplayDataList.Count; i++)
                            {
                                if ((chart.SignalDisplayDataList[i].SignalData.DataCollection.GetData() as IList<Sample<double, double>>) != null)
                                {
                                    // ToList copies the sample list at this moment, so the
                                    // background thread works on its own list and not on the live
                                    // collection.
                                    signalsData.Add(i, (chart.SignalDisplayDataList[i].SignalData.DataCollection.GetData() as IList<Sample<double, double>>).ToList());
                                }
                            }

                            saveData.Add(signalsData);
                        }

                        //Get data of all unshown signals for further auto save
                        unshownSaveData = new Dictionary<int, IList<Sample<double, double>>>();

                        // Unshown signals are keyed by their position in UnShownSignalsList, with
                        // the same skipping rule as above.
                        for (int i = 0; i < toolModel.DispData.UnShownSignalsList.Count; i++)
                        {
                            if ((toolModel.DispData.UnShownSignalsList[i].SignalData.DataCollection.GetData() as IList<Sample<double, double>>) != null)
                            {
                                unshownSaveData.Add(i, (toolModel.DispData.UnShownSignalsList[i].SignalData.DataCollection.GetData() as IList<Sample<double, double>>).ToList());
                            }
                        }
                    }

                    // The thread runs the prepare action, which receives the snapshots, before the
                    // save action. If the repository has no AutoSaveScopeAction of the expected
                    // type, the data is prepared but not saved. The thread is not joined, so
                    // PrepareSave returns at once.
                    Thread saveThread = new Thread(() =>
                        {
                            IActionBaseExt<RecorderToolModel> prepareSaveScopeDataForEDVActionInstance = new RecorderToolAction.PrepareSaveScopeDataForEdvAction(saveData, unshownSaveData);

                            prepareSaveScopeDataForEDVActionInstance.Execute(toolModel);
                            
                            //Actually save data
                            IActionBaseExt<RecorderToolModel> saveScopeDataInstance = ActionsRepository.Instance.GetIAction(typeof(RecorderToolAction.AutoSaveScopeAction)) as IActionBaseExt<RecorderToolModel>;

                            if (saveScopeDataInstance != null)
                            {
                                saveScopeDataInstance.Execute(toolModel);
                            }
                        });
                    saveThread.Start();

                    // Incremented on the calling thread right after the thread starts, before the
                    // save finishes and whether or not it succeeds.
                    toolModel.AutoSavedFileCount++;
                }
            }
        }

        public static int CalcMaxForSignal(RecorderToolModel toolModel)
        {
            // Splits MaxContinuousRecordedSamples evenly over the signals of the busiest chart,
            // then rounds down to a multiple of the polling interval. With a limit of 100000, 3
            // signals and an interval of 200: 100000/3 = 33333, then 33333/200 = 166, and 166*200
            // = 33200.
            List<ChartData> chartDataList = toolModel.DispData.ChartDataList.Values.ToList<ChartData>();
            int interval = CalcPollingInterval(toolModel);
            // Starting at 1 keeps the divisor nonzero when no chart has signals.
            int numOfSignals = 1;

            foreach (var ch in chartDataList.Where(ch => ch.SignalDisplayDataList != null && ch.SignalDisplayDataList.Count > 0))
            {
                if (ch.SignalDisplayDataList.Count > numOfSignals)
                    numOfSignals = ch.SignalDisplayDataList.Count;
            }
            int maxNumberOfSamples = EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.MaxContinuousRecordedSamples / numOfSignals;
            int maxForSignal = (maxNumberOfSamples / interval) * interval;
            return maxForSignal;
        }
        public static int CalcPollingInterval(RecorderToolModel toolModel)
        {
            // TimeResolution with a floor of 100, and 100 when there is no current setup; 50 gives
            // 100, and 250 gives 250.
            return System.Math.Max(100, toolModel.CurrentRecordingSetup?.TimeResolution ?? 0);
        }




        /// <summary>
        /// For each analysis setup registered under this chart's index for the selected target, the
        /// method finds or builds an AnalysisModel and sets its X values. It then sets the chart's
        /// axes for FFT or time, runs the analysis action and stores the model. Last, it attaches
        /// the result signal to the chart, by name.
        /// </summary>
        public static void ProcessAnalysis(ChartData chartData, RecorderToolModel toolModel)
        {
            var chartIndex = chartData.Index;

            if (toolModel.RecordingSetups[toolModel.SelectedTarget].AnalysisSetupModels.ContainsKey(chartData.Index))
            {
                var analysisSetups =
                    toolModel.RecordingSetups[toolModel.SelectedTarget].AnalysisSetupModels[chartIndex];

                SignalsUtils signalsUtils = new SignalsUtils();

                foreach (var analyticsSetupModel in analysisSetups)
                {
                    // Models are reused by name. Collections, Factor and Offset are only filled
                    // when no model of that name exists yet, so a reused model keeps the ones it
                    // already had.
                    var analysisModel = toolModel.DispData.RecordingData.AnalysisSignalChartDataList.FirstOrDefault(s => s.Name == analyticsSetupModel.Name);

                    if (analysisModel == null)
                    {
                        analysisModel = new AnalysisModel(analyticsSetupModel.Type);
                        analysisModel.Factor = analyticsSetupModel.Factor;
                        analysisModel.Offset = analyticsSetupModel.Offset;

                        foreach (var signalSetup in analyticsSetupModel.CollectionOne)
                        {
                            foreach (var signalData in toolModel.DispData.RecordingData.SignalDataList)
                            {
                                // On a Maestro target, a recorded signal matches when its axis ref
                                // equals the setup's actual target axis ref and either the
                                // metadata SignalIndex or both PI InOutType and VarOffset agree.
                                // On a direct-access drive, SignalIndex and DeveloperID must both
                                // agree. Every matching signal is added.
                                if (
                                    (toolModel.SelectedTarget.IsMaestro() && (signalData.AxisRef == signalsUtils.GetActualTargetAxisRef(signalSetup)) && 
                                    (signalData.SignalMetaData != null && signalSetup.MetaData != null && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex || 
                                    signalData.PIData != null && signalSetup.PIData != null && signalData.PIData.InOutType == signalSetup.PIData.InOutType && signalData.PIData.VarOffset == signalSetup.PIData.VarOffset)) ||

                                    (toolModel.SelectedTarget.IsDirectAccessDrive() && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex && signalData.DeveloperID == signalSetup.DeveloperID))
                                    
                                {
                                    analysisModel.CollectionOne.Add(signalData);
                                }
                            }
                        }

                        // Same matching rules as for CollectionOne.
                        foreach (var signalSetup in analyticsSetupModel.CollectionTwo)
                        {
                            foreach (var signalData in toolModel.DispData.RecordingData.SignalDataList)
                            {
                                if (
                                    (toolModel.SelectedTarget.IsMaestro() && (signalData.AxisRef == signalsUtils.GetActualTargetAxisRef(signalSetup)) && 
                                    (signalData.SignalMetaData != null && signalSetup.MetaData != null && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex || 
                                    signalData.PIData != null && signalSetup.PIData != null && signalData.PIData.InOutType == signalSetup.PIData.InOutType && signalData.PIData.VarOffset == signalSetup.PIData.VarOffset)) ||

                                    (toolModel.SelectedTarget.IsDirectAccessDrive() && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex && signalData.DeveloperID == signalSetup.DeveloperID))
                                {
                                    analysisModel.CollectionTwo.Add(signalData);
                                }
                            }
                        }

                        analysisModel.IncludeAxisXIntoCollectionOne = analyticsSetupModel.IncludeAxisXIntoCollectionOne;
                        analysisModel.IncludeAxisXIntoCollectionTwo = analyticsSetupModel.IncludeAxisXIntoCollectionTwo;
                    }

                    //Let's see if we find the time axis to use as x values.
                    UpdateAnalysisXList(toolModel, analysisModel, analyticsSetupModel);

                    // FFT models take the record time from the currently selected record time.
                    if (analyticsSetupModel.Type == AnalysisType.FFT)
                    {
                        analysisModel.RecordTime = toolModel.SelectedRecordTime.value;
                    }

                    IActionBaseExt<AnalysisModel> action = new AnalysisUtils().GetAnalysisActionByType(analyticsSetupModel.Type);

                    if (analyticsSetupModel.Type == AnalysisType.FFT)
                    {
                        // An FFT setup with no matched signals is skipped entirely: the chart axes
                        // are left alone, no action runs and a new model is not stored.
                        if (analysisModel.CollectionOne.Count == 0)
                        {
                            continue;
                        }

                        analysisModel.StartIndex = 0;
                        // Covers the first signal's whole range; 1000 samples give indices 0 to
                        // 999.
                        analysisModel.EndIndex = analysisModel.CollectionOne[0].DataCollection.Count - 1;
                        chartData.ChartPersistent.XAxisName = Properties.Resources.XAXIS_NAME_FFT;
                        chartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.Log;
                        chartData.ChartPersistent.XAxisUnitName = Properties.Resources.XAxisUnitName_Hz;
                        chartData.ChartPersistent.XBaseName = Properties.Resources.XBaseName_Frequency;
                        chartData.ChartPersistent.IsFrequencyChart = true;
                    }
                    else
                    {
                        // Time axis names are written only when no name is present, while the
                        // linear scale and the frequency flag are always reset.
                        if (string.IsNullOrEmpty(chartData.ChartPersistent.XAxisName))
                        {
                            chartData.ChartPersistent.XAxisName = Properties.Resources.XAXIS_NAME_TIME;
                            chartData.ChartPersistent.XAxisUnitName = Properties.Resources.XAxisUnitName_sec;
                            chartData.ChartPersistent.XBaseName = Properties.Resources.XBaseName_Time;
                        }
                        chartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;
                        chartData.ChartPersistent.IsFrequencyChart = false;
                    }

                    // Without an action for this type, nothing runs or is stored, although the
                    // axis settings above are already changed.
                    if (action != null)
                    {
                        action.Execute(analysisModel);

                        // The first stored model with the same type and name is removed and the
                        // new one appended, so a reused model moves to the end of the list.
                        var savedAnalysisModel = toolModel.DispData.RecordingData.AnalysisSignalChartDataList.FirstOrDefault(item => item.Type == analysisModel.Type && item.Name == analysisModel.Name);

                        if (savedAnalysisModel != null)
                        {
                            toolModel.DispData.RecordingData.AnalysisSignalChartDataList.Remove(savedAnalysisModel);
                        }

                        toolModel.DispData.RecordingData.AnalysisSignalChartDataList.Add(analysisModel);

                        var signalDisplayData = 
                            chartData.SignalDisplayDataList.FirstOrDefault(s => s.Name == analyticsSetupModel.Name);

                        // A missing display entry is created with the analysis name shown; an
                        // existing one keeps its other settings and gets the new color and result
                        // signal.
                        if (signalDisplayData == null)
                        {
                            signalDisplayData = new SignalDisplayDataEx();
                            signalDisplayData.ShowSignalName = true;
                            signalDisplayData.LineColor = analyticsSetupModel.LineColor;
                            signalDisplayData.Name = analyticsSetupModel.Name;
                            signalDisplayData.SignalData = analysisModel.ResultSignal;
                            chartData.SignalDisplayDataList.Add(signalDisplayData);
                        }
                        else
                        {
                            signalDisplayData.LineColor = analyticsSetupModel.LineColor;
                            signalDisplayData.Name = analyticsSetupModel.Name;

                            if (signalDisplayData != null)
                            {
                                signalDisplayData.SignalData = analysisModel.ResultSignal;
                            }
                        }

                        // Links the display entry back to the model whose result it shows.
                        signalDisplayData.AnalysisModel = analysisModel;

                        // Names are set after the action runs, so the model and its result signal
                        // carry the setup's name.
                        analysisModel.Name = analyticsSetupModel.Name;
                        analysisModel.ResultSignal.Name = analyticsSetupModel.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same matching rules as ProcessAnalysis and sets XValues to the X list of each
        /// matching recorded signal. Each match overwrites the last, so a match in CollectionTwo
        /// wins over one in CollectionOne. When nothing matches, XValues keeps its earlier value.
        /// </summary>
        private static void UpdateAnalysisXList(RecorderToolModel toolModel, AnalysisModel analysisModel, AnalysisSetupModel analyticsSetupModel)
        {
            //First, we'll try to find signal of X axis type.
            foreach (var signalSetup in analyticsSetupModel.CollectionOne)
            {
                foreach (var signalData in toolModel.DispData.RecordingData.SignalDataList)
                {
                    if (
                        (toolModel.SelectedTarget.IsMaestro() && (signalData.AxisRef == new SignalsUtils().GetActualTargetAxisRef(signalSetup)) &&
                        (signalData.SignalMetaData != null && signalSetup.MetaData != null && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex ||
                        signalData.PIData != null && signalSetup.PIData != null && signalData.PIData.InOutType == signalSetup.PIData.InOutType && signalData.PIData.VarOffset == signalSetup.PIData.VarOffset)) ||

                        (toolModel.SelectedTarget.IsDirectAccessDrive() && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex && signalData.DeveloperID == signalSetup.DeveloperID))
                       

                    {
                        // Overwritten on every match, not only the first.
                        analysisModel.XValues = signalData.DataCollection.GetXList();
                    }
                }
            }

            foreach (var signalSetup in analyticsSetupModel.CollectionTwo)
            {
                foreach (var signalData in toolModel.DispData.RecordingData.SignalDataList)
                {
                    if (
                        (toolModel.SelectedTarget.IsMaestro() && (signalData.AxisRef == new SignalsUtils().GetActualTargetAxisRef(signalSetup)) &&
                        (signalData.SignalMetaData != null && signalSetup.MetaData != null && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex ||
                        signalData.PIData != null && signalSetup.PIData != null && signalData.PIData.InOutType == signalSetup.PIData.InOutType && signalData.PIData.VarOffset == signalSetup.PIData.VarOffset)) ||

                        (toolModel.SelectedTarget.IsDirectAccessDrive() && signalData.SignalMetaData.SignalIndex == signalSetup.MetaData.SignalIndex && signalData.DeveloperID == signalSetup.DeveloperID))
                    
                    {
                        // Checked after CollectionOne, so any match here replaces the X values
                        // chosen there.
                        analysisModel.XValues = signalData.DataCollection.GetXList();
                    }
                }
            }
        }
    }
}
