/*
 * Sets up a table editor's embedded recorder, made of a RecorderToolModel and its
 * RecorderViewModel, and drives four motion charts in a fixed order: position, velocity,
 * acceleration and jerk. InitCharts builds the recorder and binds its first four chart slots, so
 * it must run before anything that reads RecorderModel or its DispData. A derived class supplies
 * ChartsDataObject instances and calls RefreshRecorderDataCharts to attach signals by name.
 * RefreshChartsLayout then recomputes axis limits through SetChartDataLimitsAction, resets zoom
 * and can overlay symmetric limit lines taken from Settings. The limit lines are ordinary named
 * signals, so adding one with an existing name replaces it and removing one goes by name.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.Tools.Model;
using DraleLix.Common.EASComponents.Recording;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SyreLio.View.Model.TableEditor
{
    /// <summary>
    /// Derived classes must supply Settings and HasSelectedSheet. Settings is read without a null
    /// check in RefreshLimitsCharts and DrawLimits, but with one in RefreshChartsLayout.
    /// </summary>
    public abstract class TableEditorToolViewModel : ToolModel
    {
        #region Consts

        //maximum recorder chart view when using profiler algorithm
        private int _profilerAlgorithmMaxChartsViewPoints;
        public int ProfilerAlgorithmMaxChartsViewPoints
        {
            get { return _profilerAlgorithmMaxChartsViewPoints; }
            set { _profilerAlgorithmMaxChartsViewPoints = value; }
        }

        /// <summary>
        /// These names are the keys under which limit lines are stored in a chart's
        /// SignalDisplayDataList. AddSignalToChart and RemoveSignalFromChart find entries by exact
        /// Name, so a data signal with one of these names would be overwritten or removed as a
        /// limit line.
        /// </summary>
        private const string MaxVelLimit = "Max vel. limit";
        private const string MinVelLimit = "Min vel. limit";
        private const string MaxAccLimit = "Max acc. limit";
        private const string MinAccLimit = "Min acc. limit";
        private const string MaxJerkLimit = "Max jerk limit";
        private const string MinJerkLimit = "Min jerk limit";

        #endregion Consts

        #region Fields

        /// <summary>
        /// These titles name the four charts. When RefreshRecorderDataCharts gets a null data name,
        /// they also serve as the names of the signals added to each chart.
        /// </summary>
        public readonly string position_chart_name = Properties.Resources.TableEditor_Position;
        public readonly string velocity_chart_name = Properties.Resources.TableEditor_Velocity;
        public readonly string acc_chart_name = Properties.Resources.TableEditor_Acc;
        public readonly string jerk_chart_name = Properties.Resources.TableEditor_jerk;

        /// <summary>
        /// By default the table part, the position chart and the velocity chart are shown, while
        /// the settings part and the acceleration and jerk charts are hidden.
        /// </summary>
        private bool _tablePartVisible = true;

        protected RecorderToolModel _recorderModel;
        protected SyreLio.Recorder.ViewModel.RecorderViewModel _recorderViewModel;

        private bool _settingsPartVisible = false;
        private bool _positionChartVisible = true;
        private bool _velocityChartVisible = true;
        private bool _accelerationChartVisible = false;
        private bool _jerkChartVisible = false;


        private static readonly ILog log = LogManager.GetLogger(typeof(TableEditorToolViewModel)); 

        #endregion Fields

        #region Properties

        //abstract

        public abstract GeneralSettingsModel Settings { get; }


        //virtual

        public virtual bool IsSupportJerk { get { return true; } }

        
        /// <summary>
        /// The command parameter tells RefreshLimitsCharts which limit changed, so that only that
        /// limit's lines are redrawn.
        /// </summary>
        public TableEditorToolViewModel()
        {
            RefreshLimitsCommand = new RelayCommand<EnumLimits>(RefreshLimitsCharts);
        }

        /// <summary>
        /// Unlike the visibility properties, this setter raises a change notification even when the
        /// same instance is assigned again.
        /// </summary>
        public RecorderToolModel RecorderModel
        {
            get { return _recorderModel; }
            set
            {
                _recorderModel = value;
                NotifyPropertyChanged("RecorderModel");
            }
        }

        public SyreLio.Recorder.ViewModel.RecorderViewModel RecorderViewModel
        {
            get { return _recorderViewModel; }
            set
            {
                _recorderViewModel = value;
                NotifyPropertyChanged("RecorderViewModel");
            }
        }

        /// <summary>
        /// InitCharts and both InitChart helpers receive this value explicitly. A null here
        /// therefore reaches the charts as null instead of the "Master [cnt]" default, so set it
        /// before calling InitCharts.
        /// </summary>
        public string XAxisName { get; set; }

        public RelayCommand<EnumLimits> RefreshLimitsCommand { get; set; }

        /// <summary>
        /// Passes the tool's visibility on to the recorder. RecorderModel must already exist, that
        /// is InitCharts must have run, or this throws.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            RecorderModel.Visible = Visible;
        }

        /// <summary>
        /// This setter and the other visibility setters below notify only on a real change, so
        /// assigning the same value raises no PropertyChanged.
        /// </summary>
        public bool SettingsPartVisible
        {
            get { return _settingsPartVisible; }
            set
            {
                if (_settingsPartVisible != value)
                {
                    _settingsPartVisible = value;
                    OnPropertyChanged("SettingsPartVisible");
                }
            }
        }

        public bool TablePartVisible
        {
            get { return _tablePartVisible; }
            set
            {
                if (_tablePartVisible != value)
                {
                    _tablePartVisible = value;
                    OnPropertyChanged("TablePartVisible");
                }
            }
        }


        /// <summary>
        /// UpdateCurrentChartsData copies this and the other chart flags onto the chart data each
        /// time it runs. InitCharts(RecorderToolMode) reads them once, when the charts are created.
        /// </summary>
        public virtual bool PositionChartVisible
        {
            get { return _positionChartVisible; }
            set
            {
                if (_positionChartVisible != value)
                {
                    _positionChartVisible = value;
                    OnPropertyChanged("PositionChartVisible");
                }
            }
        }

        public virtual bool VelocityChartVisible
        {
            get { return _velocityChartVisible; }
            set
            {
                if (_velocityChartVisible != value)
                {
                    _velocityChartVisible = value;
                    OnPropertyChanged("VelocityChartVisible");
                }
            }
        }

        public virtual bool AccelerationChartVisible
        {
            get { return _accelerationChartVisible; }
            set
            {
                if (_accelerationChartVisible != value)
                {
                    _accelerationChartVisible = value;
                    OnPropertyChanged("AccelerationChartVisible");
                }
            }
        }

        public virtual bool JerkChartVisible
        {
            get { return _jerkChartVisible; }
            set
            {
                if (_jerkChartVisible != value)
                {
                    _jerkChartVisible = value;
                    OnPropertyChanged("JerkChartVisible");
                }
            }
        }

        #endregion Properties

        

        #region Methods

        #region Charts methods

        /// <summary>
        /// Implemented by derived classes and not read anywhere in this class.
        /// </summary>
        abstract public bool HasSelectedSheet { get; }

        /// <summary>
        /// apply the charts visibility and pass the charts data to the recorder view model.
        /// </summary>
        /// <param name="chartsData"></param>
        protected void UpdateCurrentChartsData(ChartsDataObject chartsData)
        {
            // If any one of the four charts reports ZoomOutEnabled, the same true flag is passed
            // with every SetChartData call, not just for the zoomed chart.
            bool isZoomed = false;
            if (chartsData.PositionChartData.ChartVolatile.ZoomOutEnabled ||
                chartsData.VelocityChartData.ChartVolatile.ZoomOutEnabled ||
                chartsData.AccelerationChartData.ChartVolatile.ZoomOutEnabled ||
                chartsData.JerkChartData.ChartVolatile.ZoomOutEnabled)
                isZoomed = true;

            chartsData.PositionChartData.ChartVolatile.Visible = PositionChartVisible;
            chartsData.VelocityChartData.ChartVolatile.Visible = VelocityChartVisible;
            chartsData.AccelerationChartData.ChartVolatile.Visible = AccelerationChartVisible;
            chartsData.JerkChartData.ChartVolatile.Visible = JerkChartVisible;

            // Recorder slots 0 to 3 must match the order set up in InitCharts: position, velocity,
            // acceleration, jerk.
            _recorderViewModel.SetChartData(0, chartsData.PositionChartData, isZoomed);
            _recorderViewModel.SetChartData(1, chartsData.VelocityChartData, isZoomed);
            _recorderViewModel.SetChartData(2, chartsData.AccelerationChartData, isZoomed);
            _recorderViewModel.SetChartData(3, chartsData.JerkChartData, isZoomed);
        }

        #region Init charts

        /// <summary>
        /// Wraps InitChartData and adds the close-button flag, which lives on the layout, not on
        /// the chart data.
        /// </summary>
        private void InitChart(SyreLio.Recorder.ViewModel.ChartLayoutViewModel chart, string chartName, bool isVisible = true, string xAxisName = "Master [cnt]", bool showCloseButton = false)
        {
            InitChartData(chart.ChartData, chartName, isVisible, xAxisName);
            chart.ShowCloseButton = showCloseButton;
        }

        private void InitChartData(ChartData chartData, string chartName, bool isVisible = true, string xAxisName = "Master [cnt]")
        {
            chartData.ChartPersistent.Name = chartName;
            chartData.ChartVolatile.Visible = isVisible;
            chartData.ChartVolatile.IsBoldTitle = true;
            chartData.ChartPersistent.XAxisName = xAxisName;
            // The padding comes from the current RecorderModel's display settings, so
            // RecorderModel must be set before either InitCharts overload runs.
            chartData.ChartVolatile.PaddingMax = RecorderModel.DispData.DisplayMData.DisplaySpacingAfterMax;
            chartData.ChartVolatile.PaddingMin = RecorderModel.DispData.DisplayMData.DisplaySpacingBeforeMin;
        }

        protected void InitCharts(RecorderToolMode recorderMode = RecorderToolMode.TableEditor)
        {
            // Each call replaces the recorder model and view model with new instances. Existing
            // chart data and signals are discarded, and a change notification is raised for each
            // property.
            RecorderModel = new RecorderToolModel()
            {
                ID = "RecorderToolModel",
                RecorderToolMode = recorderMode,
                ColumnsCount = 2
            };
            RecorderViewModel = new SyreLio.Recorder.ViewModel.RecorderViewModel() { ToolModel = RecorderModel };

            // This expects ChartLayoutList to hold at least eight entries. Slots 0 to 3 get the
            // four motion charts, using the current visibility flags and XAxisName.
            InitChart(RecorderViewModel.ChartLayoutList[0], position_chart_name, PositionChartVisible, XAxisName, false);
            InitChart(RecorderViewModel.ChartLayoutList[1], velocity_chart_name, VelocityChartVisible, XAxisName, false);
            InitChart(RecorderViewModel.ChartLayoutList[2], acc_chart_name, AccelerationChartVisible, XAxisName, false);
            InitChart(RecorderViewModel.ChartLayoutList[3], jerk_chart_name, JerkChartVisible, XAxisName, false);

            // Clearing the data of slots 4 to 7 leaves only the four motion charts with content in
            // the recorder layout.
            RecorderViewModel.ChartLayoutList[4].ChartData = null;
            RecorderViewModel.ChartLayoutList[5].ChartData = null;
            RecorderViewModel.ChartLayoutList[6].ChartData = null;
            RecorderViewModel.ChartLayoutList[7].ChartData = null;

            // The RecorderViewModel setter already notified before the charts were configured.
            // This second notification makes bindings read the view model again after its chart
            // slots have changed.
            NotifyPropertyChanged("RecorderViewModel");
        }

        /// <summary>
        /// Unlike the other overload, visibility here is fixed at position and velocity shown,
        /// acceleration and jerk hidden, whatever the visibility properties hold. Padding is still
        /// read from RecorderModel.
        /// </summary>
        protected void InitCharts(ChartsDataObject chartsData)
        {
            InitChartData(chartsData.PositionChartData, position_chart_name, true, XAxisName);
            InitChartData(chartsData.VelocityChartData, velocity_chart_name, true, XAxisName);
            InitChartData(chartsData.AccelerationChartData, acc_chart_name, false, XAxisName);
            InitChartData(chartsData.JerkChartData, jerk_chart_name, false, XAxisName);
        }

        #endregion Init charts

        #region Refresh recorder data charts

        /// <summary>
        /// refresh the position velocity acceleration and jerk charts.
        /// </summary>
        /// <param name="recorderData"></param>
        /// <param name="setChartNameForSignals"></param>
        /// <param name="signalNameFormat"></param>
        /// <param name="refreshLimits"></param>
        protected void RefreshRecorderDataCharts(IRecorderDataModel recorderData, bool setChartNameForSignals, string signalNameFormat, bool refreshLimits)
        {
            // Setting setChartNameForSignals sends a null name, so each chart's signal is named
            // after its chart. Otherwise recorderData.Name is used in all four charts. For
            // example, the name "A" with the format "{0} ref" gives "A ref" in every chart. The
            // call uses color index 0, a dashed line, a layout refresh and includes the position
            // chart.
            RefreshRecorderDataCharts(setChartNameForSignals == true ? null : recorderData.Name, signalNameFormat, recorderData.ChartsData, 0, LineStyleGallerex.Dashed, true, true, false, refreshLimits);
        }

        public void RefreshRecorderDataCharts(string recorderDataName, bool setChartNameForSignals, string signalNameFormat, ChartsDataObject chartsData, bool refreshLimits)
        {
            RefreshRecorderDataCharts(setChartNameForSignals == true ? null : recorderDataName, signalNameFormat, chartsData, 0, LineStyleGallerex.Dashed, true, true, false, refreshLimits);
        }

        protected void RefreshRecorderDataCharts(string recorderDataName, string signalNameFormat, ChartsDataObject chartsData,
            int colorIndex = 0, LineStyleGallerex lineStyleGallerex = LineStyleGallerex.Dashed, bool refreshChartsLayout = true, 
            bool refreshPositionChart = true, bool refreshOnlyPositionChart = false, bool refreshLimits = true)
        {
            // The same object acts as both signal source and chart target. This matters for the
            // uninitialized case, where the charts then get cleared.
            RefreshRecorderDataCharts(recorderDataName, signalNameFormat, chartsData, chartsData, colorIndex, lineStyleGallerex, refreshChartsLayout, refreshPositionChart, refreshOnlyPositionChart, refreshLimits);
        }

        /// <summary>
        /// Copies the source's four signals into the target's charts under derived names,
        /// optionally skipping charts. It then recomputes the layout and limit lines. Every failure
        /// is logged and swallowed, so charts may be left partly updated.
        /// </summary>
        public void RefreshRecorderDataCharts(string recorderDataName, string signalNameFormat, ChartsDataObject chartsData_signalsSource, ChartsDataObject chartsData_chartsTarget,
            int colorIndex = 0, LineStyleGallerex lineStyleGallerex = LineStyleGallerex.Dashed, bool refreshChartsLayout = true, 
            bool refreshPositionChart = true, bool refreshOnlyPositionChart = false, bool refreshLimits = true)
        {
            try
            {
                // If either argument is null, the method returns without refreshing the layout.
                if (chartsData_signalsSource == null || chartsData_chartsTarget == null)
                    return;

                // One color is picked for the whole call, so all four signals added here share it.
                Color color = GetColorByIndex(colorIndex);

                bool hasData = true;
                // An uninitialized source adds no signals. The target is cleared only when it is
                // the same object as the source. A separate target keeps its existing signals, and
                // the layout refresh below still runs.
                if (!chartsData_signalsSource.IsInitialized)
                    hasData = false;

                if (hasData)
                {

                    string chartSignalNameHeader;

                    if (refreshPositionChart)
                    {
                        // Capacity only ever grows to fit the longest position signal seen; it is
                        // never reduced.
                        int maxValuesInPosSignal = chartsData_signalsSource.Position.SignalData.DataCollection.Count;
                        if (chartsData_chartsTarget.PositionChartData.SignalCapacity < maxValuesInPosSignal)
                            chartsData_chartsTarget.PositionChartData.SignalCapacity = maxValuesInPosSignal;

                        //refresh position chart

                        chartSignalNameHeader = (recorderDataName == null ? position_chart_name : recorderDataName);
                        // A null data name falls back to the chart title. A non-empty format then
                        // wraps it through {0}. For example, the title "Position" with the format
                        // "Sim {0}" becomes "Sim Position".
                        if (!string.IsNullOrEmpty(signalNameFormat))
                            chartSignalNameHeader = string.Format(signalNameFormat, chartSignalNameHeader);
                        // The signal is added or replaced by name. If the source's SignalData is
                        // null, any existing signal of that name is removed from the chart
                        // instead.
                        AddSignalToChart(chartsData_chartsTarget.PositionChartData, chartSignalNameHeader, color,
                                         chartsData_signalsSource.Position.SignalData, lineStyleGallerex);
                        
                    }

                    // The two flags act independently. With refreshPositionChart false and
                    // refreshOnlyPositionChart true, no signal is added at all, yet the layout
                    // refresh still runs.
                    if (!refreshOnlyPositionChart)
                    {
                        //check chart capacities.
                        int maxValuesInVelSignal = chartsData_signalsSource.Velocity.SignalData.DataCollection.Count;
                        // The velocity signal's length sets the capacity of all three derivative
                        // charts. The acceleration and jerk signal lengths are not checked on
                        // their own.
                        if (chartsData_chartsTarget.VelocityChartData.SignalCapacity < maxValuesInVelSignal)
                        {
                            chartsData_chartsTarget.VelocityChartData.SignalCapacity = maxValuesInVelSignal;
                            chartsData_chartsTarget.AccelerationChartData.SignalCapacity = maxValuesInVelSignal;
                            chartsData_chartsTarget.JerkChartData.SignalCapacity = maxValuesInVelSignal;
                        }


                        // refresh velocity chart
                        chartSignalNameHeader = (recorderDataName == null ? velocity_chart_name : recorderDataName);
                        if (!string.IsNullOrEmpty(signalNameFormat))
                            chartSignalNameHeader = string.Format(signalNameFormat, chartSignalNameHeader);
                        AddSignalToChart(chartsData_chartsTarget.VelocityChartData, chartSignalNameHeader, color,
                                         chartsData_signalsSource.Velocity.SignalData, lineStyleGallerex);

                        //refresh acceleration chart
                        chartSignalNameHeader = (recorderDataName == null ? acc_chart_name : recorderDataName);
                        if (!string.IsNullOrEmpty(signalNameFormat))
                            chartSignalNameHeader = string.Format(signalNameFormat, chartSignalNameHeader);
                        AddSignalToChart(chartsData_chartsTarget.AccelerationChartData, chartSignalNameHeader, color,
                                         chartsData_signalsSource.Acceleration.SignalData, lineStyleGallerex);

                        // refresh jerk chart

                        if (chartsData_signalsSource.Jerk.SignalData != null)
                        {
                            // The jerk signal is only touched when the source has jerk data. With
                            // none, an existing jerk signal of the same name stays as it was,
                            // whereas AddSignalToChart would have removed it.
                            chartSignalNameHeader = (recorderDataName == null ? jerk_chart_name : recorderDataName);
                            if (!string.IsNullOrEmpty(signalNameFormat))
                                chartSignalNameHeader = string.Format(signalNameFormat, chartSignalNameHeader);
                            AddSignalToChart(chartsData_chartsTarget.JerkChartData, chartSignalNameHeader, color,
                                             chartsData_signalsSource.Jerk.SignalData, lineStyleGallerex);
                        }
                    }
                }
                else if (chartsData_chartsTarget == chartsData_signalsSource)
                {
                    // This goes through DispatchService, so all four charts are cleared inside one
                    // invoked delegate.
                    ClearCharts(chartsData_chartsTarget);
                }

                //refresh charts layout
                if (refreshChartsLayout)
                    RefreshChartsLayout(chartsData_chartsTarget, refreshLimits);
            }
            catch (Exception ex)
            {
                // The exception is only logged. The caller gets no sign that the refresh failed.
                log.Error("Failed to refresh charts, ex = " + ex);
            }
        }
        #endregion Refresh recorder data charts
        
        /// <summary>
        /// Pass a signal to plot against it on the x axis. The default null leaves only the axis
        /// name.
        /// </summary>
        protected void SetChartXAxis(ChartData chartData, string xAxisName, SignalData xAxisSignal = null)
        {
            chartData.ChartPersistent.XAxisName = xAxisName;
            chartData.ChartPersistent.XAxisSignal = xAxisSignal;
        }

        #region Charts common functionallity

        #region color by index

        private static Color GetColorByIndex(int colorIndex)
        {
            // The index wraps around the configured color list. With eight colors, index 10 picks
            // color 2. The index must be non-negative, and an empty color list makes the modulo
            // throw.
            Color color = EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors[colorIndex % EASApplicationContext.GetInstance().DefaultSettingsModel.RecorderGeneralSettings.SignalColors.Count];
            return color;
        }

        #endregion color by index

        #region RefreshChartLayout

        /// <summary>
        /// Calculate the chart data limits.
        /// (this function doesn't refresh the individual signals)
        /// </summary>
        /// <param name="chartData"></param>
        protected static void RefreshChartLayout(ChartData chartData)
        {
            // The action is found by type in ActionsRepository. If it is not registered, or is not
            // an IActionBaseExt<ChartData>, the call quietly does nothing.
            SyreLio.Controller.Action.IActionBaseExt<ChartData> setChartDataLimitsAction =
                    ActionsRepository.Instance.GetIAction(typeof(SyreLio.Recorder.Action.RecorderToolAction.SetChartDataLimitsAction)) as
                    SyreLio.Controller.Action.IActionBaseExt<ChartData>;
            if (setChartDataLimitsAction != null)
                setChartDataLimitsAction.Execute(chartData);

           

        }

        #endregion RefreshChartLayout

        #region clear charts

        /// <summary>
        /// clear chart and chart data
        /// </summary>
        /// <param name="chart"></param>
        protected void ClearChart(ChartData chart)
        {
            // Riders are removed first, then zoom is reset, then signals are removed, so no rider
            // or zoom entry outlives the signals it belongs to.
            SyreLio.Controller.Action.IActionBaseExt<ChartData> removeRiderOnActiveChart = ActionsRepository.Instance.GetIAction(typeof(SyreLio.Recorder.Action.RecorderToolAction.RemoveRiderOnActiveChartAction)) as
                SyreLio.Controller.Action.IActionBaseExt<ChartData>;
            if (removeRiderOnActiveChart != null)
                removeRiderOnActiveChart.Execute(chart);


            chart.ChartVolatile.ZoomOutEnabled = false;
            chart.ChartVolatile.RestartZoomList.Clear();

            // Entries are removed from the front one at a time, and each removed entry's
            // SignalData is detached. This differs from the parameterless ClearCharts, which
            // leaves SignalData on the removed entries.
            while (chart.SignalDisplayDataList.Count > 0)
            {
                SignalDisplayDataEx signalDisplayData = chart.SignalDisplayDataList[0];
                chart.SignalDisplayDataList.RemoveAt(0);

                signalDisplayData.SignalData = null;
             }
        }

        /// <summary>
        /// clear Position, Velocity, Aceleration and Jerk charts
        /// </summary>
        protected void ClearCharts()
        {
            try
            {
                // Works on the recorder model's own chart dictionary under keys 0 to 3, not on a
                // ChartsDataObject. Any exception, such as from a null DispData, is logged and
                // ends the clearing early.
                SyreLio.Core.Base.Collections.SerializableDictionary<int, ChartData> chartDataList = _recorderModel.DispData.ChartDataList;

                //dont clear signals.
                while (chartDataList[0].SignalDisplayDataList.Count > 0)
                {
                    chartDataList[0].SignalDisplayDataList.RemoveAt(0);
                }
                while (chartDataList[1].SignalDisplayDataList.Count > 0)
                {
                    chartDataList[1].SignalDisplayDataList.RemoveAt(0);
                }
                while (chartDataList[2].SignalDisplayDataList.Count > 0)
                {
                    chartDataList[2].SignalDisplayDataList.RemoveAt(0);
                }
                while (chartDataList[3].SignalDisplayDataList.Count > 0)
                {
                    chartDataList[3].SignalDisplayDataList.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        protected void ClearCharts(ChartsDataObject chartData)
        {
            try
            {
                // All four ClearChart calls run inside a single delegate passed to
                // DispatchService.Invoke. Exceptions that reach this point are logged.
                DispatchService.Invoke(() =>
                    {
                        ClearChart(chartData.PositionChartData);
                        ClearChart(chartData.VelocityChartData); // velocity chart
                        ClearChart(chartData.AccelerationChartData); // acceleration chart
                        ClearChart(chartData.JerkChartData); // jerk chart
                    });
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }



        #endregion clear charts


        /// <summary>
        /// For each chart, limits are recomputed before the zoom reset, so the zoom restarts from
        /// the new limits. A null chartData skips this part. Limit drawing then gets the same null,
        /// but it catches its own exceptions.
        /// </summary>
        public void RefreshChartsLayout(ChartsDataObject chartData, bool refreshLimits=true)
        {
            var setChartDataLimitsAction = ActionsRepository.Instance.GetIAction(typeof(SyreLio.Recorder.Action.RecorderToolAction.SetChartDataLimitsAction)) as
                   SyreLio.Controller.Action.IActionBaseExt<ChartData>;

            if (setChartDataLimitsAction != null && chartData != null)
            {
                setChartDataLimitsAction.Execute(chartData.PositionChartData);
                ResetZooms(chartData.PositionChartData);

                setChartDataLimitsAction.Execute(chartData.VelocityChartData);
                ResetZooms(chartData.VelocityChartData);

                setChartDataLimitsAction.Execute(chartData.AccelerationChartData);
                ResetZooms(chartData.AccelerationChartData);

                setChartDataLimitsAction.Execute(chartData.JerkChartData);
                ResetZooms(chartData.JerkChartData);
            }

            // Limit lines are drawn only when the caller asks for them, Settings exists and
            // ShowUpperLimits is set. SetChartDataLimits then recomputes each affected chart's
            // limits again, so the axes include the lines.
            if (refreshLimits && this.Settings != null && this.Settings.ShowUpperLimits)
            {
                DrawLimits(chartData);
            }
        }

        private void ResetZooms(ChartData chartData)
        {
            // Restarts limits and zoom using the chart's own RestartZoomList as the source.
            chartData.RestartLimitsAndZoom(chartData.ChartVolatile.RestartZoomList);
        }

        #region Remove and Add signals

        protected void RemoveSignalFromChart(ChartData chartData, string name)
        {
            // Only the first signal with a matching name is removed. If there is no match, the
            // null passes through and no list entry changes.
            SignalDisplayDataEx signalDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(x => x.Name == name);

            RemoveSignalFromChart(chartData, signalDisplayData);

            // The SignalData is detached only after the entry has left the list and any cursor
            // pointing at it has been cleared.
            if (signalDisplayData != null)
                signalDisplayData.SignalData = null;
        }

        protected void RemoveSignalFromChart(ChartData chartData, SignalDisplayDataEx signalDisplayData)
        {
            // Cursors that point at the signal being removed are cleared first. Clearing the right
            // cursor also resets RiderIndex and ConnectedRidersMainActor.
            RiderData oldRiderData = chartData.ChartVolatile.CursorRight as RiderData;
            RiderData oldRiderFirstData = chartData.ChartVolatile.CursorLeft as RiderData;
            if (oldRiderData != null && oldRiderData.SignalDisplayData == signalDisplayData)
            {
                chartData.ChartVolatile.CursorRight = null;
                chartData.ChartVolatile.RiderIndex = null;

                chartData.ChartVolatile.ConnectedRidersMainActor = false;
            }

            if (oldRiderFirstData != null && oldRiderFirstData.SignalDisplayData == signalDisplayData)
                chartData.ChartVolatile.CursorLeft = null;

            if (signalDisplayData != null)
                chartData.SignalDisplayDataList.Remove(signalDisplayData);
        }

        /// <summary>
        /// These overloads turn a palette index into a Color and then use the name-keyed
        /// add-or-replace logic below.
        /// </summary>
        protected void AddSignalToChart(ChartData chartData, string name, int colorIndex, List<double> xValues, List<double> values, LineStyleGallerex lineStyle)
        {
            Color color = GetColorByIndex(colorIndex);

            AddSignalToChart(chartData, name, color, xValues, values, lineStyle);
        }

        protected void AddSignalToChart(ChartData chartData, string name, int colorIndex, SignalData signalData, LineStyleGallerex lineStyle)
        {
            Color color = GetColorByIndex(colorIndex);

            AddSignalToChart(chartData, name, color, signalData, lineStyle);
        }

        /// <summary>
        /// Adds a signal or updates it in place by name. If either list is null, an existing signal
        /// of that name is removed instead. A new SignalData is built from the two lists on every
        /// call, so repeated calls replace the points rather than adding to them.
        /// </summary>
        private void AddSignalToChart(ChartData chartData, string name, Color color, List<double> xValues, List<double> values, LineStyleGallerex lineStyle)
        {
            SignalDisplayDataEx chartDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(x => x.Name == name);
            
            if (xValues == null || values == null)
            {
                if (chartDisplayData != null)
                    chartData.SignalDisplayDataList.Remove(chartDisplayData);
                return;
            }

            bool isAdding = false;
            if (chartDisplayData == null)
            {
                chartDisplayData = new SignalDisplayDataEx();
                chartDisplayData.Name = name;

                isAdding = true;
            }

            chartDisplayData.LineType = lineStyle;
            chartDisplayData.LineColor = color;
            SignalData signalData = new SignalData();
            signalData.DataCollection.SetData(xValues, values);
            chartDisplayData.SignalData = signalData;

            if (isAdding)
                chartData.SignalDisplayDataList.Add(chartDisplayData);
        }

        /// <summary>
        /// Same add-or-replace rule as the list overload, but the given SignalData object is
        /// assigned as is instead of being rebuilt.
        /// </summary>
        private void AddSignalToChart(ChartData chartData, string name, Color color, SignalData signalData, LineStyleGallerex lineStyle)
        {
            SignalDisplayDataEx chartDisplayData = chartData.SignalDisplayDataList.FirstOrDefault(x => x.Name == name);
            if (signalData == null)
            {
                if (chartDisplayData != null)
                    chartData.SignalDisplayDataList.Remove(chartDisplayData);
                return;
            }

            bool isAdding = false;
            if (chartDisplayData == null)
            {
                chartDisplayData = new SignalDisplayDataEx();
                chartDisplayData.Name = name;

                isAdding = true;
            }

            chartDisplayData.LineType = lineStyle;
            chartDisplayData.LineColor = color;
            chartDisplayData.SignalData = signalData;

            if (isAdding)
                chartData.SignalDisplayDataList.Add(chartDisplayData);
        }

        #endregion

        /// <summary>
        /// Sets how many columns the recorder lays its charts out in.
        /// </summary>
        public void SetChartsColumns(int num)
        {
            RecorderModel.ColumnsCount = num;
        }

        #region Limits

        /// <summary>
        /// When limits are shown, only the changed limit kind is redrawn. When they are hidden, all
        /// six limit lines are removed from recorder charts 1 to 3, whatever changedLim is.
        /// Settings must be non-null here.
        /// </summary>
        protected void RefreshLimitsCharts(EnumLimits changedLim)
        {

            if (Settings.ShowUpperLimits)
            {
                DrawLimits(changedLim);
            }
            else
            {
                // Checking DispData for null stops the removal path from throwing before any chart
                // is touched.
                if (_recorderModel.DispData == null)
                    return;
                if (_recorderModel.DispData.ChartDataList[1] != null)
                {
                    RemoveSignalFromChart(_recorderModel.DispData.ChartDataList[1], MaxVelLimit);
                    RemoveSignalFromChart(_recorderModel.DispData.ChartDataList[1], MinVelLimit);
                }

                if (_recorderModel.DispData.ChartDataList[2] != null)
                {
                    RemoveSignalFromChart(_recorderModel.DispData.ChartDataList[2], MaxAccLimit);
                    RemoveSignalFromChart(_recorderModel.DispData.ChartDataList[2], MinAccLimit);
                }

                if (_recorderModel.DispData.ChartDataList[3] != null)
                {
                    RemoveSignalFromChart(_recorderModel.DispData.ChartDataList[3], MaxJerkLimit);
                    RemoveSignalFromChart(_recorderModel.DispData.ChartDataList[3], MinJerkLimit);
                }
            }
        }

        /// <summary>
        /// Draws limit lines on the recorder model's own charts. The guard checks the velocity
        /// chart (key 1), but the x values come from the position chart's (key 0) first signal.
        /// BeforeDrawLimits is called here without its result deciding anything.
        /// </summary>
        private void DrawLimits(EnumLimits changedLim = EnumLimits.AllLimits)
        {
            try
            {
                if (_recorderModel.DispData.ChartDataList[1] == null || 
                    _recorderModel.DispData.ChartDataList[1].SignalDisplayDataList.Count == 0 ||
                    _recorderModel.DispData.ChartDataList[1].SignalDisplayDataList[0].SignalData == null ||
                    _recorderModel.DispData.ChartDataList[1].SignalDisplayDataList[0].SignalData.DataCollection.Count == 0)
                    return;
                BeforeDrawLimits();
                // Reads the full x range of the position chart's first signal, from index 0 to its
                // count.
                List<double> signalXValues = _recorderModel.DispData.ChartDataList[0].SignalDisplayDataList[0].SignalData.DataCollection.GetXRange(0, _recorderModel.DispData.ChartDataList[0].SignalDisplayDataList[0].SignalData.DataCollection.Count);
                // The default reduction keeps the first, second and last x values. For example,
                // [0, 10, 20, 30] becomes [0, 10, 30]. A signal with fewer than two points throws,
                // and the error is logged.
                List<double> xValues = GetReducedPositionValues(signalXValues);
                GeneralSettingsModel settings = Settings;

                // A setting of zero means no line for that limit. changedLim then limits drawing
                // to the kind that changed, unless it is AllLimits.
                if (settings.MaxVelocity != 0)
                {
                    if (changedLim == EnumLimits.AllLimits || changedLim == EnumLimits.VeloictyLimit)
                        SetChartDataLimits(_recorderModel.DispData.ChartDataList[1], settings.MaxVelocity, xValues, MaxVelLimit, MinVelLimit);
                }

                if (settings.MaxAcceleration != 0)
                {
                    if (changedLim == EnumLimits.AllLimits || changedLim == EnumLimits.AccLimit)
                        SetChartDataLimits(_recorderModel.DispData.ChartDataList[2], settings.MaxAcceleration, xValues, MaxAccLimit, MinAccLimit);
                }

                // Jerk lines also need IsSupportJerk, which a derived class can override to false.
                if (IsSupportJerk && settings.MaxJerk != 0)
                {
                    if (changedLim == EnumLimits.AllLimits || changedLim == EnumLimits.JerkLimit)
                        SetChartDataLimits(_recorderModel.DispData.ChartDataList[3], settings.MaxJerk, xValues, MaxJerkLimit, MinJerkLimit);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Draws on a ChartsDataObject. The x values for all three limit kinds come from the
        /// velocity chart's first signal. Drawing goes ahead only if BeforeDrawLimits returns true.
        /// </summary>
        private void DrawLimits(ChartsDataObject chartsData, EnumLimits changedLim = EnumLimits.AllLimits)
        {
            try
            {
                if (chartsData.VelocityChartData == null ||
                    chartsData.VelocityChartData.SignalDisplayDataList.Count == 0 ||
                    chartsData.VelocityChartData.SignalDisplayDataList[0].SignalData == null ||
                    chartsData.VelocityChartData.SignalDisplayDataList[0].SignalData.DataCollection.Count == 0)
                    return;

                if (BeforeDrawLimits())
                {
                    List<double> signalXValues = chartsData.VelocityChartData.SignalDisplayDataList[0].SignalData.DataCollection.GetXRange(0, chartsData.VelocityChartData.SignalDisplayDataList[0].SignalData.DataCollection.Count);
                    List<double> xValues = GetReducedPositionValues(signalXValues);

                    GeneralSettingsModel settings = Settings;

                    if (settings.MaxVelocity != 0)
                    {
                        if (changedLim == EnumLimits.AllLimits || changedLim == EnumLimits.VeloictyLimit)
                            SetChartDataLimits(chartsData.VelocityChartData, settings.MaxVelocity, xValues, MaxVelLimit, MinVelLimit);
                    }

                    if (settings.MaxAcceleration != 0)
                    {
                        if (changedLim == EnumLimits.AllLimits || changedLim == EnumLimits.AccLimit)
                            SetChartDataLimits(chartsData.AccelerationChartData, settings.MaxAcceleration, xValues, MaxAccLimit, MinAccLimit);
                    }

                    if (IsSupportJerk && settings.MaxJerk != 0)
                    {
                        if (changedLim == EnumLimits.AllLimits || changedLim == EnumLimits.JerkLimit)
                            SetChartDataLimits(chartsData.JerkChartData, settings.MaxJerk, xValues, MaxJerkLimit, MinJerkLimit);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
        /// <summary>
        /// Draws a pair of horizontal lines at plus and minus the limit, then recomputes the
        /// chart's limits so the lines fit. Lines with these names that already exist are replaced.
        /// </summary>
        private void SetChartDataLimits(ChartData chartData, double value, List<double> xValues, string maxLimitName, string minLimitName)
        {
            if (chartData != null && chartData.SignalDisplayDataList.Count > 0 && chartData.SignalDisplayDataList[0].SignalData.DataCollection.Count >= 0)
            {
                // Update the limits upper and lower limits
                SyreLio.Controller.Action.IActionBaseExt<ChartData> setChartDataLimitsAction =
                    ActionsRepository.Instance.GetIAction(typeof(SyreLio.Recorder.Action.RecorderToolAction.SetChartDataLimitsAction)) as
                    SyreLio.Controller.Action.IActionBaseExt<ChartData>;
                // Because of Math.Abs, the sign of the setting does not matter. A MaxVelocity of
                // -500 draws lines at 500 and -500.
                value = Math.Abs(value);
                // Each line has three points, one per reduced x value, so this depends on
                // GetReducedPositionValues returning exactly three values.
                List<double> upperLimitDataList = new List<double> { value, value, value };
                List<double> lowerLimitDataList = new List<double> { value * -1, value * -1, value * -1 };

                AddSignalToChart(chartData, maxLimitName, Color.Maroon, xValues, upperLimitDataList, LineStyleGallerex.DashDot);
                AddSignalToChart(chartData, minLimitName, Color.Maroon, xValues, lowerLimitDataList, LineStyleGallerex.DashDot);

                if (setChartDataLimitsAction != null)
                    setChartDataLimitsAction.Execute(chartData);
            }
        }
        /// <summary>
        /// Override this to veto limit drawing. Only the ChartsDataObject overload of DrawLimits
        /// acts on a false result.
        /// </summary>
        protected virtual bool BeforeDrawLimits()
        {
            return true;
        }
        #endregion Limits

        /// <summary>
        /// By default this returns the chart's own x list. Derived classes can override it to
        /// supply other x values.
        /// </summary>
        protected virtual List<double> GetChartPointsXValues(ChartPoints chart)
        {

            return chart.SignalData.DataCollection.GetXList();
        }

        /// <summary>
        /// Override this to choose other x values for the limit lines. SetChartDataLimits pairs
        /// them with three y values, so an override should return three values.
        /// </summary>
        protected virtual List<double> GetReducedPositionValues(List<double> signalXValues)
        {
            return new List<double> { signalXValues.First(), signalXValues[1], signalXValues.Last() };
        }

        #endregion Charts common functionallity

        #endregion Charts methods

        #endregion Methods

    }
}
