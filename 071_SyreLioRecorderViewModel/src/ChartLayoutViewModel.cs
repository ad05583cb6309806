/*
 * Keeps a chart view in step with a ChartData object. Assigning ChartData removes the
 * subscriptions from the previous object, then subscribes to the new chart's property,
 * signal-list, volatile-state and cursor change events. Signal-list and signal property changes
 * are moved onto the dispatcher thread. They are then mirrored into the chart's SignalValuesModel
 * and SignalStatisticsModel as rows keyed by signal name and line colour, with virtual signals
 * left out. Cursor changes update the cursor names in both models and can clear the X axis caption
 * addition, while commands and forwarding events report closing, activation, expansion and signal
 * additions or removals to the owner.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.Core.Base.Threading;
using SyreLio.Recorder.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Recorder.ViewModel
{
    /// <summary>
    /// Raises PropertyChanged for its own state, and most setters notify only when the value really
    /// changes, so assigning the same value again stays silent; ChartIndex never notifies and
    /// ChartData notifies on every assignment.
    /// </summary>
    public class ChartLayoutViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Cached from ChartData.ChartPersistent on subscription and whenever ChartData reports a
        /// ChartPersistent change; the cursor handlers read its ChartType.
        /// </summary>
        private ChartPersistentData _chartPersistentData;
        /// <summary>
        /// Cached from ChartData.ChartVolatile during subscription; it stays set after ClearViewer
        /// and is used to unsubscribe from the volatile data and its current cursors.
        /// </summary>
        private ChartVolatileData _chartVolatileData;
        /// <summary>
        /// Cursor instance currently carrying _cursorLeft_PropertyChanged, kept so the handler can
        /// be removed from that same object after ChartVolatile.CursorLeft is replaced.
        /// </summary>
        private CursorData _cursorLeft;
        /// <summary>
        /// Same role as _cursorLeft for the right cursor and _cursorRight_PropertyChanged.
        /// </summary>
        private CursorData _cursorRight;

        /// <summary>
        /// Every event starts with an empty delegate, so raising it needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler<SignalEventArgs> OnSignalAdded = delegate { };
        public event EventHandler<SignalEventArgs> OnSignalRemoved = delegate { };
        public event EventHandler<ChartNumberEventArgs> ChartActivated = delegate { };
        public event EventHandler OnCheckSignalsPersistent = delegate { };
        public event EventHandler OnClearViewer = delegate { };
        public event EventHandler OnClosed = delegate { };

        private ChartData _chartData;

        public ChartData ChartData
        {
            get { return _chartData; }
            set
            {
                // Subscriptions move only when a different instance is assigned; assigning the
                // same instance skips this block but still runs the cursor refresh below.
                if (_chartData != value)
                {
                    if (_chartData != null)
                    {
                        // Detaches from the old chart first, so its events no longer reach this
                        // view model once the new one is attached.
                        UnsubscribeFromChartDataEvents();
                    }
                    _chartData = value;
                    if (_chartData != null)
                    {
                        try
                        {
                            // Waits until ChartDrawingSync is signalled, then resets it so the
                            // subscription changes happen while it is held closed; the finally
                            // block sets it again even when subscribing throws.
                            _chartData.ChartDrawingSync.WaitOne();
                            _chartData.ChartDrawingSync.Reset();
                            // Subscribing also caches _chartVolatileData and _chartPersistentData,
                            // which the cursor refresh below relies on, so it has to come first.
                            SubscribeToChartDataEvents();
                            // Visible is computed from ChartData, so bindings are told to re-read
                            // it for the new chart.
                            NotifyPropertyChanged("Visible");
                        }
                        finally
                        {
                            _chartData.ChartDrawingSync.Set();
                        }
                    }
                }

                // Runs for every non-null assignment: cursor subscriptions are moved from the
                // cached cursors to the ones ChartVolatile holds now, and the cursor names are
                // written to both models.
                if (_chartData != null)
                {
                    try
                    {
                        // The cursor swap takes its own hold on ChartDrawingSync, separate from
                        // the subscription block above.
                        _chartData.ChartDrawingSync.WaitOne();
                        _chartData.ChartDrawingSync.Reset();
                        if (_cursorLeft != null)
                        {
                            _cursorLeft.PropertyChanged -= _cursorLeft_PropertyChanged;
                        }
                        // With no left cursor, the cursor 1 names are blanked in both models, the
                        // cache is dropped and the caption addition is cleared.
                        if (_chartData.ChartVolatile.CursorLeft == null)
                        {
                            _chartData.SignalValuesModel.Cursor1Name = string.Empty;
                            _chartData.SignalStatisticsModel.Cursor1Name = string.Empty;
                            _cursorLeft = null;
                            _chartVolatileData.XAxisCaptionAddition = string.Empty;
                        }
                        else
                        {
                            _cursorLeft = _chartData.ChartVolatile.CursorLeft;
                            // An additional viewer keeps the cursor reference but writes no cursor
                            // names into the models, just as SetSignalsValuesNames adds no rows
                            // for it.
                            if (!IsAdditionalViewer)
                            {
                                _chartData.SignalValuesModel.Cursor1Name = _chartData.ChartVolatile.CursorLeft.Name;
                                _chartData.SignalStatisticsModel.Cursor1Name = _chartData.ChartVolatile.CursorLeft.Name;
                                // Unless both cached cursors are RiderData, the caption addition
                                // is cleared; at this point _cursorRight still holds the value
                                // from before this refresh.
                                if (_chartVolatileData == null || !(_cursorLeft is RiderData) || !(_cursorRight is RiderData))
                                {
                                    _chartVolatileData.XAxisCaptionAddition = string.Empty;
                                }
                            }
                        }
                        if (_cursorLeft != null)
                        {
                            _cursorLeft.PropertyChanged += _cursorLeft_PropertyChanged;
                        }

                        if (_cursorRight != null)
                        {
                            _cursorRight.PropertyChanged -= _cursorRight_PropertyChanged;
                        }

                        // Same refresh for the right cursor, blanking the cursor 2 names when it
                        // is absent.
                        if (_chartData.ChartVolatile.CursorRight == null)
                        {
                            _chartData.SignalValuesModel.Cursor2Name = string.Empty;
                            _chartData.SignalStatisticsModel.Cursor2Name = string.Empty;
                            _cursorRight = null;
                            _chartVolatileData.XAxisCaptionAddition = string.Empty;
                        }
                        else
                        {
                            _cursorRight = _chartData.ChartVolatile.CursorRight;
                            if (!IsAdditionalViewer)
                            {
                                _chartData.SignalValuesModel.Cursor2Name = _chartData.ChartVolatile.CursorRight.Name;
                                _chartData.SignalStatisticsModel.Cursor2Name = _chartData.ChartVolatile.CursorRight.Name;
                                if (_chartVolatileData == null || !(_cursorLeft is RiderData) || !(_cursorRight is RiderData))
                                {
                                    _chartVolatileData.XAxisCaptionAddition = string.Empty;
                                }
                            }
                        }
                        if (_cursorRight != null)
                        {
                            _cursorRight.PropertyChanged += _cursorRight_PropertyChanged;
                        }

                    }
                    finally
                    {
                        _chartData.ChartDrawingSync.Set();
                    }

                    // After the hold is released, the volatile X and Y ranges are reset from the
                    // persisted ones, so every non-null assignment restores the persisted ranges.
                    if (_chartData.ChartVolatile != null && _chartData.ChartPersistent != null)
                    {
                        _chartData.ChartVolatile.XRange = _chartData.ChartPersistent.XRange;
                        _chartData.ChartVolatile.YRange = _chartData.ChartPersistent.YRange;
                    }
                }

                // The menu is given the same ChartData, including null; the constructor always
                // creates a menu, so it is null only if ChartMenu was set to null later.
                if (ChartMenu != null)
                {
                    ChartMenu.ChartData = _chartData;
                }

                // Setting false before the ChartData notification and true after it lets listeners
                // see the data as not up to date while they react. On the first assignment the
                // field is already false, so only the later true raises a change.
                IsChartDataUptodate = false;
                NotifyPropertyChanged("ChartData");
                IsChartDataUptodate = true;
            }
        }

        private bool _isChartDataUptodate;
        public bool IsChartDataUptodate
        {
            get { return _isChartDataUptodate; }
            set
            {
                if (_isChartDataUptodate != value)
                {
                    _isChartDataUptodate = value;
                    NotifyPropertyChanged("IsChartDataUptodate");
                }
            }
        }

        /// <summary>
        /// Set by the constructor to relay commands that call OnClose, OnSetChartExpanded and
        /// OnChartActivated.
        /// </summary>
        public ICommand OnCloseCommand { get; set; }
        public ICommand OnSetChartExpandedCommand { get; set; }
        public ICommand OnChartActivatedCommand { get; set; }

        private int _chartIndex;
        /// <summary>
        /// Plain property without change notification; its value is carried in the ChartActivated
        /// event args.
        /// </summary>
        public int ChartIndex
        {
            get { return _chartIndex; }
            set { _chartIndex = value; }
        }

        private bool _fitOfRange;
        /// <summary>
        /// Starts as true from the constructor; this class only stores and announces it.
        /// </summary>
        public bool FitOfRange
        {
            get { return _fitOfRange; }
            set
            {
                if (_fitOfRange != value)
                {
                    _fitOfRange = value;
                    NotifyPropertyChanged("FitOfRange");
                }
            }
        }

        private double _deltaMin;
        /// <summary>
        /// DeltaMin and DeltaMax both start at 0.2 from the constructor; this class only stores and
        /// announces them.
        /// </summary>
        public double DeltaMin
        {
            get { return _deltaMin; }
            set
            {
                if (_deltaMin != value)
                {
                    _deltaMin = value;
                    NotifyPropertyChanged("DeltaMin");
                }
            }
        }

        private double _deltaMax;
        public double DeltaMax
        {
            get { return _deltaMax; }
            set
            {
                if (_deltaMax != value)
                {
                    _deltaMax = value;
                    NotifyPropertyChanged("DeltaMax");
                }

            }
        }

        private bool _showCloseButton;
        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set
            {
                if (_showCloseButton != value)
                {
                    _showCloseButton = value;
                    NotifyPropertyChanged("ShowCloseButton");
                }
            }
        }

        private bool _tempHide;
        /// <summary>
        /// A temporary hide that overrides ChartVolatile.Visible; changing it also announces
        /// Visible, which is computed from it.
        /// </summary>
        public bool TempHide
        {
            get { return _tempHide; }
            set
            {
                if (_tempHide != value)
                {
                    _tempHide = value;
                    NotifyPropertyChanged("TempHide");
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        public bool Visible
        {
            // False without ChartData, otherwise true only when the volatile data is visible and
            // TempHide is off; for example, ChartVolatile.Visible true with TempHide true gives
            // false.
            get { return ChartData != null && ChartData.ChartVolatile.Visible && !_tempHide; }
        }

        private bool _isActiveChart;
        public bool IsActiveChart
        {
            get { return _isActiveChart; }
            set
            {
                if (_isActiveChart != value)
                {
                    _isActiveChart = value;
                    NotifyPropertyChanged("IsActiveChart");
                }
            }
        }
        private bool _isAdditionalViewer;
        /// <summary>
        /// When true, SetSignalsValuesNames adds no rows and the ChartData setter writes no cursor
        /// names into the value and statistics models.
        /// </summary>
        public bool IsAdditionalViewer
        {
            get { return _isAdditionalViewer; }
            set
            {
                if (_isAdditionalViewer != value)
                {
                    _isAdditionalViewer = value;
                    NotifyPropertyChanged("IsAdditionalViewer");
                }
            }
        }

        private bool _isInRecordingModeAuto;
        /// <summary>
        /// ChartMenuViewModel reads this through the lambda passed in the constructor, so each call
        /// there gets the current value, not the value at construction.
        /// </summary>
        public bool IsInRecordingModeAuto
        {
            get { return _isInRecordingModeAuto; }
            set
            {
                if (_isInRecordingModeAuto != value)
                {
                    _isInRecordingModeAuto = value;
                    NotifyPropertyChanged("IsInRecordingModeAuto");
                }
            }
        }

        private ChartMenuViewModel _chartMenu;
        public ChartMenuViewModel ChartMenu
        {
            get { return _chartMenu; }
            set
            {
                if (_chartMenu != value)
                {
                    _chartMenu = value;
                    NotifyPropertyChanged("ChartMenu");
                }
            }
        }

        /// <summary>
        /// Assignments here call NotifyPropertyChanged before anyone can subscribe, and the null
        /// check there lets them pass without effect.
        /// </summary>
        public ChartLayoutViewModel()
        {
            OnCloseCommand = new RelayCommand(OnClose);
            OnChartActivatedCommand = new RelayCommand(OnChartActivated);
            OnSetChartExpandedCommand = new RelayCommand(OnSetChartExpanded);

            ChartMenu = new ChartMenuViewModel(() => IsInRecordingModeAuto);

            FitOfRange = true;
            DeltaMin = 0.2;
            DeltaMax = 0.2;
        }

        /// <summary>
        /// Handles ChartData.SignalDisplayListChanged. Off the dispatcher thread it re-queues
        /// itself with the same arguments through BeginInvoke and returns, so the models are
        /// touched only on the dispatcher thread and the work runs later.
        /// </summary>
        private void SignalDisplayDataList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (DispatchService.CheckAccess())
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // OnSignalAdded fires for virtual signals too; only non-virtual signals
                        // get model rows and a PropertyChanged subscription.
                        foreach (SignalDisplayDataEx signalDisplayData in e.NewItems)
                        {
                            OnSignalAdded(this, new SignalEventArgs(signalDisplayData));
                            if (!signalDisplayData.VirtualSignal)
                            {
                                SetSignalsValuesNames(signalDisplayData);
                                signalDisplayData.PropertyChanged += signalDisplayData_PropertyChanged;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Mirrors the Add case: OnSignalRemoved fires for every item, while only
                        // non-virtual ones are detached and have their rows removed by name.
                        foreach (SignalDisplayDataEx signalDisplayData in e.OldItems)
                        {
                            OnSignalRemoved(this, new SignalEventArgs(signalDisplayData));
                            if (!signalDisplayData.VirtualSignal)
                            {
                                signalDisplayData.PropertyChanged -= signalDisplayData_PropertyChanged;
                                _chartData.SignalValuesModel.RemoveSignalByName(signalDisplayData.Name);
                                _chartData.SignalStatisticsModel.RemoveSignalByName(signalDisplayData.Name);
                            }
                        }
                        break;
                    // A reset gives no OldItems, so both tables are cleared as a whole instead of
                    // row by row.
                    case NotifyCollectionChangedAction.Reset:
                        _chartData.SignalValuesModel.SignalValuesTable.Clear();
                        _chartData.SignalStatisticsModel.SignalStatisticsTable.Clear();
                        break;
                }

                // Runs after any action, including Move and Replace, which the switch otherwise
                // passes over.
                CheckSignalsPersistent();
            }
            else
            {
                DispatchService.BeginInvoke(() => SignalDisplayDataList_CollectionChanged(sender, e));
            }
        }

        /// <summary>
        /// Acts only on VirtualSignal, LineColor and Name; other property names are ignored after
        /// the thread check.
        /// </summary>
        private void signalDisplayData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SignalDisplayDataEx signalDisplayData = sender as SignalDisplayDataEx;
            // Senders of any other type are dropped before the thread check, so nothing is queued
            // for them.
            if (signalDisplayData==null)
            {
                return;
            }
            if (DispatchService.CheckAccess())
            {
                switch (e.PropertyName)
                {
                    case "VirtualSignal":
                        // A signal that turns virtual loses its rows and this subscription; one
                        // that turns back to non-virtual gets its rows added and subscribes again.
                        if (signalDisplayData.VirtualSignal)
                        {
                            signalDisplayData.PropertyChanged -= signalDisplayData_PropertyChanged;
                            _chartData.SignalValuesModel.RemoveSignalByName(signalDisplayData.Name);
                            _chartData.SignalStatisticsModel.RemoveSignalByName(signalDisplayData.Name);
                        }
                        else
                        {
                            SetSignalsValuesNames(signalDisplayData);
                            signalDisplayData.PropertyChanged += signalDisplayData_PropertyChanged;
                        }
                        break;
                    case "LineColor":
                        _chartData.SignalValuesModel.UpdateSignalColorByName(signalDisplayData.Name, signalDisplayData.LineColor);
                        _chartData.SignalStatisticsModel.UpdateSignalColorByName(signalDisplayData.Name, signalDisplayData.LineColor);
                        break;
                    // The event does not carry the old name, so rows cannot be removed by it; both
                    // tables are cleared and rebuilt from every non-virtual signal in the list.
                    case "Name":
                        _chartData.SignalValuesModel.SignalValuesTable.Clear();
                        _chartData.SignalStatisticsModel.SignalStatisticsTable.Clear();
                        foreach (var signalDisplayDataToCheck in ChartData.SignalDisplayDataList)
                        {
                            if (!signalDisplayDataToCheck.VirtualSignal)
                            {
                                SetSignalsValuesNames(signalDisplayDataToCheck);
                            }
                        }
                        break;
                }   
            }
            else
            {
                DispatchService.BeginInvoke(() => signalDisplayData_PropertyChanged(sender, e));
            }            
        }

        /// <summary>
        /// Unlike the signal handlers, this is not marshalled to the dispatcher; it runs on
        /// whichever thread raises the volatile data's event.
        /// </summary>
        private void _chartVolatileData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Visible":
                    NotifyPropertyChanged("Visible");
                    break;
                case "CursorLeft":
                    // The handler comes off the previously cached cursor before the new cursor is
                    // cached and subscribed, so a replaced cursor stops reporting XPosition
                    // changes.
                    if (_cursorLeft != null)
                    {
                        _cursorLeft.PropertyChanged -= _cursorLeft_PropertyChanged;
                    }
                    if (_chartData.ChartVolatile.CursorLeft == null)
                    {
                        _chartData.SignalValuesModel.Cursor1Name = string.Empty;
                        _chartData.SignalStatisticsModel.Cursor1Name = string.Empty;
                        _cursorLeft = null;
                        _chartVolatileData.XAxisCaptionAddition = string.Empty;
                    }
                    else
                    {
                        // Unlike the ChartData setter, this path writes the cursor names even in
                        // an additional viewer.
                        _chartData.SignalValuesModel.Cursor1Name = _chartData.ChartVolatile.CursorLeft.Name;
                        _chartData.SignalStatisticsModel.Cursor1Name = _chartData.ChartVolatile.CursorLeft.Name;
                        _cursorLeft = _chartData.ChartVolatile.CursorLeft;
                        if (_chartVolatileData == null || !(_cursorLeft is RiderData) || !(_cursorRight is RiderData))
                        {
                            _chartVolatileData.XAxisCaptionAddition = string.Empty;
                        }
                    }

                    if (_cursorLeft != null)
                    {
                        _cursorLeft.PropertyChanged += _cursorLeft_PropertyChanged;
                    }

                    break;
                case "CursorRight":
                    // Same steps as CursorLeft, applied to the right cursor and the cursor 2
                    // names.
                    if (_cursorRight != null)
                    {
                        _cursorRight.PropertyChanged -= _cursorRight_PropertyChanged;
                    }

                    if (_chartData.ChartVolatile.CursorRight == null)
                    {
                        _chartData.SignalValuesModel.Cursor2Name = string.Empty;
                        _chartData.SignalStatisticsModel.Cursor2Name = string.Empty;
                        _cursorRight = null;
                        _chartVolatileData.XAxisCaptionAddition = string.Empty;
                    }
                    else
                    {
                        _chartData.SignalValuesModel.Cursor2Name = _chartData.ChartVolatile.CursorRight.Name;
                        _chartData.SignalStatisticsModel.Cursor2Name = _chartData.ChartVolatile.CursorRight.Name;
                        _cursorRight = _chartData.ChartVolatile.CursorRight;
                        if (_chartVolatileData == null || !(_cursorLeft is RiderData) || !(_cursorRight is RiderData))
                        {
                            _chartVolatileData.XAxisCaptionAddition = string.Empty;
                        }
                    }

                    if (_cursorRight != null)
                    {
                        _cursorRight.PropertyChanged += _cursorRight_PropertyChanged;
                    }

                    break;
            }
        }

        /// <summary>
        /// In time-based charts, any move of this cursor clears the caption addition; other chart
        /// types and other properties are left alone.
        /// </summary>
        private void _cursorRight_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "XPosition":
                    if (_chartPersistentData.ChartType == ChartType.TimeBased)
                    {
                        _chartVolatileData.XAxisCaptionAddition = string.Empty;
                    }
                    break;
            }
        }

        private void _cursorLeft_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "XPosition":
                    if (_chartPersistentData.ChartType == ChartType.TimeBased)
                    {
                        _chartVolatileData.XAxisCaptionAddition = string.Empty;
                    }
                    break;
            }
        }

        /// <summary>
        /// When ChartData swaps its persistent part, the cache is refreshed and the X axis name,
        /// both unit names and the frequency flag are copied into both models; other property names
        /// are ignored.
        /// </summary>
        private void _chartData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ChartPersistent":
                    _chartPersistentData = _chartData.ChartPersistent;
                    _chartData.SignalValuesModel.AxisName = _chartPersistentData.XAxisName;
                    _chartData.SignalValuesModel.XAxisUnitName = _chartPersistentData.XAxisUnitName;
                    _chartData.SignalValuesModel.YAxisUnitName = _chartPersistentData.YAxisUnitName;
                    _chartData.SignalValuesModel.IsFrequencyChart = _chartPersistentData.IsFrequencyChart;
                    _chartData.SignalStatisticsModel.AxisName = _chartPersistentData.XAxisName;
                    _chartData.SignalStatisticsModel.XAxisUnitName = _chartPersistentData.XAxisUnitName;
                    _chartData.SignalStatisticsModel.YAxisUnitName = _chartPersistentData.YAxisUnitName;
                    _chartData.SignalStatisticsModel.IsFrequencyChart = _chartPersistentData.IsFrequencyChart;
                    break;
                default:
                    break;
            }
        }

        public void CheckSignalsPersistent()
        {
            // Raises OnCheckSignalsPersistent with null sender and args;
            // SignalDisplayDataList_CollectionChanged calls this after every list change it
            // handles.
            OnCheckSignalsPersistent(null, null);
        }

        /// <summary>
        /// Detaches every handler but keeps the _chartData reference, then tells listeners to clear
        /// the view.
        /// </summary>
        public void ClearViewer()
        {
            UnsubscribeFromChartDataEvents();
            OnClearViewer(null, null);
        }

        private void OnClose()
        {
            OnClosed(this, EventArgs.Empty); 
        }

        private void OnChartActivated()
        {
            ChartActivated(this, new ChartNumberEventArgs(ChartIndex));
        }

        private void OnSetChartExpanded()
        {
            // Toggles the expanded flag directly on the volatile data; any layout change comes
            // from listeners of that object.
            _chartData.ChartVolatile.Expanded = !_chartData.ChartVolatile.Expanded;
        }

        /// <summary>
        /// Expects _chartData to be non-null. Cursor handlers are removed from the cursors
        /// ChartVolatile holds at this moment, not from the cached _cursorLeft and _cursorRight.
        /// </summary>
        private void UnsubscribeFromChartDataEvents()
        {
            _chartData.PropertyChanged -= _chartData_PropertyChanged;
            _chartData.SignalDisplayListChanged -= SignalDisplayDataList_CollectionChanged;
            if (_chartVolatileData != null)
            {
                _chartVolatileData.PropertyChanged -= _chartVolatileData_PropertyChanged;
                if (_chartVolatileData.CursorLeft != null)
                {
                    _chartVolatileData.CursorLeft.PropertyChanged -= _cursorLeft_PropertyChanged;
                }
                if (_chartVolatileData.CursorRight != null)
                {
                    _chartVolatileData.CursorRight.PropertyChanged -= _cursorRight_PropertyChanged;
                }
            }

            // Only non-virtual signals get this handler when they are attached, so only they are
            // detached here.
            foreach (var signalDisplayData in _chartData.SignalDisplayDataList)
            {
                if (!signalDisplayData.VirtualSignal)
                {
                    signalDisplayData.PropertyChanged -= signalDisplayData_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Subscribes to ChartData, to each non-virtual signal already in its list and to its
        /// volatile data, then caches the volatile and persistent parts for the handlers.
        /// </summary>
        private void SubscribeToChartDataEvents()
        {
            _chartData.PropertyChanged += _chartData_PropertyChanged;
            _chartData.SignalDisplayListChanged += SignalDisplayDataList_CollectionChanged;

            // handle signals that have been added to viewer before can be handled
            foreach (SignalDisplayDataEx signalDisplayData in _chartData.SignalDisplayDataList)
            {
                if (!signalDisplayData.VirtualSignal)
                {
                    signalDisplayData.PropertyChanged += signalDisplayData_PropertyChanged;
                    // A row is added only when the statistics table lacks the name, so reattaching
                    // a chart whose rows are still present does not add them twice.
                    if (!_chartData.SignalStatisticsModel.SignalStatisticsTable.Any(s => s.SignalName == signalDisplayData.Name))
                    {
                        SetSignalsValuesNames(signalDisplayData);
                    }
                }
            }

            _chartVolatileData = _chartData.ChartVolatile;
            if (_chartVolatileData != null)
            {
                _chartVolatileData.PropertyChanged += _chartVolatileData_PropertyChanged;
            }

            _chartPersistentData = _chartData.ChartPersistent;
        }

        /// <summary>
        /// Adds a row with the signal's name and line colour to each model, and an additional
        /// viewer adds none. Off the dispatcher thread the call is queued with BeginInvoke and
        /// returns at once.
        /// </summary>
        private void SetSignalsValuesNames(SignalDisplayDataEx signalDisplayData)
        {
            if (!IsAdditionalViewer)
            {
                if (DispatchService.CheckAccess())
                {
                   _chartData.SignalValuesModel.SetSignalName(signalDisplayData.Name,signalDisplayData.LineColor);
                   _chartData.SignalStatisticsModel.SetSignalName(signalDisplayData.Name, signalDisplayData.LineColor);
                }
                else
                {
                    DispatchService.BeginInvoke(() => SetSignalsValuesNames(signalDisplayData));
                }
            }
        }

        /// <summary>
        /// True only when the list exists, is non-empty and its first entry has SignalData, and
        /// later entries are not checked; for example, three signals whose first SignalData is null
        /// give false.
        /// </summary>
        private bool IsSignalsCountGreaterThanZero()
        {
            if (_chartData.SignalDisplayDataList == null)
            {
                return false;
            }

            return _chartData.SignalDisplayDataList.Count > 0 && _chartData.SignalDisplayDataList[0].SignalData != null;
        }

        /// <summary>
        /// Public, so other code can raise notifications for this object; the null check covers the
        /// case where nothing has subscribed yet.
        /// </summary>
        public void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
