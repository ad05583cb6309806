/*
 * Keeps an array of chart layout view models in step with the chart data of a RecorderToolModel,
 * and reacts to changes in that model, its charts and its selected target. Assigning ToolModel is
 * the entry point: it fills the layouts with the model's chart data, hooks the model's events,
 * creates an NG and a Gmas recorder BL, and subscribes to the selected target. InitRecorder, which
 * runs on the dispatcher thread, later chooses one of the two BLs by target type and stores it in
 * RecorderBL. Property-change handlers on each chart's persistent and volatile parts keep three
 * things current: the duplicate X-axis name flags, the unzoom-all state and the active chart
 * index. They also borrow or return a statistics calculation thread, depending on whether any
 * visible chart shows a cursor. Progress callbacks from the BLs and communication events from the
 * messenger update progress fields on the tool model, or restart or stop recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;

using System.ComponentModel;
using Microsoft.Practices.Prism.Events;

using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Model;

using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Settings.Model;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Communication.Base;
using System.Windows;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Recorder.Action.RecorderToolAction;

using DraleLix.Common.EASComponents.Recording;
using SyreLio.Recorder.Action.RecordingAction;

using SyreLio.Recorder.ViewModel.Properties;
using SyreLio.Recorder.Action;

using RecordingActions = SyreLio.Recorder.Action.RecordingAction;

namespace SyreLio.Recorder.ViewModel
{
    public class RecorderViewModel : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Keyed by chart index, as set in SetChartData. The persistent entry lets
        /// ChartData_PropertyChanged detach its handler from the old ChartPersistentData object
        /// when a chart's ChartPersistent is replaced.
        /// </summary>
        private Dictionary<int, ChartPersistentData> _chartPersistentForChartIndex = new Dictionary<int, ChartPersistentData>();
        private Dictionary<int, ChartVolatileData> _chartVolatileForChartIndex = new Dictionary<int, ChartVolatileData>();

        private SyreLio.Recorder.Model.RiderData _mainRider1, _mainRider2;
        /// <summary>
        /// Main chart whose RestartZoomList is watched. When MainChartData changes, the collection
        /// handler is moved from the old main chart to the new one.
        /// </summary>
        private SyreLio.Recorder.Model.ChartData _mainChart;
        /// <summary>
        /// Borrowed from RecorderThreadsFactory only while a visible chart has a left or right
        /// cursor. It is null whenever no thread is held.
        /// </summary>
        private ValuesAndStatisticCalculationThread _valuesAndStatisticCalculationThread;
        /// <summary>
        /// Sized by GeneralSettings.MaxChartNumber, with one layout per chart index. The array is
        /// built once in the constructor and is reused by every ToolModel assigned later.
        /// </summary>
        private ChartLayoutViewModel[] _chartLayoutList;
        private string _saveScopePath;
        private bool _printScreen;
        private RecorderToolModel _toolModel;
        private bool _showCloseButton;
        private bool _isAdditionalViewer;
        /// <summary>
        /// Both BLs are recreated on each ToolModel assignment. RecorderBL refers to one of them
        /// only after InitRecorder has matched the target type.
        /// </summary>
        private GmasRecorderBL _gmasRecorderBL;
        private NGRecorderBL _ngRecorderBL;
        #endregion
        #region ctor

        /// <summary>
        /// InitChartsList must run before ActiveChartIndex and ShowCloseButton, because both walk
        /// the layout array.
        /// </summary>
        public RecorderViewModel()
        {
            FitOfRange = true;
            DeltaMin = 0.2;
            DeltaMax = 0.2;
            AxisScaleJoint = true;
            InitChartsList();
            // _toolModel is still null here, so this setter does nothing. The active index really
            // lives on the tool model once one is assigned.
            ActiveChartIndex = 0;
            ShowCloseButton = true;

            // With ThreadOption.UIThread, SelectedTarget_CommunicationEvent runs on the UI thread
            // and can touch the model directly.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(SelectedTarget_CommunicationEvent, ThreadOption.UIThread);
        }

        #endregion // ctor

        #region Properties

        /// <summary>
        /// Returns the array itself, so callers share the same layout instances that this class
        /// updates.
        /// </summary>
        public ChartLayoutViewModel[] ChartLayoutList
        {
            get { return _chartLayoutList; }
        }

        /// <summary>
        /// Notifies only when the path actually changes. _toolModel_SaveJpegEvent sets it just
        /// before pulsing PrintScreen.
        /// </summary>
        public string SaveScopePath
        {
            get { return _saveScopePath; }
            set
            {
                if (_saveScopePath != value)
                {
                    _saveScopePath = value;
                    OnPropertyChanged("SaveScopePath");
                }
            }
        }

        /// <summary>
        /// _toolModel_SaveJpegEvent sets this to true and straight back to false. Because of the
        /// equality check, each pulse raises exactly two notifications: first true, then false.
        /// </summary>
        public bool PrintScreen
        {
            get { return _printScreen; }
            set
            {
                if (_printScreen != value)
                {
                    _printScreen = value;
                    OnPropertyChanged("PrintScreen");
                }
            }
        }

        /// <summary>
        /// Assigning the same instance again does nothing, because of the ReferenceEquals check.
        /// For a new instance, the old model's handlers are removed first so they no longer fire.
        /// </summary>
        public RecorderToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (!ReferenceEquals(_toolModel, value))
                {
                    if (_toolModel != null)
                    {
                        UnregisterToToolModelEvents();
                    }
                    _toolModel = value;
                    if (_toolModel != null)
                    {
                        // Charts are filled before the model's events are hooked. CreateBLs runs
                        // after _toolModel is set, because it hands the model to both BLs.
                        InitializeCharts();
                        RegisterToToolModelEvents();
                        CreateBLs();
                        if (_toolModel.SelectedTarget != null)
                        {
                            SubscribeTargetEvents(_toolModel.SelectedTarget);
                            // When the target reports that it is not in recording mode,
                            // IsInRecording is cleared so it cannot stay true from an earlier
                            // state.
                            if (!_toolModel.SelectedTarget.IsInRecordingMode)
                            {
                                _toolModel.IsInRecording = false;
                            }
                        }
                    }
                    OnPropertyChanged("ToolModel");
                }
            }
        }

        /// <summary>
        /// The index is stored on the tool model as ActiveNumChart. Reads return 0 while no model
        /// is assigned.
        /// </summary>
        public int ActiveChartIndex
        {
            get
            {
                if (_toolModel == null)
                {
                    return 0;
                }
                return _toolModel.ActiveNumChart;
            }
            set
            {
                if (_toolModel != null)
                {
                    // Clears the flag on the previously active layout before setting it on the new
                    // one, so the IsActiveChart flag moves rather than multiplies. The value must
                    // be a valid index into ChartLayoutList.
                    _chartLayoutList[_toolModel.ActiveNumChart].IsActiveChart = false;
                    _toolModel.ActiveNumChart = value;
                    _chartLayoutList[_toolModel.ActiveNumChart].IsActiveChart = true;
                }
            }
        }

        /// <summary>
        /// FitOfRange, DeltaMin, DeltaMax and AxisScaleJoint are plain auto-properties with no
        /// change notification. The Save* methods push the first three to the layouts.
        /// </summary>
        public bool FitOfRange { get; set; }

        public double DeltaMin { get; set; }

        public double DeltaMax { get; set; }

        public bool AxisScaleJoint { get; set; }

        /// <summary>
        /// Applies the value to every non-null layout, even when it has not changed, and raises no
        /// PropertyChanged of its own.
        /// </summary>
        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set
            {
                _showCloseButton = value;
                if (ChartLayoutList != null)
                {
                    foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
                    {
                        if (chartLayout != null)
                        {
                            chartLayout.ShowCloseButton = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Propagates the flag to each layout. The flag also stops this instance from managing the
        /// statistics thread, saving JPEGs or tracking the main chart's zoom list.
        /// </summary>
        public bool IsAdditionalViewer
        {
            get { return _isAdditionalViewer; }
            set
            {
                if (_isAdditionalViewer != value)
                {
                    _isAdditionalViewer = value;
                    foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
                    {
                        chartLayout.IsAdditionalViewer = value;
                    }
                    OnPropertyChanged("IsAdditionalViewer");
                }
            }
        }

        /// <summary>
        /// Set by InitRecorder to the NG or Gmas BL according to target type. It stays null until a
        /// target of one of the listed types has been seen.
        /// </summary>
        public IRecorderBL RecorderBL { get; set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Requires _toolModel to be set. The handlers on the previous ChartData are removed first,
        /// so a chart object that is assigned again never notifies twice.
        /// </summary>
        public void SetChartData(int chartIndex, ChartData chartData, bool unzoomAllEnabled)
        {
            UnRegisterChartData(ChartLayoutList[chartIndex].ChartData);

            // The chained assignment writes the same ChartData into both the layout and the tool
            // model's ChartDataList at the same index.
            ChartLayoutList[chartIndex].ChartData = _toolModel.DispData.ChartDataList[chartIndex] = chartData;
            _chartPersistentForChartIndex[chartIndex] = chartData.ChartPersistent;
            _chartVolatileForChartIndex[chartIndex] = chartData.ChartVolatile;
            chartData.PropertyChanged += ChartData_PropertyChanged;
            chartData.ChartVolatile.PropertyChanged += ChartVolatileData_PropertyChanged;
            chartData.ChartPersistent.PropertyChanged += ChartPersistent_PropertyChanged;

            // Once the new data is in place, the layout re-checks its signals and the X-axis
            // duplicate check runs over all charts, because one added chart can change the flag of
            // another.
            chartData.ChartVolatile.UnzoomAllEnabled = unzoomAllEnabled;
            ChartLayoutList[chartIndex].CheckSignalsPersistent();
            CheckXAxisName();
        }

        /// <summary>
        /// Updates only the charts in the current grid. Rows and columns come from ToolModel, or
        /// from the general settings defaults when there is no model or a count is 0 or less.
        /// </summary>
        public void SaveFitOfRange(bool fitOfRange)
        {
            FitOfRange = fitOfRange;

            GeneralSettings generalSettings = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            int rows = ToolModel == null ? generalSettings.RecorderDefaultChartRows : ToolModel.RowCount > 0 ? ToolModel.RowCount : generalSettings.RecorderDefaultChartRows;
            int columns = ToolModel == null ? generalSettings.RecorderDefaultChartColumns : ToolModel.ColumnsCount > 0 ? ToolModel.ColumnsCount : generalSettings.RecorderDefaultChartColumns;
            // For example, RowCount 2, ColumnsCount 0 and a default of 3 columns give 6 charts, so
            // layouts 0 to 5 are updated and the rest keep their old value. rows times columns
            // must not exceed the array length.
            int chartsCount = rows * columns;

            for (int i = 0; i < chartsCount; i++)
            {
                ChartLayoutList[i].FitOfRange = fitOfRange;
            }
        }

        /// <summary>
        /// Same grid-limited pattern as SaveFitOfRange, applied to DeltaMin.
        /// </summary>
        public void SaveDeltaMin(double deltaMin)
        {
            DeltaMin = deltaMin;

            GeneralSettings generalSettings = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            int rows = ToolModel == null ? generalSettings.RecorderDefaultChartRows : ToolModel.RowCount > 0 ? ToolModel.RowCount : generalSettings.RecorderDefaultChartRows;
            int columns = ToolModel == null ? generalSettings.RecorderDefaultChartColumns : ToolModel.ColumnsCount > 0 ? ToolModel.ColumnsCount : generalSettings.RecorderDefaultChartColumns;
            int chartsCount = rows * columns;

            for (int i = 0; i < chartsCount; i++)
            {
                ChartLayoutList[i].DeltaMin = deltaMin;
            }
        }

        /// <summary>
        /// Same grid-limited pattern as SaveFitOfRange, applied to DeltaMax.
        /// </summary>
        public void SaveDeltaMax(double deltaMax)
        {
            DeltaMax = deltaMax;

            GeneralSettings generalSettings = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            int rows = ToolModel == null ? generalSettings.RecorderDefaultChartRows : ToolModel.RowCount > 0 ? ToolModel.RowCount : generalSettings.RecorderDefaultChartRows;
            int columns = ToolModel == null ? generalSettings.RecorderDefaultChartColumns : ToolModel.ColumnsCount > 0 ? ToolModel.ColumnsCount : generalSettings.RecorderDefaultChartColumns;
            int chartsCount = rows * columns;

            for (int i = 0; i < chartsCount; i++)
            {
                ChartLayoutList[i].DeltaMax = deltaMax;
            }
        }

        /// <summary>
        /// Requires ToolModel to be non-null. Detaches the handlers this instance placed on the
        /// target, the tool model, every chart's data and each layout's ChartActivated event.
        /// </summary>
        public void ClearViewer()
        {
            if (ToolModel.SelectedTarget != null)
            {
                UnSubscribeTargetEvents(ToolModel.SelectedTarget);
            }
            UnregisterToToolModelEvents();
            foreach (ChartLayoutViewModel item in ChartLayoutList)
            {
                item.ClearViewer();
                UnRegisterChartData(item.ChartData);
                item.ChartActivated -= new EventHandler<ChartNumberEventArgs>(RecorderViewExt_ChartActivated);
            }
        }

        /// <summary>
        /// Only forwards to IsAdditionalViewer, which also updates every layout.
        /// </summary>
        public void SetIsInViewer(bool isInViewer)
        {
            IsAdditionalViewer = isInViewer;
        }
        #endregion // Methods

        #region Private Methods

        /// <summary>
        /// Each layout learns its index and reports activation and closing back to this instance
        /// through the two handlers attached below.
        /// </summary>
        private void InitChartsList()
        {
            GeneralSettings generalSettings = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            if (generalSettings != null)
            {
                _chartLayoutList = new ChartLayoutViewModel[generalSettings.MaxChartNumber];
            }
            for (int i = 0; i < generalSettings.MaxChartNumber; i++)
            {
                ChartLayoutList[i] = new ChartLayoutViewModel();
                ChartLayoutList[i].ChartIndex = i;
                // These handlers make a click on a layout move ActiveChartIndex, and make closing
                // a layout reset that chart's data.
                ChartLayoutList[i].ChartActivated += new EventHandler<ChartNumberEventArgs>(RecorderViewExt_ChartActivated);
                ChartLayoutList[i].OnClosed += new EventHandler(chartLayout_OnClosed);
            }
        }

        /// <summary>
        /// A null ChartData, as in a layout that was never filled, is skipped. Removing through a
        /// new delegate works because delegates compare equal by target and method.
        /// </summary>
        private void UnRegisterChartData(ChartData chartData)
        {
            if (chartData != null)
            {
                chartData.PropertyChanged -= new PropertyChangedEventHandler(ChartData_PropertyChanged);
                chartData.ChartVolatile.PropertyChanged -= new PropertyChangedEventHandler(ChartVolatileData_PropertyChanged);
                chartData.ChartPersistent.PropertyChanged -= new PropertyChangedEventHandler(ChartPersistent_PropertyChanged);
            }
        }

        /// <summary>
        /// Both BLs report accepted data to RecorderCompleted and receive the NewScopeAction from
        /// ActionsRepository as their data copy action. Progress goes to separate handlers because
        /// the two BLs use different step enums.
        /// </summary>
        private void CreateBLs()
        {
            _ngRecorderBL = new NGRecorderBL();
            _ngRecorderBL.UpdateEvent += new NGRecorderBL.UpdateRecordingStatus(this.ProgressUpdate);
            _ngRecorderBL.RecordedDataAccepted += new RecordedDataAcceptedDelegate(RecorderCompleted);
            _ngRecorderBL.ToolModel = _toolModel;
            _ngRecorderBL.DataCopyAction = ActionsRepository.Instance.GetIAction(typeof(NewScopeAction)) as IActionBaseExt<RecorderToolModel>;

            _gmasRecorderBL = new GmasRecorderBL();
            _gmasRecorderBL.UpdateEvent += new GmasRecorderBL.UpdateRecordingStatus(this.ProgressUpdateGmas);
            _gmasRecorderBL.RecordedDataAccepted += new RecordedDataAcceptedDelegate(RecorderCompleted);
            _gmasRecorderBL.ToolModel = _toolModel;
            _gmasRecorderBL.DataCopyAction = ActionsRepository.Instance.GetIAction(typeof(NewScopeAction)) as IActionBaseExt<RecorderToolModel>;
        }

        /// <summary>
        /// Does anything only in Ngp mode. It unsubscribes first, so calls from the ToolModel
        /// setter, ActiveChanged, VisibleChanged and target changes never attach the same handler
        /// twice.
        /// </summary>
        private void SubscribeTargetEvents(TargetModel target)
        {
            if (this.ToolModel.RecorderToolMode == RecorderToolMode.Ngp)
            {
                this.UnSubscribeTargetEvents(target);
                target.PropertyChanged += this.SelectedTarget_PropertyChanged;
                // Only a MaestroTargetModel exposes AxesChangedEvent, which leads to
                // InitRecorderTargetAndSignals.
                if (target is MaestroTargetModel)
                {
                    (target as MaestroTargetModel).AxesChangedEvent += this.GMASTargetModel_AxesChangedEvent;
                }
            }
        }

        /// <summary>
        /// Mirrors SubscribeTargetEvents, including the Ngp-mode guard. Removing a handler that was
        /// never attached leaves the event unchanged.
        /// </summary>
        private void UnSubscribeTargetEvents(TargetModel target)
        {
            if (this.ToolModel.RecorderToolMode == RecorderToolMode.Ngp)
            {
                target.PropertyChanged -= this.SelectedTarget_PropertyChanged;
                if (target is MaestroTargetModel)
                {
                    (target as MaestroTargetModel).AxesChangedEvent -= this.GMASTargetModel_AxesChangedEvent;
                }
            }
        }

        /// <summary>
        /// Does anything only in Ngp mode. When called off the UI thread, it queues itself on the
        /// dispatcher and returns at once, so the caller continues before the recorder is set up.
        /// </summary>
        private void InitRecorder(bool loadRecordingSetup)
        {
            if (this.ToolModel.RecorderToolMode == RecorderToolMode.Ngp)
            {
                if (!DispatchService.CheckAccess())
                {
                    DispatchService.BeginInvoke(() => this.InitRecorder(loadRecordingSetup));
                    return;
                }

                // Records the gap index and duration before the init action runs, so that the end
                // of the method can tell whether init replaced the setup.
                int recorderGapIndex = 0;
                double recordingDuration = 0.0;
                if (_toolModel.CurrentRecordingSetup != null)
                {
                    recorderGapIndex = _toolModel.CurrentRecordingSetup.RecorderGapIndex;
                    recordingDuration = _toolModel.CurrentRecordingSetup.RecordingDuration;
                }

                // AllowSaveRecordingSetups holds loadRecordingSetup only while
                // InitRecorderToolAction runs, and its previous value is restored afterwards.
                bool prev = _toolModel.AllowSaveRecordingSetups;
                _toolModel.AllowSaveRecordingSetups = loadRecordingSetup;
                IActionBaseExt<RecorderToolModel> initRecorderToolAction = ActionsRepository.Instance.GetIAction(typeof(InitRecorderToolAction)) as IActionBaseExt<RecorderToolModel>;
                if (initRecorderToolAction != null)
                {
                    initRecorderToolAction.Execute(this.ToolModel);
                }
                _toolModel.AllowSaveRecordingSetups = prev;

                // A setup is loaded only when saving is allowed after the restore and the caller
                // asked for loading.
                if (_toolModel.AllowSaveRecordingSetups)
                {
                    if (loadRecordingSetup)
                    {
                        IActionBaseExt<RecorderToolModel> loadRecordingSetupAction = ActionsRepository.Instance.GetIAction(typeof(LoadRecordingSetupForCurrentTarget)) as IActionBaseExt<RecorderToolModel>;
                        if (loadRecordingSetupAction != null)
                        {
                            loadRecordingSetupAction.Execute(this.ToolModel);
                        }
                    }
                }

                if (ToolModel.SelectedTarget != null)
                {
                    // Target types that are not listed leave RecorderBL as it was. Whatever
                    // RecorderBL holds is then copied to the tool model.
                    switch (ToolModel.SelectedTarget.TargetType)
                    {
                        case TargetType.DriveSimpleIQ:
                        case TargetType.DriveNG:
                        case TargetType.DrivePlatinum:
                        case TargetType.DriveNGGMASHost:
                        case TargetType.DriveSimpleIQGMASHost:
                            RecorderBL = _ngRecorderBL;
                            break;

                        case TargetType.GMAS:
                        case TargetType.GMASCAN:
                        case TargetType.PMAS:
                        case TargetType.PMASCAN:
                            RecorderBL = _gmasRecorderBL;
                            break;
                    }

                    _toolModel.RecorderBL = RecorderBL;
                }

                //We did not load other setup thus we just turn off loading the recording duration
                //from recording setup to ability user to change duration and continue recording
                if ((loadRecordingSetup == false) && (_toolModel.CurrentRecordingSetup != null) && (recorderGapIndex == _toolModel.CurrentRecordingSetup.RecorderGapIndex))
                {
                    // For example, gap index 3 before and after init writes the earlier duration,
                    // such as 2.5, back into the setup. If init changed the gap index to 4, the
                    // duration from the new setup is kept.
                    _toolModel.CurrentRecordingSetup.RecordingDuration = recordingDuration;
                }
            }
        }

        /// <summary>
        /// Saves the setup stored for this target, not CurrentRecordingSetup. This is why callers
        /// pass the old target before the selection or visibility changes. Nothing happens for a
        /// null target, an unknown target, or when saving is not allowed.
        /// </summary>
        private void SaveCurrentRecordingSetup(TargetModel targetModel)
        {
            if (targetModel != null && _toolModel.RecordingSetups.ContainsKey(targetModel) && _toolModel.AllowSaveRecordingSetups)
            {
                IActionBaseExt<RecordingSetup> saveRecordingSetupAction = ActionsRepository.Instance.GetIAction(typeof(SaveRecordingSetupForCurrentTarget)) as IActionBaseExt<RecordingSetup>;
                if (saveRecordingSetupAction != null)
                {
                    saveRecordingSetupAction.Execute(_toolModel.RecordingSetups[targetModel]);
                }
            }
        }

        /// <summary>
        /// Hooks the tool model's events. UnregisterToToolModelEvents removes them before the model
        /// is replaced and from ClearViewer.
        /// </summary>
        private void RegisterToToolModelEvents()
        {
            _toolModel.ActiveChanged += new EventHandler(ToolModelActiveChanged);
            _toolModel.VisibleChanged += new EventHandler(ToolModelVisibleChanged);
            _toolModel.SelectedTargetChanged += new TargetSelectionChangeHandler(ToolModelSelectedTargetChanged);
            _toolModel.ChartEvent += new RecorderToolModel.ChartEventHandler(ToolModelChartEvent);
            _toolModel.PropertyChanged += new PropertyChangedEventHandler(_toolModel_PropertyChanged);
            _toolModel.SaveJpegEvent += new RecorderToolModel.SaveFileEventHandler(_toolModel_SaveJpegEvent);
            _toolModel.AutoStopSingleEvent += new EventHandler(_toolModel_AutoStopSingleEvent);
            _toolModel.PositionChanged += new EventHandler<PositionChangedEventArgs>(_toolModel_PositionChanged);
        }

        private void UnregisterToToolModelEvents()
        {
            _toolModel.ActiveChanged -= new EventHandler(ToolModelActiveChanged);
            _toolModel.VisibleChanged -= new EventHandler(ToolModelVisibleChanged);
            _toolModel.SelectedTargetChanged -= new TargetSelectionChangeHandler(ToolModelSelectedTargetChanged);
            _toolModel.ChartEvent -= new RecorderToolModel.ChartEventHandler(ToolModelChartEvent);
            _toolModel.PropertyChanged -= new PropertyChangedEventHandler(_toolModel_PropertyChanged);
            _toolModel.SaveJpegEvent -= new RecorderToolModel.SaveFileEventHandler(_toolModel_SaveJpegEvent);
            _toolModel.AutoStopSingleEvent -= new EventHandler(_toolModel_AutoStopSingleEvent);
        }

        /// <summary>
        /// A cursor counts only while the tool is visible and the chart itself is visible. If one
        /// is found, a thread is borrowed if none is held, then started if it is not running, or
        /// resumed otherwise. With no cursor, a held thread is paused and handed back to the
        /// factory.
        /// </summary>
        private void AdjustValuesAndStatisticsCalculationThreadsState()
        {
            bool cursorPresent = false;

            // When the tool is hidden, cursorPresent stays false, which releases the thread even
            // if charts still have cursors.
            if (_toolModel.Visible)
            {
                foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
                {
                    if (chartLayout.ChartData != null && chartLayout.ChartData.ChartVolatile.Visible)
                    {
                        if (chartLayout.ChartData.ChartVolatile.CursorLeft != null || chartLayout.ChartData.ChartVolatile.CursorRight != null)
                        {
                            cursorPresent = true;
                            break;
                        }
                    }
                }
            }

            if (cursorPresent)
            {
                if (_valuesAndStatisticCalculationThread == null)
                {
                    _valuesAndStatisticCalculationThread = RecorderThreadsFactory.Instance.BorrowValuesAndStatisticCalculationThread(this);
                }
                if (!_valuesAndStatisticCalculationThread.IsRunning)
                {
                    _valuesAndStatisticCalculationThread.Start();
                }
                else
                {
                    _valuesAndStatisticCalculationThread.Resume();
                }
            }
            else if (_valuesAndStatisticCalculationThread != null)
            {
                // Pausing before returning the thread to the factory stops calculations for this
                // instance before another borrower can get it.
                _valuesAndStatisticCalculationThread.Pause();
                RecorderThreadsFactory.Instance.ReturnValuesAndStatisticCalculationThread(_valuesAndStatisticCalculationThread);
                _valuesAndStatisticCalculationThread = null;
            }
        }

        private void SaveConfig()
        {
        }

        private void LoadConfig()
        {
        }

        /// <summary>
        /// The unzoom state is computed first, so each SetChartData call below gets the current
        /// value.
        /// </summary>
        private void InitializeCharts()
        {
            CheckUnzoomAllEnabled();

            // The keys are copied with ToList, so the writes back into ChartDataList inside
            // SetChartData do not disturb the enumeration.
            foreach (int chartIndex in _toolModel.DispData.ChartDataList.Keys.ToList<int>())
            {
                ChartLayoutList[chartIndex].IsInRecordingModeAuto = this.ToolModel.IsInRecordingModeAuto;
                SetChartData(chartIndex, _toolModel.DispData.ChartDataList[chartIndex], ToolModel.UnzoomAllEnabled);
            }

            // Expects every layout to hold ChartData by this point. An expanded chart hides all
            // the others.
            foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
            {
                if (chartLayout.ChartData.ChartVolatile.Expanded)
                {
                    ExpandChart(chartLayout);
                }
            }
        }

        /// <summary>
        /// Marks every other layout as temporarily hidden. Each layout's Visible setting is left
        /// untouched.
        /// </summary>
        private void ExpandChart(ChartLayoutViewModel chart)
        {
            foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
            {
                if (!chartLayout.Equals(chart))
                {
                    chartLayout.TempHide = true;
                }
            }
        }

        /// <summary>
        /// Clears TempHide on every layout, undoing ExpandChart.
        /// </summary>
        private void RestoreCollapsedCharts()
        {
            foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
            {
                chartLayout.TempHide = false;
            }
        }

        /// <summary>
        /// Two passes. The first counts visible charts per non-empty X-axis name, and the second
        /// sets ExistSameXAxisName when a count is above one.
        /// </summary>
        private void CheckXAxisName()
        {
            // For example, visible charts A and B named "Time" and C named "Pos" give Time 2 and
            // Pos 1, so A and B are flagged and C is not. Hidden charts and empty names are
            // neither counted nor updated.
            Dictionary<string, int> seenXAxisNames = new Dictionary<string, int>();
            foreach (ChartData chartData in _toolModel.DispData.ChartDataList.Values)
            {
                if (chartData.ChartVolatile.Visible
                    && !string.IsNullOrEmpty(chartData.ChartPersistent.XAxisName))
                {
                    if (!seenXAxisNames.ContainsKey(chartData.ChartPersistent.XAxisName))
                    {
                        seenXAxisNames.Add(chartData.ChartPersistent.XAxisName, 1);
                    }
                    else
                    {
                        seenXAxisNames[chartData.ChartPersistent.XAxisName]++;
                    }
                }
            }

            foreach (ChartData chartData in _toolModel.DispData.ChartDataList.Values)
            {
                if (!string.IsNullOrEmpty(chartData.ChartPersistent.XAxisName) && chartData.ChartVolatile.Visible)
                {
                    // Background refreshes (the path editor's other tabs) may change a chart's
                    // X-axis name or visibility between the two loops; a name not counted is unique.
                    int seen;
                    seenXAxisNames.TryGetValue(chartData.ChartPersistent.XAxisName, out seen);
                    // TryGetValue leaves seen at 0 for a name missing from the dictionary, so such
                    // a chart gets false.
                    chartData.ChartVolatile.ExistSameXAxisName = seen > 1;
                }
            }
        }

        /// <summary>
        /// Unzoom-all is enabled as soon as any one chart can zoom out.
        /// </summary>
        private void CheckUnzoomAllEnabled()
        {
            bool unzoomAllEnabled = false;
            foreach (ChartData chartData in ToolModel.DispData.ChartDataList.Values)
            {
                if (chartData.ChartVolatile.ZoomOutEnabled)
                {
                    unzoomAllEnabled = true;
                    break;
                }
            }
            // The tool model's UnzoomAllEnabled change is handled in _toolModel_PropertyChanged,
            // which copies the value to every chart.
            ToolModel.UnzoomAllEnabled = unzoomAllEnabled;
        }

        /// <summary>
        /// Reports whether this signal, or its analysis result signal, is an input in CollectionOne
        /// or CollectionTwo of some analysis. That analysis may be shown on a different chart or
        /// held in UnShownSignalsList. chartLayout_OnClosed uses the answer to decide whether to
        /// keep an analysis or remove it.
        /// </summary>
        private bool SignalInUseAsUnShown(SignalDisplayDataEx signalDisplayData, int chartIndex)
        {
            // Charts with the same index as chartIndex are skipped, so the chart being closed
            // never keeps its own analysis alive.
            if (ToolModel.DispData.ChartDataList.Values.Any(x => x.Index != chartIndex &&
                                                            x.SignalDisplayDataList.Any(s => s.AnalysisModel != null &&
                                                                (s.AnalysisModel.CollectionOne.Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal)) ||
                                                                 s.AnalysisModel.CollectionTwo.Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal))))))
            {
                return true;
            }

            if (ToolModel.DispData.UnShownSignalsList.Any(s => s.AnalysisModel != null &&
                                                                (s.AnalysisModel.CollectionOne.Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal)) ||
                                                                 s.AnalysisModel.CollectionTwo.Any(si => si == signalDisplayData.SignalData || (signalDisplayData.AnalysisModel != null && si == signalDisplayData.AnalysisModel.ResultSignal)))))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An additional viewer never borrows or returns the statistics thread, so only the primary
        /// view manages it.
        /// </summary>
        private void AdjustThreadsState()
        {
            if (!IsAdditionalViewer)
            {
                AdjustValuesAndStatisticsCalculationThreadsState();
            }
        }

        /// <summary>
        /// Requires SelectedTarget to be non-null.
        /// </summary>
        private void UpdateIsInRecordingMode()
        {
            // When the target is recording but the BL is idle, progress is shown as complete with
            // an empty status label.
            if (ToolModel.SelectedTarget.IsInRecordingMode)
            {
                if ((RecorderBL != null) && (!RecorderBL.IsActive))
                {
                    _toolModel.CurrentDegre = 100;
                    _toolModel.StatusLabelName = string.Empty;
                }
            }
            else
            {
                ToolModel.IsInRecording = false;
            }

            // Copies the auto-recording mode to every layout, whatever branch was taken above.
            foreach (ChartLayoutViewModel chartLayoutVM in ChartLayoutList)
            {
                chartLayoutVM.IsInRecordingModeAuto = this.ToolModel.IsInRecordingModeAuto;
            }
        }

        /// <summary>
        /// Does nothing without a BL. Otherwise it runs StartRecordingAction with the trigger type
        /// set to immediate, and puts the original type back even if the action throws.
        /// </summary>
        void RecorderViewStartRecordImmediateEvent(object sender, EventArgs e)
        {
            if (this.RecorderBL != null)
            {
                // Cheat the action.dll in manual mode
                TriggerSetupType tempSetupType = _toolModel.CurrentRecordingSetup.TriggerSetup.Type;
                try
                {
                    // Requires CurrentRecordingSetup and its TriggerSetup to be non-null. The
                    // action must resolve to IActionBaseExt<IRecorderBL>, or Execute is called on
                    // null.
                    _toolModel.CurrentRecordingSetup.TriggerSetup.Type = TriggerSetupType.tstImmediateRecording;
                    IActionBaseExt<IRecorderBL> action = ActionsRepository.Instance.GetIAction(typeof(RecordingActions.StartRecordingAction)) as IActionBaseExt<IRecorderBL>;
                    action.Execute(this.RecorderBL);
                }
                finally
                {
                    // Restore if EXCEPTION (dirty, but works).
                    _toolModel.CurrentRecordingSetup.TriggerSetup.Type = tempSetupType;
                }
            }
        }

        /// <summary>
        /// Stops the current BL when one has been chosen, and does nothing otherwise.
        /// </summary>
        void RecorderViewStopRecordEvent(object sender, EventArgs e)
        {
            if (this.RecorderBL != null)
            {
                this.RecorderBL.StopRecording();
            }
        }

        /// <summary>
        /// Both BLs call this when recorded data is accepted. It re-runs the duplicate X-axis name
        /// check across all charts.
        /// </summary>
        void RecorderCompleted()
        {
            CheckXAxisName();
        }

        /// <summary>
        /// Progress callback from the NG BL.
        /// </summary>
        private void ProgressUpdate(RecordStep rc, int total, int current)
        {
            _toolModel.IsPercentDegre = true;

            // Start and finish only set a status text, looked up as "<step>_Text" in the
            // resources, and hide the progress bar.
            if (rc == RecordStep.RecordStart || rc == RecordStep.RecordingFinished)
            {
                _toolModel.StatusLabelName = Resources.ResourceManager.GetString(rc + "_Text");
                _toolModel.ShowProgressBar = false;
            }
            else if (rc == RecordStep.GettingMeasureData)
            {
                // For GettingMeasureData, total itself becomes the progress value and the label is
                // blanked.
                _toolModel.CurrentDegre = total;
                _toolModel.StatusLabelName = string.Empty;
            }
            else
            {
                int percentRate = 0;
                if (total != 0)
                {
                    // Integer percentage: current 30 of total 120 gives 25, and a total of 0
                    // leaves 0 instead of dividing by zero.
                    percentRate = current * 100 / total;
                }
                _toolModel.CurrentDegre = percentRate;
                _toolModel.StatusLabelName = Resources.ResourceManager.GetString(rc + "_Text");
            }
        }

        /// <summary>
        /// Progress callback from the Gmas BL. TotalDegre is reset to 100 on each call, and is
        /// overwritten only in the auto-run case below.
        /// </summary>
        private void ProgressUpdateGmas(MaestroRecordStep rc, int total, int current)
        {
            _toolModel.IsPercentDegre = true;
            _toolModel.TotalDegre = 100;

            if (rc == MaestroRecordStep.RecordStart || rc == MaestroRecordStep.RecordingFinished)
            {
                _toolModel.StatusLabelName = Resources.ResourceManager.GetString(rc + "_Text");
                _toolModel.ShowProgressBar = false;
            }
            else if (rc == MaestroRecordStep.GettingMeasureData)
            {
                _toolModel.CurrentDegre = 100;
                _toolModel.StatusLabelName = string.Empty;
            }
            else
            {
                // The first chart in ChartDataList decides the auto-run mode. With no display
                // data, or no charts, the percentage path is taken.
                ChartData mainChartData = _toolModel.DispData == null ? null : _toolModel.DispData.ChartDataList.Values.FirstOrDefault();
                // In auto-run, raw counts are shown instead of a percentage, so IsPercentDegre is
                // switched off.
                if (mainChartData != null && mainChartData.IsAutoRun)
                {
                    _toolModel.CurrentDegre = current;
                    _toolModel.TotalDegre = total;
                    _toolModel.IsPercentDegre = false;
                }
                else
                {
                    int percentRate = 0;
                    if (total != 0)
                    {
                        percentRate = current * 100 / total;
                    }
                    // A positive percentage is lowered by one, and 0 is raised to 1 for every step
                    // except LoadScope and LoadingData. For example, 50 of 50 gives 99, while 0
                    // during LoadScope stays 0.
                    if (percentRate > 0)
                    {
                        percentRate--;
                    }
                    else
                    {
                        if ((rc != MaestroRecordStep.LoadScope) && (rc != MaestroRecordStep.LoadingData))
                        {
                            percentRate++;
                        }
                    }
                    // The value is capped at 100 before it is stored.
                    _toolModel.CurrentDegre = percentRate > 100 ? 100 : percentRate;
                }
                // GettingMeasureData never reaches this branch, so the label is skipped only for
                // PrepareMeasuredData in Single trigger mode. Requires
                // CurrentRecordingSetup.TriggerSetup to be non-null.
                if ((((rc == MaestroRecordStep.GettingMeasureData) || (rc == MaestroRecordStep.PrepareMeasuredData)) && (_toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode != TriggerMode.Single))
                    || ((rc != MaestroRecordStep.GettingMeasureData) && (rc != MaestroRecordStep.PrepareMeasuredData)))
                {
                    try
                    {
                        _toolModel.StatusLabelName = Resources.ResourceManager.GetString(rc + "_Text");
                    }
                    catch (Exception)
                    {
                        _toolModel.StatusLabelName = rc.ToString();
                    }
                }
            }
        }
        #endregion // Private Methods

        #region Event Handlers
        /// <summary>
        /// Called off the UI thread, it queues itself on the dispatcher with the same arguments and
        /// handles the change there.
        /// </summary>
        void _toolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DispatchService.CheckAccess())
            {
                switch (e.PropertyName)
                {
                    // Only the primary viewer moves the RestartZoomList handler from the old main
                    // chart to the new one, so an additional viewer never runs
                    // AdjustZoomOfChartsAction from here.
                    case "MainChartData":
                        if (!IsAdditionalViewer)
                        {
                            if (_mainChart != null)
                            {
                                _mainChart.ChartVolatile.RestartZoomList.CollectionChanged -= RestartZoomList_CollectionChanged;
                            }
                            _mainChart = _toolModel.MainChartData;
                            if (_mainChart != null)
                            {
                                _mainChart.ChartVolatile.RestartZoomList.CollectionChanged += RestartZoomList_CollectionChanged;
                            }
                        }
                        break;

                    // Copies the tool-level unzoom state into each chart's volatile data.
                    case "UnzoomAllEnabled":
                        foreach (ChartData chartData in ToolModel.DispData.ChartDataList.Values)
                        {
                            chartData.ChartVolatile.UnzoomAllEnabled = ToolModel.UnzoomAllEnabled;
                        }
                        break;
                }
            }
            else
            {
                DispatchService.BeginInvoke(() => this._toolModel_PropertyChanged(sender, e));
            }
        }

        /// <summary>
        /// An additional viewer ignores JPEG requests. The path is set first, so a listener sees it
        /// when PrintScreen turns true, and the flag is false again for the next request.
        /// </summary>
        void _toolModel_SaveJpegEvent(string filePath)
        {
            if (!IsAdditionalViewer)
            {
                this.SaveScopePath = filePath;
                this.PrintScreen = true;
                this.PrintScreen = false;
            }
        }

        void _toolModel_PositionChanged(object sender, PositionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Stops the tool model's BL. For a Gmas BL in Automatic trigger mode, it also waits for
        /// the copy to finish before finalizing.
        /// </summary>
        void _toolModel_AutoStopSingleEvent(object sender, EventArgs e)
        {
            if (_toolModel.RecorderBL != null)
            {
                _toolModel.RecorderBL.StopRecording();

                GmasRecorderBL gmasRecorderBL = _toolModel.RecorderBL as GmasRecorderBL;
                // A missing TriggerSetup is treated as Normal, which skips the wait.
                TriggerMode trigMode = (_toolModel.CurrentRecordingSetup.TriggerSetup == null) ? TriggerMode.Normal
                    : _toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode;
                if ((gmasRecorderBL != null) && (trigMode == TriggerMode.Automatic))
                {
                    // The handler removes itself after running, so each stop adds one single-use
                    // subscription.
                    gmasRecorderBL.CopyAutoDataFinishEvent += new EventHandler(_gmasBL_CopyAutoDataFinishEvent);
                }
            }
        }

        /// <summary>
        /// Runs FinalizeAutoRecordingAction on the tool model, then detaches itself from the
        /// sending Gmas BL.
        /// </summary>
        void _gmasBL_CopyAutoDataFinishEvent(object sender, EventArgs e)
        {
            IActionBaseExt<RecorderToolModel> newScopeAction = ActionsRepository.Instance.GetIAction(typeof(FinalizeAutoRecordingAction)) as IActionBaseExt<RecorderToolModel>;
            if (newScopeAction != null)
            {
                newScopeAction.Execute(_toolModel);
            }

            GmasRecorderBL gmasRecorderBL = sender as GmasRecorderBL;
            if (gmasRecorderBL != null)
            {
                gmasRecorderBL.CopyAutoDataFinishEvent -= _gmasBL_CopyAutoDataFinishEvent;
            }
        }

        /// <summary>
        /// On activation, only the target's events are hooked. On deactivation, the following
        /// happens in order: the target is unhooked, an active recording is stopped, the current
        /// setup is saved when allowed, the riders are cleared, every chart's signal list is
        /// emptied, and the save scope is auto-cleared.
        /// </summary>
        void ToolModelActiveChanged(object sender, EventArgs e)
        {
            if (_toolModel.Active)
            {
                if (_toolModel.SelectedTarget != null)
                {
                    SubscribeTargetEvents(_toolModel.SelectedTarget);
                }
            }
            else
            {
                if (_toolModel.SelectedTarget != null)
                {
                    UnSubscribeTargetEvents(_toolModel.SelectedTarget);
                }

                // A recording still running when the tool deactivates is stopped here, before the
                // setup is saved.
                if ((RecorderBL != null) && (RecorderBL.IsActive))
                {
                    RecorderBL.StopRecording();
                }

                // Workaround - Save setup (e.measure defaults[+gap setting]) when
                // manual recording option "immediate"
                if (_toolModel.SelectedTarget != null &&
                    _toolModel.AllowSaveRecordingSetups == true)
                {
                    // Saves CurrentRecordingSetup through SaveRecordingSetupForCurrentTarget, the
                    // same action that SaveCurrentRecordingSetup uses for a stored per-target
                    // setup.
                    IActionBaseExt<RecordingSetup> saveRecordingSetupAction = ActionsRepository.Instance.GetIAction(typeof(SaveRecordingSetupForCurrentTarget)) as IActionBaseExt<RecordingSetup>;
                    if (saveRecordingSetupAction != null)
                    {
                        saveRecordingSetupAction.Execute(_toolModel.CurrentRecordingSetup);
                    }
                }

                ToolModel.MainRider1 = null;
                ToolModel.MainRider2 = null;

                // Each list is emptied from the front with one RemoveAt(0) per entry, until its
                // Count reaches zero.
                foreach (ChartData chartDataReleast in _toolModel.DispData.ChartDataList.Values)
                {
                    while (chartDataReleast.SignalDisplayDataList.Count > 0)
                    {
                        chartDataReleast.SignalDisplayDataList.RemoveAt(0);
                    }
                }

                IActionBaseExt<RecorderToolModel> autoClearSaveScopeAction = ActionsRepository.Instance.GetIAction(typeof(AutoClearSaveScopeAction)) as IActionBaseExt<RecorderToolModel>;
                // The cast expects the repository to return an AutoClearSaveScopeAction. ClearAll
                // is set to true before Execute runs.
                if (autoClearSaveScopeAction != null)
                {
                    (autoClearSaveScopeAction as AutoClearSaveScopeAction).ClearAll = true;
                    autoClearSaveScopeAction.Execute(_toolModel);
                }
            }
        }

        /// <summary>
        /// The target handling applies only with a selected target in Ngp mode. The thread
        /// adjustment and the floating-window close below run in every case.
        /// </summary>
        void ToolModelVisibleChanged(object sender, EventArgs e)
        {
            if (_toolModel.SelectedTarget != null &&
                this.ToolModel.RecorderToolMode == RecorderToolMode.Ngp)
            {
                if (_toolModel.Visible)
                {
                    // A setup is loaded only when no recording is in progress. InitRecorder may be
                    // deferred to the dispatcher.
                    InitRecorder(!_toolModel.IsInRecording);
                    SubscribeTargetEvents(_toolModel.SelectedTarget);
                    UpdateIsInRecordingMode();
                }
                else
                {
                    // Saves the target's stored setup before its events are unhooked.
                    SaveCurrentRecordingSetup(_toolModel.SelectedTarget);
                    UnSubscribeTargetEvents(_toolModel.SelectedTarget);
                }
            }

            AdjustThreadsState();

            // A hidden additional viewer closes its floating window, if one is set.
            if (IsAdditionalViewer
                && !_toolModel.Visible
                && _toolModel.FloatingToolWindow != null)
            {
                _toolModel.FloatingToolWindow.Close();
            }
        }

        /// <summary>
        /// Handles the ChartEvent event of the RecorderToolModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="param">The <see cref="SyreLio.Recorder.Model.ChartEventArgs"/> instance containing the event data.</param>
        void ToolModelChartEvent(object sender, ChartEventArgs param)
        {
            // ConnectScope toggles ConnectXYMainActor on the active chart's volatile data, which
            // ChartVolatileData_PropertyChanged turns into a ConnectXYAction run. LoadScope and
            // SaveScope call LoadConfig and SaveConfig.
            switch (param.ChartEventParam)
            {
                case ChartEventParameter.ConnectScope:
                    _toolModel.DispData.ChartDataList[_toolModel.ActiveNumChart].ChartVolatile.ConnectXYMainActor = !_toolModel.DispData.ChartDataList[_toolModel.ActiveNumChart].ChartVolatile.ConnectXYMainActor;
                    break;
                case ChartEventParameter.LoadScope:
                    LoadConfig();
                    break;
                case ChartEventParameter.SaveScope:
                    SaveConfig();
                    break;
            }
        }

        #endregion // Event Handlers

        /// <summary>
        /// Only a replaced ChartPersistent needs work. A replaced ChartVolatile is ignored here.
        /// </summary>
        void ChartData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ChartPersistent":
                    // The sender's own Index is used as the key. It has to match the index used
                    // when SetChartData filled the dictionary.
                    int chartIndex = ((ChartData)sender).Index;
                    if (_chartPersistentForChartIndex.ContainsKey(chartIndex))
                    {
                        _chartPersistentForChartIndex[chartIndex].PropertyChanged -= ChartPersistent_PropertyChanged;
                    }
                    // The handler moves from the previous persistent object, if one was stored, to
                    // the new one. The duplicate-name check then reruns because the X-axis name
                    // may differ.
                    _chartPersistentForChartIndex[chartIndex] = ((ChartData)sender).ChartPersistent;
                    _chartPersistentForChartIndex[chartIndex].PropertyChanged += ChartPersistent_PropertyChanged;
                    CheckXAxisName();
                    break;
                case "ChartVolatile":
                    break;
            }
        }

        /// <summary>
        /// Only XAxisName changes matter, and they rerun the duplicate-name check across all
        /// charts.
        /// </summary>
        void ChartPersistent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "XAxisName":
                    CheckXAxisName();
                    break;
            }
        }

        private void ChartVolatileData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A chart's visibility change can add or remove cursors from the count, can leave
                // the active chart hidden, and can change which names are duplicates.
                case "Visible":
                    // Adjusts the thread only when the sender belongs to a layout in the array.
                    foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
                    {
                        if (chartLayout.ChartData.ChartVolatile == sender)
                        {
                            AdjustThreadsState();
                            break;
                        }
                    }
                    //Check if we need to change the active chart
                    if (!ChartLayoutList[ActiveChartIndex].ChartData.ChartVolatile.Visible)
                    {
                        // The first visible chart becomes active. If no chart is visible, the
                        // active index is left unchanged.
                        for (int i = 0; i < ChartLayoutList.Length; i++)
                        {
                            if (ChartLayoutList[i].ChartData != null && ChartLayoutList[i].ChartData.ChartVolatile.Visible)
                            {
                                ActiveChartIndex = i;
                                break;
                            }
                        }
                    }

                    CheckXAxisName();
                    break;
                case "Expanded":
                    // Expanding with only one visible layout is undone by clearing Expanded again.
                    // When the volatile data raises that change, this handler runs
                    // RestoreCollapsedCharts.
                    if (((ChartVolatileData)sender).Expanded)
                    {
                        if (ChartLayoutList.Count(x => x.Visible == true) == 1)
                        {
                            ((ChartVolatileData)sender).Expanded = false;
                        }
                        else
                        {
                            // Every other layout that holds data is temporarily hidden, which
                            // leaves the expanded chart alone in view.
                            foreach (ChartLayoutViewModel chartLayout in ChartLayoutList)
                            {
                                if (chartLayout.ChartData != null && chartLayout.ChartData.ChartVolatile != sender)
                                {
                                    chartLayout.TempHide = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Collapsing unhides every layout, not just the ones this chart hid.
                        RestoreCollapsedCharts();
                    }
                    break;
                // Adding or clearing a cursor can start, resume or release the statistics thread.
                case "CursorLeft":
                case "CursorRight":
                    AdjustThreadsState();
                    break;
                // The rider-connect and XY-connect changes each run their action on the whole tool
                // model rather than on the sender chart.
                case "ConnectedRidersMainActor":
                    IActionBaseExt<RecorderToolModel> connectRidersAndScopeAction = ActionsRepository.Instance.GetIAction(typeof(ConnectRidersAction)) as IActionBaseExt<RecorderToolModel>;
                    if (connectRidersAndScopeAction != null)
                    {
                        connectRidersAndScopeAction.Execute(_toolModel);
                    }
                    break;
                case "ConnectXYMainActor":
                    IActionBaseExt<RecorderToolModel> _connectXYAction = ActionsRepository.Instance.GetIAction(typeof(ConnectXYAction)) as IActionBaseExt<RecorderToolModel>;
                    if (_connectXYAction != null)
                    {
                        _connectXYAction.Execute(_toolModel);
                    }
                    break;
                // The unzoom-all state is recomputed from every chart whenever one chart's
                // zoom-out ability changes.
                case "ZoomOutEnabled":
                    CheckUnzoomAllEnabled();
                    break;
                // Runs UnZoomAllChartsAction on the whole tool model.
                case "UnzoomAll":
                    IActionBaseExt<RecorderToolModel> unzoomAllAction = ActionsRepository.Instance.GetIAction(typeof(UnZoomAllChartsAction)) as IActionBaseExt<RecorderToolModel>;
                    if (unzoomAllAction != null)
                    {
                        unzoomAllAction.Execute(_toolModel);
                    }
                    break;
                // A new RestartZoomList on the main chart gets the collection handler.
                case "RestartZoomList":
                    //Add subscription to main actor
                    if (_mainChart != null && _mainChart.ChartVolatile == sender)
                    {
                        // Only the list belonging to the current main chart gets the handler. A
                        // replacement list on any other chart is ignored.
                        _mainChart.ChartVolatile.RestartZoomList.CollectionChanged += RestartZoomList_CollectionChanged;
                    }
                    break;
            }
        }

        /// <summary>
        /// Any change to the main chart's restart zoom list runs AdjustZoomOfChartsAction on the
        /// whole tool model.
        /// </summary>
        private void RestartZoomList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IActionBaseExt<RecorderToolModel> adjustZoomOfChartsAction = ActionsRepository.Instance.GetIAction(typeof(AdjustZoomOfChartsAction)) as IActionBaseExt<RecorderToolModel>;
            if (adjustZoomOfChartsAction != null)
            {
                adjustZoomOfChartsAction.Execute(_toolModel);
            }
        }

        /// <summary>
        /// A click on a layout makes it the active chart through ActiveChartIndex, which moves the
        /// IsActiveChart flag.
        /// </summary>
        void RecorderViewExt_ChartActivated(object sender, ChartNumberEventArgs e)
        {
            ActiveChartIndex = e.ChartIndex;
        }

        /// <summary>
        /// Resets the closed chart's volatile state, then empties its signal list from the front,
        /// deciding for each entry whether it stays available as an unshown signal.
        /// </summary>
        void chartLayout_OnClosed(object sender, EventArgs e)
        {
            ChartData chartData = (sender as ChartLayoutViewModel).ChartData;
            // Setting Visible to false and clearing both cursors go through
            // ChartVolatileData_PropertyChanged. They can move the active chart, rerun the name
            // check and release the statistics thread.
            chartData.ChartVolatile.ConnectedRidersMainActor = false;
            chartData.ChartVolatile.Visible = false;
            chartData.ChartVolatile.CursorLeft = null;
            chartData.ChartVolatile.CursorRight = null;
            chartData.ChartVolatile.RiderIndex = null;
            chartData.ChartVolatile.HasMarkerCursor = false;
            chartData.ChartVolatile.Expanded = false;
            while (chartData.SignalDisplayDataList.Count > 0)
            {
                // A plain signal is kept in UnShownSignalsList only when no other chart shows it
                // or uses it as its X-axis signal. Otherwise it is simply dropped from this chart.
                if (chartData.SignalDisplayDataList[0].AnalysisModel == null)
                {
                    SignalData currentSignalData = chartData.SignalDisplayDataList[0].SignalData;
                    if (!ToolModel.DispData.ChartDataList.Values.Any(x => x.Index != chartData.Index &&
                            (x.SignalDisplayDataList.Any(y => y.SignalData != null && y.SignalData.Equals(currentSignalData)) || (x.ChartPersistent.XAxisSignal != null && x.ChartPersistent.XAxisSignal.Equals(currentSignalData)))))
                    {
                        ToolModel.DispData.UnShownSignalsList.Add(chartData.SignalDisplayDataList[0]);
                    }
                }
                else
                {
                    // An analysis signal shown on another chart is simply dropped here. If it is
                    // shown only on this chart, it is kept as unshown while it still feeds another
                    // analysis, and otherwise removed from AnalysisSignalChartDataList.
                    if (!ToolModel.DispData.ChartDataList.Values.Any(x => x.Index != chartData.Index && x.SignalDisplayDataList.Any(y => y.AnalysisModel != null && y.AnalysisModel.Equals(chartData.SignalDisplayDataList[0].AnalysisModel))))
                    {
                        if (SignalInUseAsUnShown(chartData.SignalDisplayDataList[0], chartData.Index))
                        {
                            ToolModel.DispData.UnShownSignalsList.Add(chartData.SignalDisplayDataList[0]);
                        }
                        else
                        {
                            ToolModel.DispData.RecordingData.AnalysisSignalChartDataList.Remove(chartData.SignalDisplayDataList[0].AnalysisModel);
                        }
                    }
                }

                // Removing entry 0 each time makes the next signal entry 0, so the loop ends when
                // the list is empty.
                chartData.SignalDisplayDataList.RemoveAt(0);
            }
        }

        /// <summary>
        /// The old target's events are removed in every case. A visible or floating active tool
        /// also saves the old target's setup, reinitializes loading the new target's setup, and
        /// hooks the new target.
        /// </summary>
        void ToolModelSelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            if (eventArgs.OldTarget != null)
            {
                UnSubscribeTargetEvents(eventArgs.OldTarget);
            }

            if (_toolModel.Visible || _toolModel.IsFloating)
            {
                if (_toolModel.Active)
                {
                    // SaveCurrentRecordingSetup returns early for a null old target, so the first
                    // selection needs no special case.
                    SaveCurrentRecordingSetup(eventArgs.OldTarget);
                    InitRecorder(true);
                    if (eventArgs.NewTarget != null)
                    {
                        SubscribeTargetEvents(eventArgs.NewTarget);
                    }
                }
            }
        }

        /// <summary>
        /// When the axes of a Maestro target change, InitRecorderTargetAndSignals runs on the tool
        /// model.
        /// </summary>
        void GMASTargetModel_AxesChangedEvent(object sender, EventArgs e)
        {
            IActionBaseExt<RecorderToolModel> initRecorderTargetAndSignals = ActionsRepository.Instance.GetIAction(typeof(InitRecorderTargetAndSignals)) as IActionBaseExt<RecorderToolModel>;
            if (initRecorderTargetAndSignals != null)
            {
                initRecorderTargetAndSignals.Execute(_toolModel);
            }
        }

        /// <summary>
        /// Reacts to three target properties.
        /// </summary>
        void SelectedTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A new sampling time reinitializes the recorder without loading a saved setup.
                case "SamplingTime":
                    InitRecorder(false);
                    break;
                case "StopRecordingFlag":
                    // The flag is a request: a true value stops the current BL, and the flag is
                    // reset to false in every case, so a later true counts as a new request.
                    if ((RecorderBL != null) && ((TargetModel)sender).StopRecordingFlag)
                    {
                        RecorderBL.StopRecording();
                    }
                    ((TargetModel)sender).StopRecordingFlag = false;
                    break;
                // Recording-mode changes refresh the progress display and each layout's
                // auto-recording flag.
                case "IsInRecordingMode":
                    UpdateIsInRecordingMode();
                    break;
            }
        }

        /// <summary>
        /// Acts only for the tool model's selected target in Ngp mode. Messages about other targets
        /// are ignored.
        /// </summary>
        private void SelectedTarget_CommunicationEvent(CommunicationEventData data)
        {
            if (_toolModel != null && data.TargetModel != null &&
                data.TargetModel == _toolModel.SelectedTarget
                && _toolModel.RecorderToolMode == RecorderToolMode.Ngp)
            {
                // A project loaded while the tool is visible reinitializes without loading a
                // setup, then refreshes the signals.
                if (data.CommunicationEventType == CommunicationEventType.ProjectLoaded && _toolModel.Visible)
                {
                    InitRecorder(false);
                    IActionBaseExt<RecorderToolModel> refreshSignalsAction = ActionsRepository.Instance.GetIAction(typeof(RefreshSignalsAction)) as IActionBaseExt<RecorderToolModel>;
                    if (refreshSignalsAction != null)
                    {
                        refreshSignalsAction.Execute(_toolModel);
                    }
                }
                else if (data.CommunicationEventType == CommunicationEventType.ProjectClosed ||
                        data.CommunicationEventType == CommunicationEventType.Disconnect)
                {
                    // Closing the project or disconnecting stops a recording that is still active.
                    if ((RecorderBL != null) && (RecorderBL.IsActive))
                    {
                        RecorderBL.StopRecording();
                    }
                }
            }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Raised by the SaveScopePath, PrintScreen, ToolModel and IsAdditionalViewer setters when
        /// their value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given property name, when there is a subscriber.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
