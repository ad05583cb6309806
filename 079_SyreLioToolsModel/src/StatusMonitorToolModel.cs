/*
 * Drives the status monitor grid: it owns an observable collection of StatusMonitorGridRow
 * objects, the list of selected row indexes, and the enable flags for the move, select, deselect,
 * delete and save commands. Handlers placed on RowPropertyChanged are never raised by this class;
 * their invocation list is copied onto the PropertyChanged event of each row added through
 * InitData, NotifyAddGridRow or RegisterGridEvents and detached on deletion or unregistration.
 * SetRowSelectedIndexes rebuilds SelectedIndexes from the rows' IsSelected flags and recomputes
 * the command flags, and the delete and move operations act on those indexes, so it has to run
 * after selection changes. When the selected target changes, unpinned rows that already name a
 * target are switched to the new one. Signal and command text are checked against two patterns and
 * a forbidden list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SyreLio.Target.Model;
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using SyreLio.Core.Base.Strings;
using SyreLio.Settings.Model;
using System.ComponentModel;

namespace SyreLio.Tools.Model
{
    public class StatusMonitorToolModel : CommandSendingToolModel
    {
        public event PropertyChangedEventHandler RowPropertyChanged;
        /// <summary>
        /// True only while MoveRowsUp or MoveRowsDown is removing and reinserting rows, so
        /// collection changes seen in that window are reorders rather than edits.
        /// </summary>
        public bool RowsMove { get; set; }

        #region RowsDeletedEvent

        /// <summary>
        /// Event handler definition.
        /// </summary>

        public delegate void RowsDeletedEventHandler(object sender, List<StatusMonitorGridRow> e);

        /// <summary>
        /// Event handler holder.
        /// </summary>
        private RowsDeletedEventHandler m_RowsDeletedEventHandler;

        /// <summary>
        /// Raise event of add_ handler type, in order to support event subscribing from code behind.
        /// </summary>
        public event RowsDeletedEventHandler RowsDeletedEvent
        {
            // Explicit accessors keep subscribers in a private delegate that DeleteSelectedRows
            // invokes directly.
            add { m_RowsDeletedEventHandler += value; }
            remove { m_RowsDeletedEventHandler -= value; }
        }
        #endregion        

        private int _rowNumber;
        private bool _isEnabledSaveRows;
        private bool _isEnabledDeselectAllRows;
        private bool _isEnabledDeleteRows;
        private StatusMonitorToolSettingsModel _settingsModel;
        /// <summary>
        /// Compared against lower-cased text by IsLegalCommand and IsForbiddenCommand, so entries
        /// only match when stored in lower case.
        /// </summary>
        private List<string> _forbiddenCommands = new List<string>();

        /// <summary>
        /// Locked by MoveRowsUp and MoveRowsDown; it is public so other code can take the same lock
        /// around row access.
        /// </summary>
        public object RowSyncObject = new object();

        private ObservableCollection<StatusMonitorGridRow> _statusMonitorGrid = new ObservableCollection<StatusMonitorGridRow>();
        /// <summary>
        /// Filled in ascending grid order, because SetRowSelectedIndexes walks the grid from the
        /// first row.
        /// </summary>
        private List<int> _selectedIndexes = new List<int>();
        /// <summary>
        /// Rows resolve their target names through this collection when choosing a signal list.
        /// </summary>
        public TargetModelsCollection Targets = new TargetModelsCollection();
        private ObservableCollection<string> _targetsNames = new ObservableCollection<string>();
        private bool _isEnableMoveRowsUp = true;
        private bool _isEnabledSelectAllRows = true;
        private bool _isEnableMoveRowsDown = true;

        /// <summary>
        /// Matches exactly two letters followed by a bracketed number, ignoring case, e.g.
        /// "MF[24]". The second pattern takes a letter followed by up to eleven letters, digits,
        /// underscores or commas, since the commas inside the character class are literal.
        /// </summary>
        private static Regex indexedIdentifier = new Regex(@"^[a-z]{2}\[[0-9]+\]$",
                                                          RegexOptions.IgnoreCase);
        private static Regex legalParmeter = new Regex(@"^[a-z][a-z,0-9,_]{0,11}$",
                                                      RegexOptions.IgnoreCase);

        #region Constructor

        public StatusMonitorToolModel()
            : base()
        {
            // Running SetRowSelectedIndexes on the still-empty grid turns off move, delete and
            // deselect while select-all stays enabled.
            SelectedTargetChanged += new TargetSelectionChangeHandler(StatusMonitorToolModel_SelectedTargetChanged);
            SetRowSelectedIndexes();
        }

        /// <summary>
        /// the function update the target name and the target text in status monitor grid rows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        void StatusMonitorToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            try
            {
                if (eventArgs.NewTarget != null)
                {
                    string newTargetName = eventArgs.NewTarget.Name;
                    StatusMonitorGridRow row = null;
                    for (int i = 0; i < _statusMonitorGrid.Count; i++)
                    {
                        row = _statusMonitorGrid[i];

                        // Pinned rows and rows still showing no target keep their value; the new
                        // name is applied only when it appears in TargetsNames. Exceptions raised
                        // here are caught and discarded, and rows already changed keep the new
                        // name.
                        if (row.Pinned == false && !string.IsNullOrEmpty(row.TargetName) && row.TargetName != NotationConventions.NoneAstr)
                        {
                            if (_targetsNames.Contains(newTargetName) && row.TargetName != newTargetName)
                            {
                                row.TargetName = newTargetName;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion Constructor

        #region Public Section

        public ObservableCollection<StatusMonitorGridRow> StatusMonitorGrid
        {
            get
            {
                return _statusMonitorGrid;
            }
            set
            {
                // Replacing the collection does not attach RowPropertyChanged handlers to the new
                // rows; RegisterGridEvents does that.
                if (_statusMonitorGrid != value)
                {
                    _statusMonitorGrid = value;
                    NotifyPropertyChanged("StatusMonitorGrid");
                }
            }
        }

        /// <summary>
        /// Rebuilt only by SetRowSelectedIndexes.
        /// </summary>
        public List<int> SelectedIndexes
        {
            get { return _selectedIndexes; }
            set { _selectedIndexes = value; }
        }

        public int RowNumber
        {
            get { return _rowNumber; }
            set { _rowNumber = value; }
        }

        public ObservableCollection<string> TargetsNames
        {
            get
            {
                return _targetsNames;
            }
            set
            {
                if (_targetsNames != value)
                {
                    _targetsNames = value;
                    NotifyPropertyChanged("TargetsNames");
                }
            }
        }

        public bool IsEnableMoveRowsUp
        {
            get { return _isEnableMoveRowsUp; }
            set
            {
                if (_isEnableMoveRowsUp != value)
                {
                    _isEnableMoveRowsUp = value;
                    NotifyPropertyChanged("IsEnableMoveRowsUp");
                }
            }
        }

        /// <summary>
        /// These enable flags notify on every assignment without comparing values.
        /// </summary>
        public bool IsEnabledSelectAllRows
        {
            get
            {
                return _isEnabledSelectAllRows;
            }
            set
            {
                _isEnabledSelectAllRows = value;
                NotifyPropertyChanged("IsEnabledSelectAllRows");
            }
        }

        public bool IsEnabledSaveRows
        {
            get
            {
                return _isEnabledSaveRows;
            }
            set
            {
                _isEnabledSaveRows = value;
                NotifyPropertyChanged("IsEnabledSaveRows");
            }
        }

        public bool IsEnabledDeselectAllRows
        {
            get
            {
                return _isEnabledDeselectAllRows;
            }
            set
            {
                _isEnabledDeselectAllRows = value;
                NotifyPropertyChanged("IsEnabledDeselectAllRows");
            }
        }

        public bool IsEnableMoveRowsDown
        {
            get { return _isEnableMoveRowsDown; }
            set
            {
                if (_isEnableMoveRowsDown != value)
                {
                    _isEnableMoveRowsDown = value;
                    NotifyPropertyChanged("IsEnableMoveRowsDown");
                }
            }
        }

        public bool IsEnabledDeleteRows
        {
            get
            {
                return _isEnabledDeleteRows;
            }
            set
            {
                _isEnabledDeleteRows = value;
                NotifyPropertyChanged("IsEnabledDeleteRows");
            }
        }

        /// <summary>
        /// The settings are resolved on first read: an entry stored under ID in the current
        /// settings is reused, otherwise a new one is created, has its folders reset from the user
        /// file settings and is registered under ID. A stored entry of another type casts to null,
        /// and the lookup runs again on the next read.
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    SettingsModel settingsManager = EASApplicationContext.Instance.CurrentSettingsModel;

                    if (settingsManager.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = settingsManager.ToolSettings[ID] as StatusMonitorToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new StatusMonitorToolSettingsModel();
                        _settingsModel.ResetFolders(settingsManager.UserFilesSettings);
                        settingsManager.ToolSettings[ID] = _settingsModel;
                    }
                }

                return _settingsModel;
            }
            set
            {
                _settingsModel = value as StatusMonitorToolSettingsModel;
            }
        }

        /// <summary>
        /// Propterty for selected target name binding.
        /// </summary>
        public bool IsDropDownOpen { get; set; }

        /// <summary>
        /// create 20 empty rows for status monitor grid
        /// </summary>
        public void InitData()
        {
            // Handlers are detached before Clear because the old rows cannot be reached
            // afterwards; then twenty new rows are added and given the handlers.
            this.UnregisterGridEvents();
            StatusMonitorGrid.Clear();
            for (int i = 0; i < 20; i++)
            {
                StatusMonitorGridRow statusMonitorGridRow = new StatusMonitorGridRow(this);
                StatusMonitorGrid.Add(statusMonitorGridRow);
            }
            this.RegisterGridEvents();
        }

        /// <summary>
        /// Typed text naming a known target is committed to TargetName; otherwise the text reverts
        /// to the current TargetName, which the row keeps non-empty.
        /// </summary>
        public void UpdateTargetsList(StatusMonitorGridRow row)
        {
            if (TargetsNames.Contains(row.TargetText))
            {
                row.TargetName = row.TargetText;
            }
            else
            {
                row.TargetText = row.TargetName;
            }
        }

        /// <summary>
        /// Empty text is valid. "Al[1]" passes the indexed pattern, "speed_1" passes the parameter
        /// pattern, and "1abc" fails both. A null value reaches Regex.Match, which throws
        /// ArgumentNullException.
        /// </summary>
        public bool IsSignalTextValid(string signalText)
        {
            if (signalText == "")
                return true;

            Match match = indexedIdentifier.Match(signalText);
            if (match.Success)
                return true; // e.g. Al[1] or MF[24]

            // If not indexed identifier it may be just a legal parmeter
            match = legalParmeter.Match(signalText);
            if (match.Success)
                return true;

            return false;
        }

        /// <summary>
        /// The whole command must differ from "(None)", contain no '.' or '=', and, once
        /// lower-cased, be absent from the forbidden list.
        /// </summary>
        public bool IsLegalCommand(string command)
        {
            // Valid parameter is legal, 
            if (command != "(None)" && !command.Contains(".") && !command.Contains("=") && !_forbiddenCommands.Contains(command.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first two characters are checked, e.g. "MF[24]" is tested as "mf", unlike
        /// IsLegalCommand, which tests the whole text.
        /// </summary>
        public bool IsForbiddenCommand(string command)
        {
            string commandKey = command;
            if (command.Length > 2)
                commandKey = commandKey.Substring(0, 2);

            return _forbiddenCommands.Contains(commandKey.ToLower());
        }

        /// <summary>
        /// update the _selectedIndexes list with the selectd rows indexes
        /// update undo redo settings
        /// </summary>
        public void SetRowSelectedIndexes()
        {
            // Both move flags are first re-enabled and then switched off as rules apply. For
            // example, with five rows, selecting 1 and 2 leaves both moves on, selecting 1 and 3
            // turns both off, and a selection that includes row 0 turns off moving up. IndexOf
            // finds rows by reference.
            IsEnableMoveRowsDown = true;
            IsEnableMoveRowsUp = true;
            SelectedIndexes.Clear();
            int selectedRows = 0;
            bool areConsecutiveRows = true;
            int prevIndexedRow = -1;
            foreach (StatusMonitorGridRow gridRow in StatusMonitorGrid)
            {
                if (gridRow.IsSelected)
                {
                    selectedRows++;
                    // Checing if there are any non-selected rows in the middle of selected rows
                    if (prevIndexedRow >= 0 && StatusMonitorGrid.IndexOf(gridRow) != prevIndexedRow + 1)
                    {
                        areConsecutiveRows = false;
                    }
                    prevIndexedRow = StatusMonitorGrid.IndexOf(gridRow);
                    SelectedIndexes.Add(StatusMonitorGrid.IndexOf(gridRow));
                    if (StatusMonitorGrid.Last() == gridRow)
                    {
                        IsEnableMoveRowsDown = false;
                    }
                    if (StatusMonitorGrid.First() == gridRow)
                    {
                        IsEnableMoveRowsUp = false;
                    }
                    IsEnabledDeleteRows = true;
                    IsEnabledDeselectAllRows = true;
                    IsEnabledSelectAllRows = true;
                }
            }

            if (areConsecutiveRows == false)
            {
                IsEnableMoveRowsUp = false;
                IsEnableMoveRowsDown = false;
            }

            // Select-all is turned off once every row is selected; the zero check keeps an empty
            // grid from counting as fully selected.
            if (selectedRows == _statusMonitorGrid.Count && selectedRows != 0)
            {
                IsEnabledSelectAllRows = false;
            }

            // With nothing selected, the flags turned on inside the loop are reset, while
            // IsEnabledSelectAllRows keeps its previous value.
            if (SelectedIndexes.Count == 0)
            {
                // All grid rows are unselected
                IsEnableMoveRowsDown = false;
                IsEnableMoveRowsUp = false;
                IsEnabledDeleteRows = false;
                IsEnabledDeselectAllRows = false;
            }
        }

        /// <summary>
        /// Returns the legality check only and changes no rows.
        /// </summary>
        public bool SetSignalsInGridBySignal(string newSignal)
        {
            if (!newSignal.Contains(".") && IsLegalCommand(newSignal))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the start of the run of empty rows at the end of the grid, or Count when the
        /// last row is in use. For example, rows [used, empty, used, empty, empty] give 3, an
        /// all-empty grid gives 0, and an empty grid gives 0.
        /// </summary>
        public int FindIndexToAppend()
        {
            int index = -1;

            for (int i = 0; i < _statusMonitorGrid.Count; i++)
            {
                // A position is recorded only when no run is open, so index marks where the
                // current run of empty rows began.
                if (index == -1 &&
                    _statusMonitorGrid[i].TargetName == NotationConventions.NoneAstr &&
                    (string.IsNullOrEmpty(_statusMonitorGrid[i].Signal) || _statusMonitorGrid[i].Signal == NotationConventions.None))
                {
                    index = i;
                }

                // Any used row cancels the open run, so only a run that reaches the end survives
                // the loop.
                if (_statusMonitorGrid[i].TargetName != NotationConventions.NoneAstr ||
                    (!string.IsNullOrEmpty(_statusMonitorGrid[i].Signal) && _statusMonitorGrid[i].Signal != NotationConventions.None))
                {
                    index = -1;
                }
            }

            if (index == -1)
                index = _statusMonitorGrid.Count;

            return index;
        }

        /// <summary>
        /// add status monitor grid row
        /// </summary>
        public void NotifyAddGridRow()
        {
            // The row gets each RowPropertyChanged handler before it is added, so listeners
            // receive its first changes.
            StatusMonitorGridRow row = new StatusMonitorGridRow(this);
            if (RowPropertyChanged != null)
            {
                foreach (PropertyChangedEventHandler handler in RowPropertyChanged.GetInvocationList())
                {
                    row.PropertyChanged += handler;
                }
            }
            StatusMonitorGrid.Add(row);

            if (StatusMonitorGrid.Count != 0)
            {
                IsEnabledSelectAllRows = true;
                IsEnabledSelectAllRows = true;
                IsEnabledSaveRows = true;
            }
            else
            {
                IsEnabledSelectAllRows = false;
                IsEnabledSaveRows = false;
            }
        }

        /// <summary>
        /// delete the selected rows in the status monitor grid
        /// update SetRowSelectedIndexes and undo redo settings
        /// </summary>
        public void DeleteSelectedRows()
        {
            // Copy the deleted rows temporarly for undo/redo action
            List<StatusMonitorGridRow> deletedRows = new List<StatusMonitorGridRow>();
            
            // Indexes are ascending, so removing from the highest down keeps the lower ones valid.
            // With [1,3], row 3 goes first and then row 1; going forward, index 3 would hit the
            // old row 4. deletedRows therefore ends up in descending index order.
            for (int i = _selectedIndexes.Count - 1; i >= 0; i--)
            {
                int index = _selectedIndexes.ElementAt(i);
                if (RowPropertyChanged != null)
                {
                    foreach (PropertyChangedEventHandler handler in RowPropertyChanged.GetInvocationList())
                    {
                        StatusMonitorGrid[index].PropertyChanged -= handler;
                    }
                }
                // Keep deleted rows for undo/redo settings
                deletedRows.Add(StatusMonitorGrid[index]);
                StatusMonitorGrid.RemoveAt(index);            
            }

            // The deleted rows were the selected ones, so recomputing clears SelectedIndexes and
            // turns off move, delete and deselect.
            if (_selectedIndexes.Count > 0)
            {
                SetRowSelectedIndexes();
            }
                
            if (StatusMonitorGrid.Count != 0)
            {
                IsEnabledSelectAllRows = true;
                IsEnabledSaveRows = true;
            }
            else
            {
                IsEnabledSelectAllRows = false;
                IsEnabledSaveRows = false;
            }
            
            
            // Move commands forward to Undo/Redo changes (update settings)
            if (m_RowsDeletedEventHandler != null)
            {
                // Subscribers receive the removed rows, highest original index first.
                m_RowsDeletedEventHandler(this, deletedRows);
            }
        }

        /// <summary>
        /// select all the rows in the stetus monitor grid
        /// update SetRowSelectedIndexes and undo redo settings
        /// </summary>
        public void SelectAllRows()
        {
            // Each IsSelected change goes through the row's setter, so attached handlers see every
            // row change; select-all is then disabled even when the grid is empty.
            foreach (StatusMonitorGridRow row in StatusMonitorGrid)
            {
                row.IsSelected = true;
            }
            SetRowSelectedIndexes();
            IsEnabledSelectAllRows = false;
        }

        /// <summary>
        /// deselect all the rows in the status monitor grid
        /// update SetRowSelectedIndexes and undo redo settings
        /// </summary>
        public void DeselectAllRows()
        {
            foreach (StatusMonitorGridRow row in StatusMonitorGrid)
            {
                row.IsSelected = false;
            }
            // Rebuilding the indexes after clearing every flag turns off move, delete and
            // deselect.
            SetRowSelectedIndexes();
            IsEnabledSelectAllRows = true;
        }

        /// <summary>
        /// Move the selected grid rows one row up and reselect them.
        /// </summary>
        public void MoveRowsUp()
        {
            // Lock is needed to avoid null references on row arguments from inconsistent binding changes.
            lock (RowSyncObject)
            {
                RowsMove = true;
                // Each selected row swaps places with the row above by removing both and inserting
                // them back in reverse order. Going up in index order lets a block move intact:
                // for [2,3], row 2 swaps with 1 and row 3 then swaps with the old row 1, leaving
                // the block at 1 and 2. A row at index 0 is skipped.
                for (int i = 0; i < _selectedIndexes.Count; i++)
                {
                    int currentIndex = _selectedIndexes.ElementAt(i);
                    if (currentIndex > 0)
                    {
                        StatusMonitorGridRow prevRow = _statusMonitorGrid[currentIndex - 1];
                        StatusMonitorGridRow selectedRow = _statusMonitorGrid[currentIndex];
                        _statusMonitorGrid.Remove(prevRow);
                        _statusMonitorGrid.Remove(selectedRow);
                        if (currentIndex - 1 == _statusMonitorGrid.Count)
                        {
                            _statusMonitorGrid.Add(selectedRow);
                        }
                        else
                        {
                            _statusMonitorGrid.Insert((currentIndex - 1), selectedRow);
                        }
                        if (currentIndex == _statusMonitorGrid.Count)
                        {
                            _statusMonitorGrid.Add(prevRow);
                        }
                        else
                        {
                            _statusMonitorGrid.Insert(currentIndex, prevRow);
                        }
                    }
                }

                RowsMove = false;

                // Selection flags stay on the moved row objects, so rebuilding the indexes picks
                // up their new positions.
                SetRowSelectedIndexes();
            }
        }

        /// <summary>
        /// Move the selected grid rows one row down and reselect them.
        /// </summary>
        public void MoveRowsDown()
        {
            // Lock is needed to avoid null references on row arguments from inconsistent binding changes.
            lock (RowSyncObject)
            {
                RowsMove = true;
                // Oposite order to avoid deselecting rows
                for (int i = _selectedIndexes.Count - 1; i >= 0; i--)
                {
                    int currentIndex = _selectedIndexes.ElementAt(i);
                    if (currentIndex < _statusMonitorGrid.Count - 1)
                    {
                        StatusMonitorGridRow selectedRow = StatusMonitorGrid[currentIndex];
                        StatusMonitorGridRow nextRow = _statusMonitorGrid[currentIndex + 1];
                        _statusMonitorGrid.Remove(selectedRow);
                        _statusMonitorGrid.Remove(nextRow);
                        if (currentIndex == _statusMonitorGrid.Count)
                        {
                            _statusMonitorGrid.Add(nextRow);
                        }
                        else
                        {
                            _statusMonitorGrid.Insert(currentIndex, nextRow);
                        }

                        if (currentIndex + 1 == _statusMonitorGrid.Count)
                        {
                            _statusMonitorGrid.Add(selectedRow);
                        }
                        else
                        {
                            _statusMonitorGrid.Insert((currentIndex + 1), selectedRow);
                        }
                    }
                }

                RowsMove = false;
                SetRowSelectedIndexes();
            }
        }

        #region Register/Unregister from StatusMonityorGrid PropertyChanged Events
        /// <summary>
        /// Does nothing when RowPropertyChanged has no subscribers. Delegate combination keeps
        /// duplicates, so a second call without UnregisterGridEvents makes each handler run twice
        /// per change.
        /// </summary>
        public void RegisterGridEvents()
        {
            if (this.RowPropertyChanged == null)
                return;

            foreach (StatusMonitorGridRow row in this.StatusMonitorGrid)
            {
                foreach (PropertyChangedEventHandler handler in this.RowPropertyChanged.GetInvocationList())
                {
                    row.PropertyChanged += handler;
                }
            }
        }

        /// <summary>
        /// Removes only the handlers currently on RowPropertyChanged; a handler taken off that
        /// event earlier stays attached to the rows.
        /// </summary>
        public void UnregisterGridEvents()
        {
            if (this.RowPropertyChanged == null)
                return;

            foreach (StatusMonitorGridRow row in this.StatusMonitorGrid)
            {
                foreach (PropertyChangedEventHandler handler in this.RowPropertyChanged.GetInvocationList())
                {
                    row.PropertyChanged -= handler;
                }
            }
        }
        #endregion

        #region CollectionChanged event

        /// <summary>
        /// Event handler holder.
        /// </summary>
        private NotifyCollectionChangedEventHandler m_NotifyCollectionChangedEventHandler;

        /// <summary>
        /// Raise event of add_ handler type, in order to support event subscribing from code behind.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { m_NotifyCollectionChangedEventHandler += value; }
            remove { m_NotifyCollectionChangedEventHandler -= value; }
        }
        #endregion

        #endregion      

        #region string constants

        public override string HelpKey
        {
            get
            {
                // The help key depends on whether the tool is shown floating.
                return IsFloating ? "FloatingStatusMonitorToolModel" : "StatusMonitorToolModel";
            }
        }
        #endregion
    }
}
