/*
 * Backs an event logger view with a sortable, filtered table of event records fed by one static
 * MaestroEventReceiver shared by all instances. Incoming events arrive through the receiver's
 * EventReceivedEvent, get a color and pass the filters, then are added on the UI dispatcher, where
 * the oldest rows by Datetime are trimmed to the configured table size. Follow-tail and the
 * Datetime sort direction are linked: clearing the sort turns follow-tail off, turning follow-tail
 * on restores a descending sort, and selecting a row other than the newest stops following.
 * Settings are re-read from the application context on each get of SettingsModel and pushed to the
 * receiver when logging is toggled or settings are saved. Handlers attached in the constructor are
 * detached in Deactivate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Common.Logging;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.GMASEventLogger.Model.Data;
using SyreLio.GMASEventLogger.ViewModel.Properties;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model;
using Application = System.Windows.Forms.Application;
using EventArgs = System.EventArgs;
using ListSortDirection = System.ComponentModel.ListSortDirection;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SyreLio.GMASEventLogger.ViewModel
{
    #region class MaestroEventDataEventArgs

    /// <summary>
    /// Carries one received event record to EventReceivedEvent handlers; Data is assigned after
    /// construction, and the handler below ignores arguments of any other type.
    /// </summary>
    public class MaestroEventDataEventArgs : EventArgs
    {
        public MaestroEventData Data { get; set; }

        public MaestroEventDataEventArgs()
        {
        }
    }

    #endregion

    #region class MaestroEventLoggerToolModel

    public class MaestroEventLoggerToolModel : ToolModel
    {
        readonly ILog _log = LogManager.GetLogger(typeof(MaestroEventLoggerToolModel));
        /// <summary>
        /// Serializes AddInTable calls, which the receiver may raise from more than one thread.
        /// </summary>
        readonly object _lockThis = new object();
        /// <summary>
        /// Holds the filtered, colored copies shown in the table; its row order is insertion order,
        /// while the displayed order comes from the collection view's sort.
        /// </summary>
        ObservableCollection<MaestroEventData> _tableEventLoggerLineList = new ObservableCollection<MaestroEventData>();
        System.ComponentModel.ICollectionView _tableEventLoggerLineCollectionView;

        public System.ComponentModel.ICollectionView TableEventLoggerLineCollectionView
        {
            get { return _tableEventLoggerLineCollectionView; }
            set
            {
                _tableEventLoggerLineCollectionView = value;
                OnPropertyChanged("TableEventLoggerLineCollectionView");
            }
        }

        public ObservableCollection<MaestroEventData> TableEventLoggerLineList
        {
            get { return _tableEventLoggerLineList; }
            set
            {
                _tableEventLoggerLineList = value;
                OnPropertyChanged("TableEventLoggerLineList");
            }
        }

        /// <summary>
        /// Static, so every tool model instance shares one receiver and its event history; only the
        /// first constructor creates it.
        /// </summary>
        public static MaestroEventReceiver EventReceiver;
        int _selectedIndex;
        MaestroEventData _selectedItem;
        /// <summary>
        /// Starts as Descending to match the sort description the constructor adds on Datetime;
        /// null means the user removed the date sort.
        /// </summary>
        ListSortDirection? _dateColumnSortDirection = ListSortDirection.Descending;
        MaestroEventLoggerToolSettingsModel _settingsModel;

        private bool _onlineMode = true;
        private bool _followTail = true;
        public event EventHandler OnlineModeChangedEvent;
        public event EventHandler LogActivateChangedEvent;
        public event EventHandler ConfigureColorsDialogEvent;
        public event EventHandler ConfigureEventFiltersDialogEvent;

        public uint EventTableSize { get; set; }

        /// <summary>
        /// Turning logging on may first ask the user to enable event tracing, and any change
        /// refreshes the cached table size and the receiver's settings.
        /// </summary>
        public bool LogActivate
        {
            get { return EventReceiver.LogActivate; }
            set
            {
                if (value)
                {
                    CheckTraceMaestroEvents();
                }
                EventReceiver.LogActivate = value;
                UpdateSettingsModel();
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;

                OnPropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Only a real change of selection is checked against follow-tail, so re-selecting the same
        /// row keeps following.
        /// </summary>
        public MaestroEventData SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    CheckFollowTail();
                }
            }
        }

        public ListSortDirection? DateColumnSortDirection
        {
            get { return _dateColumnSortDirection; }
            // Setting null turns FollowTail off; any non-null direction turns it back on.
            set
            {
                if (_dateColumnSortDirection != value)
                {
                    _dateColumnSortDirection = value;
                    FollowTail = _dateColumnSortDirection != null;
                    OnPropertyChanged("DateColumnSortDirection");
                }
            }
        }

        public bool OnlineMode
        {
            get { return _onlineMode; }
            // Switching to online clears the table and reloads it from the receiver's history;
            // switching to offline only stops new events from being added, since
            // EventReceiver_EventReceivedEvent checks OnlineMode.
            set
            {
                if (_onlineMode != value)
                {
                    _onlineMode = value;

                    if (_onlineMode)
                    {
                        SetOnlineMode();
                    }

                    InvokeOnlineModeChangedEvent(EventArgs.Empty);
                    OnPropertyChanged("OnlineMode");
                }
            }
        }

        public bool FollowTail
        {
            get { return _followTail; }
            // Setting true with no date sort restores a descending Datetime sort so the newest row
            // is at index 0; the backing field is written directly so the DateColumnSortDirection
            // setter does not run again.
            set
            {
                _followTail = value;
                if (_followTail)
                {
                    if (DateColumnSortDirection == null)
                    {
                        _dateColumnSortDirection = ListSortDirection.Descending;
                        OnPropertyChanged("DateColumnSortDirection");
                        // DeferRefresh makes the clear and add produce a single view refresh
                        // instead of one per change.
                        using (TableEventLoggerLineCollectionView.DeferRefresh())
                        {
                            TableEventLoggerLineCollectionView.SortDescriptions.Clear();
                            TableEventLoggerLineCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Datetime", ListSortDirection.Descending));
                        }
                    }
                }
                OnPropertyChanged("FollowTail");
            }
        }

        public void InvokeOnlineModeChangedEvent(EventArgs args)
        {
            // Copying the delegate to a local means the null check and the call see the same
            // handler list.
            EventHandler handler = OnlineModeChangedEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public void InvokeLogActivateChangedEvent(EventArgs args)
        {
            EventHandler handler = LogActivateChangedEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public void InvokeConfigureColorsDialogEvent(EventArgs args)
        {
            EventHandler handler = ConfigureColorsDialogEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public void InvokeConfigureEventFiltersDialogEvent(EventArgs args)
        {
            EventHandler handler = ConfigureEventFiltersDialogEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public MaestroEventLoggerToolModel()
        {
            // Logging starts off only when the shared receiver is first created; later instances
            // keep its current state.
            if (EventReceiver == null)
            {
                EventReceiver = new MaestroEventReceiver();
                LogActivate = false;
            }
            EventReceiver.EventReceivedEvent += EventReceiver_EventReceivedEvent;
            EventReceiver.LogActivateEvent += EventReceiver_LogActivateEvent;
            EventReceiver.UpdateColorsEvent += EventReceiver_UpdateColorsEvent;
            EventReceiver.ClearEvent += EventReceiver_ClearEvent;
            // Reading SettingsModel here also fills _settingsModel, which AddInTable reads for the
            // table size.
            EventReceiver.SettingsModel = SettingsModel;
            
            EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings.SettingsSavedEvent += SettingsSavedEvent;

            // Rows are loaded before the default view is taken, so the initial sort applies to the
            // full history.
            AddAllInTable();
            TableEventLoggerLineCollectionView = CollectionViewSource.GetDefaultView(TableEventLoggerLineList);
            TableEventLoggerLineCollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Datetime", ListSortDirection.Descending));
        }

        /// <summary>
        /// Works on the object returned by Clone, colors it, and shows it only if both the event
        /// filter and the source filter accept it; any exception is logged, not rethrown.
        /// </summary>
        public void AddInTable(MaestroEventData data)
        {
            lock (_lockThis)
            {
                try
                {
                    Action action = null;
                    MaestroEventData dataNew = data.Clone(data);
                    UpdateColor(dataNew);

                    bool eventFilter = EventReceiver.EventFiltersModel.GetFiltersValue(dataNew.EventId, dataNew.CategoryName);
                    bool maestroIsVisible = EventReceiver.EventFiltersModel.IsMaestroSelect(dataNew.GmasName);
                    if (eventFilter && maestroIsVisible)
                    {
                        // Add event data to the event logger UI         
                        Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                        if (action == null)
                        {
                            // Runs on the UI thread because the bound collection and its view must
                            // be changed there.
                            action = () =>
                            {
                                TableEventLoggerLineList.Add(dataNew);
                                // Snapshot ordered oldest first by Datetime, so the first entries
                                // are the ones to drop; e.g. with a table size of 100 and 103 rows
                                // after the add, indexes 0 to 2 are removed.
                                List<MaestroEventData> eventDataList = TableEventLoggerLineList.OrderBy(e => e.Datetime).ToList();
                                for (int i = 0; i < eventDataList.Count - _settingsModel.EventTableSize; i++)
                                {
                                    int selectedIndexTemp = SelectedIndex;
                                    TableEventLoggerLineList.Remove(eventDataList[i]);
                                    // Maintain the position of the selected item after a remove
                                    if (SelectedIndex == -1)
                                    {
                                        if (selectedIndexTemp < TableEventLoggerLineList.Count)
                                        {
                                            SelectedIndex = selectedIndexTemp;
                                        }
                                        else
                                        {
                                            SelectedIndex = TableEventLoggerLineList.Count - 1;
                                        }
                                    } 
                                }

                                if (FollowTail)
                                {
                                     // Descending puts the newest row at index 0; otherwise the
                                     // newest row is the last one.
                                     SelectedIndex = (DateColumnSortDirection == ListSortDirection.Descending) ? 0 : TableEventLoggerLineList.Count - 1;
                                }
                            };
                        }
                        // Invoke is synchronous, so the lock stays held until the UI update has
                        // finished.
                        dispatcher.Invoke(action);
                    }
                }
                catch (Exception e)
                {
                    _log.Error(e.ToString());
                }
            }
        }

        /// <summary>
        /// Fills the table from the receiver's full history with the same color and filter steps as
        /// AddInTable; while logging is active each row is inserted at the front, reversing the
        /// receiver's order, otherwise rows are appended in order.
        /// </summary>
        public void AddAllInTable()
        {
            foreach (MaestroEventData eventData in EventReceiver.EventList)
            {
                MaestroEventData data = eventData.Clone(eventData);
                UpdateColor(data);

                bool filter = EventReceiver.EventFiltersModel.GetFiltersValue(data.EventId, data.CategoryName);
                bool maestro = EventReceiver.EventFiltersModel.IsMaestroSelect(data.GmasName);
                if (filter && maestro)
                {
                    if (LogActivate)
                    {
                        TableEventLoggerLineList.Insert(0, data);
                    }
                    else
                    {
                        TableEventLoggerLineList.Add(data);
                    }
                }
                // Pumps the Windows Forms message loop after each record so a long history does
                // not freeze the UI while it loads.
                Application.DoEvents();
            }
        }

        public void ClearTableList()
        {
            TableEventLoggerLineList.Clear();
        }

        #region Events EventReceiver Methods

        /// <summary>
        /// Forwards the receiver's logging state change to this model's listeners and refreshes the
        /// LogActivate binding.
        /// </summary>
        void EventReceiver_LogActivateEvent(object sender, EventArgs e)
        {
            InvokeLogActivateChangedEvent(EventArgs.Empty);
            OnPropertyChanged("LogActivate");
        }

        void EventReceiver_EventReceivedEvent(object sender, EventArgs e)
        {
            if (OnlineMode && e is MaestroEventDataEventArgs)
            {
                AddInTable((e as MaestroEventDataEventArgs).Data);
            }
        }

        void EventReceiver_UpdateColorsEvent(object sender, EventArgs e)
        {
            UpdateColorInList();
        }

        /// <summary>
        /// The table is emptied here when the receiver raises ClearEvent, not directly by Clear
        /// below.
        /// </summary>
        void EventReceiver_ClearEvent(object sender, EventArgs e)
        {
            ClearTableList();
        }

        /// <summary>
        /// Saved settings may change the table size or filters, so the cache and the receiver are
        /// refreshed.
        /// </summary>
        void SettingsSavedEvent(object sender, EventArgs e)
        {
            UpdateSettingsModel();
        }

        #endregion 

        #region Colors Methods

        /// <summary>
        /// Color is looked up by event name and category from the shared receiver's color settings.
        /// </summary>
        void UpdateColor(MaestroEventData data)
        {
            data.BackgroundColor = EventReceiver.ColorsModel.GetColor(data.EventName, data.CategoryName);
        }

        /// <summary>
        /// Recolors rows already shown after the color settings change; new rows get their color in
        /// AddInTable.
        /// </summary>
        void UpdateColorInList()
        {
            foreach (MaestroEventData eventData in TableEventLoggerLineList)
            {
                UpdateColor(eventData);
            }
        }

        #endregion

        #region Online/Offline Mode Methods

        void SetOnlineMode()
        {
            ClearTableList();
            AddAllInTable();
            SetOnlineModeText();
        }

        #endregion

        #region Message banner Methods

        /// <summary>
        /// Sets the banner text and clears any tooltip left from earlier banner text.
        /// </summary>
        void SetOnlineModeText()
        {
            ExtraInfo = Resources.OnlineModeText;
            ExtraInfoTooltip = null;
        }

        #endregion

        #region Follow Tail Methods

        /// <summary>
        /// Follow-tail stays on while nothing is selected or the newest row is selected; e.g. with
        /// a descending sort, selecting row 3 turns it off.
        /// </summary>
        void CheckFollowTail()
        {
            if (!FollowTail || SelectedIndex == -1)
            {
                return;
            }
            if (DateColumnSortDirection == ListSortDirection.Ascending && SelectedIndex == TableEventLoggerLineList.Count - 1)
            {
                return;
            }
            if (DateColumnSortDirection == ListSortDirection.Descending && SelectedIndex == 0)
            {
                return;
            }
            FollowTail = false;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Detaches every handler added in the constructor so the shared static receiver no longer
        /// calls into this instance.
        /// </summary>
        public override void Deactivate()
        {
            EventReceiver.EventReceivedEvent -= EventReceiver_EventReceivedEvent;
            EventReceiver.LogActivateEvent -= EventReceiver_LogActivateEvent;
            EventReceiver.UpdateColorsEvent -= EventReceiver_UpdateColorsEvent;
            EventReceiver.ClearEvent -= EventReceiver_ClearEvent;

            EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings.SettingsSavedEvent -= SettingsSavedEvent;
        }

        public override void Activate()
        {
            base.Activate();

            SetOnlineModeText();
        }

        #endregion

        #region Tools Methods

        public void Clear()
        {
            // History is cleared only after the user confirms with Yes.
            DialogResult result = MessagePanel.ShowWarningMessagePanel(Resources.Maestro_Event_Logger, Resources.Clear_Are_you_sure_you_want_to_clear_the_event_history_, MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                // Clears the receiver's shared history; the table follows through
                // EventReceiver_ClearEvent.
                EventReceiver.ClearAll();
            }
        }

        /// <summary>
        /// With no selection, moves to the last row; otherwise steps one row up.
        /// </summary>
        public void Prev()
        {
            if (SelectedIndex != -1)
            {
                SelectedIndex -= 1;
            }
            else
            {
                if (TableEventLoggerLineList != null && TableEventLoggerLineList.Count > 0)
                {
                    SelectedIndex = TableEventLoggerLineList.Count - 1;
                }
            }
        }

        public void Next()
        {
            SelectedIndex += 1;
        }

        #endregion

        #region Search

        /// <summary>
        /// Searches in displayed (sorted) order from the row after the selection to the end, then
        /// wraps from the top to just before it; e.g. with 5 rows and row 3 selected, rows 4, 0, 1,
        /// 2 are checked, and the selected row itself is skipped.
        /// </summary>
        public void SearchTextNext(string text, bool matchCaseSearch, bool wholeWordSearch)
        {
            // The view is copied to a list so indexes match the displayed order used by
            // SelectedIndex.
            List<MaestroEventData> eventDataList = TableEventLoggerLineCollectionView.Cast<MaestroEventData>().ToList();

            int i;
            for (i = SelectedIndex + 1; i < eventDataList.Count; i++)
            {
                if (eventDataList[i].Search(text, matchCaseSearch, wholeWordSearch))
                {
                    SelectedIndex = i;
                    break;
                }
            }

            // Reached only when the forward pass found nothing; with no selection the forward pass
            // already covered every row, so this wrap checks nothing.
            if (i == eventDataList.Count)
            {
                for (i = 0; i < SelectedIndex; i++)
                {
                    if (eventDataList[i].Search(text, matchCaseSearch, wholeWordSearch))
                    {
                        SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Searches upward from the row above the selection, then wraps from the last row down to
        /// the selection; e.g. with 5 rows and row 1 selected, rows 0, 4, 3, 2, 1 are checked.
        /// </summary>
        public void SearchTextPrev(string text, bool matchCaseSearch, bool wholeWordSearch)
        {
            List<MaestroEventData> eventDataList = TableEventLoggerLineCollectionView.Cast<MaestroEventData>().ToList();

            int i;
            for (i = SelectedIndex - 1; i >= 0; i--)
            {
                if (eventDataList[i].Search(text, matchCaseSearch, wholeWordSearch))
                {
                    SelectedIndex = i;
                    break;
                }
            }
            if (i < 0)
            {
                // Math.Max lets a search with no selection (index -1) scan every row from the last
                // down to 0.
                for (i = eventDataList.Count - 1; i >= Math.Max(SelectedIndex, 0); i--)
                {
                    if (eventDataList[i].Search(text, matchCaseSearch, wholeWordSearch))
                    {
                        SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        #endregion

        #region Settings

        public sealed override ToolSettingsModel SettingsModel
        {
            get
            {
                // Re-read from the application context on every get, so changes in the current
                // settings are seen without caching.
                _settingsModel = EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings;
                SettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;

                _settingsModel.ResetFolders(settingsModel.UserFilesSettings);
                if (_settingsModel != null)
                {
                    // An empty filter list is filled with default filters before the settings are
                    // handed out.
                    if (_settingsModel.EventFiltersLineList.Count == 0)
                    {
                        _settingsModel.CreateEventFilters();
                    }
                }

                return _settingsModel;
            }

            set
            {
                // A value of any other settings type leaves _settingsModel null.
                _settingsModel = value as MaestroEventLoggerToolSettingsModel;
            }
        }

        /// <summary>
        /// Caches the table size and hands the current settings to the shared receiver.
        /// </summary>
        public void UpdateSettingsModel()
        {
            MaestroEventLoggerToolSettingsModel settings = (MaestroEventLoggerToolSettingsModel)SettingsModel;
            EventTableSize = settings.EventTableSize;

            EventReceiver.SettingsModel = SettingsModel;
        }

        #endregion

        /// <summary>
        /// Asks once per instance whether to enable event tracing when logging is turned on; if
        /// tracing is already enabled, no question is asked and the flag stays set, so a later
        /// turn-on can still ask.
        /// </summary>
        void CheckTraceMaestroEvents()
        {
            if (!_isFirstTime) return;
            var settings = SettingsModel as MaestroEventLoggerToolSettingsModel;
            if (settings == null) return;

            if (settings.IsTraceMaestroEvents == true) return;

            // Cleared before the prompt, so Cancel also stops further prompts.
            _isFirstTime = false;
            var btn = MessagePanel.ShowQuestionMessagePanel(Resources.Maestro_Event_Logger, Resources.Enable_Trace_Maestro_Events, MessageBoxButtons.OKCancel);
            if (btn != DialogResult.OK) return;

            settings.IsTraceMaestroEvents = true;
        }

        bool _isFirstTime = true;

    }

    #endregion
}
