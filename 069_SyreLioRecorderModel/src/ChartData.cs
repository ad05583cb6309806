/*
 * Keeps one chart's model in step. For each signal in SignalDisplayDataList that has SignalData,
 * Data holds that signal's display series, in the same relative order as the list. Changes to the
 * list, and to a signal's SignalData, go through handlers that insert, replace or remove series on
 * the dispatcher via DispatchService.Invoke. ChartPersistent holds the saved settings, and its
 * changes are copied into ChartVolatile and into the value and statistics models. ChartVolatile's
 * cursor changes update cursor names and rider colours in those models, and the constructor must
 * assign ChartVolatile before ChartPersistent.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.Tree;
using SyreLio.Core;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Model
{
    [Serializable]
    public class ChartData : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Display series of the charted signals, one per signal that has SignalData. Views see a
        /// full swap only when the whole collection is replaced, as the XAxisSignal handler does.
        /// </summary>
        ObservableCollection<IEnumerable> _data = new ObservableCollection<IEnumerable>();
        public ObservableCollection<IEnumerable> Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    NotifyPropertyChanged("Data");
                }
            }
        }

        private int _signalCapacity;
        /// <summary>
        /// The setter pushes a new capacity to the signals already present, skipping those without
        /// SignalData. Signals added later, or given new SignalData, receive it in the collection
        /// and property handlers. No change notification is raised.
        /// </summary>
        public int SignalCapacity
        {
            get { return _signalCapacity; }
            set
            {
                if (_signalCapacity != value)
                {
                    _signalCapacity = value;
                    foreach (var signal in SignalDisplayDataList)
                    {
                        if (signal.SignalData != null)
                            signal.SignalData.DataCollection.SetCapacity(_signalCapacity);
                    }
                }
            }
        }

        /// <summary>
        /// Chart number given to the constructor, which also copies it into ChartPersistent.Index.
        /// </summary>
        public int Index
        {
            get;
            private set;
        }

        /// <summary>
        /// Created in the signaled state by its field initializer, so waiters pass until some
        /// caller resets it.
        /// </summary>
        public ManualResetEvent ChartDrawingSync
        {
            get { return _chartDrawingSync; }
        }

        MTObservableCollection<SignalDisplayDataEx> _signalDisplayDataList;
        [XmlElement]
        public MTObservableCollection<SignalDisplayDataEx> SignalDisplayDataList
        {
            get { return _signalDisplayDataList; }
            set
            {
                // The CollectionChanged handler moves from the old list to the new one, so only
                // the current list drives updates of Data.
                if (_signalDisplayDataList != value)
                {
                    if (_signalDisplayDataList != null)
                        _signalDisplayDataList.CollectionChanged -= SignalDisplayDataList_CollectionChanged;
                    _signalDisplayDataList = value;
                    if (_signalDisplayDataList != null)
                        _signalDisplayDataList.CollectionChanged += SignalDisplayDataList_CollectionChanged;
                    NotifyPropertyChanged("SignalDisplayDataList");
                }
            }
        }
        /// <summary>
        /// Re-raised with the original sender and arguments before this class updates Data for the
        /// change.
        /// </summary>
        public event NotifyCollectionChangedEventHandler SignalDisplayListChanged;
        ChartVolatileData _chartVolatile;
        [XmlIgnore]
        public ChartVolatileData ChartVolatile
        {
            get { return _chartVolatile; }
            set
            {
                // Moves the PropertyChanged subscription, so that only cursor changes of the
                // current instance reach the models.
                if (_chartVolatile != value)
                {
                    if (_chartVolatile != null)
                        _chartVolatile.PropertyChanged -= ChartVolatile_PropertyChanged;
                    _chartVolatile = value;
                    if (_chartVolatile != null)
                        _chartVolatile.PropertyChanged += ChartVolatile_PropertyChanged;
                    NotifyPropertyChanged("ChartVolatile");
                }
            }
        }

        ChartPersistentData _chartPersistent;
        [XmlElement]
        public ChartPersistentData ChartPersistent
        {
            get { return _chartPersistent; }
            set
            {
                // Besides moving the subscription, this seeds both models with the axis name, unit
                // and frequency flag, and copies XRange into ChartVolatile. The handler only
                // reacts to later changes, so without this seeding a newly assigned instance would
                // not show.
                if (_chartPersistent != value)
                {
                    if (_chartPersistent != null)
                        _chartPersistent.PropertyChanged -= ChartPersistentPropertyChanged;
                    _chartPersistent = value;
                    if (_chartPersistent != null)
                    {
                        _chartPersistent.PropertyChanged += ChartPersistentPropertyChanged;
                        _signalValuesModel.AxisName = _chartPersistent.XAxisName;
                        _signalStatisticsModel.AxisName = _chartPersistent.XAxisName;
                        _signalValuesModel.XAxisUnitName = _chartPersistent.XAxisUnitName;
                        _signalStatisticsModel.XAxisUnitName = _chartPersistent.XAxisUnitName;
                        _signalValuesModel.IsFrequencyChart = _chartPersistent.IsFrequencyChart;
                        _signalStatisticsModel.IsFrequencyChart = _chartPersistent.IsFrequencyChart;
                        // Needs _chartVolatile to be non-null already, which is why the
                        // constructor sets ChartVolatile first.
                        _chartVolatile.XRange = _chartPersistent.XRange;
                    }
                    NotifyPropertyChanged("ChartPersistent");
                }
            }
        }

        /// <summary>
        /// The handlers write through the fields, so replacing an instance here redirects later
        /// updates. The current axis and cursor values are not copied into the replacement.
        /// </summary>
        SignalValuesModel _signalValuesModel = new SignalValuesModel();
        public SignalValuesModel SignalValuesModel
        {
            get { return _signalValuesModel; }
            set { _signalValuesModel = value; }
        }

        SignalStatisticsModel _signalStatisticsModel = new SignalStatisticsModel();
        public SignalStatisticsModel SignalStatisticsModel
        {
            get { return _signalStatisticsModel; }
            set { _signalStatisticsModel = value; }
        }

        /// <summary>
        /// IsAutoRun, IsNormalRun and IsFirstRec only store the value and notify on change; nothing
        /// in this class reads them.
        /// </summary>
        bool _isAutoRun;
        public bool IsAutoRun
        {
            get { return _isAutoRun; }
            set
            {
                if (_isAutoRun != value)
                {
                    _isAutoRun = value;
                    NotifyPropertyChanged("IsAutoRun");
                }
            }
        }

        bool _isNormalRun;
        public bool IsNormalRun
        {
            get { return _isNormalRun; }
            set
            {
                if (_isNormalRun != value)
                {
                    _isNormalRun = value;
                    NotifyPropertyChanged("IsNormalRun");
                }
            }
        }

        bool _isFirstRec;
        public bool IsFirstRec
        {
            get { return _isFirstRec; }
            set
            {
                if (_isFirstRec != value)
                {
                    _isFirstRec = value;
                    NotifyPropertyChanged("IsFirstRec");
                }
            }
        }
        #endregion Fields

        #region Constructors
        public ChartData(int index)
            : base()
        {
            // Order matters here. The list is assigned first so its handler is attached, and
            // ChartVolatile comes before ChartPersistent so the persistent setter can copy XRange
            // into it.
            Index = index;
            SignalDisplayDataList = new MTObservableCollection<SignalDisplayDataEx>();
            ChartVolatile = new ChartVolatileData();
            ChartPersistent = new ChartPersistentData();
            ChartPersistent.Index = index;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Handles add, remove and reset of signals. For removals, the rider's signal is captured
        /// before anything is removed, so the rider can be moved to that signal's new index
        /// afterwards.
        /// </summary>
        void SignalDisplayDataList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SignalDisplayListChanged != null)
                SignalDisplayListChanged(sender, e);
            if (e.OldItems != null)
            {
                SignalDisplayDataEx rSignal = null;
                if (ChartVolatile.RiderIndex != null)
                {
                    // The rider signal is read from the right cursor, which is expected to be a
                    // RiderData whenever RiderIndex is set.
                    rSignal = (ChartVolatile.CursorRight as RiderData).SignalDisplayData;
                }
                foreach (SignalDisplayDataEx signal in e.OldItems)
                {
                    // Every removed signal is unhooked, even one without SignalData, because each
                    // added signal was hooked regardless of its data.
                    signal.PropertyChanged -= signal_PropertyChanged;
                    if (signal.SignalData != null)
                    {
                        if (ChartVolatile.RiderIndex != null)
                        {
                            // The rider is dropped when its own signal leaves the chart or when
                            // its index no longer fits the series count.
                            if (signal == rSignal || ChartVolatile.RiderIndex >= Data.Count)
                                ChartVolatile.RiderIndex = null;
                        }

                        DispatchService.Invoke(() =>
                        {
                            // Series are found by reference to the display data object. IndexOf
                            // returns -1 when the series is absent, and the bounds check then
                            // skips the removal.
                            int index = Data.IndexOf(signal.SignalData.DataCollection.GetDisplayData());
                            if (index < Data.Count && index >= 0)
                                Data.RemoveAt(index);
                        });
                    }
                }
                if (ChartVolatile.RiderIndex != null)
                {
                    // Removing signals ahead of the rider shifts its index. For example, with the
                    // rider at 2 and the signal at 0 removed, the rider signal now sits at 1, so
                    // SetRiderToSignal rewrites the index and both cursors.
                    if (ChartVolatile.RiderIndex != SignalDisplayDataList.IndexOf(rSignal))
                    {
                        SetRiderToSignal(rSignal);
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (SignalDisplayDataEx signal in e.NewItems)
                {
                    if (signal.SignalData != null)
                    {
                        // New signals get the chart's capacity before being hooked. Their series
                        // goes to DataPositionOf, that is, after all earlier signals that have
                        // data.
                        signal.SignalData.DataCollection.SetCapacity(SignalCapacity);
                    }
                    signal.PropertyChanged += signal_PropertyChanged;
                    if (signal.SignalData != null)
                    {
                        DispatchService.Invoke(() =>
                        {
                            int index = DataPositionOf(signal);
                            if (ChartPersistent != null)
                                signal.SignalData.DataCollection.SetXAxis(ChartPersistent.XAxisSignal);
                            Data.Insert(index, signal.SignalData.DataCollection.GetDisplayData());
                        });
                    }                  
                }
            }
            // A reset carries no OldItems, so an empty list is the case that clears Data.
            if (SignalDisplayDataList.Count == 0)
            {
                DispatchService.Invoke(() =>
                {
                    Data.Clear();
                });
            }
        }

        /// <summary>
        /// Reacts when a signal in this chart gets a new SignalData. If a signal's SignalData
        /// becomes null, Data is left unchanged.
        /// </summary>
        void signal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SignalDisplayDataEx _signal = sender as SignalDisplayDataEx;
            if (_signal == null)
                return;
            // Signals no longer in this chart are ignored; the position in Data is found inside the dispatch.
            Int32 _index = SignalDisplayDataList.IndexOf(_signal);
            if (_index == -1)
                return;
            switch (e.PropertyName)
            {
                case "SignalData":
                    {
                        if (_signal.SignalData != null)
                            DispatchService.Invoke(() =>
                            {
                                _signal.SignalData.DataCollection.SetCapacity(SignalCapacity);
                                if (ChartPersistent != null)
                                    _signal.SignalData.DataCollection.SetXAxis(ChartPersistent.XAxisSignal);

                                // Replace the series in its slot when one exists, otherwise insert
                                // it at the signal's position among signals with data.
                                int _position = DataPositionOf(_signal);
                                // DataPositionOf(null) counts every signal with data, this one
                                // included. If Data already has that many series, the slot exists
                                // and is replaced; if it has fewer, the signal has just gained
                                // data and its series is inserted. Example: A gets new data while
                                // B has data and Data holds only B's series; then 0 < 1 holds but
                                // 1 < 2, so A's series is inserted before B's.
                                if (_position < Data.Count && Data.Count >= DataPositionOf(null))
                                    Data[_position] = _signal.SignalData.DataCollection.GetDisplayData();
                                else
                                    Data.Insert(_position, _signal.SignalData.DataCollection.GetDisplayData());
                            });
                        break;
                    }
            }
        }
        
        /// <summary>
        /// Mirrors the persistent axis settings into both view models and the ranges into
        /// ChartVolatile. The sender is the ChartPersistent instance this handler is attached to.
        /// </summary>
        void ChartPersistentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "XAxisName":
                    {
                        _signalValuesModel.AxisName = (sender as ChartPersistentData).XAxisName;
                        _signalStatisticsModel.AxisName = (sender as ChartPersistentData).XAxisName;
                        break;
                    }
                case "XAxisUnitName":
                    {
                        _signalValuesModel.XAxisUnitName = (sender as ChartPersistentData).XAxisUnitName;
                        _signalStatisticsModel.XAxisUnitName = (sender as ChartPersistentData).XAxisUnitName;
                        break;
                    }
                case "IsFrequencyChart":
                    {
                        _signalValuesModel.IsFrequencyChart = (sender as ChartPersistentData).IsFrequencyChart;
                        _signalStatisticsModel.IsFrequencyChart = (sender as ChartPersistentData).IsFrequencyChart;
                        break;
                    }
                case "XRange":
                    {
                        _chartVolatile.XRange = _chartPersistent.XRange;
                        break;
                    }
                case "YRange":
                    {
                        _chartVolatile.YRange = _chartPersistent.YRange;
                        break;
                    }
                case "XAxisSignal":
                    {
                        // A new X axis signal rebuilds Data as a new collection in list order,
                        // with each series recomputed against the new axis. Assigning Data raises
                        // its change notification, so views rebind.
                        Data = new ObservableCollection<IEnumerable>();
                        foreach (var signalDisplayData in SignalDisplayDataList)
                        {
                            signalDisplayData.SignalData.DataCollection.SetXAxis(ChartPersistent.XAxisSignal);
                            Data.Add(signalDisplayData.SignalData.DataCollection.GetDisplayData());
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Shows cursor names in both models and clears them when a cursor is removed. While a
        /// rider is active, the cursor takes the rider signal's line colour, looked up by
        /// RiderIndex.
        /// </summary>
        void ChartVolatile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CursorLeft":
                    {
                        if (ChartVolatile.CursorLeft != null)
                        {
                            _signalValuesModel.Cursor1Name = ChartVolatile.CursorLeft.Name;
                            _signalStatisticsModel.Cursor1Name = ChartVolatile.CursorLeft.Name;
                            if (ChartVolatile.RiderIndex != null)
                                ChartVolatile.CursorLeft.Color = SignalDisplayDataList[(Int32)ChartVolatile.RiderIndex].LineColor;
                        }
                        else
                        {
                            _signalValuesModel.Cursor1Name = string.Empty;
                            _signalStatisticsModel.Cursor1Name = string.Empty;
                        }
                        break;
                    }
                case "CursorRight":
                    {
                        if (ChartVolatile.CursorRight != null)
                        {
                            _signalValuesModel.Cursor2Name = ChartVolatile.CursorRight.Name;
                            _signalStatisticsModel.Cursor2Name = ChartVolatile.CursorRight.Name;
                            if (ChartVolatile.RiderIndex != null)
                                ChartVolatile.CursorRight.Color = SignalDisplayDataList[(Int32)ChartVolatile.RiderIndex].LineColor;
                        }
                        else
                        {
                            _signalValuesModel.Cursor2Name = string.Empty;
                            _signalStatisticsModel.Cursor2Name = string.Empty;
                        }
                        break;
                    }
            }
        }
        public void RestartZoom(ObservableCollection<ZoomRect> restartList)
        {
            // The copy gives ChartVolatile its own collection, so later edits of restartList do
            // not alter the zoom list.
            ChartVolatile.RestartZoomList = new ObservableCollection<ZoomRect>(restartList);
        }
        public void RestartLimitsAndZoom(ObservableCollection<ZoomRect> restartList)
        {
            // Both ranges are reset to the persisted ones before the zoom list is applied.
            ChartVolatile.XRange = ChartPersistent.XRange;
            ChartVolatile.YRange = ChartPersistent.YRange;
            RestartZoom(restartList);
        }
        public void SetRiderToSignal(SignalDisplayDataEx signal)
        {
            // Does nothing unless a rider is active and the signal is in the list. In that case
            // both cursors, which are expected to be RiderData, follow the signal.
            if (ChartVolatile.RiderIndex != null)
            {
                Int32 _newIndex = SignalDisplayDataList.IndexOf(signal);
                if (_newIndex > -1)
                {
                    ChartVolatile.RiderIndex = _newIndex;
                    (ChartVolatile.CursorLeft as RiderData).SignalDisplayData = (ChartVolatile.CursorRight as RiderData).SignalDisplayData = signal;
                }
            }
        }
        /// <summary>
        /// Counts the signals with SignalData ahead of the given signal; with null, counts all.
        /// </summary>
        private int DataPositionOf(SignalDisplayDataEx signal)
        {
            // Example: for signals A (data), B (no data) and C (data), C gives 1 and null gives 2,
            // since no element equals null.
            int position = 0;
            foreach (var s in SignalDisplayDataList)
            {
                if (s == signal)
                    break;
                if (s.SignalData != null)
                    position++;
            }
            return position;
        }
        #endregion Methods
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged, with this instance as sender, when anyone is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
        private ManualResetEvent _chartDrawingSync = new ManualResetEvent(true);
    }
}
