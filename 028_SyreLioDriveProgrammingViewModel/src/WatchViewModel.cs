/*
 * Drives a debugger watch grid: it keeps an observable list of watch rows in step with a loaded
 * watch model and sends that model's list to the debugger whenever entries change. Rows are added,
 * renamed or removed through internal calls from the row view models, and every model change is
 * followed by an UPDATE_WATCH_LIST debug command. Messenger events for project changes,
 * communication and parameter changes refresh the program symbol list, the autocomplete list and
 * row values. A name is classed as a program variable when it matches the parsed symbols, or as a
 * drive command when the device personality's command table marks it. An empty row is kept in the
 * grid so the user always has somewhere to type a new name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Programs;
using SyreLio.DriveProgramming.Debugger;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.Base.Strings;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.DriveProgramming.ViewModel
{
    public class WatchViewModel : ObservableObject, IDisposable
    {
        #region ctor

        public WatchViewModel(DriveProgrammingViewModel vm)
        {
            _driveProgrammingViewModel = vm;

            // Assigned through the property setter so the collection-changed handler is hooked
            // before any row is added.
            Items = new ObservableCollection<WatchVariableViewModel>();
            // Removing a row is allowed only when one is selected and it is not the trailing empty
            // row; see CanRemoveWatchRow.
            CmdRemoveWatchItem = new DelegateCommand(OnRemoveWatchRow, CanRemoveWatchRow);
            CmdRemoveAllWatchItems = new DelegateCommand(OnRemoveAllWatchRows, canRemoveAllWatchRows);
            CmdCloseAutoComplete = new DelegateCommand(OnClseAutoCompletePopup);
            Messenger.Instance.GetEvent<DebugNotification>().Subscribe(OnDebugerNotification);
            _symbols = null;

            Messenger.Instance.GetEvent<ActiveProjectChangeNotification>().Subscribe(OnUpdateProgramVariables);
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(OnCommunication);
            Messenger.Instance.GetEvent<ParameterChangedEvent>().Subscribe(OnParameterUpdate);
            _watchModel = null;
            _AutoCompleteList = new ObservableCollection<SymbolInfo>();

        }

        #endregion ctor

        private DebugModel DebugModel { get { return _driveProgrammingViewModel.DebugModel; } }

        public DelegateCommand CmdRemoveWatchItem { get; set; }
        /// <summary>
        /// Order matters: the watch model drops the variable and the debugger gets the new list
        /// before the row leaves the grid. Then the selection is cleared and an empty entry row is
        /// added back if none is left.
        /// </summary>
        private void OnRemoveWatchRow()
        {
            if (SelectedVariable != null)
            {
                if (_watchModel != null)
                {
                    _watchModel.RemoveWatchItem(SelectedVariable.Variable);
                }
                UpdateDebuggerVariableList();
                // Removing from Items also raises a Remove action, which the collection handler
                // passes on to RemoveVariable and which makes every remaining row renotify RowNum.
                Items.Remove(SelectedVariable);
                SelectedVariable = null;
                EnsureEmptyRow();
            }
        }

        private bool CanRemoveWatchRow()
        {
            // EnsureEmptyRow appends the blank entry row at the end, so the last row is taken to
            // be that row and is not removable.
            WatchVariableViewModel lastItem = null;
            if (Items != null && Items.Count > 0)
                lastItem = Items.Last();
            return SelectedVariable != null && lastItem != SelectedVariable;
        }

        public DelegateCommand CmdRemoveAllWatchItems { get; set; }
        private void OnRemoveAllWatchRows()
        {
            // Copied to a list so the loop is not iterating over the collection that is cleared
            // afterwards.
            var temp_v = Items.ToList();
            foreach (var v in temp_v)
            {
                if (_watchModel != null)
                {
                    // Each variable is removed here explicitly because Items.Clear raises a Reset
                    // action rather than Remove, so the collection handler would not detach them.
                    _watchModel.RemoveWatchItem(v.Variable);
                }
                SelectedVariable = null;
            }
            UpdateDebuggerVariableList();
            Items.Clear();
            EnsureEmptyRow();
        }

        /// <summary>
        /// One row is the permanent empty entry row, so "remove all" is offered only once at least
        /// one real variable sits beside it.
        /// </summary>
        private bool canRemoveAllWatchRows()
        {
            if (Items.Count > 1) return true;
            return false;
        }


        public DelegateCommand CmdCloseAutoComplete { get; set; }
        private void OnClseAutoCompletePopup()
        {
            if (SelectedVariable != null)
                SelectedVariable.IsEditing = false;
        }

        #region driver events
        private void OnDebugerNotification(DebugerStep step)
        {
        }

        /// <summary>
        /// On every debugger status change the symbols and row flags are refreshed, passing the
        /// cached symbols so no reparse is requested.
        /// </summary>
        private void _debugModel_OnDebuggerStatusChanged(DebuggerStatuses status)
        {
            log.Info(string.Format("Status = {0}", status));
            OnUpdateProgramVariables(new ActiveProjectChangeNotificationData() {Symbols = _symbols});
        }

        /// <summary>
        /// Matches rows whose name equals the parameter's full name, ignoring case, and shows the
        /// new value as text; rows with other names are untouched.
        /// </summary>
        private void OnParameterUpdate(ParameterChangedEventArgs data)
        {
            foreach (var watchViewModel in Items)
            {
                if (String.Equals(watchViewModel.VarName, data.FullName, StringComparison.InvariantCultureIgnoreCase))
                {
                    watchViewModel.VarValue = data.NewValue.ToString();
                }
            }
        }



        /// <summary>
        /// Copies a debugger watch result into a row and marks the row as holding a real variable.
        /// The tooltip shows the error text, or nothing when the error is null or empty.
        /// </summary>
        private void UpdateRow(WatchPair dvw, WatchVariableViewModel v)
        {
            v.IsEmptyVar = false;

            if (v.VarValue != dvw.StringValue)
                v.VarValue = dvw.StringValue;

            v.VarType = dvw.VariableType;
            v.ShowHex = dvw.ShowHex;
            v.ValueRecivedOK = dvw.IsValid;
            v.ValueTooltip = string.IsNullOrEmpty(dvw.Error) ? null : dvw.Error;
        }

        #endregion driver events

        #region getting properties for data grid

        /// <summary>
        /// indx defaults to 1 and is only overwritten for array symbols. Array symbols (ArraySize
        /// &gt; 1) match by the regex Name[digits], which is case-sensitive and not anchored, and
        /// they never fall back to a plain name match. Other symbols match by case-insensitive
        /// equality. Example: symbol "arr" with ArraySize 5 and name "arr[3]" returns arr with indx
        /// 3, while "arr" alone skips it. Symbols are tried in list order and the first match wins.
        /// </summary>
        public SymbolInfo GetSymbol(string name, out int indx)
        {
            indx = 1;
            if (string.IsNullOrEmpty(name) || _symbols == null)
                return null;
            foreach (var symbolInfo in _symbols)
            {
                if (symbolInfo.ArraySize > 1)
                {
                    var reString = string.Format(@"{0}\[(?<indx>\d+)\]", symbolInfo.Name);
                    var m = Regex.Match(name, reString);
                    if (!m.Success) continue;
                    indx = int.Parse(m.Groups["indx"].Value);
                    return symbolInfo;
                }

                if (String.Equals(symbolInfo.Name, name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return symbolInfo;
                }
            }
            return null;
        }
        /// <summary>
        /// Program symbols take precedence; a name not found there is classed as a drive command
        /// only if the personality table marks it, otherwise None.
        /// </summary>
        public SymbolType GetSymbolType(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                if (_symbols != null && _symbols.Count > 0)
                {
                    int indx;
                    var sy = GetSymbol(name, out indx);
                    if (sy != null)
                        return sy.SymbolType;
                }
                if (IsDriveParameterOrCommand(name))
                    return SymbolType.DriveCommand;
            }
            return SymbolType.None;
        }

        /// <summary>
        /// An empty name counts as valid so the blank entry row is not flagged. Forbidden commands
        /// are always rejected. Otherwise a valid drive command known to the personality passes.
        /// Failing that, a matched symbol passes when indx does not exceed its ArraySize: with
        /// ArraySize 5, "arr[5]" is valid and "arr[6]" is not. Non-array matches keep indx 1, so
        /// they pass whenever their ArraySize is at least 1.
        /// </summary>
        public bool IsValidVarName(string varName)
        {

            if (string.IsNullOrEmpty(varName))
                return true;
            if (DriveProgrammingUtils.IsForbiddenCommand(varName))
                return false;

            var b = DriveProgrammingUtils.IsValidDriveCommand(varName) && IsDriveParameterOrCommand(varName);
            if (b == false && _symbols != null)
            {
                int indx;
                var sy = GetSymbol(varName, out indx);

                if (sy != null)
                    if (indx <= sy.ArraySize)
                        return true;
            }
            return b;
        }

        private DrivePersonalityModel _personality;

        /// <summary>
        /// Loaded lazily from the default personality for the debug target's device type and then
        /// cached. If the default is not a DrivePersonalityModel the field stays null, and the
        /// lookup is repeated on the next read.
        /// </summary>
        public DrivePersonalityModel Personality
        {
            get
            {
                if (_personality == null)
                {
                    var devType = PersonalityUtils.GetTargetDeviceType((DebugModel).Target);
                    var p = PersonalitiesRepository.Instance.GetDefaultPersonality(devType);
                    _personality = p as DrivePersonalityModel;
                }
                return _personality;
            }
            private set { _personality = value; }
        }

        /// <summary>
        /// A name counts only when it has valid drive command syntax and its entry in the
        /// personality's MenemTabArr is greater than zero. With no personality available, the
        /// answer is false.
        /// </summary>
        public bool IsDriveParameterOrCommand(string paramName)
        {
            if (Personality != null && DriveProgrammingUtils.IsValidDriveCommand(paramName))
            {
                var cmdIndex = Personality.GetIndexInMenemTabArr(paramName);
                if (_personality.MenemTabArr[cmdIndex] > 0)
                    return true;
            }
            return false;

        }

        #endregion getting properties for data grid

        #region IDisposable methods

        public void Dispose()
        {
        }

        #endregion IDisposable methods

        #region INetModelPropertyChanged IMPLEMENTATION

        public ObservableCollection<WatchVariableViewModel> Items
        {
            get { return _items; }
            // Moves the CollectionChanged handler from the old collection to the new one so only
            // the current list drives the watch model.
            private set
            {
                if (_items != null)
                    _items.CollectionChanged -= _items_CollectionChanged;
                _items = value;
                _items.CollectionChanged += _items_CollectionChanged;

                RaisePropertyChanged("Items");
            }
        }

        /// <summary>
        /// Remove: each removed row's variable leaves the watch model, and all rows renotify RowNum
        /// because numbers after the gap shift down. Add: every row re-executes its refresh
        /// command, not only the new one. The "remove all" command state is refreshed for every
        /// action, including Reset from Clear.
        /// </summary>
        void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                //the item was removed - remove it from watch list
                foreach (var rm in e.OldItems)
                {
                    var wp = rm as WatchVariableViewModel;
                    RemoveVariable(wp.Variable);
                    foreach (var v in Items)
                    {
                        v.NotifyPropertyChanged("RowNum");
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var wp in Items)
                {
                    wp.CmdRefreshValue.Execute();
                }
            }
            CmdRemoveAllWatchItems.RaiseCanExecuteChanged();
        }

        public WatchVariableViewModel SelectedVariable
        {
            get { return _SelectedVariable; }
            // The remove command's availability depends on the selection, so it is re-evaluated
            // only on an actual change.
            set
            {
                if (_SelectedVariable != value)
                {
                    _SelectedVariable = value;
                    RaisePropertyChanged("SelectedVariable");
                    CmdRemoveWatchItem.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion INetModelPropertyChanged IMPLEMENTATION


        /// <summary>
        /// Scans all rows for a null or empty name and appends a new blank row only when none
        /// exists. This keeps at most one added per call, placed last, which CanRemoveWatchRow
        /// relies on.
        /// </summary>
        public void EnsureEmptyRow()
        {
            bool hasEmpty = false;
            foreach (var wVm in Items)
            {
                if (String.IsNullOrEmpty(wVm.VarName)) hasEmpty = true;
            }
            if (!hasEmpty)
            {
                Items.Add(new WatchVariableViewModel(this));
                CmdRemoveWatchItem.RaiseCanExecuteChanged();
            }
                
        }

        #region private VARS

        private ObservableCollection<WatchVariableViewModel> _items;
        private WatchVariableViewModel _SelectedVariable;

        #endregion private VARS

        #region model communication

        /// <summary>
        /// Does nothing until a watch model is loaded. After adding to the model and pushing the
        /// list to the debugger, it reads the current value and writes it into every row with the
        /// same name, ignoring case. The value is null when the debugger is not running or the read
        /// fails.
        /// </summary>
        internal void AddVariable(WatchPair variable)
        {
            if (_watchModel != null)
            {
                _watchModel.AddWatchItem(variable);
                UpdateDebuggerVariableList();
                var value = RefreshVariable(variable.VariableName);
                var res = Items.Where(v => String.Equals(v.VarName, variable.VariableName, StringComparison.InvariantCultureIgnoreCase));
                foreach (var watchVariableViewModel in res)
                {
                    watchVariableViewModel.VarValue = value;
                }
                RaisePropertyChanged("Items");
            }
        }
        /// <summary>
        /// Also reached from the collection handler whenever a row is removed from Items.
        /// </summary>
        internal void RemoveVariable(WatchPair wp)
        {
            if (_watchModel != null)
            {
                _watchModel.RemoveWatchItem(wp);
                UpdateDebuggerVariableList();
            }
        }

        /// <summary>
        /// Ignored when either the pair or the watch model is null; the debugger list is not resent
        /// here.
        /// </summary>
        internal void RenameVariable(WatchPair variable,string value)
        {
            if (variable != null && _watchModel!=null)
            {
                _watchModel.RenameVariable(variable, value);
            }
        }


        #endregion model communication

        #region IReactOnProjectChange Members

        /// <summary>
        /// The change handler is moved from the previous model to the new one. A null model stops
        /// after unsubscribing. A model that is not a WatchModel leaves _watchModel null but still
        /// continues, so the list rebuild and debugger update do nothing.
        /// </summary>
        public void AcceptLoadedModel(IWatchModel model)
        {
            if (_watchModel != null)
            {
                _watchModel.OnWatchModelChanged -= OnWatchModelChanged;
            }

            _watchModel = model as WatchModel;

            if (_watchModel != null)
            {
                _watchModel.OnWatchModelChanged += OnWatchModelChanged;
            }
            if(model==null) 
                return;
            log.Debug("AcceptLoadedModel START");
            UpdateWatchList();
            // The flag makes sure the debugger status handler is attached once, however many
            // models are loaded.
            if (!_debugerEventsWiredup && DebugModel != null)
            {
                DebugModel.OnDebuggerStatusChanged += _debugModel_OnDebuggerStatusChanged;
                _debugerEventsWiredup = true;
            }
            EnsureEmptyRow();
            UpdateDebuggerVariableList();
            log.Debug("AcceptLoadedModel END");
        }

        /// <summary>
        /// Set once the debugger status handler is attached; it is never reset.
        /// </summary>
        private bool _debugerEventsWiredup;

        /// <summary>
        /// Rebuilds the grid from the model. Clear raises Reset, so no variables are removed from
        /// the model. Null pairs, pairs with empty names and pairs already shown (compared by
        /// reference) are skipped, so the blank row must be added back afterwards.
        /// </summary>
        private void UpdateWatchList()
        {
            if (_watchModel != null)
            {
                Items.Clear();
                for (var i = 0; i < _watchModel.WacthList.Count; i++)
                {

                    var wp = _watchModel.WacthList[i];
                    if (wp != null && !IsInWatchList(wp) && !string.IsNullOrEmpty(wp.VariableName))
                    {
                        Items.Add(new WatchVariableViewModel(wp, this));
                        log.Debug(string.Format("Items.Add [{0}]", wp.VariableName));
                    }
                }

            }

        }

        private bool IsInWatchList(WatchPair wp)
        {
            foreach (var wVm in Items)
            {
                if (wVm.Variable == wp)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Symbols are reloaded only when the event's project is the selected one and a target is
        /// active. Without supplied symbols they are parsed from the project for the single-axis
        /// target's firmware version. The autocomplete list is then rebuilt. Row flags, command
        /// states and name tooltips are renotified for every row whether or not the symbols
        /// changed.
        /// </summary>
        public void OnUpdateProgramVariables(ActiveProjectChangeNotificationData data)
        {
            var toolModel = _driveProgrammingViewModel.ToolModel as DriveUPtoolModel;
            if (data.Project == toolModel.SelectedProject && toolModel.ActiveTarget != null)
            {
                if (data.Symbols == null && data.Project != null)
                {
                    var t = toolModel.ActiveTarget as SingleAxisTargetModel;
                    if(t != null)
                    {
                        var parser = data.Project.GetParser(t.FirmwareVersion);
                        _symbols = parser != null ? parser.GetVariableList() : null;
                    }
                }
                else
                {
                    _symbols = data.Symbols;

                }
                AutoCompleteList = GetComplitionList(DebugModel.Target);
            }
            
            foreach (var variableVm in Items)
            {
                variableVm.NotifyPropertyChanged("IsValidVariable");
                variableVm.NotifyPropertyChanged("SymbolType");
                variableVm.NotifyPropertyChanged("IsReadOnly");
                variableVm.UpdateCommandsUI();
                variableVm.VarNameTooltip = GetCompletionText(variableVm.VarName);
            }
        }



        #endregion

        #region IWatchable Members

        private List<SymbolInfo> _symbols;
        public List<SymbolInfo> GetProgramVariables()
        {
            return _symbols;
        }


        /// <summary>
        /// Shared logger for this view model.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof (WatchViewModel));

        #endregion

        public bool IsConnected
        {
            get
            {
                 return (DebugModel!=null && DebugModel.Target!=null && DebugModel.Target.Connected);
            }
        }

        public bool IsRunning
        {
            get
            {
                return (DebugModel != null && DebugModel.Debugger != null && DebugModel.Debugger.IsRunning);
            }
        }


        /// <summary>
        /// Leaves the row's value untouched when the debugger is not running; otherwise overwrites
        /// it, possibly with null if the read fails.
        /// </summary>
        internal void RefreshVariable(WatchVariableViewModel watchVariableViewModel)
        {
            if (!IsRunning)
                return;

            var s = RefreshVariable(watchVariableViewModel.VarName);
            watchVariableViewModel.VarValue = s;
        }

        /// <summary>
        /// Returns the value text only when the debugger is running, supports reading values and
        /// reports success; every other case yields null.
        /// </summary>
        internal string RefreshVariable(string varName)
        {
            string varValue, varFullName, varTypeStr;
            STACK_ENTRY_TYPE varType;

            if (IsRunning && DebugModel.Debugger.CanGetVariableValue)
            {
                var val = DebugModel.Debugger.GetVariableValue(varName, out varValue,
                                                               out varFullName, out varType, out varTypeStr, false);
                if (val == true)
                    return varValue;
            }
            return null;
        }


        /// <summary>
        /// Only communication events for single-axis targets trigger a refresh, reusing the cached
        /// symbols.
        /// </summary>
        private void OnCommunication(CommunicationEventData data)
        {
            if (data != null && data.TargetModel!=null && data.TargetModel is SingleAxisTargetModel)
            {
                OnUpdateProgramVariables(new ActiveProjectChangeNotificationData() { Symbols = _symbols });
            }
        }



        /// <summary>
        /// Starts with every valid drive command, listed under its Description. Program variables
        /// are added unless an entry with the same name, ignoring case, is already there. The list
        /// is sorted by upper-cased name only when program variables exist; otherwise commands keep
        /// their reference order.
        /// </summary>
        public ObservableCollection<SymbolInfo> GetComplitionList(TargetModel target)
        {
             var list = new ObservableCollection<SymbolInfo>();
            var dcSet = DriveProgrammingUtils.GetCommandReference((TargetModel)null);
            foreach (var cmdRef in dcSet)
            {
                if (DriveProgrammingUtils.IsValidDriveCommand(cmdRef.Key))
                    list.Add(new SymbolInfo() { Name = cmdRef.Description, SymbolType = SymbolType.DriveCommand });
            }

            var progVariables = GetProgramVariables();
            if (progVariables != null)
            {
                foreach (SymbolInfo sy in progVariables)
                {
                    var tmp = from sym in list where string.Equals(sym.Name,sy.Name,StringComparison.InvariantCultureIgnoreCase) select sym;
                    if (tmp.Count() == 0)
                        list.Add(sy);
                }
                var s = list.OrderBy(e => e.Name.ToUpperInvariant());
                list = new ObservableCollection<SymbolInfo>(s.ToList());
            }
            
            return list;
        }

        /// <summary>
        /// Sends the name and the new value, both as strings, in that order, with the
        /// SET_WATCH_VARIABLE_VALUE debug command.
        /// </summary>
        internal void SetVariableValue(string varName, string varValue)
        {
            ICallArg[] arrArgs = {
                                   new CallArg{ArgValue = varName,TypeofArg = typeof(string)},
                                   new CallArg{ArgValue = varValue,TypeofArg = typeof(string)}
                               };
            DebugModel.Debugger.SendDebugCommand(DebugCommandID.SET_WATCH_VARIABLE_VALUE, arrArgs);
        }
        /// <summary>
        /// Sends the model's whole watch list to the debugger, not a diff, so every add, remove or
        /// rebuild must call this for the debugger to stay in step.
        /// </summary>
        internal void UpdateDebuggerVariableList()
        {
            if (_watchModel != null)
            {
                ICallArg[] arrArgs = {
                                   new CallArg{ArgValue = _watchModel.WacthList,TypeofArg = typeof(IList<WatchPair>)}
                               };
                DebugModel.Debugger.SendDebugCommand(DebugCommandID.UPDATE_WATCH_LIST, arrArgs);
            }
        }


        public ObservableCollection<SymbolInfo> AutoCompleteList
        {
            get { return _AutoCompleteList; }
            set
            {
                _AutoCompleteList = value;

                RaisePropertyChanged("AutoCompleteList");
            }
        }

        /// <summary>
        /// The name is matched against the drive command pattern and its "cmd" group is used as a
        /// prefix. The first autocomplete entry starting with that prefix, ignoring case, is
        /// returned. No match, an empty name or any exception (which is logged) gives null.
        /// </summary>
        internal string GetCompletionText(string varName)
        {
            if (!string.IsNullOrEmpty(varName))
            {
                try
                {
                    var m = Regex.Match(varName, StringHelper.DriveCommandValidate);
                    if (m.Success)
                    {
                        var ss = AutoCompleteList.FirstOrDefault(x => x.Name.StartsWith(m.Groups["cmd"].Value, StringComparison.InvariantCultureIgnoreCase));
                        return ss != null ? ss.Name : null;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
            }
            return null;
        }



        /// <summary>
        /// Adds through the model first, then rebuilds the rows from the model, then puts the blank
        /// entry row back. If no model is loaded, the name is not added and only the empty row is
        /// ensured.
        /// </summary>
        public void AddItem(string p)
        {
            AddVariable(new WatchPair() { VariableName = p });
            UpdateWatchList();
            EnsureEmptyRow();
        }
        #region IWatchableViewModel implementation

        public void OnWatchVariableChanged(WatchPair wp, WatchPairChangeType change)
        {
            
        }

        public void OnWatchModelChanged(WatchPair pair, WatchPairChangeType change)
        {
        }

        #endregion

        #region private members

        private DriveProgrammingViewModel _driveProgrammingViewModel;
        private WatchModel _watchModel;

        private ObservableCollection<SymbolInfo> _AutoCompleteList;

        #endregion



    }
}
