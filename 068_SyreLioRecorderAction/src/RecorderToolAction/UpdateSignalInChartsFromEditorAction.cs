using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.UI.Tree;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Action run with a ChartEditorModel; all fields hold state for a single run and are
    /// reinitialized by Execute or BackupZooms, so nothing from one run is read by the next.
    /// </summary>
    public class UpdateSignalInChartsFromEditorAction : IActionBaseExt<ChartEditorModel>
    {
        /// <summary>
        /// Left riders taken off a chart because the signal they sat on was removed, keyed by
        /// chart; filled by NeedClearCursorOnSignalRemoved and read in UpdateSignals to reattach
        /// them.
        /// </summary>
        Dictionary<ChartData, CursorData> _cursorsLeft;
        /// <summary>
        /// Right riders stashed the same way as the left ones, read in UpdateSignals to reattach
        /// the right cursor.
        /// </summary>
        Dictionary<ChartData, CursorData> _cursorsRight;
        /// <summary>
        /// Per-chart snapshot taken before the update: Item1 is a copy of the restart zoom list,
        /// Item2 the visibility and Item3 the X axis name, all compared or restored in
        /// RestoreZooms.
        /// </summary>
        Dictionary<ChartData, Tuple<ObservableCollection<ZoomRect>, bool, string>> _chartBackups;
        /// <summary>
        /// Main chart detached from the tool model for the duration of the update and put back in
        /// RestoreZooms.
        /// </summary>
        ChartData _mainChart;
        /// <summary>
        /// Analyses whose inputs no longer have matching lengths; they are removed from charts,
        /// recording data and the unshown list at the end of UpdateSignals.
        /// </summary>
        List<AnalysisModel> _inValidAnalyses;
        /// <summary>
        /// ChartData.Index values of charts whose displayed data lengths disagree; such charts are
        /// emptied at the end of UpdateSignals.
        /// </summary>
        List<int> _inValidChartsIndex;

        /// <summary>
        /// Fill the charts and their content as signals from signal editor
        /// </summary>
        /// <param name="chartEditorModel"> Chart editor model</param>
        public void Execute(ChartEditorModel chartEditorModel)
        {
            // The cursor maps start empty on every run; they are filled with Dictionary.Add, which
            // throws on a second entry for the same chart, so entries from an earlier run must not
            // remain.
            _cursorsLeft = new Dictionary<ChartData, CursorData>();
            _cursorsRight = new Dictionary<ChartData, CursorData>();
            _inValidAnalyses = new List<AnalysisModel>();
            _inValidChartsIndex = new List<int>();

            // The order matters: zooms are snapshotted before ClearData and UpdateSignals change
            // visibility and X axis names, because RestoreZooms compares against that snapshot;
            // visibility is settled before limits and axis widths are computed; and the zoom
            // restore runs last so it sees the final visibility and axis names.
            BackupZooms(chartEditorModel.ToolModel);
            // Removal comes before UpdateSignals so riders on removed signals are stashed, and
            // removed analyses are parked, deleted or invalidated, before new entries are added.
            ClearData(chartEditorModel);
            UpdateSignals(chartEditorModel);
            // UpdateSignals only touches charts that have a group; this pass covers every chart
            // and also handles the case where nothing at all is visible.
            AdjustChartsVisibility(chartEditorModel.ToolModel);
            InitAdditionalDataAndLimits(chartEditorModel.ToolModel);
            // Axis widths depend on the limits computed just before, so this call must follow
            // InitAdditionalDataAndLimits.
            ChartsUtils.AdjustAxesWidth(chartEditorModel.ToolModel);
            // Runs after ClearChart may have reset an emptied chart's X scale to linear, so the
            // scale chosen in the editor is applied again.
            UpdateGeneralChartProperties(chartEditorModel);
            RestoreZooms(chartEditorModel.ToolModel);
        }
        /// <summary>
        /// Snapshots each chart before the update changes it; the zoom list is copied into a new
        /// collection so later edits to the chart's own list do not alter the backup.
        /// </summary>
        void BackupZooms(RecorderToolModel recorderToolModel)
        {
            _chartBackups = new Dictionary<ChartData, Tuple<ObservableCollection<ZoomRect>, bool, string>>();
            foreach (ChartData chartData in recorderToolModel.DispData.ChartDataList.Values)
            {
                _chartBackups.Add(chartData, new Tuple<ObservableCollection<ZoomRect>, bool, string>(new ObservableCollection<ZoomRect>(chartData.ChartVolatile.RestartZoomList), chartData.ChartVolatile.Visible, chartData.ChartPersistent.XAxisName));
            }

            // save the main chart
            _mainChart = recorderToolModel.MainChartData;
            // MainChartData stays null for the whole update and is restored only at the end of
            // RestoreZooms.
            recorderToolModel.MainChartData = null;
        }
        /// <summary>
        /// Decides per chart whether to restore its own saved zoom or to align it with the main
        /// chart.
        /// </summary>
        void RestoreZooms(RecorderToolModel toolModel)
        {
            foreach (KeyValuePair<ChartData, Tuple<ObservableCollection<ZoomRect>, bool, string>> chartBackup in _chartBackups)
            {
                ChartData chartData = chartBackup.Key;
                // Both flags compare the snapshot with the chart's state after the update.
                bool visibilityChanged = chartBackup.Value.Item2 != chartData.ChartVolatile.Visible;
                bool xaxisChanged = chartBackup.Value.Item3 != chartData.ChartPersistent.XAxisName;
                // A chart is aligned to the main chart only when the main chart exists and is
                // visible, the chart is another visible chart on the same X axis name, and its
                // visibility or X axis name changed. Example: the main chart shows Time, chart B
                // was hidden and is now visible on Time, so visibilityChanged is true and B takes
                // the main chart's zoom; a chart that stayed visible on Time restores its own
                // zoom.
                if ((_mainChart == null)
                    || (!_mainChart.ChartVolatile.Visible)
                    || (_mainChart == chartData)
                    || (!chartData.ChartVolatile.Visible)
                    || (chartData.ChartPersistent.XAxisName != _mainChart.ChartPersistent.XAxisName)
                    ||
                    (!visibilityChanged && !xaxisChanged))
                {
                    // A fresh copy is assigned so the backup collection itself is never handed to
                    // the chart.
                    chartData.ChartVolatile.RestartZoomList = new ObservableCollection<ZoomRect>(chartBackup.Value.Item1);
                }
                else
                {
                    // The chart's zoom is derived from the main chart instead of the snapshot.
                    ChartsUtils.AdjustZoomOfChart(chartData, _mainChart);
                }
            }

            // The main chart is put back even if it ended up hidden.
            toolModel.MainChartData = _mainChart;
        }
        /// <summary>
        /// Runs SetChartDataLimitsAction from the action repository on one chart; if the repository
        /// returns nothing usable as IActionBaseExt&lt;ChartData&gt;, the chart is left unchanged.
        /// </summary>
        void InitAdditionalDataAndLimits(ChartData chartData)
        {
            IActionBaseExt<ChartData> action = ActionsRepository.GetInstance().GetIAction(typeof(SetChartDataLimitsAction)) as IActionBaseExt<ChartData>;
            if (action != null)
            {
                action.Execute(chartData);
            }
        }

        /// <summary>
        /// Initialize charts' unit converter and signal limits
        /// </summary>
        /// <param name="toolModel">The recorder tool's model</param>
        void InitAdditionalDataAndLimits(RecorderToolModel toolModel)
        {
            // Each chart, visible or not, gets its limits recomputed from its final signal list.
            foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
            {
                InitAdditionalDataAndLimits(chartData);
            }
        }

        /// <summary>
        /// Adjust charts visibility according to the associated signal list
        /// </summary>
        /// <param name="toolModel">The tool model</param>
        void AdjustChartsVisibility(RecorderToolModel toolModel)
        {
            // Counts charts left visible, to detect the case where every chart is empty.
            int visibleCharts = 0;
            foreach (ChartData chart in toolModel.DispData.ChartDataList.Values)
            {
                // Visibility follows the signal list alone: one or more signals shows the chart.
                if (chart.SignalDisplayDataList.Count > 0)
                {
                    chart.ChartVolatile.Visible = true;
                    ++visibleCharts;
                }
                else
                {
                    chart.ChartVolatile.Visible = false;
                    // Hidden charts are also collapsed, so reappearing later does not restore an
                    // expanded state.
                    chart.ChartVolatile.Expanded = false;
                }
            }

            // Adjust charts to display the "X" and "Y=0" axis only when they're empty
            if (visibleCharts == 0)
            {
                // ChartDataList is indexed by key here, so charts with keys 0 and 1 must exist;
                // when all charts are empty these two are shown with X from 0 to 10 and Y from -40
                // to 40 so the axes are drawn.
                toolModel.DispData.ChartDataList[0].ChartVolatile.Visible = true;
                toolModel.DispData.ChartDataList[0].ChartPersistent.SetXRange(0, 10);
                toolModel.DispData.ChartDataList[0].ChartPersistent.SetYRange(-40, 40);

                toolModel.DispData.ChartDataList[1].ChartVolatile.Visible = true;
                toolModel.DispData.ChartDataList[1].ChartPersistent.SetXRange(0, 10);
                toolModel.DispData.ChartDataList[1].ChartPersistent.SetYRange(-40, 40);
            }
        }

        /// <summary>
        /// Update the signal data list of each chart according to the current signal editor configuration and the cached data
        /// </summary>
        /// <param name="chartEditorModel">The chart editor model</param>
        void UpdateSignals(ChartEditorModel chartEditorModel)
        {
            // Second pass of the update: each editor group is applied to the chart whose key
            // equals the group's Index.
            foreach (SignalDescriptorsListByChart signalsGroupByChart in chartEditorModel.SignalsByChart)
            {
                ChartData chartData = chartEditorModel.ToolModel.DispData.ChartDataList[signalsGroupByChart.Index];
                // Only the group's first descriptor decides whether the chart is a frequency
                // chart; an empty group yields null.
                var chartDescriptor = signalsGroupByChart.SignalDescriptorsList.Count == 0
                    ? null
                    : signalsGroupByChart.SignalDescriptorsList[0] as SignalDisplayDescriptor;
                // The first axis descriptor of the group is treated as the chart's X axis; the
                // code below reads its first item.
                var xAxisDescriptor = signalsGroupByChart.AxisDescriptorsList[0] as AxisDisplayDescriptor;

                // && binds tighter than ||, so this block runs when there is no first descriptor,
                // or when the first descriptor is neither a FrequencyResponse analysis nor a
                // signal carrying frequency values. Frequency charts skip it and keep the FFT
                // labels set later in the loop or by UpdateAnalysis.
                if (chartDescriptor == null || (chartDescriptor.AnalysisModel == null || chartDescriptor.AnalysisModel.Type != Model.Analysis.AnalysisType.FrequencyResponse) && (chartDescriptor.SignalData == null || chartDescriptor.SignalData.FrequencyValues == null || chartDescriptor.SignalData.FrequencyValues.Count == 0))
                {
                    // A time axis is recognised by a first X item whose SignalData is null; the
                    // item is read as a SignalDisplayDescriptor.
                    if (xAxisDescriptor.Items != null && xAxisDescriptor.Items.Count > 0 && (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).SignalData == null)
                    { // X axis is time
                        chartData.ChartPersistent.XAxisName = Resources.XAXIS_NAME_TIME;
                        chartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_sec;
                        chartData.ChartPersistent.XBaseName = Resources.XBaseName_Time;
                    }
                    else
                    { // X axis from signals
                        // Signal-driven X axis: only the base name is set here, the axis name is
                        // set below.
                        chartData.ChartPersistent.XBaseName = Resources.XBaseName_X;
                    }
                }

                // A signal-backed X axis is applied only when the chart also has at least one
                // signal descriptor; an X signal on an empty chart falls into the else branch and
                // is released.
                if (xAxisDescriptor.Items != null && xAxisDescriptor.Items.Count > 0 &&
                    xAxisDescriptor.Items[0] is SignalDisplayDescriptor &&
                    (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).SignalData != null && signalsGroupByChart.SignalDescriptorsList.Count > 0)
                {
                    chartData.ChartPersistent.XAxisSignal = (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).SignalData;
                    chartData.ChartPersistent.XAxisName = (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).Name;
                    // Once a signal drives the X axis it is on screen, so it leaves the unshown
                    // list; the match is by ==.
                    SignalDisplayDataEx signalToRemoveFromUnShownList = chartEditorModel.ToolModel.DispData.UnShownSignalsList.FirstOrDefault(x => x.SignalData == chartData.ChartPersistent.XAxisSignal);
                    if (signalToRemoveFromUnShownList != null)
                    {
                        chartEditorModel.ToolModel.DispData.UnShownSignalsList.Remove(signalToRemoveFromUnShownList);
                    }
                }
                else
                {
                    // A first X item that is not signal-backed and is not the time name keeps its
                    // own name; in every other case the axis is named after time.
                    if (xAxisDescriptor.Items != null &&
                        xAxisDescriptor.Items.Count > 0 &&
                        (!(xAxisDescriptor.Items[0] is SignalDisplayDescriptor) || (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).SignalData == null) &&
                        xAxisDescriptor.Items[0].Name != Resources.XAXIS_NAME_TIME)
                    {
                        chartData.ChartPersistent.XAxisName = (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).Name;
                    }
                    else
                        chartData.ChartPersistent.XAxisName = Resources.XAXIS_NAME_TIME;
                    // When a previous X axis signal is released, the descriptor's reference to it
                    // is cleared, and the signal returns to the unshown list unless an axis item
                    // anywhere still uses it.
                    if (chartData.ChartPersistent.XAxisSignal != null)
                    {
                        if (xAxisDescriptor.Items != null &&
                            xAxisDescriptor.Items.Count > 0 &&
                            xAxisDescriptor.Items[0] is SignalDisplayDescriptor &&
                            (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).SignalData != null)
                        {
                            (xAxisDescriptor.Items[0] as SignalDisplayDescriptor).SignalData = null;
                        }

                        // Checks the axis items of every group, so an X signal still used by
                        // another chart does not also appear as unshown.
                        if (!chartEditorModel.SignalsByChart.Any(x => x.AxisDescriptorsList.Any(y => y.Items.Any(z => z is SignalDisplayDescriptor && (z as SignalDisplayDescriptor).SignalData != null && (z as SignalDisplayDescriptor).SignalData.Equals(chartData.ChartPersistent.XAxisSignal)))))
                        {
                            var displayData = new SignalDisplayDataEx { Name = chartData.ChartPersistent.XAxisSignal.Name, SignalData = chartData.ChartPersistent.XAxisSignal };
                            chartEditorModel.ToolModel.DispData.UnShownSignalsList.Add(displayData);
                        }
                    }
                    // Cleared only after the unshown-list check above, which reads XAxisSignal.
                    chartData.ChartPersistent.XAxisSignal = null;
                }

                foreach (SignalDisplayDescriptor signalDisplayDescriptor in signalsGroupByChart.SignalDescriptorsList)
                {
                    // Descriptors marked invalid, including those flagged by
                    // SetDependentAnalyzesInvalid during ClearData, add nothing to the chart.
                    if (signalDisplayDescriptor.IsValid)
                    {
                        // An unchanged descriptor already shown on the chart needs no work.
                        // Analysis entries match by analysis model and plain entries by signal
                        // data, the same keys the lookups below use.
                        if (!signalDisplayDescriptor.IsDirty && chartData.SignalDisplayDataList.Any(s => (s.AnalysisModel != null && s.AnalysisModel.Equals(signalDisplayDescriptor.AnalysisModel)) || (s.AnalysisModel == null && s.SignalData != null && s.SignalData.Equals(signalDisplayDescriptor.SignalData))))
                            continue;

                        // Find and remove signal from unused signals port
                        bool newSignalDisplayData = false;
                        // The entry may be parked in the unshown list from an earlier removal;
                        // matching by signal reference or by analysis model lets either kind leave
                        // the list once it is shown again.
                        var signalToRemoveFromUnShownList = chartEditorModel.ToolModel.DispData.UnShownSignalsList.FirstOrDefault(x => x.SignalData == signalDisplayDescriptor.SignalData || (x.AnalysisModel != null && x.AnalysisModel == signalDisplayDescriptor.AnalysisModel));
                        if (signalToRemoveFromUnShownList != null)
                        {
                            chartEditorModel.ToolModel.DispData.UnShownSignalsList.Remove(signalToRemoveFromUnShownList);
                        }

                        // Find the new signal display
                        SignalDisplayDataEx signalDisplayData = null;

                        if (signalDisplayDescriptor.AnalysisModel != null)
                        {
                            // A dirty descriptor reuses its existing display entry, keeping its
                            // position in the chart's list.
                            signalDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(s => signalDisplayDescriptor.AnalysisModel.Equals(s.AnalysisModel));
                        }
                        else
                        {
                            signalDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(s => signalDisplayDescriptor.SignalData.Equals(s.SignalData));
                        }

                        // A new entry is appended only at the end of this iteration, after it is
                        // fully configured.
                        if (signalDisplayData == null)
                        {
                            signalDisplayData = new SignalDisplayDataEx();
                            newSignalDisplayData = true;
                        }
                        else
                        {
                            if (signalDisplayDescriptor.AnalysisModel != null)
                            {
                                // For an existing entry the editor's name is also written to the
                                // matching analysis or signal in the recording data, found by
                                // reference; First throws if it is not there.
                                chartEditorModel.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList.First(x => x == signalDisplayDescriptor.AnalysisModel).Name = signalDisplayDescriptor.Name;
                            }
                            else
                            {
                                chartEditorModel.ToolModel.DispData.RecordingData.SignalDataList.First(x => x == signalDisplayDescriptor.SignalData).Name = signalDisplayDescriptor.Name;
                            }
                        }

                        // Color
                        uint val;
                        // HtmlColor is hex with an optional leading '#', or a colour name. Hex is
                        // parsed as unsigned and the alpha byte forced to 0xFF, so the line is
                        // opaque: "#FF8000" parses to 0x00FF8000 and becomes 0xFFFF8000, and
                        // "#80FF8000" ends as 0xFFFF8000 too. Text that is not hex, such as "Red",
                        // goes to Color.FromName.
                        if (uint.TryParse(signalDisplayDescriptor.HtmlColor.TrimStart('#'), NumberStyles.HexNumber, null, out val))
                            signalDisplayData.LineColor = System.Drawing.Color.FromArgb((int)val | (unchecked((int)0xff000000)));
                        else
                            signalDisplayData.LineColor = System.Drawing.Color.FromName(signalDisplayDescriptor.HtmlColor);

                        signalDisplayData.Name = signalDisplayDescriptor.Name;
                        signalDisplayData.ShowSignalName = true;
                        signalDisplayData.LineType = signalDisplayDescriptor.LineStyle;
                        signalDisplayData.LineSize = signalDisplayDescriptor.LineWidth;
                        // AnalysisModel is copied onto the entry before UpdateAnalysis, which
                        // reads the model from the entry rather than from the descriptor.
                        signalDisplayData.AnalysisModel = signalDisplayDescriptor.AnalysisModel;

                        // Analysis entries get their SignalData by recomputing the analysis; plain
                        // entries take the descriptor's signal as it is.
                        if (signalDisplayDescriptor.AnalysisModel != null)
                        {
                            UpdateAnalysis(chartEditorModel, chartData, signalDisplayDescriptor, signalDisplayData);
                        }
                        else
                        {
                            signalDisplayData.SignalData = signalDisplayDescriptor.SignalData;
                            // A plain signal carrying frequency values switches the chart's X
                            // labels to the FFT set; a later signal in the group without them does
                            // not switch back.
                            if (signalDisplayData.SignalData.FrequencyValues != null && signalDisplayData.SignalData.FrequencyValues.Count > 0)
                            {
                                chartData.ChartPersistent.XAxisName = Resources.XAXIS_NAME_FFT;
                                chartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_Hz;
                                chartData.ChartPersistent.XBaseName = Resources.XBaseName_Frequency;
                            }
                        }

                        if (newSignalDisplayData)
                        {
                            chartData.SignalDisplayDataList.Add(signalDisplayData);
                        }
                    }
                }

                // Check if chart is visible
                chartData.ChartVolatile.Visible = chartData.SignalDisplayDataList.Count > 0;

                // Riders stashed during removal are reattached here. A rider is rebound to the new
                // entry for the same analysis, or for a plain signal with equal SignalMetaData; if
                // none matches it is moved to the chart's first signal. Cursors that are not
                // riders are reattached unchanged.
                if(chartData.SignalDisplayDataList.Count > 0)
                {
                    if(_cursorsLeft.ContainsKey(chartData))
                    {
                        bool cursorOk = true;
                        if(_cursorsLeft[chartData] is RiderData)
                        {
                            RiderData riderData = _cursorsLeft[chartData] as RiderData;
                            cursorOk = false;
                            foreach(SignalDisplayDataEx signalDisplayData in chartData.SignalDisplayDataList)
                            {
                                if(riderData.SignalDisplayData != null)
                                {
                                    // The metadata comparison reads SignalData on both entries, so
                                    // plain entries must carry a signal.
                                    if((riderData.SignalDisplayData.AnalysisModel != null && riderData.SignalDisplayData.AnalysisModel.Equals(signalDisplayData.AnalysisModel)) ||
                                       (riderData.SignalDisplayData.AnalysisModel == null && riderData.SignalDisplayData.SignalData.SignalMetaData.Equals(signalDisplayData.SignalData.SignalMetaData)))
                                    {
                                        (_cursorsLeft[chartData] as RiderData).SignalDisplayData = signalDisplayData;
                                        cursorOk = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if(cursorOk)
                        {
                            chartData.ChartVolatile.CursorLeft = _cursorsLeft[chartData];
                        }
                        else if(chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0)
                        {
                            (_cursorsLeft[chartData] as RiderData).SignalDisplayData = chartData.SignalDisplayDataList[0];
                            chartData.ChartVolatile.CursorLeft = _cursorsLeft[chartData];
                        }


                        // When this chart leads the connected riders, its left rider becomes the
                        // tool's MainRider1 and RiderIndex records the position of the rider's
                        // signal in the chart list, -1 from IndexOf if absent.
                        if(chartData.ChartVolatile.CursorLeft is RiderData && chartData.ChartVolatile.ConnectedRidersMainActor)
                        {
                            chartEditorModel.ToolModel.MainRider1 = chartData.ChartVolatile.CursorLeft as RiderData;
                            chartData.ChartVolatile.RiderIndex = chartData.SignalDisplayDataList.IndexOf(chartEditorModel.ToolModel.MainRider1.SignalDisplayData);
                        }
                    }


                    // The right rider follows the same rebinding rules and feeds MainRider2.
                    if(_cursorsRight.ContainsKey(chartData))
                    {
                        bool cursorOk = true;
                        if(_cursorsRight[chartData] is RiderData)
                        {
                            RiderData riderData = _cursorsRight[chartData] as RiderData;
                            cursorOk = false;
                            foreach(SignalDisplayDataEx signalDisplayData in chartData.SignalDisplayDataList)
                            {
                                if(riderData.SignalDisplayData != null)
                                {
                                    if((riderData.SignalDisplayData.AnalysisModel != null && riderData.SignalDisplayData.AnalysisModel.Equals(signalDisplayData.AnalysisModel)) ||
                                       (riderData.SignalDisplayData.AnalysisModel == null && riderData.SignalDisplayData.SignalData.SignalMetaData.Equals(signalDisplayData.SignalData.SignalMetaData)))
                                    {
                                        (_cursorsRight[chartData] as RiderData).SignalDisplayData = signalDisplayData;
                                        cursorOk = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if(cursorOk)
                        {
                            chartData.ChartVolatile.CursorRight = _cursorsRight[chartData];
                        }
                        else if(chartData.SignalDisplayDataList != null && chartData.SignalDisplayDataList.Count > 0)
                        {
                            (_cursorsRight[chartData] as RiderData).SignalDisplayData = chartData.SignalDisplayDataList[0];
                            chartData.ChartVolatile.CursorRight = _cursorsRight[chartData];
                        }

                        if(chartData.ChartVolatile.CursorRight is RiderData && chartData.ChartVolatile.ConnectedRidersMainActor)
                        {
                            chartEditorModel.ToolModel.MainRider2 = chartData.ChartVolatile.CursorRight as RiderData;
                            chartData.ChartVolatile.RiderIndex = chartData.SignalDisplayDataList.IndexOf(chartEditorModel.ToolModel.MainRider1.SignalDisplayData);
                        }
                    }

                    // A chart with signals but no left cursor, while the tool has a main rider,
                    // gets riders from SetRiderOnActiveChartAction, which are then moved to the
                    // main riders' X positions. The SetX calls expect that action to have created
                    // both cursors and MainRider2 to be set.
                    if(chartEditorModel.ToolModel.MainRider1 != null && chartData.ChartVolatile.CursorLeft == null)
                    {
                        IActionBaseExt<Tuple<ChartData, RiderData, RiderData>> action = ActionsRepository.GetInstance().GetIAction(typeof(SetRiderOnActiveChartAction)) as IActionBaseExt<Tuple<ChartData, RiderData, RiderData>>;
                        if(action != null)
                        {
                            action.Execute(new Tuple<ChartData, RiderData, RiderData>(chartData, null, null));
                        }

                        chartData.ChartVolatile.CursorLeft.SetX(chartEditorModel.ToolModel.MainRider1.Position.X);
                        chartData.ChartVolatile.CursorRight.SetX(chartEditorModel.ToolModel.MainRider2.Position.X);
                    }
                }
                else
                {
                    // An empty chart drops its marker cursor and rider index.
                    chartData.ChartVolatile.HasMarkerCursor = false;
                    chartData.ChartVolatile.RiderIndex = null;
                }               
            }

            //Remove removed signals
            foreach (int index in _inValidChartsIndex)
            {
                // Charts with disagreeing lengths are emptied completely: the editor group loses
                // all descriptors and X axis items, and each displayed signal goes through
                // OnSignalRemoved with no descriptor, so analyses are parked or deleted by the
                // in-use rules rather than invalidated.
                SignalDescriptorsListByChart list = chartEditorModel.SignalsByChart.SingleOrDefault(r => r.Index == index);

                //Remove modified analyzes signal display and signal descriptor items in chart editor
                while (list.SignalDescriptorsList.Count > 0)
                {
                    list.SignalDescriptorsList.RemoveAt(0);
                }
                list.AxisDescriptorsList[0].Items.Clear();

                //Remove modified analyzes signal display and signals items in chart editor
                ChartData chart = chartEditorModel.ToolModel.DispData.ChartDataList[index];
                while (chart.SignalDisplayDataList.Count > 0)
                {
                    // OnSignalRemoved runs while the entry is still in the list; removing index 0
                    // each time empties the list from the front.
                    OnSignalRemoved(chartEditorModel, chart.SignalDisplayDataList[0], null);
                    chart.SignalDisplayDataList.RemoveAt(0);
                }

                //Add chart x axis signal to change charts signal tree
                if (chart.ChartPersistent.XAxisSignal != null)
                {
                    // The dropped chart's X signal returns to the unshown list only if no axis
                    // item elsewhere still references it.
                    if (!chartEditorModel.SignalsByChart.Any(x => x.AxisDescriptorsList.Any(y => y.Items.Any(z => z is SignalDisplayDescriptor && (z as SignalDisplayDescriptor).SignalData != null && (z as SignalDisplayDescriptor).SignalData.Equals(chart.ChartPersistent.XAxisSignal)))))
                    {
                        var displayData = new SignalDisplayDataEx { Name = chart.ChartPersistent.XAxisSignal.Name, SignalData = chart.ChartPersistent.XAxisSignal };
                        chartEditorModel.ToolModel.DispData.UnShownSignalsList.Add(displayData);
                    }
                }

                // With no signals left, ClearChart hides the chart, resets its X scale and removes
                // its cursor or rider; a null list skips per-signal removal.
                ClearChart(chart, null);
            }

            //Update modified analyzes
            foreach (AnalysisModel analysis in _inValidAnalyses)
            {
                // An invalid analysis is removed from every chart that shows it, then from the
                // recording data and the unshown list, and everything computed from its result is
                // invalidated in turn.
                foreach (ChartData chartData in chartEditorModel.ToolModel.DispData.ChartDataList.Values)
                {
                    SignalDisplayDataEx signalDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(sd => sd.AnalysisModel != null && sd.AnalysisModel.Equals(analysis));
                    if (signalDisplayData != null)
                    {
                        ClearChart(chartData, new List<SignalDisplayDataEx> { signalDisplayData });
                    }
                }
                
                chartEditorModel.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList.Remove(analysis);
                chartEditorModel.ToolModel.DispData.UnShownSignalsList.Remove(chartEditorModel.ToolModel.DispData.UnShownSignalsList.FirstOrDefault(s => s.AnalysisModel != null && s.AnalysisModel.Equals(analysis)));
                SetDependentAnalyzesInvalid(analysis.ResultSignal, chartEditorModel);
            }

            // A single error message covers the whole run, however many charts or analyses were
            // dropped.
            if (_inValidChartsIndex.Count > 0 || _inValidAnalyses.Count > 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, false, "InValidChartsOrAnalysis");
            }
        }

        /// <summary>
        /// Update analyzes that depend on other analyzes
        /// </summary>
        /// <param name="chartEditorModel"> Chart editor model</param>
        /// <param name="prevResultSignal"> Previously computed analysis result</param>
        /// <param name="updatedSignalData"> Recomputed analysis result</param>
        void UpdateDependentAnalysis(ChartEditorModel chartEditorModel, SignalData prevResultSignal, SignalData updatedSignalData)
        {
            // After one analysis is recomputed, every other analysis that took its old result as
            // input is pointed at the new result and revalidated, first among parked unshown
            // entries, then among the editor's descriptors. Revalidation can recompute those
            // analyses, which calls back here with their own old and new results, so the update
            // spreads down the whole chain of dependents.
            bool usesPrevResult = false;

            //Update dependent analyzes in unused signal list
            foreach (SignalDisplayDataEx signalDisplayData in chartEditorModel.ToolModel.DispData.UnShownSignalsList)
            {
                if (signalDisplayData.AnalysisModel != null)
                {
                    usesPrevResult = false;
                    if (signalDisplayData.AnalysisModel.CollectionOne.Contains(prevResultSignal))
                    {
                        // Remove then Add moves the input to the end of the collection: [old, A]
                        // becomes [A, new]. UpdateAnalysis takes X values from the first non-null
                        // input, so after the swap that can be a different signal.
                        signalDisplayData.AnalysisModel.CollectionOne.Remove(prevResultSignal);
                        signalDisplayData.AnalysisModel.CollectionOne.Add(updatedSignalData);
                        usesPrevResult = true;
                    }

                    if (signalDisplayData.AnalysisModel.CollectionTwo.Contains(prevResultSignal))
                    {
                        signalDisplayData.AnalysisModel.CollectionTwo.Remove(prevResultSignal);
                        signalDisplayData.AnalysisModel.CollectionTwo.Add(updatedSignalData);
                        usesPrevResult = true;
                    }

                    // Parked entries are revalidated without a chart, so only input lengths are
                    // checked.
                    if (usesPrevResult)
                        ValidateAndUpdateAnalysis(chartEditorModel, updatedSignalData, null, null, signalDisplayData);
                }
            }

            //Update dependent analyzes in maintained chart signal tree
            foreach (SignalDescriptorsListByChart descriptorsList in chartEditorModel.SignalsByChart)
            {
                foreach (SignalDisplayDescriptor signalDiscriptor in descriptorsList.SignalDescriptorsList)
                {
                    // The analysis being recomputed, whose result is the old or the new signal, is
                    // skipped so it is not fed its own result.
                    if (signalDiscriptor.AnalysisModel != null && !signalDiscriptor.AnalysisModel.ResultSignal.Equals(prevResultSignal) && !signalDiscriptor.AnalysisModel.ResultSignal.Equals(updatedSignalData))
                    {
                        usesPrevResult = false;
                        if (signalDiscriptor.AnalysisModel.CollectionOne.Contains(prevResultSignal))
                        {
                            signalDiscriptor.AnalysisModel.CollectionOne.Remove(prevResultSignal);
                            signalDiscriptor.AnalysisModel.CollectionOne.Add(updatedSignalData);
                            usesPrevResult = true;
                        }

                        if (signalDiscriptor.AnalysisModel.CollectionTwo.Contains(prevResultSignal))
                        {
                            signalDiscriptor.AnalysisModel.CollectionTwo.Remove(prevResultSignal);
                            signalDiscriptor.AnalysisModel.CollectionTwo.Add(updatedSignalData);
                            usesPrevResult = true;
                        }

                        // Descriptor-backed analyses are validated against the chart of their
                        // group, so chart lengths are checked as well.
                        if (usesPrevResult)
                            ValidateAndUpdateAnalysis(chartEditorModel, updatedSignalData, chartEditorModel.ToolModel.DispData.ChartDataList[descriptorsList.Index], signalDiscriptor, null);
                    }
                }
            }
        }

        /// <summary>
        /// Validate analyzes and charts
        /// </summary>
        /// <param name="chartEditorModel"> Chart editor model</param>
        /// <param name="updatedSignalData"> New signal data</param>
        /// <param name="chartData"> Updated chart</param>
        /// <param name="signalDiscriptor"> The analysis signal discriptor</param>
        /// <param name="signalDisplayData"> The analysis signal display data ex</param>
        void ValidateAndUpdateAnalysis(ChartEditorModel chartEditorModel, SignalData updatedSignalData, ChartData chartData, SignalDisplayDescriptor signalDiscriptor, SignalDisplayDataEx signalDisplayData = null)
        {
            // Checks that every non-null input has the same length as updatedSignalData and, when
            // a chart is given, the same length as the rest of that chart. Given a descriptor but
            // no display entry, the entry is looked up on the chart by analysis model; one of the
            // two must lead to an entry, since its AnalysisModel is read below.
            if (signalDiscriptor != null && signalDisplayData == null)
            {
                signalDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(s => signalDiscriptor.AnalysisModel.Equals(s.AnalysisModel));
            }

            // Zero means there is nothing to compare against; that is also the result for a chart
            // with no other signal and no X signal.
            int chartVectorLength = 0;
            if (chartData != null)
            {
                chartVectorLength = GetChartVectorLength(chartData, signalDisplayData);
            }

            // A null reference signal gives length 0, so any non-empty input then marks the
            // analysis invalid.
            int newVectorLength = updatedSignalData != null ? updatedSignalData.DataCollection.Count : 0;
            bool analysisValid = true;
            bool chartValid = true;

            // Example: new length 100, inputs of 100 and 100, chart X signal of 50: the analysis
            // stays valid but the chart is marked invalid. Either failure leaves the loop, so
            // after a chart mismatch the remaining inputs of this collection are not checked
            // against the new length.
            foreach (SignalData analysisSignalData in signalDisplayData.AnalysisModel.CollectionOne)
            {
                if (analysisSignalData != null)
                {
                    if (analysisSignalData.DataCollection.Count != newVectorLength)
                    {
                        analysisValid = false;
                        break;
                    }

                    if (chartVectorLength > 0 && analysisSignalData.DataCollection.Count != chartVectorLength)
                    {
                        chartValid = false;
                        break;
                    }
                }
            }

            if (analysisValid)
            {
                // CollectionTwo is checked only if CollectionOne passed the length test; a chart
                // mismatch found in CollectionOne does not stop it.
                foreach (SignalData analysisSignalData in signalDisplayData.AnalysisModel.CollectionTwo)
                {
                    if (analysisSignalData != null)
                    {
                        if (analysisSignalData.DataCollection.Count != newVectorLength)
                        {
                            analysisValid = false;
                            break;
                        }

                        if (chartVectorLength > 0 && analysisSignalData.DataCollection.Count != chartVectorLength)
                        {
                            chartValid = false;
                            break;
                        }
                    }
                }
            }

            // A valid analysis is recomputed at once and cleared from the invalid list in case an
            // earlier step of this run had added it.
            if (analysisValid)
            {
                UpdateAnalysis(chartEditorModel, chartData, signalDiscriptor, signalDisplayData);
                _inValidAnalyses.Remove(signalDisplayData.AnalysisModel);
            }
            else
            {
                if (!_inValidAnalyses.Contains(signalDisplayData.AnalysisModel))
                {
                    _inValidAnalyses.Add(signalDisplayData.AnalysisModel);
                }

                // ValidateChart re-measures the chart while ignoring this now-invalid analysis;
                // with a null chart it does nothing.
                ValidateChart(chartData);
            }

            // Applied after ValidateChart, so when the inputs matched the chart length the index
            // is removed again even if ValidateChart had just added it.
            if (chartData != null)
            {
                if (chartValid)
                {
                    _inValidChartsIndex.Remove(chartData.Index);
                }
                else
                {
                    if (!_inValidChartsIndex.Contains(chartData.Index))
                    {
                        _inValidChartsIndex.Add(chartData.Index);
                    }
                }
            }
        }

        /// <summary>
        /// Get chart data length
        /// </summary>
        /// <param name="chartData"> Chart to inspect</param>
        /// <param name="signalDisplayData"> Signal to skip in chart</param>
        /// <returns> Chart data length</returns>
        int GetChartVectorLength(ChartData chartData, SignalDisplayDataEx signalDisplayData)
        {
            // Reference length for a chart: the X axis signal's length when there is one,
            // otherwise the length of the first displayed signal other than the one being
            // validated. Example: a chart showing only the analysis under test yields 0, which
            // turns the chart comparison off.
            int result = 0;

            if (chartData.ChartPersistent.XAxisSignal != null) //X is signal
                result = chartData.ChartPersistent.XAxisSignal.DataCollection.Count;
            else if (chartData.SignalDisplayDataList.Count > 0)
            {
                SignalDisplayDataEx otherSignal = chartData.SignalDisplayDataList.FirstOrDefault(x => x != signalDisplayData);
                if (otherSignal != null)
                {
                    result = otherSignal.SignalData.DataCollection.Count;
                }
            }

            return result;
        }

        /// <summary>
        /// Validate chart data
        /// </summary>
        /// <param name="chart"> Chart to validate</param>
        void ValidateChart(ChartData chart)
        {
            // Marks a chart invalid when its displayed data lengths disagree, ignoring signals of
            // analyses already listed as invalid, and unmarks it when they agree; a null chart is
            // ignored.
            if (chart != null)
            {
                SignalDisplayDataEx signalDisplayData = null;
                if (chart.SignalDisplayDataList.Count > 0)
                {
                    int dataCount = 0;
                    // The reference length comes from the first plain signal or still-valid
                    // analysis. If every entry belongs to an invalid analysis, dataCount stays 0,
                    // the loop below compares nothing, and the chart ends up valid.
                    signalDisplayData = chart.SignalDisplayDataList.FirstOrDefault(s => s.AnalysisModel == null || !_inValidAnalyses.Contains(s.AnalysisModel));
                    if (signalDisplayData != null)
                    {
                        dataCount = signalDisplayData.SignalData.DataCollection.Count;
                    }

                    if (chart.ChartPersistent.XAxisSignal != null)
                    {
                        // With an X axis signal but no usable reference entry, the chart's mark is
                        // left as it is.
                        if (signalDisplayData == null)
                        {
                            return;
                        }

                        if (chart.ChartPersistent.XAxisSignal.DataCollection.Count != dataCount)
                        {
                            if (!_inValidChartsIndex.Contains(chart.Index))
                            {
                                _inValidChartsIndex.Add(chart.Index);
                            }
                            return;
                        }
                    }

                    foreach (var signal in chart.SignalDisplayDataList)
                    {
                        // Plain signals have a null AnalysisModel and are compared too.
                        if (!_inValidAnalyses.Contains(signal.AnalysisModel) && signal.SignalData.DataCollection.Count != dataCount)
                        {
                            if (!_inValidChartsIndex.Contains(chart.Index))
                            {
                                _inValidChartsIndex.Add(chart.Index);
                            }
                            return;
                        }
                    }
                }

                // Reached only when every compared length matched the reference.
                if (_inValidChartsIndex.Contains(chart.Index))
                {
                    _inValidChartsIndex.Remove(chart.Index);
                }
            }
        }

        /// <summary>
        /// Update analysis result 
        /// </summary>
        /// <param name="chartEditorModel">The chart editor model</param>
        /// <param name="chartData">The chart that contain the analysis</param>
        /// <param name="signalDisplayDescriptor">The signal discriptor in signal editor</param>
        /// <param name="signalDisplayData">The signal display data</param>
        void UpdateAnalysis(ChartEditorModel chartEditorModel, ChartData chartData, SignalDisplayDescriptor signalDisplayDescriptor, SignalDisplayDataEx signalDisplayData)
        {
            // Recomputes one analysis and hands its new result to this display entry, the editor
            // descriptor, other charts showing the same analysis, and the analyses that consume
            // it. The old result is kept so dependents can find and replace it.
            SignalData prevSignalResult = signalDisplayData.AnalysisModel.ResultSignal;

            // Get analysis action according to analysis model type           
            IActionBaseExt<AnalysisModel> analysisAction = new AnalysisUtils().GetAnalysisActionByType(signalDisplayData.AnalysisModel.Type);

            // With no action for the analysis type nothing changes, and dependents are left alone.
            if (analysisAction != null)
            {
                // Get x values from selected signal
                SignalData inputValuesSignal = signalDisplayData.AnalysisModel.CollectionOne.FirstOrDefault(x => x != null) ?? signalDisplayData.AnalysisModel.CollectionTwo.FirstOrDefault(x => x != null);
                // X values come from the first non-null input, searching CollectionOne before
                // CollectionTwo; with no inputs XValues keeps its previous value.
                if (inputValuesSignal != null)
                {
                    signalDisplayData.AnalysisModel.XValues = inputValuesSignal.DataCollection.GetXList();
                }

                // Run analysis
                analysisAction.Execute(signalDisplayData.AnalysisModel);
                // The code reads ResultSignal after Execute, so the action must leave one on the
                // model; both the signal and its metadata take the analysis name.
                signalDisplayData.AnalysisModel.ResultSignal.SignalMetaData.Name = signalDisplayData.AnalysisModel.Name;
                signalDisplayData.AnalysisModel.ResultSignal.Name = signalDisplayData.AnalysisModel.Name;
                signalDisplayData.SignalData = signalDisplayData.AnalysisModel.ResultSignal;

                // The descriptor is null when called for a parked unshown entry.
                if (signalDisplayDescriptor != null)
                {
                    signalDisplayDescriptor.SignalData = signalDisplayData.SignalData; //Update signal data in signal editor
                }

                // Update other charts
                List<SignalDescriptorsListByChart> removedSignalGroups = chartEditorModel.SignalsByChart.FindAll(s =>
                    s.SignalDescriptorsList.Any(sd =>
                        (sd as SignalDisplayDescriptor).AnalysisModel != null &&
                        (sd as SignalDisplayDescriptor).AnalysisModel.Equals(signalDisplayData.AnalysisModel) &&
                        (signalDisplayDescriptor == null || !signalDisplayDescriptor.Equals(sd))
                        ));

                // Other groups whose descriptors refer to the same analysis model, apart from the
                // descriptor passed in, get their chart entry pointed at the new result, so every
                // chart showing the analysis draws the recomputed data.
                foreach (SignalDescriptorsListByChart signalsGroup in removedSignalGroups)
                {
                    var signalDisplayDescriptorByChart = signalsGroup.SignalDescriptorsList.FirstOrDefault(sd => (sd as SignalDisplayDescriptor).AnalysisModel != null && (sd as SignalDisplayDescriptor).AnalysisModel.Equals(signalDisplayData.AnalysisModel)) as SignalDisplayDescriptor;
                    if (signalDisplayDescriptorByChart != null)
                    {
                        ChartData removedChartData = chartEditorModel.ToolModel.DispData.ChartDataList[signalsGroup.Index];
                        SignalDisplayDataEx removedDisplayData = removedChartData.SignalDisplayDataList.FirstOrDefault(s => signalDisplayData.AnalysisModel.Equals(s.AnalysisModel));
                        if (removedDisplayData != null)
                        {
                            removedDisplayData.SignalData = signalDisplayData.AnalysisModel.ResultSignal;
                        }
                    }
                }

                // Force update chart's X axis
                if (signalDisplayData.AnalysisModel.Type == Model.Analysis.AnalysisType.FrequencyResponse && chartData != null)
                {
                    // Only the chart passed in is relabelled here; a null chart, as for parked
                    // entries, gets no label change.
                    chartData.ChartPersistent.XAxisName = Resources.XAXIS_NAME_FFT;
                    chartData.ChartPersistent.XAxisUnitName = Resources.XAxisUnitName_Hz;
                    chartData.ChartPersistent.XBaseName = Resources.XBaseName_Frequency;
                }

                // Runs last, once this analysis's own entries already hold the new result.
                UpdateDependentAnalysis(chartEditorModel, prevSignalResult, signalDisplayData.AnalysisModel.ResultSignal);
            }
        }

        /// <summary>
        /// Clear charts that we're not used
        /// </summary>
        /// <param name="chartEditorModel">Chart editor model</param>
        void ClearData(ChartEditorModel chartEditorModel)
        {
            // First pass of an update: removes from each chart every displayed signal the editor
            // no longer lists or lists as invalid, and empties any group that reports itself
            // invalid. The counter pairs the n-th chart in enumeration order with the group whose
            // Index is n, so the two must line up.
            int index = 0;
            foreach (ChartData chart in chartEditorModel.ToolModel.DispData.ChartDataList.Values)
            {
                // SingleOrDefault throws if two groups share an index.
                SignalDescriptorsListByChart list = chartEditorModel.SignalsByChart.SingleOrDefault(r => r.Index == index);

                //Check if all signals are valid
                if (!list.IsValid)
                {
                    //Remove modified analyzes signal display and signal descriptor items in chart editor
                    while (list.SignalDescriptorsList.Count > 0)
                    {
                        // Emptying an invalid group's descriptors means the lookup below finds
                        // nothing, so all of the chart's signals are removed.
                        list.SignalDescriptorsList.RemoveAt(0);
                    }
                    list.AxisDescriptorsList[0].Items.Clear();
                }

                //Remove modified analyzes signal display and signals items in chart editor
                List<SignalDisplayDataEx> signalsToRemove = new List<SignalDisplayDataEx>();

                // Look for removed signals
                foreach (SignalDisplayDataEx signalDisplayData in chart.SignalDisplayDataList)
                {
                    // A displayed entry matches a descriptor by analysis model or by signal data;
                    // either key is enough.
                    SignalDisplayDescriptor signal = list.SignalDescriptorsList.FirstOrDefault(t =>
                        ((t as SignalDisplayDescriptor).AnalysisModel != null && signalDisplayData.AnalysisModel != null && (t as SignalDisplayDescriptor).AnalysisModel.Equals(signalDisplayData.AnalysisModel)) ||
                        (signalDisplayData.SignalData != null && (t as SignalDisplayDescriptor).SignalData != null && (t as SignalDisplayDescriptor).SignalData.Equals(signalDisplayData.SignalData))) as SignalDisplayDescriptor;
                    // Entries are collected and removed after the loop instead of during
                    // enumeration. The matched descriptor is passed on so OnSignalRemoved can tell
                    // an invalid analysis, deleted with its dependents, from one the editor simply
                    // dropped.
                    if (signal == null || !signal.IsValid)
                    {
                        signalsToRemove.Add(signalDisplayData);
                        OnSignalRemoved(chartEditorModel, signalDisplayData, signal);
                    }
                }

                // Remove signals
                ClearChart(chart, signalsToRemove);
                // Advances once per chart to track the enumeration position.
                index++;
            }
        }

        /// <summary>
        /// Actions when signal is removed from chart
        /// </summary>
        /// <param name="chartEditorModel"> Chart editor model</param>
        /// <param name="signalDisplayData"> Signal display data to be removed</param>
        /// <param name="signal"> Signal</param>
        void OnSignalRemoved(ChartEditorModel chartEditorModel, SignalDisplayDataEx signalDisplayData, SignalDisplayDescriptor signal)
        {
            // Decides what becomes of a signal leaving a chart. A plain signal goes to the unshown
            // list unless an axis item of some group still references its data. An analysis is
            // deleted with its dependents if its descriptor is invalid; otherwise it stays if an
            // axis item uses it, is parked if another analysis consumes it, or is deleted from the
            // recording data.
            if (signalDisplayData.AnalysisModel == null)
            {
                // If this signal data is not a result of analysis
                // Check in the particular chart signal tree if the signal is being used as a signal
                if (!chartEditorModel.SignalsByChart.Any(x => x.AxisDescriptorsList.Any(y => y.Items.Any(z => z is SignalDisplayDescriptor && (z as SignalDisplayDescriptor).SignalData != null && (z as SignalDisplayDescriptor).SignalData.Equals(signalDisplayData.SignalData)))))
                {
                    // If not, add it to the unused signals port
                    chartEditorModel.ToolModel.DispData.UnShownSignalsList.Add(signalDisplayData);
                }
            }
            else // if this signal data is the result of analysis
            {
                // Only an explicitly invalid descriptor starts the cascade; a null descriptor,
                // from a dropped entry or a whole dropped chart, falls to the in-use checks.
                bool signalIsInvalid = signal != null && !signal.IsValid;
                if (signalIsInvalid)
                {
                    // Set all dependet analyzes invalid
                    SetDependentAnalyzesInvalid(signalDisplayData.SignalData, chartEditorModel);

                    // Delete analysis from collection
                    chartEditorModel.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList.Remove(signalDisplayData.AnalysisModel);
                }
                else
                {
                    // Check in the particular chart signal tree if the analysis is being used as a signal
                    // or as input for some analysys
                    bool signalIsInUse = chartEditorModel.SignalsByChart.Any(x => x.AxisDescriptorsList.Any(y => y.Items.Any(z =>
                        z is SignalDisplayDescriptor &&
                        (z as SignalDisplayDescriptor).AnalysisModel != null &&
                        (z as SignalDisplayDescriptor).AnalysisModel.Equals(signalDisplayData.AnalysisModel))));

                    if (signalIsInUse == false)
                    {
                        // A parked analysis stays available as an input and is revalidated right
                        // away, with its first input as the reference length and no chart.
                        if (SignalInUseAsUnShown(chartEditorModel, signalDisplayData))
                        {
                            chartEditorModel.ToolModel.DispData.UnShownSignalsList.Add(signalDisplayData);
                            // Example: CollectionOne empty and CollectionTwo [B] gives B; both
                            // empty gives null, length 0, and an analysis without inputs passes
                            // the check.
                            SignalData signalData = signalDisplayData.AnalysisModel.CollectionOne.Count > 0 ? signalDisplayData.AnalysisModel.CollectionOne[0] : (signalDisplayData.AnalysisModel.CollectionTwo.Count > 0 ? signalDisplayData.AnalysisModel.CollectionTwo[0] : null);
                            ValidateAndUpdateAnalysis(chartEditorModel, signalData, null, null, signalDisplayData);
                        }
                        else
                        {
                            // Nothing shows or consumes the analysis any more, so it leaves the
                            // recording data.
                            chartEditorModel.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList.Remove(signalDisplayData.AnalysisModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set dependet analyzes invalid
        /// </summary>
        /// <param name="signalData"> Signal data that can be input in analyzes</param>
        /// <param name="chartEditorModel"> Chart editor model</param>
        void SetDependentAnalyzesInvalid(SignalData signalData, ChartEditorModel chartEditorModel)
        {
            // Follows the dependency chain down from signalData: every analysis taking it as input
            // is removed from the recording data, then treated the same way for its own result,
            // recursively. Parked analyses stay in the unshown list; editor analyses get their
            // descriptor marked invalid and their chart entry removed.
            bool usesPrevResult = false;

            //Check dependent analyzes in unused signal list
            foreach (SignalDisplayDataEx signalDisplayData in chartEditorModel.ToolModel.DispData.UnShownSignalsList)
            {
                if (signalDisplayData.AnalysisModel != null)
                {
                    usesPrevResult = false;
                    if (signalDisplayData.AnalysisModel.CollectionOne.Contains(signalData))
                    {
                        usesPrevResult = true;
                    }

                    if (signalDisplayData.AnalysisModel.CollectionTwo.Contains(signalData))
                    {
                        usesPrevResult = true;
                    }

                    if (usesPrevResult)
                    {
                        // The recursion on the dependent's result runs before its removal, so
                        // analyses further down the chain are handled first.
                        SetDependentAnalyzesInvalid(signalDisplayData.SignalData, chartEditorModel);
                        chartEditorModel.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList.Remove(signalDisplayData.AnalysisModel);
                    }
                }
            }

            //Update dependent analyzes in maintained chart signal tree
            foreach (SignalDescriptorsListByChart descriptorsList in chartEditorModel.SignalsByChart)
            {
                foreach (SignalDisplayDescriptor signalDiscriptor in descriptorsList.SignalDescriptorsList)
                {
                    // The analysis that produces signalData itself is skipped.
                    if (signalDiscriptor.AnalysisModel != null && !signalDiscriptor.AnalysisModel.ResultSignal.Equals(signalData))
                    {
                        usesPrevResult = false;
                        if (signalDiscriptor.AnalysisModel.CollectionOne.Contains(signalData))
                        {
                            usesPrevResult = true;
                        }

                        if (signalDiscriptor.AnalysisModel.CollectionTwo.Contains(signalData))
                        {
                            usesPrevResult = true;
                        }

                        if (usesPrevResult)
                        {
                            // When this runs during ClearData, the invalid flag makes
                            // UpdateSignals skip the descriptor afterwards.
                            signalDiscriptor.IsValid = false;
                            ChartData chartData = chartEditorModel.ToolModel.DispData.ChartDataList[descriptorsList.Index];
                            List<SignalDisplayDataEx> removedSignalDisplayData = new List<SignalDisplayDataEx>();
                            removedSignalDisplayData.Add(chartEditorModel.ToolModel.DispData.ChartDataList[descriptorsList.Index].SignalDisplayDataList.FirstOrDefault(s => (s.AnalysisModel != null && s.AnalysisModel.Equals(signalDiscriptor.AnalysisModel)) || (s.AnalysisModel == null && s.SignalData != null && s.SignalData.Equals(signalDiscriptor.SignalData))));
                            // The chart entry is found by analysis model, or by signal data for
                            // plain entries, and removed through ClearChart so riders on it are
                            // stashed and the chart hides if it empties.
                            ClearChart(chartData, removedSignalDisplayData);
                            chartEditorModel.ToolModel.DispData.RecordingData.AnalysisSignalChartDataList.Remove(signalDiscriptor.AnalysisModel);
                            // Recurses on the descriptor's SignalData, which UpdateAnalysis sets
                            // to the analysis result.
                            SetDependentAnalyzesInvalid(signalDiscriptor.SignalData, chartEditorModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clear chart and chart volatile properties
        /// </summary>
        /// <param name="chartData">The chart to clear</param>
        /// <param name="signalsToRemove">The signal to remove from chart</param>
        void ClearChart(ChartData chartData, List<SignalDisplayDataEx> signalsToRemove)
        {
            // Zoom-out is disabled for every chart passed here, even when no signal is removed.
            chartData.ChartVolatile.ZoomOutEnabled = false;

            if (signalsToRemove != null)
                foreach (SignalDisplayDataEx signalDisplayData in signalsToRemove)
                {
                    // Remove the signal from charts
                    bool needClearCursorOnSignalRemoved = NeedClearCursorOnSignalRemoved(chartData, signalDisplayData);
                    // The rider check runs before the entry leaves the list; if either rider sat
                    // on it both cursors are cleared, and the stashed riders are rebound in
                    // UpdateSignals.
                    chartData.SignalDisplayDataList.Remove(signalDisplayData);
                    if (needClearCursorOnSignalRemoved)
                    {
                        chartData.ChartVolatile.CursorLeft = null;
                        chartData.ChartVolatile.CursorRight = null;
                    }
                }

            // Hide chart if there is no data to display
            if (chartData.SignalDisplayDataList.Count == 0)
            {
                // An empty chart is hidden and its X scale reset to linear;
                // UpdateGeneralChartProperties applies the editor's scale again later.
                chartData.ChartVolatile.Visible = false;

                chartData.ChartPersistent.XAxisScale = ScaleTypeGallerex.eScaleLinear;

                // Remove rider after hidden chart
                if (chartData.ChartVolatile.CursorLeft != null)
                {
                    // Riders and plain cursors are removed by different repository actions; if the
                    // action is not found, removal is skipped.
                    if (chartData.ChartVolatile.CursorLeft is RiderData)
                    {
                        IActionBaseExt<ChartData> action = ActionsRepository.GetInstance().GetIAction(typeof(RemoveRiderOnActiveChartAction)) as IActionBaseExt<ChartData>;
                        if (action != null)
                        {
                            action.Execute(chartData);
                        }
                    }
                    else
                    {
                        IActionBaseExt<ChartData> action = ActionsRepository.GetInstance().GetIAction(typeof(RemoveCursorOnActiveChartAction)) as IActionBaseExt<ChartData>;
                        if (action != null)
                        {
                            action.Execute(chartData);
                        }
                    }
                }

                // An empty chart can no longer lead the connected riders.
                if (chartData.ChartVolatile.ConnectedRidersMainActor)
                {
                    chartData.ChartVolatile.ConnectedRidersMainActor = false;
                }
            }
        }

        /// <summary>
        /// Determine if cursor is on signal that will be removed
        /// </summary>
        /// <param name="chartData">The data of current chart.</param>
        /// <param name="signalDisplayData">The signal display data</param>
        /// <returns>True if cursor is on signal that will be removed</returns>
        bool NeedClearCursorOnSignalRemoved(ChartData chartData, SignalDisplayDataEx signalDisplayData)
        {
            // Returns true when the left or right cursor is a rider on the signal being removed,
            // and stashes that rider in _cursorsLeft or _cursorsRight for UpdateSignals. Cursors
            // that are not riders never match.
            bool result = false;

            // Check if left cursor is on removed signal
            if (chartData.ChartVolatile.CursorLeft != null)
            {
                RiderData riderData = chartData.ChartVolatile.CursorLeft as RiderData;
                if (riderData != null)
                {
                    // Matches by equal analysis model, or for plain signals by equal SignalIndex
                    // in the metadata, with any null counting as no match. Example: both metadata
                    // report SignalIndex 3, so the rider is on the removed signal even if the
                    // SignalData objects differ.
                    if ((riderData.SignalDisplayData.AnalysisModel != null && signalDisplayData.AnalysisModel != null && riderData.SignalDisplayData.AnalysisModel.Equals(signalDisplayData.AnalysisModel))
                        || (riderData.SignalDisplayData.SignalData != null && riderData.SignalDisplayData.SignalData.SignalMetaData != null 
                        && signalDisplayData.SignalData != null && signalDisplayData.SignalData.SignalMetaData != null
                        && riderData.SignalDisplayData.SignalData.SignalMetaData.SignalIndex == signalDisplayData.SignalData.SignalMetaData.SignalIndex))
                    {
                        // Dictionary.Add throws if this chart already has a stashed left rider in
                        // this run.
                        _cursorsLeft.Add(chartData, chartData.ChartVolatile.CursorLeft);
                        result = true;
                    }
                }
            }

            // Check if right cursor is on removed signal
            if (chartData.ChartVolatile.CursorRight != null && chartData.ChartVolatile.CursorRight is RiderData)
            {
                // Same matching rules as for the left rider.
                if (((chartData.ChartVolatile.CursorRight as RiderData).SignalDisplayData.AnalysisModel != null && signalDisplayData.AnalysisModel != null && (chartData.ChartVolatile.CursorRight as RiderData).SignalDisplayData.AnalysisModel.Equals(signalDisplayData.AnalysisModel))
                    || ((chartData.ChartVolatile.CursorRight as RiderData).SignalDisplayData.SignalData != null && (chartData.ChartVolatile.CursorRight as RiderData).SignalDisplayData.SignalData.SignalMetaData != null
                    && signalDisplayData.SignalData != null && signalDisplayData.SignalData.SignalMetaData != null
                    && (chartData.ChartVolatile.CursorRight as RiderData).SignalDisplayData.SignalData.SignalMetaData.SignalIndex == signalDisplayData.SignalData.SignalMetaData.SignalIndex))
                {
                    _cursorsRight.Add(chartData, chartData.ChartVolatile.CursorRight);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Determine if signal display data is in use as unused signal
        /// </summary>
        /// <param name="chartEditorModel"> Chart editor model</param>
        /// <param name="signalDisplayData"> Signal display data</param>
        /// <returns> True if in use</returns>
        bool SignalInUseAsUnShown(ChartEditorModel chartEditorModel, SignalDisplayDataEx signalDisplayData)
        {
            // True when any analysis, whether behind an editor descriptor or parked in the unshown
            // list, has this entry's signal data or its analysis result in CollectionOne or
            // CollectionTwo; comparisons use ==.
            if (chartEditorModel.SignalsByChart.Any(l => l.SignalDescriptorsList.Any(s => s is SignalDisplayDescriptor && (s as SignalDisplayDescriptor).AnalysisModel != null && ((s as SignalDisplayDescriptor).AnalysisModel.CollectionOne
                                                                                                                                .Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal))
                                                                                                                                || (s as SignalDisplayDescriptor).AnalysisModel.CollectionTwo
                                                                                                                                .Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal))))))
            {
                return true;
            }
            else if (chartEditorModel.ToolModel.DispData.UnShownSignalsList.Any(s => s.AnalysisModel != null && (s.AnalysisModel.CollectionOne.Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal))
                                                                                                                || s.AnalysisModel.CollectionTwo.Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal)))))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Update general chart properties
        /// </summary>
        /// <param name="chartEditorModel"> Chart editor model</param>
        void UpdateGeneralChartProperties(ChartEditorModel chartEditorModel)
        {
            // Copies each group's chart name and X scale onto the chart with the same key; charts
            // without a group keep their properties.
            foreach (ChartData chartData in chartEditorModel.ToolModel.DispData.ChartDataList.Values)
            {
                // The chart's key is found by searching the list for this chart object.
                int index = chartEditorModel.ToolModel.DispData.ChartDataList.FirstOrDefault(k => k.Value == chartData).Key;
                SignalDescriptorsListByChart signalsGroup = chartEditorModel.SignalsByChart.Where(s => s.Index == index).FirstOrDefault();
                if (signalsGroup != null)
                {
                    chartData.ChartPersistent.Name = signalsGroup.ChartName;
                    chartData.ChartPersistent.XAxisScale = signalsGroup.ChartScale;
                    // A chart counts as a frequency chart exactly when its X scale is logarithmic.
                    chartData.ChartPersistent.IsFrequencyChart = chartData.ChartPersistent.XAxisScale == ScaleTypeGallerex.eScaleLog;
                }
            }
        }

        /// <summary>
        /// Action should not have to implement this
        /// </summary>
        public void Execute()
        {
        }
    }
}
