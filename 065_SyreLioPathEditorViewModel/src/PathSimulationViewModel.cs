/*
 * Keeps a path simulation table, its axis elements, recorder tabs, per-target motion limits and
 * its undo history in step with one another. Table and row change events flow into handlers that
 * subscribe to each row's motion command, add or remove axis elements and reset start positions so
 * only the first uncommented row of a target carries them. The same handlers record undoable
 * actions, and related edits are bundled into one action between StartChainChange and
 * EndChainChange. Velocity, acceleration and jerk limits are read from the connected
 * SelectedMaestro, a parameters file or personality defaults, and are cached per target until
 * invalidated. UpdateTargets and InitDataOfSelectedMaestro rebuild this state after the Maestro or
 * its targets change; most handlers assume TableModel is already set.
 */
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Undo;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.TableEditor;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model.UndoCommands;
using SyreLio.Main.Model;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel.Commands;
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.View.Model.TableEditor;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SyreLio.PathEditor.ViewModel
{
    public partial class PathSimulationViewModel : ObservableObject
    {
        #region private consts

        /// <summary>
        /// Suffix used in group header names and, in AddAxesRecorderTabs, to tell from an element
        /// name which mode a group header belongs to.
        /// </summary>
        private const string ACS = "ACS";
        private const string MCS = "MCS";
        /// <summary>
        /// Composes a group header element name from the group name and the mode suffix; see
        /// GetGroupHeaderName for a worked value.
        /// </summary>
        private const string GROUP_HEADER_NAME_FORMAT = "{0}-{1}";

        #endregion

        /// <summary>
        /// Raised with null sender and null arguments when the runtime worker reports completion.
        /// </summary>
        public event EventHandler RunCompletedEvent;
        /// <summary>
        /// Raised, with null sender and arguments, whenever cached upper limits or their visibility
        /// flags are invalidated, so listeners can reload them.
        /// </summary>
        public event EventHandler LimitsChangedEvent;

        #region private members

        /// <summary>
        /// Cycle times offered to the view; a settings CycleTime is also the key into
        /// resolutionListForCycleTime.
        /// </summary>
        ObservableCollection<uint> _cycleTimeList = new ObservableCollection<uint> { 250, 500, 1000, 2000, 3000, 5000 };
        /// <summary>
        /// Cache of resolution lists per cycle time, so InitAvailableResolutionsAction runs at most
        /// once for each cycle time value.
        /// </summary>
        Dictionary<uint, BetterObservableCollection<StringDouble>> resolutionListForCycleTime = new Dictionary<uint, BetterObservableCollection<StringDouble>>();
        /// <summary>
        /// Undo actions collected while a chain is open; EndChainChange wraps them, with its own
        /// argument first, into a single ChainChangesUndoableAction.
        /// </summary>
        List<IUndoableAction> _chainChanges;
        /// <summary>
        /// True between StartChainChange and EndChainChange; while set, rowModel_PropertyChanged
        /// adds its undo actions to _chainChanges instead of the undo manager.
        /// </summary>
        bool _chain_changing;
        int _pathSimulationFilterIndex = 1;
        private PathEditorToolViewModel _toolModel;
        private MaestroPersonality _personality;
        private TableEditingBaseModel _tableModel;
        /// <summary>
        /// Holds the running state read by IsRunning and the target copied from SelectedMaestro.
        /// </summary>
        SimulationRuntimeModel _runtimeModel = new SimulationRuntimeModel();
        private TargetModel _selectedMaestro;
        private ObservableCollection<TableRowModel> _selectedRows;
        /// <summary>
        /// Targets available under the selected Maestro; rows whose target is not in this list are
        /// turned into InvalidTarget by UpdateTargets.
        /// </summary>
        IList<ITargetModel> _axisTargets = new List<ITargetModel>();
        SimulationRuntimeWorker _runtimeWorker = new SimulationRuntimeWorker();
        /// <summary>
        /// Per-axis values shown for editing one row's position or start-position array; filled by
        /// SetMultiPositionsAxesValues.
        /// </summary>
        private ObservableCollection<AxisValue> _positions;
        private bool _takeLimitsFromFileDialogIsOpen;
        /// <summary>
        /// While true, a target change on a row does not rebuild its motion command in
        /// rowModel_SelectedTargetChanged.
        /// </summary>
        bool scriptCommand_AxisChanging;

        static readonly ILog log = LogManager.GetLogger(typeof(PathSimulationViewModel));
        #endregion

        #region C'tor
        /// <summary>
        /// The motion command lists are built first so GetMotionCommandID and
        /// SetMotionCommandBySelectedID have their lists before any table model is attached.
        /// </summary>
        public PathSimulationViewModel(ToolModel toolModel)
        {
            InitMotionCommandsLists();

            _toolModel = toolModel as PathEditorToolViewModel;

            ParametersFileBrowses = new RelayCommand(ParametersFileBrowsesExecute);
            ApplyFromParametersFile = new RelayCommand(ApplyParametersFromFileExecute);
            ResetLimitsToDefault = new RelayCommand(ResetLimitsToDefaultExecute);
            ApplyPositionArrayCommand = new RelayCommand<object>(ApplyPositionArrayCommandExecute);
            ApplyStartPositionArrayCommand = new RelayCommand<object>(ApplyStartPositionArrayCommandExecute);
            ShowUpperLimitsCheckCommand = new RelayCommand(ShowUpperLimitsCheckCommandExecute);
            AxesManager = new AxesManager(false);//init the axesManager , when is run !isConnectedToHardware
            // Worker events are wired once here for the lifetime of this view model; completion is
            // forwarded as RunCompletedEvent.
            RuntimeWorker.RunWorkerCompleted += RuntimeWorker_RunWorkerCompleted;
            RuntimeWorker.OnBeforeRealRunningEvent += RuntimeWorker_OnBeforeRealRunningEvent;
            // Run and stop commands are shared instances fetched by name from the command
            // repository rather than created here.
            _simulationRunCommand = CommandRepository.Instance.GetCommand("SimulationRunCommand");
            _simulationStopCommand = CommandRepository.Instance.GetCommand("SimulationStopCommand");
            InitPositionsByFBCommand = new RelayCommand<object>(InitPositionsByFBCommandExecute);
            InitPositionsByStartPositionsCommand = new RelayCommand<object>(InitPositionsByStartPositionsCommandExecute);
        }

        /// <summary>
        /// Clears chart data and the point counter right before the worker starts the real run, so
        /// a new run does not append to the previous one's data.
        /// </summary>
        void RuntimeWorker_OnBeforeRealRunningEvent(object sender, EventArgs e)
        {
            _toolModel.ClearAllChartsData();
            TableModel.AllPointsCount = 0;
        }

        void RuntimeWorker_RunWorkerCompleted(object sender, EventArgs e)
        {
            // Null check avoids invoking an event with no subscribers; the event is raised with
            // null sender and arguments.
            if (RunCompletedEvent != null)
                RunCompletedEvent(null, null);
        }

        #endregion

        #region Members

        public ObservableCollection<uint> CycleTimeList
        {
            get { return _cycleTimeList; }
            set { _cycleTimeList = value; RaisePropertyChanged("CycleTimeList"); }
        }

        public PathSimulTableEditingModel SimulTableModel
        {
            // Null whenever TableModel is not a PathSimulTableEditingModel.
            get { return TableModel as PathSimulTableEditingModel; }
        }

        /// <summary>
        /// Plain flag with no logic here; nothing in this class reads or sets it.
        /// </summary>
        public bool UpperLimitsLoaded { get; set; }

        public int PathSimulationFilterIndex
        {
            get { return _pathSimulationFilterIndex; }
            set { _pathSimulationFilterIndex = value; }
        }

        /// <summary>
        /// Templates for single-axis rows, built by InitMotionCommandsLists; looked up by
        /// MethodName or ID when a row picks a command.
        /// </summary>
        public List<FunctionBlockDependentCommand> AxisFunctionBlocks { get; set; }
        /// <summary>
        /// Templates for group rows, built by InitMotionCommandsLists; also used for InvalidTarget
        /// rows flagged as groups.
        /// </summary>
        public List<FunctionBlockDependentCommand> GroupFunctionBlocks { get; set; }

        // Tab Model
        public TableEditingBaseModel TableModel
        {
            get { return _tableModel; }
            set
            {
                // Assigning the same instance does nothing, so handlers are never subscribed twice
                // to one model.
                if (_tableModel != value)
                {
                    TableEditingBaseModel oldTableModel = _tableModel;
                    _tableModel = value;
                    OnTableModelChanged(oldTableModel, _tableModel);
                    RaisePropertyChanged("TableModel");
                }
            }
        }

        /// <summary>
        /// Moves all event subscriptions from the old table model to the new one, so only the
        /// current table drives undo, dirty state and axis elements.
        /// </summary>
        private void OnTableModelChanged(TableEditingBaseModel oldTableModel, TableEditingBaseModel newTableModel)
        {
            if (oldTableModel != null)
            {
                // Detaching the old model's rows also runs the axis-element removal checks for
                // their targets.
                oldTableModel.Settings.PropertyChanged -= Settings_PropertyChanged;
                oldTableModel.TableRows.CollectionChanged -= TableRows_CollectionChanged;
                OnRemoveTableRows(oldTableModel.TableRows);
            }

            if (newTableModel != null)
            {
                newTableModel.Settings.PropertyChanged += Settings_PropertyChanged;
                newTableModel.TableRows.CollectionChanged += TableRows_CollectionChanged;

                // Existing rows are only subscribed here (false), not given new axis elements;
                // rows added later through the collection get elements via
                // TableRows_CollectionChanged.
                OnAddTableRows(newTableModel.TableRows, false);

                // Destination Data
                if (newTableModel.SelectedAxisRecorder == null)
                    newTableModel.SelectedAxisRecorder = newTableModel.AxesRecorderTabs.FirstOrDefault();

                // Only path simulation settings carry a cycle time and resolution, so other
                // settings types skip this step.
                PathSimulGeneralSettingsModel simulSettings = newTableModel.Settings as PathSimulGeneralSettingsModel;
                if (simulSettings != null)
                {
                    // Deferred at Loaded priority on the current thread's dispatcher, so the cycle
                    // time and resolution list are applied after the view has bound to the new
                    // model.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded,
                        new Action(() => SetCycleTimeAndResolution(newTableModel, simulSettings)));
                }
            }

            // Refreshes IsApplyFromParametersFileEnable, which depends on TableModel being
            // non-null.
            ApplyParametersFromFileCanExecute();
        }

        /// <summary>
        /// Reapplies cycle time and the matching resolution list without leaving the table dirty
        /// just because it was shown.
        /// </summary>
        private void SetCycleTimeAndResolution(TableEditingBaseModel tableModel, PathSimulGeneralSettingsModel simulSettings)
        {
            // Both values are saved first because changing CycleTime or the resolution list can
            // mark the table dirty and move the selected index.
            bool storedIsDirty = tableModel.IsDirty;
            int storedResolutionIndex = simulSettings.SelectedResolutionIndex;
            if (simulSettings.UseTargetCycleTime && SelectedMaestro != null)
            {
                simulSettings.CycleTime = SelectedMaestro.Parameters.CycleTime;
            }

            // Uses the cache when this cycle time was seen before, otherwise rebuilds the list.
            SetResolutionListByCycleTime(simulSettings);

            //if selected resolution index was not changed, return the IsDirty to what it was
            simulSettings.SelectedResolutionIndex = storedResolutionIndex;
            // The dirty flag is restored only if the setter kept the stored index, for example
            // when the new list is long enough to hold it.
            if (simulSettings.SelectedResolutionIndex == storedResolutionIndex)
                tableModel.IsDirty = storedIsDirty;
        }

        /// <summary>
        /// Settings modification handler
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any settings property change, including the cycle time set below, marks the table
            // dirty.
            TableModel.IsDirty = true;

            PathSimulGeneralSettingsModel settings = sender as PathSimulGeneralSettingsModel;
            if (settings == null)
                return;

            // Turning on UseTargetCycleTime copies the Maestro's cycle time, which is then handled
            // like a CycleTime change.
            if (e.PropertyName == "UseTargetCycleTime")
            {
                if (settings.UseTargetCycleTime && SelectedMaestro != null)
                {
                    settings.CycleTime = SelectedMaestro.Parameters.CycleTime;
                }
            }
            else if (e.PropertyName == "CycleTime")
            {
                // A new cycle time gets its own resolution list, and the selection moves to the
                // first entry since the old index may not fit the new list.
                SetResolutionListByCycleTime(settings);
                settings.SelectedResolutionIndex = 0;
            }
        }

        /// <summary>
        /// Sets the recorder's resolution list for the settings' cycle time. Example: the first
        /// call with a CycleTime of 1000 runs InitAvailableResolutionsAction and stores the
        /// resulting list under 1000; a later call with 1000 reuses that same list instance.
        /// </summary>
        private void SetResolutionListByCycleTime(PathSimulGeneralSettingsModel settings)
        {
            if (resolutionListForCycleTime.ContainsKey(settings.CycleTime))
            {
                _toolModel.RecorderModel.ResolutionList = resolutionListForCycleTime[settings.CycleTime];
            }
            else
            {
                // rebuild the resolution according to the cycle time.
                IActionBaseExt<Tuple<RecorderToolModel, IRecorderSettings>> initResolutions = ActionsRepository.Instance.GetIAction(typeof(InitAvailableResolutionsAction))
                    as IActionBaseExt<Tuple<RecorderToolModel, IRecorderSettings>>;
                // The action is looked up by type in the repository; if none is registered, the
                // current recorder list is cached unchanged.
                if (initResolutions != null)
                    initResolutions.Execute(new Tuple<RecorderToolModel, IRecorderSettings>(_toolModel.RecorderModel, settings));

                // Caches the list the action left on the recorder model, keyed by the cycle time.
                resolutionListForCycleTime[settings.CycleTime] = _toolModel.RecorderModel.ResolutionList;
            }
        }

        /// <summary>
        /// TableRows modification handler
        /// </summary>
        private void OnAddTableRows(System.Collections.IList tableRows, bool addAxesElement)
        {
            // Each item is cast to TableRowModel, but only PathSimulationTableRowModel rows are
            // wired.
            foreach (TableRowModel tableRow in tableRows)
            {
                var rowModel = tableRow as PathSimulationTableRowModel;
                if (rowModel != null)
                {
                    // Removing before adding keeps exactly one subscription even when a row passes
                    // through this method more than once.
                    rowModel.PropertyChanged -= rowModel_PropertyChanged;
                    rowModel.PropertyChanged += rowModel_PropertyChanged;

                    rowModel.SelectedTargetChanged += rowModel_SelectedTargetChanged;

                    // The row's own commands report property and array edits, which become undo
                    // entries in the two handlers subscribed here.
                    if (rowModel.MotionCommand != null)
                    {
                        rowModel.MotionCommand.PropItemModelValueChangededEvent -= MotionCommand_PropItemModelValueChangededEvent;
                        rowModel.MotionCommand.PropItemModelValueChangededEvent += MotionCommand_PropItemModelValueChangededEvent;
                        rowModel.MotionCommand.ScriptArrayPropItemChangedHandler -= MotionCommand_ArrayPropItemChangedHandler;
                        rowModel.MotionCommand.ScriptArrayPropItemChangedHandler += MotionCommand_ArrayPropItemChangedHandler;

                        // Group rows take their mode from the command's CoordSystem property.
                        if (rowModel.Target != null && rowModel.Target.TargetType == TargetType.Group)
                        {
                            HandleGroupMotionCoordSystem(rowModel);
                        }
                    }

                    // Commented rows get no axis elements; they are added when the row is
                    // uncommented.
                    if (addAxesElement && !rowModel.Comment)
                    {
                        AddAxisElement(TableModel, rowModel);
                    }

                    // Re-evaluates which row of this target holds the start position, since the
                    // new row may now be first or later in the table.
                    SetPositionEnableForTarget(TableModel,
                        rowModel.Target != null ? rowModel.Target.Name : (String)null, rowModel.Target,
                        rowModel.IsGroupTarget, rowModel.IsACS_Mode);
                }
            }
        }

        /// <summary>
        /// Turns an edit of one array element in a motion command into an undo entry, unless the
        /// edit itself comes from undo or redo.
        /// </summary>
        private void MotionCommand_ArrayPropItemChangedHandler(IPropItem propItem, int index, object oldValue, Array array, ScriptCommand command)
        {
            if (!TableModel.UndoRedoInProgress)
            {
                IUndoableAction undoableAction;
                ListItemModel liOldValue = oldValue as ListItemModel;
                // List-valued elements keep their value and display name, so a dedicated list undo
                // action can restore both.
                if (liOldValue != null)
                {
                    undoableAction = new ArrayListItemChangedUndoAction(propItem, array, index,
                        liOldValue.Value, liOldValue.DisplayName);
                    TableModel.UndoManager.AddUndoCommand(undoableAction);
                }
                else
                {
                    // Rebuilds the array as it was before the edit: the clone gets the old value
                    // back at the changed index. Example: array [1.0, 2.5] changed at index 1 from
                    // 2 gives previous [1.0, 2.0].
                    Array previousArray = array.Clone() as Array;
                    // The old value is converted to the array's element type named by ValueType
                    // before being stored back.
                    if (propItem.ValueType == "Double")
                        oldValue = Convert.ToDouble(oldValue);
                    else if (propItem.ValueType == "Single")
                        oldValue = Convert.ToSingle(oldValue);
                    previousArray.SetValue(oldValue, index);
                    // Reuses the whole-property handler, so the undo entry restores the complete
                    // previous array rather than one element.
                    MotionCommand_PropItemModelValueChangededEvent(previousArray, propItem.Name, command);
                }

                TableModel.IsDirty = true;
            }
        }

        /// <summary>
        /// TableRows modification handler
        /// </summary>
        private void OnRemoveTableRows(System.Collections.IList tableRows)
        {
            // Each item is cast to PathSimulationTableRowModel by the foreach.
            foreach (PathSimulationTableRowModel rowModel in tableRows)
            {
                if (rowModel != null)
                {
                    // Unsubscribes every handler that OnAddTableRows attached, so removed rows no
                    // longer create undo entries.
                    rowModel.PropertyChanged -= rowModel_PropertyChanged;
                    rowModel.SelectedTargetChanged -= rowModel_SelectedTargetChanged;
                    if (rowModel.MotionCommand != null)
                    {
                        rowModel.MotionCommand.PropItemModelValueChangededEvent -= MotionCommand_PropItemModelValueChangededEvent;
                        rowModel.MotionCommand.ScriptArrayPropItemChangedHandler -= MotionCommand_ArrayPropItemChangedHandler;
                    }
                    // After the row is gone, axis elements of its target are removed unless
                    // another row or a recorder tab still needs them.
                    if (rowModel.Target != null)
                    {
                        if (rowModel.Target.TargetType == TargetType.Group)
                        {
                            CheckRemoveGroupAxesElements(rowModel.Target as GMASGroupTargetModel, rowModel.IsACS_Mode);
                        }
                        else
                        {
                            CheckRemoveAxisElement(rowModel.Target.Name, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps subscriptions and axis elements in step with the row collection, then renumbers
        /// rows and marks the table dirty.
        /// </summary>
        private void TableRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                OnRemoveTableRows(e.OldItems);
            }

            if (e.NewItems != null)
            {
                OnAddTableRows(e.NewItems, true);
            }

            // A Reset event may not carry the old rows, so every axis element is rechecked against
            // the remaining rows.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Iterates a copy because the checks remove items from AxesList.
                foreach (AxisElement axis in TableModel.AxesList.ToList())
                {
                    CheckRemoveAxisElement(axis.Name, axis.IsGroup);
                }
            }

            // Row indexes are renumbered after every change; the resulting Index change is handled
            // in rowModel_PropertyChanged.
            TableModel.FixTableRowsIndex();

            TableModel.IsDirty = true;
        }

        /// <summary>
        /// Removes a group's header element and its member elements for one mode once no
        /// uncommented row uses the group in that mode. With checkWasRun true, a recorder tab for
        /// the group in the same mode keeps everything.
        /// </summary>
        private void CheckRemoveGroupAxesElements(GMASGroupTargetModel groupTarget, bool isACS_Mode, bool checkWasRun = true)
        {
            if (TableModel == null || groupTarget == null)
                return;

            // check if group
            if (checkWasRun && TableModel.AxesRecorderTabs.Any(x => x.Axis.Target == groupTarget && x.Axis is PathSimulAxisElement && (x.Axis as PathSimulAxisElement).IsMCS == !isACS_Mode))
                return; // if group i MCS , we do not remove MCS axes tabs

            // check if has MCS rows
            if (!TableModel.TableRows.Any(x => !(x as PathSimulationTableRowModel).Comment && (x as PathSimulationTableRowModel).Target != null && (x as PathSimulationTableRowModel).Target.Name == groupTarget.Name && (x as PathSimulationTableRowModel).IsACS_Mode == isACS_Mode))
            {
                // The header is found by composed name and the group flag, for example "G1-MCS"
                // for a group named G1 in MCS mode.
                string axisGroupName = GetGroupHeaderName(groupTarget, isACS_Mode);
                RemoveAxisElement(axisGroupName, true);
                RemoveGroupAxesElements(groupTarget, isACS_Mode, checkWasRun);
            }
        }

        /// <summary>
        /// Removes the member axis elements of a group for one mode. In MCS mode every member name
        /// is removed; in ACS mode members that still have their own rows, or recorder tabs while
        /// checkWasRun is set, are kept.
        /// </summary>
        private void RemoveGroupAxesElements(GMASGroupTargetModel groupTarget, bool isACS_Mode, bool checkWasRun)
        {
            PathSimulationUtils pathSimulationUtils = new PathSimulationUtils();
            // Member names are derived from the group and the mode, so the same group yields
            // different names in each mode.
            List<string> names = pathSimulationUtils.GetGroupAxesNames(groupTarget, isACS_Mode, false);
            foreach(string axisName in names)
            {
                if (checkWasRun)
                {
                    if (isACS_Mode && TableModel.AxesRecorderTabs.Any(x => (x.Axis).Name == axisName))
                    {
                        continue;//group axis is in recorder tabs, we do not remove it
                    }
                }
                // Only ACS members are real axes that rows can target directly, so the row check
                // applies to ACS mode alone.
                if (isACS_Mode && TableModel.TableRows.Any(x => !(x as PathSimulationTableRowModel).Comment && (x as PathSimulationTableRowModel).Target != null && (x as PathSimulationTableRowModel).Target.Name == axisName))
                {
                    continue;//group axis is has rows, we do not remove it
                }
                // Removes only the non-group element with this name.
                RemoveAxisElement(axisName);
            }
        }

        /// <summary>
        /// Example: a group named G1 gives "G1-ACS" in ACS mode and "G1-MCS" otherwise.
        /// </summary>
        private string GetGroupHeaderName(GMASGroupTargetModel groupTarget, bool isACS_Mode)
        {
            return String.Format(GROUP_HEADER_NAME_FORMAT, groupTarget.Name, isACS_Mode ? ACS : MCS);
        }

        /// <summary>
        /// Removes one element unless it is still needed: with checkWasRun true a recorder tab of
        /// the same name keeps it, and a table row using it keeps it always. Null or empty names
        /// and a missing table are ignored.
        /// </summary>
        private void CheckRemoveAxisElement(string targetName, bool isGroup, bool checkWasRun = true)
        {
            if (TableModel == null || String.IsNullOrEmpty(targetName))
                return;
            // check if has rows
            if (checkWasRun && TableModel.AxesRecorderTabs.Any(x => x.Axis.Name == targetName))
                return;
            if (new PathSimulationUtils().IsAxisInUsedInTable(targetName, isGroup, TableModel))
                return;
            RemoveAxisElement(targetName, isGroup);
        }

        /// <summary>
        /// Removes only a non-group element with this name.
        /// </summary>
        private bool RemoveAxisElement(string axisName)
        {
            return RemoveAxisElement(axisName, false);
        }

        /// <summary>
        /// Removes the element matching name and group flag from AxesList and from the all-axes
        /// recorder's selected axes. Returns true whether or not a match was found.
        /// </summary>
        private bool RemoveAxisElement(string axisName, bool isGroup)
        {
            AxisElement axisElement = TableModel.AxesList.FirstOrDefault(x => x.Name == axisName && x.IsGroup == isGroup);
            if (axisElement != null)
            {
                TableModel.AxesList.Remove(axisElement);
                // The selected axes are matched on name, group flag and target, because a group
                // member can share its name with an axis element.
                AxisElement selectedAxis = TableModel.AxisCollectionRecorderData.GroupSettings.SelectedAxes.FirstOrDefault(a => a.Name == axisElement.Name && a.IsGroup == axisElement.IsGroup && a.Target == axisElement.Target);
                if (selectedAxis != null)
                {
                    TableModel.AxisCollectionRecorderData.GroupSettings.SelectedAxes.Remove(selectedAxis);
                }
            }
            return true;
        }

        // Selected table rows
        public ObservableCollection<TableRowModel> SelectedRows
        {
            get { return _selectedRows; }
            set
            {
                if (_selectedRows != value)
                {
                    _selectedRows = value;
                    RaisePropertyChanged("SelectedRows");
                }
            }
        }

        public SimulationRuntimeModel RuntimeModel
        {
            get { return _runtimeModel; }
            set
            {
                if (_runtimeModel != value)
                {
                    _runtimeModel = value;
                    RaisePropertyChanged("RuntimeModel");
                }
            }
        }

        public bool IsRunning
        {
            // True only in the IsRunning state; any other state of the runtime model counts as not
            // running.
            get { return RuntimeModel.IsRunning == IsRunningState.IsRunning; }
        }

        public IList<ITargetModel> AxisTargets
        {
            get { return _axisTargets; }
            set
            {
                _axisTargets = value;
                RaisePropertyChanged("AxisTargets");
            }
        }

        public AxesManager AxesManager
        {
            get;
            set;
        }

        public SimulationRuntimeWorker RuntimeWorker
        {
            get { return _runtimeWorker; }
            set { _runtimeWorker = value; }
        }

        /// <summary>
        /// Changing the Maestro updates the runtime model's target and clears the AxesManager; no
        /// property-changed notification is raised.
        /// </summary>
        public TargetModel SelectedMaestro
        {
            get { return _selectedMaestro; }
            set
            {
                if (_selectedMaestro != value)
                {
                    _selectedMaestro = value;

                    RuntimeModel.SelectedGmasTarget = value;

                    AxesManager.ClearAxes();
                }
            }
        }

        /// <summary>
        /// Created lazily by ApplyParametersFromFileExecute and filled from the parameters file;
        /// read by ValidateParametersFile and ApplyLimitsFromParametersFile.
        /// </summary>
        GMASParametersContainer GMASParametersContainer
        {
            get; set;
        }

        public ObservableCollection<AxisValue> Positions
        {
            get { return _positions; }
            set
            {
                if (_positions != value)
                {
                    _positions = value;
                    RaisePropertyChanged("Positions");
                }
            }
        }

        public bool OnLoadFromFile
        {
            get; set;
        }
        /// <summary>
        /// Bindable flag for the view; nothing in this class reads it.
        /// </summary>
        public bool TakeLimitsFromFileDialogIsOpen
        {
            get { return _takeLimitsFromFileDialogIsOpen; }
            set
            {
                if (_takeLimitsFromFileDialogIsOpen != value)
                {
                    _takeLimitsFromFileDialogIsOpen = value;
                    RaisePropertyChanged("TakeLimitsFromFileDialogIsOpen");
                }
            }
        }

        #endregion

        #region Commands

        #region RunCommand

        /// <summary>
        /// Represents a command that runs the simulation
        /// </summary>
        protected ICommand _simulationRunCommand;
        /// <summary>
        /// Returns the simulation run command.
        /// </summary>
        public ICommand SimulationRunCommand { get { return _simulationRunCommand; } }
        /// <summary>
        /// Does nothing while a run is in progress; otherwise hands the tool model to the shared
        /// run command.
        /// </summary>
        public void RunCommandExecute()
        {
            if (IsRunning)
                return;

            _simulationRunCommand.Execute(_toolModel);
        }
        #endregion

        #region StopCommand

        /// <summary>
        /// Represents a command that stops the running simulation
        /// </summary>
        protected ICommand _simulationStopCommand;
        /// <summary>
        /// Returns the simulation stop command.
        /// </summary>
        public ICommand SimulationStopCommand { get { return _simulationStopCommand; } }

        #endregion

        #region SelectParametersFileCommand

        RelayCommand _parametersFileBrowses;
        public RelayCommand ParametersFileBrowses
        {
            get { return _parametersFileBrowses; }
            set
            {
                _parametersFileBrowses = value;
                RaisePropertyChanged("ParametersFileBrowses");
            }
        }

        /// <summary>
        /// Lets the user pick a parameters file and stores its path in the settings; any exception
        /// is swallowed, so a failure leaves the path unchanged with no message.
        /// </summary>
        public void ParametersFileBrowsesExecute()
        {
            try
            {
                OpenFileDialog myOpenFileDialog = new OpenFileDialog();

                // Assumes the table settings are path simulation settings; otherwise the outer
                // catch ends the method.
                PathSimulGeneralSettingsModel settings = TableModel.Settings as PathSimulGeneralSettingsModel;
                try
                {
                    // The stored path may be a folder or a file, so the dialog starts either in
                    // that folder or in the file's folder.
                    if (Directory.Exists(settings.TakeLimitsFromFilePath))
                    {
                        myOpenFileDialog.InitialDirectory = settings.TakeLimitsFromFilePath;
                    }
                    else
                    {
                        myOpenFileDialog.InitialDirectory = Path.GetDirectoryName(settings.TakeLimitsFromFilePath);
                    }
                }
                catch
                {
                    // If the stored path cannot be turned into a folder, the dialog starts with no
                    // initial directory.
                    myOpenFileDialog.InitialDirectory = String.Empty;
                }
                myOpenFileDialog.Filter = "MPRM (*.mprm)|*.mprm";
                // ShowDialog returns a nullable bool; only an explicit true (OK) updates the path.
                if (myOpenFileDialog.ShowDialog() == true)
                {
                    settings.TakeLimitsFromFilePath = myOpenFileDialog.FileName;
                }
            }
            catch
            { }
        }

        #endregion

        #region ApplyLimits

        RelayCommand _applyFromParametersFile;
        public RelayCommand ApplyFromParametersFile
        {
            get { return _applyFromParametersFile; }
            set
            {
                _applyFromParametersFile = value;
                RaisePropertyChanged("ApplyFromParametersFile");
            }
        }

        bool _isApplyFromParametersFileEnable;
        public bool IsApplyFromParametersFileEnable
        {
            get { return _isApplyFromParametersFileEnable; }
            set
            {
                if (_isApplyFromParametersFileEnable != value)
                {
                    _isApplyFromParametersFileEnable = value;
                    RaisePropertyChanged("IsApplyFromParametersFileEnable");
                }
            }
        }

        /// <summary>
        /// Parses the chosen parameters file into the shared container and, if it matches the
        /// current targets, invalidates every cached limit so they are reloaded from the file.
        /// </summary>
        public void ApplyParametersFromFileExecute()
        {
            // The container is created once and reused; the wrapper below hands out this same
            // instance, so ParseXML fills the property read afterwards.
            if (GMASParametersContainer == null)
                GMASParametersContainer = new GMASParametersContainer();
            PathSimulGeneralSettingsModel settings = TableModel.Settings as PathSimulGeneralSettingsModel;
            string filePath = settings.TakeLimitsFromFilePath;
            GMASParametersContainerWrraper parametersContainerWrraper = new GMASParametersContainerWrraper
            {
                GetParametersContainer = () => { return GMASParametersContainer; }
            };
            SyreLio.Tools.Action.ParameterExplorer.CommonFunctions.ParseXML(filePath, parametersContainerWrraper, Path.GetFileName(filePath), "");
            // If the file did not load completely, nothing is invalidated and no message is shown.
            if (GMASParametersContainer.AllLoaded)
            {
                // The file must list every current axis target by name, otherwise an error message
                // is shown and cached limits stay as they were.
                if (ValidateParametersFile())
                {
                    // IsLoaded false makes SetLimitsForSelectedTarget read each target's limits
                    // again on its next call.
                    foreach (UpperLimits upperLimits in settings.UpperLimitsForTarget.Values)
                    {
                        upperLimits.IsLoaded = false;
                    }
                    foreach (AxisRecorderData axisRecorderData in TableModel.AxesRecorderTabs)
                    {
                        axisRecorderData.IsUpperLimitsVisibilityUpToDate = false;
                    }

                    if (LimitsChangedEvent != null)
                        LimitsChangedEvent(null, null);
                }
                else
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.GMAS, true, "FileNotMatchMaestro");
            }
        }

        /// <summary>
        /// True when every target in AxisTargets has parameters in the loaded file; an empty
        /// AxisTargets list also returns true.
        /// </summary>
        private bool ValidateParametersFile()
        {
            foreach (ITargetModel target in AxisTargets)
            {
                if (!GMASParametersContainer.Parameters.ContainsKey(target.Name))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Loading limits from a file is offered only when a Maestro is selected but not connected
        /// and a table exists; the result is also stored in IsApplyFromParametersFileEnable for
        /// binding.
        /// </summary>
        public bool ApplyParametersFromFileCanExecute()
        {
            IsApplyFromParametersFileEnable = SelectedMaestro != null && !SelectedMaestro.Connected && TableModel != null;
            return _isApplyFromParametersFileEnable;
        }

        RelayCommand _resetLimitsToDefault;
        public RelayCommand ResetLimitsToDefault
        {
            get { return _resetLimitsToDefault; }
            set
            {
                _resetLimitsToDefault = value;
                RaisePropertyChanged("ResetLimitsToDefault");
            }
        }

        /// <summary>
        /// Switches the current table back to default limits and invalidates all cached limits and
        /// tab visibility flags, then raises LimitsChangedEvent.
        /// </summary>
        public void ResetLimitsToDefaultExecute()
        {
            PathSimulGeneralSettingsModel settings = TableModel.Settings as PathSimulGeneralSettingsModel;
            if (settings == null)
                return;
            settings.TakeLimitsFromFilePath = null;//if we choose it to be still takn from file and there will be no limits for groups and axes, they will not be initialzed.
            // Sets the flag together with the cleared path, so the next offline load in
            // SetLimitsForSelectedTarget takes personality defaults.
            settings.UseDefaultLimits = true;
            foreach (UpperLimits upperLimits in settings.UpperLimitsForTarget.Values)
            {
                upperLimits.IsLoaded = false;
            }
            foreach (AxisRecorderData axisRecorderData in TableModel.AxesRecorderTabs)
            {
                axisRecorderData.IsUpperLimitsVisibilityUpToDate = false;
            }
            if (LimitsChangedEvent != null)
                LimitsChangedEvent(null, null);
        }

        #endregion

        #region Positions

        RelayCommand<object> _applyPositionArrayCommand;
        public RelayCommand<object> ApplyPositionArrayCommand
        {
            get { return _applyPositionArrayCommand; }
            set
            {
                _applyPositionArrayCommand = value;
                RaisePropertyChanged("ApplyPositionArrayCommand");
            }
        }

        /// <summary>
        /// Copies the edited Positions into the row's position array; empty values become 0, so the
        /// array always holds numbers. Requires Positions to be filled first.
        /// </summary>
        public void ApplyPositionArrayCommandExecute(object parameter)
        {
            PathSimulationTableRowModel rowModel = parameter as PathSimulationTableRowModel;
            if (rowModel != null)
            {
                rowModel.Positions = Positions.Select(a => (a.Value == null ? 0 : (double)a.Value)).ToArray();
            }
        }

        RelayCommand<object> _applyStartPositionArrayCommand;
        public RelayCommand<object> ApplyStartPositionArrayCommand
        {
            get { return _applyStartPositionArrayCommand; }
            set
            {
                _applyStartPositionArrayCommand = value;
                RaisePropertyChanged("ApplyStartPositionArrayCommand");
            }
        }

        public void ApplyStartPositionArrayCommandExecute(object parameter)
        {
            PathSimulationTableRowModel rowModel = parameter as PathSimulationTableRowModel;
            if (rowModel != null)
            {
                // Unlike ApplyPositionArrayCommandExecute, empty values stay null in the
                // start-position array.
                rowModel.StartPositions = Positions.Select(a => a.Value).ToArray();
            }
        }

        RelayCommand<object> _initPositionsByStartPositions;
        public RelayCommand<object> InitPositionsByStartPositionsCommand
        {
            get { return _initPositionsByStartPositions; }
            set
            {
                _initPositionsByStartPositions = value;
                RaisePropertyChanged("InitPositionsByStartPositionsCommand");
            }
        }

        /// <summary>
        /// Fills Positions from the row's start positions.
        /// </summary>
        public void InitPositionsByStartPositionsCommandExecute(object parameter)
        {
            PathSimulationTableRowModel rowModel = parameter as PathSimulationTableRowModel;

            RefreshPositionsByStartPosition(rowModel);
        }

        RelayCommand<object> _initPositionsByFBCommand;
        public RelayCommand<object> InitPositionsByFBCommand
        {
            get { return _initPositionsByFBCommand; }
            set
            {
                _initPositionsByFBCommand = value;
                RaisePropertyChanged("InitPositionsByFBCommand");
            }
        }

        /// <summary>
        /// Fills Positions from the row's motion command position or distance array.
        /// </summary>
        public void InitPositionsByFBCommandExecute(object parameter)
        {
            PathSimulationTableRowModel rowModel = parameter as PathSimulationTableRowModel;

            RefreshPositionsByMotionCommand(rowModel);
        }

        #endregion

        #region Upper Limits

        RelayCommand _showUpperLimitsCheckCommand;
        public RelayCommand ShowUpperLimitsCheckCommand
        {
            get { return _showUpperLimitsCheckCommand; }
            set
            {
                _showUpperLimitsCheckCommand = value;
                RaisePropertyChanged("ShowUpperLimitsCheckCommand");
            }
        }

        /// <summary>
        /// Forces every recorder tab to recompute its limits visibility, then notifies listeners.
        /// </summary>
        public void ShowUpperLimitsCheckCommandExecute()
        {
            foreach (AxisRecorderData axisRecorderData in TableModel.AxesRecorderTabs)
            {
                axisRecorderData.IsUpperLimitsVisibilityUpToDate = false;
            }
            if (LimitsChangedEvent != null)
                LimitsChangedEvent(null, null);
        }

        #endregion

        #endregion

        #region Public Methods

        #region Positions

        /// <summary>
        /// Loads Positions from the row's motion command, using PositionArray when present and
        /// otherwise DistanceArray. Rows without a command or without either property leave
        /// Positions unchanged.
        /// </summary>
        public void RefreshPositionsByMotionCommand(PathSimulationTableRowModel rowModel)
        {
            if (rowModel.MotionCommand != null)
            {
                IPropItem prop = ((rowModel.MotionCommand).PropertyList["PositionArray"] as IPropItem) ?? ((rowModel.MotionCommand).PropertyList["DistanceArray"] as IPropItem);
                if (prop != null)
                {
                    double[] posArray = prop.GetValue() as double[];
                    // Converts to nullable values so SetMultiPositionsAxesValues can pad with
                    // empty entries.
                    Double?[] poses = Array.ConvertAll(posArray, d => new Double?(d));
                    // Assumes the command also has a ShowAllAxesInGroup property holding a bool.
                    bool showAllAxes = (bool)((rowModel.MotionCommand).PropertyList["ShowAllAxesInGroup"] as IPropItem).GetValue();
                    SetMultiPositionsAxesValues(rowModel, poses, showAllAxes);
                }
            }
        }

        public void RefreshPositionsByStartPosition(PathSimulationTableRowModel rowModel)
        {
            // The start positions may be null; SetMultiPositionsAxesValues then creates an array
            // of empty entries.
            Double?[] poses = rowModel.StartPositions;
            SetMultiPositionsAxesValues(rowModel, poses, false);
        }

        /// <summary>
        /// End chaning the motion command in order to collect all the UndoableActions to one UndoableAction.
        /// </summary>
        public IUndoableAction EndChainChange(IUndoableAction undoableAction)
        {
            // Closes a chain. If no chain was open, the list starts empty, so the result wraps
            // only the given action.
            if (!_chain_changing)
                _chainChanges = new List<IUndoableAction>();
            // The closing action goes first, ahead of the actions collected while the chain was
            // open.
            if (_chainChanges != null && undoableAction != null)
                _chainChanges.Insert(0, undoableAction);

            IUndoableAction chain = new ChainChangesUndoableAction(_chainChanges);
            // Clearing the flag means later row edits go straight to the undo manager again.
            _chain_changing = false;
            return chain;
        }

        /// <summary>
        /// Start chaning the motion command in order to collect all the UndoableActions to one UndoableAction.
        /// </summary>
        public void StartChainChange()
        {
            // Any previously collected actions are discarded when a new chain starts.
            _chain_changing = true;
            _chainChanges = new List<IUndoableAction>();
        }

        /// <summary>
        /// Rebuilds Positions with one entry per axis name of the row's target, pairing names with
        /// values in order. Requires SelectedMaestro to be set.
        /// </summary>
        private void SetMultiPositionsAxesValues(PathSimulationTableRowModel rowModel, double?[] poses, bool showAllAxes)
        {
            if (Positions == null)
                Positions = new ObservableCollection<AxisValue>();
            else
                Positions.Clear();

            int numOfAxes = rowModel.NumOfAxes;

            // Sizes the values to the number of names. Examples: null with showAllAxes gives 16
            // empty entries; length 2 with 3 axes is padded to [a, b, null]; length 5 with 3 axes
            // and showAllAxes false keeps the first 3; with 0 axes the full array is kept and its
            // length used.
            if (poses == null)
            {
                if (showAllAxes)
                    poses = new double?[16];
                else
                    poses = new double?[numOfAxes];
            }
            else if (poses.Length < numOfAxes)
                poses = poses.Concat(new double?[numOfAxes - poses.Length]).ToArray();
            else if (showAllAxes == false && poses.Length > numOfAxes)
            {
                if (numOfAxes > 0)
                    poses = poses.Take(numOfAxes).ToArray();
                else
                    numOfAxes = poses.Length;
            }

            PathSimulationUtils pathSimulationUtils = new PathSimulationUtils();
            // The names come from the target, axis count, mode and showAllAxes flag; the loop
            // below indexes values by the same order.
            var axesElementsNames = pathSimulationUtils.GetGroupAxesNames(rowModel.Target, numOfAxes, rowModel.IsACS_Mode, showAllAxes);

            TargetModelsCollection targets = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroChildren(SelectedMaestro.Name, ref targets);
            // Values and names are paired by position, so the values array must be at least as
            // long as the names list.
            int i = 0;
            foreach (string element in axesElementsNames)
            {
                Positions.Add(new AxisValue(element, poses[i]));

                i++;
            }
        }

        /// <summary>
        /// Copies MAX_VEL, MAX_AC and MAX_JERK for the target from the loaded file into the limits,
        /// leaving each value unchanged if the file lacks it.
        /// </summary>
        private bool ApplyLimitsFromParametersFile(UpperLimits upperLimits, TargetModel target)
        {
            if (target != null && upperLimits != null)
            {
                // Returns true once the file is fully loaded, even when the target has no entry in
                // it; returns false for null arguments or an incomplete load.
                if (GMASParametersContainer.AllLoaded)
                {
                    if (GMASParametersContainer.Parameters.ContainsKey(target.Name))
                    {
                        UploadedParameterBase uploadedParameter;
                        if (GMASParametersContainer.Parameters[target.Name].Parameters.TryGetValue("MAX_VEL", out uploadedParameter))
                        {
                            // The stored parameter is treated as an UploadedParameterSingle and
                            // its value converted to double.
                            upperLimits.MaxVelocity = Convert.ToDouble((uploadedParameter as UploadedParameterSingle).Value);
                        }
                        if (GMASParametersContainer.Parameters[target.Name].Parameters.TryGetValue("MAX_AC", out uploadedParameter))
                        {
                            upperLimits.MaxAcceleration = Convert.ToDouble((uploadedParameter as UploadedParameterSingle).Value);
                        }
                        if (GMASParametersContainer.Parameters[target.Name].Parameters.TryGetValue("MAX_JERK", out uploadedParameter))
                        {
                            upperLimits.MaxJerk = Convert.ToDouble((uploadedParameter as UploadedParameterSingle).Value);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the target behind the selected recorder tab, makes sure its cached limits are
        /// loaded, and copies them into the table settings. If no target is found, the settings
        /// limits become 0.
        /// </summary>
        public void SetLimitsForSelectedTarget()
        {
            if (TableModel.SelectedAxisRecorder != null)
            {
                PathSimulGeneralSettingsModel settings = TableModel.Settings as PathSimulGeneralSettingsModel;

                UpperLimits upperLimits = null;
                // The tab's axis element links back to a target by name or by its Target
                // reference.
                AxisElement axis = TableModel.SelectedAxisRecorder.Axis;
                // A match on either name or Target is accepted; the first such target wins.
                TargetModel relevantTarget = AxisTargets.FirstOrDefault(x=>  x.Name == axis.Name || (axis.Target != null && x.Equals(axis.Target))) as TargetModel;
                if (relevantTarget == null && axis != null)
                {
                    PathSimulAxisElement simulAxis = axis as PathSimulAxisElement;
                    // An MCS member axis has no axis target of its own, so the limits of its group
                    // are used instead.
                    if (simulAxis != null && simulAxis.IsMCS && !simulAxis.IsGroup && !String.IsNullOrEmpty(simulAxis.GroupName))
                    {
                        relevantTarget = AxisTargets.FirstOrDefault(x => x.Name == simulAxis.GroupName && x.TargetType == TargetType.Group) as TargetModel;
                    }
                }
                if (relevantTarget != null)
                {
                    // Limits are cached per target in the settings, so each target keeps its own
                    // values across tab switches.
                    if (settings.UpperLimitsForTarget.ContainsKey(relevantTarget))
                    {
                        upperLimits = settings.UpperLimitsForTarget[relevantTarget];
                    }
                    else
                    {
                        upperLimits = new UpperLimits();
                        settings.UpperLimitsForTarget[relevantTarget] = upperLimits;
                    }
                    // Limits are read only once per target until something sets IsLoaded back to
                    // false.
                    if (upperLimits.IsLoaded == false)//init upper limits from bus / file....
                    {
                        // When connected, all three limits are read from the device over the TCP
                        // communication; a failed read is logged and leaves that value as it was.
                        if (SelectedMaestro.Connected)
                        {
                            // The error code object is passed by reference to each read but is not
                            // checked here; only the returned result decides success.
                            GMAS_ERROR errCode = new GMAS_ERROR();
                            GMASCommunicationTCP gmasCommunication = SelectedMaestro.Communication as GMASCommunicationTCP;
                            double maxValue;
                            //init max velocity from bus.
                            if (gmasCommunication.ReadParameterFromAxis(relevantTarget.Name,
                                DraleLix.GMAS.MMCLibDotNET.MMC_PARAMETER_LIST_ENUM.MAX_VEL,
                                -1, out maxValue, ref errCode, axis.IsGroup) == Communication.Base.COMMAND_RESULT.COMMAND_OK)
                            {
                                upperLimits.MaxVelocity = maxValue;
                            }
                            else
                            {
                                log.Error("filed to ReadParameterFromAxis:: parameret:MaxVel, Axis:" + relevantTarget.Name);
                            }
                            //init max acceleration value from bus.
                            if (gmasCommunication.ReadParameterFromAxis(relevantTarget.Name,
                                DraleLix.GMAS.MMCLibDotNET.MMC_PARAMETER_LIST_ENUM.MAX_ACC,
                                -1, out maxValue, ref errCode, axis.IsGroup) == Communication.Base.COMMAND_RESULT.COMMAND_OK)
                            {
                                upperLimits.MaxAcceleration = maxValue;
                            }
                            else
                            {
                                log.Error("filed to ReadParameterFromAxis:: parameret:MaxAcc, Axis:" + relevantTarget.Name);
                            }
                            //init max jerk value from bus.
                            if (gmasCommunication.ReadParameterFromAxis(relevantTarget.Name,
                                DraleLix.GMAS.MMCLibDotNET.MMC_PARAMETER_LIST_ENUM.MAX_JERK,
                                -1, out maxValue, ref errCode, axis.IsGroup) == Communication.Base.COMMAND_RESULT.COMMAND_OK)
                            {
                                upperLimits.MaxJerk = maxValue;
                            }
                            else
                            {
                                log.Error("filed to ReadParameterFromAxis: parameret:MaxJerk, Axis:" + relevantTarget.Name);
                            }
                        }
                        else//not connected
                        {
                            // Offline, an empty file path means personality defaults; otherwise
                            // the limits come from the loaded parameters file.
                            string filePath = settings.TakeLimitsFromFilePath;
                            if (String.IsNullOrEmpty(filePath))
                            {
                                // Uses _personality, so LoadPersonality must have run for the
                                // selected Maestro first.
                                upperLimits.MaxVelocity = (_personality.ParametersDictionary["MAX_VEL"] as MaestroParameter).Default;
                                upperLimits.MaxAcceleration = (_personality.ParametersDictionary["MAX_AC"] as MaestroParameter).Default;
                                upperLimits.MaxJerk = (_personality.ParametersDictionary["MAX_JERK"] as MaestroParameter).Default;
                            }
                            else
                            {
                                ApplyLimitsFromParametersFile(upperLimits, relevantTarget);
                            }
                        }
                    }
                }
                // Called whether or not a target was found, so a missing target zeroes the
                // settings limits.
                SetUpperLimitsToCurrentSettings(upperLimits);
            }
        }

        /// <summary>
        /// Copies cached limits into the table settings and marks them loaded, so later calls skip
        /// the read; a null argument sets all three settings limits to 0 instead.
        /// </summary>
        private void SetUpperLimitsToCurrentSettings(UpperLimits upperLimits)
        {
            if (upperLimits != null)
            {
                TableModel.Settings.MaxAcceleration = upperLimits.MaxAcceleration;
                TableModel.Settings.MaxVelocity = upperLimits.MaxVelocity;
                TableModel.Settings.MaxJerk = upperLimits.MaxJerk;
                // The mark is set whatever the source produced, including after a file read that
                // applied nothing.
                upperLimits.IsLoaded = true;
            }
            else
            {
                TableModel.Settings.MaxAcceleration = 0;
                TableModel.Settings.MaxVelocity = 0;
                TableModel.Settings.MaxJerk = 0;
            }
        }

        #endregion

        /// <summary>
        /// Adds an empty row; the collection change wires it through TableRows_CollectionChanged,
        /// and with no target yet it gets no axis element.
        /// </summary>
        public PathSimulationTableRowModel AddNewCommand()
        {
            PathSimulationTableRowModel rowModel = new PathSimulationTableRowModel();
            TableModel.TableRows.Add(rowModel);
            return rowModel;
        }

        /// <summary>
        /// Maps a command's MethodName to its ID, searching the group list for group targets and
        /// group-flagged InvalidTarget rows and the axis list otherwise. Returns null for an empty
        /// name, a row without target or no match.
        /// </summary>
        public string GetMotionCommandID(string selectedMotionCommand_MethodName, PathSimulationTableRowModel rowModel)
        {
            if (!string.IsNullOrEmpty(selectedMotionCommand_MethodName) && rowModel.Target != null)
            {
                FunctionBlockDependentCommand command;
                if (rowModel.Target.TargetType == TargetType.Group || (rowModel.Target is InvalidTarget && (rowModel.Target as InvalidTarget).IsGroup))
                {
                    command = GroupFunctionBlocks.FirstOrDefault(x => (x).MethodName == selectedMotionCommand_MethodName);
                }
                else
                {
                    command = AxisFunctionBlocks.FirstOrDefault(x => (x).MethodName == selectedMotionCommand_MethodName);
                }
                if (command != null)
                {
                    return command.ID;
                }
            }
            return null;
        }

        /// <summary>
        /// Reacts to each row property change: rebuilds dependent state, then records an undo
        /// entry. Undo entries are skipped during undo or redo, when the arguments carry no old
        /// value type, or when addToUndo is cleared.
        /// </summary>
        private void rowModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IUndoableAction undoableAction = null;
            ExPropertyChangedEventArgs exArgs = e as ExPropertyChangedEventArgs;
            PathSimulationTableRowModel rowModel = sender as PathSimulationTableRowModel;
            // Cleared for changes that only initialize a row, so they are not offered as undo
            // steps.
            bool addToUndo = true;

            if (rowModel == null)
                return;

            // Changing the selected command replaces the motion command. When no chain is open,
            // the replacement runs inside a new chain, so the selection change and the resulting
            // MotionCommand change are undone as one step.
            if (e.PropertyName == "SelectedMotionCommand")
            {
                if (!TableModel.UndoRedoInProgress)
                {
                    // With a chain already open, such as one started by a target change, the new
                    // command joins that chain and the selection change is added to it below.
                    if (!_chain_changing)
                    {
                        // Start motion command chain change
                        StartChainChange();

                        // Motion command - postponed to last operation
                        SetMotionCommandBySelectedID(rowModel);

                        // End one or more changes on motion commands
                        undoableAction = EndChainChange(new EditRowUndoableAction(rowModel, exArgs.PropertyName, exArgs.OldValue));
                    }
                    else
                    {
                        SetMotionCommandBySelectedID(rowModel);
                    }
                }
            }
            else if (e.PropertyName == "Index")
            {
                // Row order decides which row holds a target's start position, so an index change
                // re-evaluates it.
                SetPositionEnableForTarget(TableModel, rowModel.Target == null ? null : rowModel.Target.Name, rowModel.Target, rowModel.IsGroupTarget, rowModel.IsACS_Mode);
            }
            else if (e.PropertyName == "MotionCommand")
            {
                // Unsubscribe from PropItemModelValueChangededEvent 
                if (exArgs != null && exArgs.OldValue is ScriptCommand)
                {
                    (exArgs.OldValue as ScriptCommand).PropItemModelValueChangededEvent -= MotionCommand_PropItemModelValueChangededEvent;
                    (exArgs.OldValue as ScriptCommand).ScriptArrayPropItemChangedHandler -= MotionCommand_ArrayPropItemChangedHandler;
                }
                // Subscribe to PropItemModelValueChangededEvent
                if (rowModel.MotionCommand != null)
                {
                    // Old command handlers were removed above, so edits on the replaced command no
                    // longer create undo entries.
                    rowModel.MotionCommand.PropItemModelValueChangededEvent += MotionCommand_PropItemModelValueChangededEvent;
                    rowModel.MotionCommand.ScriptArrayPropItemChangedHandler += MotionCommand_ArrayPropItemChangedHandler;

                    // A new command may change the row's coordinate mode through its CoordSystem
                    // property.
                    HandleGroupMotionCoordSystem(rowModel);
                }
            }
            else if (e.PropertyName == "Comment")
            {
                // Commenting or uncommenting changes which row is first for the target, so start
                // positions are re-evaluated before axis elements change.
                SetPositionEnableForTarget(TableModel, rowModel.Target == null ? null : rowModel.Target.Name, rowModel.Target, rowModel.IsGroupTarget, rowModel.IsACS_Mode);

                if (!rowModel.Comment)
                {
                    AddAxisElement(TableModel, rowModel);
                }
                else
                {
                    OnRowCommented(rowModel);
                }
            }
            else if (e.PropertyName == "IsACS_Mode")
            {
                // Switching mode swaps the group's axis elements between the two modes.
                OnIsACSModeChanged(rowModel);
            }
            else if (e.PropertyName == "Target")
            {
                if (!TableModel.UndoRedoInProgress)
                {
                    // A Target change from null is treated as initialization; it records no undo
                    // entry and drops any open chain.
                    if (exArgs != null && exArgs.OldValue == null)
                    {
                        addToUndo = false; // when selecting overview/distances, target of new row will be initialized with the same target as previous row, so this flow will be canceled
                        _chain_changing = false;// when selecting overview/distances, sometimes target will be null but then import wizard will change it to the previous target, so we need to clear the chaing
                    }
                    else
                    {
                        //selected target
                        undoableAction = EndChainChange(new EditRowUndoableAction(rowModel, exArgs.PropertyName, exArgs.OldValue));
                    }
                }
            }
            else if (e.PropertyName == "StartPosition" && exArgs != null && exArgs.OldValue == null)
            {
                // Setting a start position that was null, such as a first value filled in by
                // SetPositionEnableForTarget, is not recorded as an undo step.
                addToUndo = false;
            }

            // Recording needs the extended arguments because undo restores the old value they
            // carry.
            if (addToUndo && exArgs != null && !TableModel.UndoRedoInProgress)
            {
                // Plain edits get a single-property undo entry; chained changes arrive here
                // already wrapped.
                if (undoableAction == null)
                    undoableAction = new EditRowUndoableAction(rowModel, exArgs.PropertyName, exArgs.OldValue);

                // While a chain is open, the entry is collected; when EndChainChange ran above,
                // the flag is already false and the wrapped chain goes to the undo manager.
                if (_chain_changing && _chainChanges != null)
                    _chainChanges.Add(undoableAction as EditRowUndoableAction);
                else
                    TableModel.UndoManager.AddUndoCommand(undoableAction);

                TableModel.IsDirty = true;
            }
        }

        /// <summary>
        /// Removes the axis elements of a row that was just commented out, unless other rows or
        /// recorder tabs still use them.
        /// </summary>
        public void OnRowCommented(PathSimulationTableRowModel rowModel)
        {
            if (rowModel.Target != null)
            {
                if (rowModel.Target.TargetType == TargetType.Group)
                {
                    CheckRemoveGroupAxesElements(rowModel.Target as GMASGroupTargetModel, rowModel.IsACS_Mode);
                }
                else
                {
                    CheckRemoveAxisElement(rowModel.Target.Name, false);
                }
            }
        }

        /// <summary>
        /// Runs after the row's mode has already changed, so !IsACS_Mode names the previous mode
        /// whose elements may now be unused.
        /// </summary>
        private void OnIsACSModeChanged(PathSimulationTableRowModel rowModel)
        {
            GMASGroupTargetModel target = rowModel.Target as GMASGroupTargetModel;
            if (target != null)
            {
                CheckRemoveGroupAxesElements(target, !rowModel.IsACS_Mode);
                // The header name is composed for the new mode, for example "G1-ACS" after
                // switching to ACS.
                string axisGroupName = GetGroupHeaderName(target, rowModel.IsACS_Mode);
                var axesElementsNames = AddGroupAxisElements(TableModel, rowModel, target);
                // Only a newly added header gets its recorder tab's selected axes set to the new
                // mode's member names.
                if (AddAxisElement(TableModel, rowModel))
                {
                    InitGroupSettingsSelectedAxes(TableModel, axisGroupName, axesElementsNames);
                }
                // Start positions are re-evaluated for both modes, since rows of this group in
                // each mode may change which one is first.
                SetPositionEnableForTarget(TableModel, target.Name, target, true, !rowModel.IsACS_Mode);
                SetPositionEnableForTarget(TableModel, target.Name, target, true, rowModel.IsACS_Mode);
            }
        }

        /// <summary>
        /// Sets the row to ACS mode only for a group target whose command has CoordSystem set to
        /// ACS; every other case, including single axes and rows without a command, sets it to
        /// false.
        /// </summary>
        private void HandleGroupMotionCoordSystem(PathSimulationTableRowModel rowModel)
        {
            if (rowModel.Target != null && rowModel.Target.TargetType == TargetType.Group && rowModel.MotionCommand != null)
            {
                IPropItem propItem = (rowModel.MotionCommand).PropertyList["CoordSystem"] as IPropItem;
                if (propItem != null && (MC_COORD_SYSTEM_ENUM)propItem.GetValue() == MC_COORD_SYSTEM_ENUM.ACS)
                {
                    rowModel.IsACS_Mode = true;
                    return;
                }
            }
            rowModel.IsACS_Mode = false;
        }

        /// <summary>
        /// Records one property value change as an undo entry and marks the table dirty, unless
        /// undo or redo is in progress.
        /// </summary>
        private void MotionCommand_PropItemModelValueChangededEvent(object oldValue, string name, ScriptCommand command)
        {
            if (!TableModel.UndoRedoInProgress)
            {
                PropertyValueChangeUndoAction action = new PropertyValueChangeUndoAction();
                action.AddChangedTheProperty(oldValue, name, command);
                TableModel.UndoManager.AddUndoCommand(action);

                TableModel.IsDirty = true;
            }
        }

        /// <summary>
        /// Updates axis elements, start positions and the motion command when a row's target
        /// changes. Switching to an InvalidTarget is ignored entirely.
        /// </summary>
        private void rowModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs e)
        {
            if (e.NewTarget is InvalidTarget) return;
            // Opens a chain so the resulting motion command change joins the target change as one
            // undo step.
            if (!TableModel.UndoRedoInProgress)
                StartChainChange();
            var rowModel = sender as PathSimulationTableRowModel;
            // The old target's elements are removed if unused, and its start positions
            // re-evaluated since this row no longer counts for it.
            if (e.OldTarget != null)
            {
                if (e.OldTarget.TargetType == TargetType.Group)
                {
                    CheckRemoveGroupAxesElements(e.OldTarget as GMASGroupTargetModel, rowModel.IsACS_Mode);
                }
                else
                {
                    CheckRemoveAxisElement(e.OldTarget.Name, false);
                }
                SetPositionEnableForTarget(TableModel, e.OldTarget.Name, e.OldTarget, e.OldTarget != null && e.OldTarget as GMASGroupTargetModel != null, rowModel.IsACS_Mode);
            }
            if (e.NewTarget != null)
            {
                // A new target always starts from zero start positions.
                ResetStartPosition(rowModel);
                SetPositionEnableForTarget(TableModel, e.NewTarget.Name, e.NewTarget, e.NewTarget != null && e.NewTarget as GMASGroupTargetModel != null, rowModel.IsACS_Mode);
                // The motion command is rebuilt because group and axis targets use different
                // command lists; this is skipped during undo or redo and while
                // scriptCommand_AxisChanging is set.
                if (rowModel.MotionCommand != null && scriptCommand_AxisChanging == false && !TableModel.UndoRedoInProgress)
                {
                    // try setting the current motion command on the new target
                    SetMotionCommandBySelectedID(rowModel);

                    // setting axes propety list for all target axes
                    if (rowModel.MotionCommand != null)
                    {
                        // Each axis property of the new command is pointed at the list entry whose
                        // display name equals the new target's name.
                        List<IPropItem> axisPropItemsList = rowModel.MotionCommand.PropertyList.Where(x => x is AxisPropItem).ToList();
                        foreach (IPropItem propItem in axisPropItemsList)
                        {
                            ObservableCollection<ListItemModel> items = propItem.ValuesList;
                            ListItemModel itemModel = items.FirstOrDefault(a => a.DisplayName == rowModel.Target.Name);
                            // FromSetModel is raised only around SetValue, marking the value as
                            // set from code.
                            propItem.FromSetModel = true;
                            propItem.SetValue(itemModel);
                            propItem.FromSetModel = false;
                        }
                    }
                    else
                        rowModel.SelectedMotionCommand = null;
                }
                AddAxisElement(TableModel, rowModel);
            }
        }

        /// <summary>
        /// Gives a group row one zero per axis and no single value, and an axis row a single zero
        /// and no array. Example: a group with NumOfAxes 3 gets [0, 0, 0].
        /// </summary>
        private static void ResetStartPosition(PathSimulationTableRowModel rowModel)
        {
            if (rowModel.IsGroupTarget)
            {
                rowModel.StartPositions = Enumerable.Repeat(new Double?(0), rowModel.NumOfAxes).ToArray();
                rowModel.StartPosition = null;
            }
            else
            {
                rowModel.StartPosition = 0;
                rowModel.StartPositions = null;
            }
        }

        /// <summary>
        /// Adds the axis elements for a row's target: a group gets its mode's header element plus
        /// member elements, a single axis gets one element. Returns true only when a new element
        /// was added; null, invalid and commented targets add nothing.
        /// </summary>
        public bool AddAxisElement(TableEditingBaseModel tableEditing, PathSimulationTableRowModel rowModel)
        {
            TargetModel target = rowModel.Target;
            if (target != null && !(target is InvalidTarget) && !rowModel.Comment)
            {
                if (target.TargetType == TargetType.Group)
                {
                    GMASGroupTargetModel groupTarget = target as GMASGroupTargetModel;
                    string axisGroupName = GetGroupHeaderName(groupTarget, rowModel.IsACS_Mode);
                    // Members are added only when the header itself was new, so an existing group
                    // in that mode is left as it is.
                    if (AddAxisElement(tableEditing, groupTarget, axisGroupName, true, rowModel))
                    {
                        AddGroupAxisElements(tableEditing, rowModel, groupTarget);
                        return true;
                    }
                }
                else//single axis
                {
                    return AddAxisElement(tableEditing, target, target.Name, false, rowModel);
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one element per member name for the row's mode and returns the names. In ACS mode
        /// each member is bound to the axis target of the same name; in MCS mode members have no
        /// target.
        /// </summary>
        private List<string> AddGroupAxisElements(TableEditingBaseModel tableEditing, PathSimulationTableRowModel rowModel, GMASGroupTargetModel groupTarget)
        {
            var axesElementsNames = new PathSimulationUtils().GetGroupAxesNames(groupTarget, rowModel.IsACS_Mode, false);
            for (int i = 0; i < axesElementsNames.Count; i++)
            {
                TargetModel axis = null;
                if (rowModel.IsACS_Mode)
                {
                    axis = AxisTargets.FirstOrDefault(x => x.Name == axesElementsNames[i]) as TargetModel;
                }
                // The loop index becomes IndexInGroup, so elements keep the member order given by
                // GetGroupAxesNames.
                AddAxisElement(tableEditing, axis, axesElementsNames[i], false, rowModel, i);
            }

            return axesElementsNames;
        }

        /// <summary>
        /// Finds the group's recorder tab by header name; without such a tab nothing changes.
        /// </summary>
        private void InitGroupSettingsSelectedAxes(TableEditingBaseModel tableEditing, string groupName, List<string> axesElementsNames)
        {
            GroupRecorderData groupData = tableEditing.AxesRecorderTabs.FirstOrDefault(a => a.Axis.Name == groupName) as GroupRecorderData;
            if (groupData != null)
            {
                InitGroupSettingsSelectedAxes(tableEditing, groupData.GroupSettings, axesElementsNames);
            }
        }

        /// <summary>
        /// Makes a group tab's selected axes match the given names: entries not in the list are
        /// removed and listed names present in AxesList are added in sorted order.
        /// </summary>
        private void InitGroupSettingsSelectedAxes(TableEditingBaseModel tableEditing, GroupSettingsModel groupSettings, List<string> axesElementsNames)
        {
            if (groupSettings != null)
            {
                var pathSimulationUtils = new PathSimulationUtils();
                // The same sort key is stored for the settings' own later sorting.
                groupSettings.GetStringToSortAxes = pathSimulationUtils.GetAxisNameToSort;

                // the axes elements of a group to add to axesRecorderData
                groupSettings.SelectedAxes.RemoveAll(x => !axesElementsNames.Contains(x.Name));// delete the axes that are not in the selection anymore
                foreach (string axisName in axesElementsNames)
                {
                    var axisElement = tableEditing.AxesList.FirstOrDefault(a => a.Name == axisName);
                    // Names not yet in AxesList are skipped, and existing entries are not added
                    // twice.
                    if (axisElement != null && !groupSettings.SelectedAxes.Contains(axisElement))
                    {
                        groupSettings.SelectedAxes.AddSorted(axisElement, pathSimulationUtils.GetAxisNameToSort);
                    }
                }
            }
        }

        /// <summary>
        /// Creates and inserts one element unless AxesList already has the same name with the same
        /// group flag; returns whether one was added.
        /// </summary>
        private bool AddAxisElement(TableEditingBaseModel tableEditing, TargetModel target, string axisName, bool isGroup, PathSimulationTableRowModel rowModel, int? indexInGroup = null)
        {
            if (!tableEditing.AxesList.Any(a => a.Name == axisName && a.IsGroup == isGroup))
            {
                PathSimulAxisElement axisElement = new PathSimulAxisElement();
                axisElement.Name = axisName;
                // A header stores the group's mode; a member of a group row stores its group name,
                // mode and optional position; a plain axis sets neither.
                if (isGroup)
                {
                    axisElement.IsGroup = true;
                    axisElement.IsMCS = !rowModel.IsACS_Mode;
                }
                else if (rowModel.IsGroupTarget)
                {
                    axisElement.GroupName = rowModel.Target.Name;
                    axisElement.IsMCS = !rowModel.IsACS_Mode;//if the group is MCS, the axes will be not relevant
                    if (indexInGroup != null)
                    {
                        axisElement.IndexInGroup = (int)indexInGroup;
                    }
                }
                axisElement.Target = target;
                // Insertion keeps AxesList sorted by the shared sort key.
                tableEditing.AxesList.AddSorted(axisElement, new PathSimulationUtils().GetAxisNameToSort);

                // When the all-axes recorder has SelectAll set to true, the new element is also
                // selected there, unless an entry with the same name and group flag already is.
                if (tableEditing.AxisCollectionRecorderData != null && tableEditing.AxisCollectionRecorderData.GroupSettings.SelectAll != null && (bool)tableEditing.AxisCollectionRecorderData.GroupSettings.SelectAll)
                {
                    if (!tableEditing.AxisCollectionRecorderData.GroupSettings.SelectedAxes.Any(a => a.Name == axisName && a.IsGroup == isGroup))
                    {
                        tableEditing.AxisCollectionRecorderData.GroupSettings.SelectedAxes.AddSorted(axisElement, new PathSimulationUtils().GetAxisNameToSort);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ensures every element in AxesList has a recorder tab; for groups whose tab already
        /// exists, only the selected member axes are refreshed.
        /// </summary>
        public void AddAxesRecorderTabs()
        {
            foreach (AxisElement axis in TableModel.AxesList)
            {
                if (!AddAxisRecorderTab(TableModel, axis))
                {
                    if (axis.IsGroup)
                    {
                        GroupRecorderData groupData = TableModel.AxesRecorderTabs.FirstOrDefault(a => a.Axis.Equals(axis)) as GroupRecorderData;
                        GMASGroupTargetModel groupTargetModel = axis.Target as GMASGroupTargetModel;
                        // The mode is taken from whether the header name contains the ACS suffix,
                        // for example "G1-ACS".
                        var axesElementsNames = new PathSimulationUtils().GetGroupAxesNames(groupTargetModel, axis.Name.Contains(ACS), false);
                        InitGroupSettingsSelectedAxes(TableModel, groupData.GroupSettings, axesElementsNames);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a recorder tab for an element that has none yet, comparing with Equals; returns
        /// true only when a tab was added.
        /// </summary>
        public bool AddAxisRecorderTab(TableEditingBaseModel tableEditing, AxisElement axis)
        {
            if (!tableEditing.AxesRecorderTabs.Any(a => a.Axis.Equals(axis)))
            {
                AxisRecorderData axisRecorderData;
                if (axis.IsGroup)
                {
                    GMASGroupTargetModel groupTargetModel = axis.Target as GMASGroupTargetModel;
                    // Group tabs start with their selected axes set to the member names for the
                    // header's mode.
                    axisRecorderData = new GroupRecorderData(axis, groupTargetModel);
                    var axesElementsNames = new PathSimulationUtils().GetGroupAxesNames(groupTargetModel, axis.Name.Contains(ACS), false);
                    InitGroupSettingsSelectedAxes(tableEditing, (axisRecorderData as GroupRecorderData).GroupSettings, axesElementsNames);
                }
                else
                {
                    axisRecorderData = new AxisRecorderData(axis);
                }

                AddRecorderTab(tableEditing, axisRecorderData, axis);
                return true;
            }
            return false;
        }

        private void AddRecorderTab(TableEditingBaseModel tableEditing, AxisRecorderData axisRecorderData, AxisElement axis)
        {
            // Tabs are inserted in the order of the element sort key.
            tableEditing.AxesRecorderTabs.AddSorted(axisRecorderData, GetAxisNameToSortRecorderData, true);
        }

        private string GetAxisNameToSortRecorderData(AxisRecorderData axis)
        {
            return new PathSimulationUtils().GetAxisNameToSort(axis.Axis);
        }

        /// <summary>
        /// Replaces the row's motion command with a new one built from the template whose ID
        /// matches SelectedMotionCommand. An empty selection, a missing target or an unknown ID
        /// leaves the row with no command.
        /// </summary>
        public void SetMotionCommandBySelectedID(PathSimulationTableRowModel rowModel)
        {
            if (!string.IsNullOrEmpty(rowModel.SelectedMotionCommand) && rowModel.Target != null)
            {
                FunctionBlockDependentCommand command;
                // Group-flagged InvalidTarget rows also use the group list, so their selection
                // still resolves.
                if (rowModel.Target.TargetType == TargetType.Group || (rowModel.Target is InvalidTarget && (rowModel.Target as InvalidTarget).IsGroup))
                {
                    command = GroupFunctionBlocks.FirstOrDefault(x => x.ID == rowModel.SelectedMotionCommand);
                }
                else
                {
                    command = AxisFunctionBlocks.FirstOrDefault(x => x.ID == rowModel.SelectedMotionCommand);
                }

                if (command != null)
                {
                    // Each row gets its own command from the factory, bound to its target, the
                    // AxesManager, the targets list and the Maestro.
                    FunctionBlockDependentCommand rowCommand = ScriptCommandFactory.CreateScriptCommand(command, true, null, AxesManager, AxisTargets, rowModel.Target, SelectedMaestro, null) as FunctionBlockDependentCommand;
                    rowModel.MotionCommand = rowCommand;
                }
                else
                {
                    rowModel.MotionCommand = null;
                }
            }
            else
            {
                rowModel.MotionCommand = null;
            }
        }

        /// <summary>
        /// Rebinds the axis properties of the given command to the row's current target using the
        /// current targets list.
        /// </summary>
        public void UpdateAxisProperty(PathSimulationTableRowModel rowModel, FunctionBlockDependentCommand motionCommand)
        {
            ScriptCommandFactory.SetAxisProperties(_axisTargets, rowModel.Target, motionCommand.PropertyList, true, AxesManager, null);
        }

        /// <summary>
        /// Only continuous, absolute and relative moves are offered for axes. For groups, everything in
        /// Motion Commands is offered except commands whose name starts with "Track".
        /// </summary>
        private void InitMotionCommandsLists()
        {
            // Both lists hold clones of the repository commands, each prepared by
            // CloneAndResetFbCommand; a missing category leaves a list empty.
            AxisFunctionBlocks = new List<FunctionBlockDependentCommand>();
            ScriptCommandCategory category = MaestroScriptCommands.Instance.AxisCommandRepository.Categories.FirstOrDefault(c => c.Name == "Motion Commands");
            if (category != null)
            {
                foreach (IScriptCommandItem item in category.Items)
                {
                    FunctionBlockDependentCommand command = item as FunctionBlockDependentCommand;
                    if (command != null)
                        if (command.MethodName == GMASCommands.MoveContinuous.ToString()
                            || command.MethodName == GMASCommands.MoveAbsolute.ToString()
                            || command.MethodName == GMASCommands.MoveRelative.ToString())
                        {
                            AxisFunctionBlocks.Add(CloneAndResetFbCommand(command));
                        }
                }
            }
            GroupFunctionBlocks = new List<FunctionBlockDependentCommand>();
            {
                ScriptCommandCategory groupCategory = MaestroScriptCommands.Instance.GroupCommandRepository.Categories.FirstOrDefault(c => c.Name == "Motion Commands");
                if (groupCategory != null)
                {
                    foreach (IScriptCommandItem item in groupCategory.Items)
                    {
                        FunctionBlockDependentCommand command = item as FunctionBlockDependentCommand;
                        if (command != null)
                        {
                            // Group commands are filtered only by the name prefix.
                            if (command.MethodName.StartsWith("Track") == false)
                                GroupFunctionBlocks.Add(CloneAndResetFbCommand(command));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a repository command for simulation rows: the Execute property is hidden, the
        /// Overlap buffer mode is removed from the choices, Direction becomes read-only, and
        /// multi-axis commands lose the MCS coordinate choice.
        /// </summary>
        private FunctionBlockDependentCommand CloneAndResetFbCommand(FunctionBlockDependentCommand fbCommand)
        {
            // Works on the clone returned by Clone, not on the repository item passed in.
            fbCommand = fbCommand.Clone() as FunctionBlockDependentCommand;

            IPropItem item = fbCommand.PropertyList["Execute"] as IPropItem;
            if (item != null)
            {
                item.IsPropertyVisible = false;
            }

            // Each property is looked up by name and type; commands without it are left as they
            // are.
            PropItem<ListItemModel> propBufferMode = fbCommand.PropertyList["BufferMode"] as PropItem<ListItemModel>;
            if (propBufferMode != null)
            {
                // Takes a copy first because the values list is replaced before the filtered
                // entries are added back.
                var valuesList = propBufferMode.ValuesList.ToList();
                propBufferMode.ValuesList = new BetterObservableCollection<ListItemModel>();
                CollectionUtils.AddRange(propBufferMode.ValuesList, valuesList.Where(x => !x.Value.Equals(MC_BUFFERED_MODE_ENUM.Overlap)));
            }
            PropItem<MC_DIRECTION_ENUM> direction = fbCommand.PropertyList["Direction"] as PropItem<MC_DIRECTION_ENUM>;
            if (direction != null)
            {
                direction.IsReadOnly = true;
            }

            if (fbCommand is MultiAxesCommand)
            {
                PropItem<MC_COORD_SYSTEM_ENUM> coordSysPropItem = fbCommand.PropertyList["CoordSystem"] as PropItem<MC_COORD_SYSTEM_ENUM>;
                if (coordSysPropItem != null)
                {
                    // The coordinate system choices are key and text pairs; every pair except MCS
                    // is copied into a new list.
                    var array = (coordSysPropItem.EnumValueslist as ArrayList).ToArray();
                    ArrayList newList = new ArrayList();
                    foreach (KeyValuePair<Enum, string> pair in array)
                    {
                        if (pair.Key.ToString() != MC_COORD_SYSTEM_ENUM.MCS.ToString())
                        {
                            newList.Add(pair);
                        }
                    }
                    coordSysPropItem.EnumValueslist = newList;
                }
            }
            return fbCommand;
        }

        /// <summary>
        /// Keeps one rule for a target: among rows using it, only the first uncommented row holds a
        /// start position, and later uncommented rows have theirs cleared. A group row in ACS mode
        /// also counts for each of its member axes.
        /// </summary>
        private void SetPositionEnableForTarget(TableEditingBaseModel table, string targetName, TargetModel target, bool isGroup, bool isAcs)
        {
            // Rows without a target pass a null name, so they are ignored.
            if (string.IsNullOrEmpty(targetName))
                return;
            // firstAxisValue and firstAxisValues hold the last start value seen on commented rows
            // before the first uncommented one, and seed that row when it has none.
            bool firstAxisFound = false;
            double? firstAxisValue = null;
            double?[] firstAxisValues = null;
            if (TableModel != null)
            {
                foreach (PathSimulationTableRowModel rowModel in table.TableRows)
                {
                    // A row counts directly when it uses the same target name, the same group flag
                    // and, for groups, the same mode.
                    bool isWarelevant = (rowModel.Target != null && rowModel.Target.Name.Equals(targetName))
                                        && (rowModel.IsGroupTarget == isGroup)
                                        && (!isGroup || rowModel.IsACS_Mode == isAcs);

                    // A row also counts for an axis when it is an ACS group row whose group
                    // contains that axis name.
                    bool isWarelevantAsPartOfGroup = !isGroup && !rowModel.IsInValidTarget && rowModel.IsGroupTarget && rowModel.IsACS_Mode &&
                        (rowModel.Target as GMASGroupTargetModel).Axes.Any(a => a.Key == targetName);

                    if (isWarelevant || isWarelevantAsPartOfGroup)
                    {
                        if (!rowModel.Comment)
                        {
                            // The first uncommented row keeps or receives a start value. Example:
                            // commented row X with 5, then X with null, then X with 7, gives the
                            // second row 5 and the third null.
                            if (!firstAxisFound)
                            {
                                if (rowModel.IsGroupTarget)
                                {
                                    if (isWarelevant)
                                    {
                                        // A group row without start positions gets the seeded
                                        // array or, if none was seen, zeros for each axis of the
                                        // group.
                                        if (rowModel.StartPositions == null)
                                        {
                                            if (firstAxisValues == null)
                                            {
                                                int numberOfAxes = new PathSimulationUtils().GetGroupAxesDimension(rowModel.Target);
                                                rowModel.StartPositions = Enumerable.Repeat(new Double?(0), numberOfAxes).ToArray();
                                            }
                                            else
                                            {
                                                rowModel.StartPositions = firstAxisValues;
                                            }
                                            table.IsDirty = true;
                                        }
                                        else if (!isAcs)
                                        {
                                            // For MCS group rows any empty entry in the start
                                            // positions becomes 0.
                                            if ((rowModel.StartPositions).Any(x => x == null))
                                            {
                                                rowModel.StartPositions = rowModel.StartPositions.Select(x => x == null ? new Double?(0) : x).ToArray();
                                            }
                                        }
                                    }
                                    else//wasGroup
                                    {
                                        // As part of a group, the axis uses the entry at its
                                        // NumberAxis minus one; for NumberAxis 2 that is index 1.
                                        if (rowModel.StartPositions != null)
                                        {
                                            int oldIndex = (rowModel.Target as GMASGroupTargetModel).Axes[targetName].NumberAxis - 1;
                                            if (rowModel.StartPositions.Length > oldIndex)
                                            {
                                                if ((rowModel.StartPositions)[oldIndex] == null)
                                                {
                                                    if (firstAxisValue == null)
                                                        (rowModel.StartPositions)[oldIndex] = 0;
                                                    else
                                                        (rowModel.StartPositions)[oldIndex] = firstAxisValue;

                                                    // Assigns a new array instance after the in-place
                                                    // edit, so the row's setter receives a changed
                                                    // reference.
                                                    rowModel.StartPositions = rowModel.StartPositions.ToArray();
                                                    table.IsDirty = true;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A single-axis row gets the seeded value, or 0 if no
                                    // commented row had one.
                                    if (rowModel.StartPosition == null)
                                    {
                                        if (firstAxisValue == null)
                                            rowModel.StartPosition = 0;
                                        else
                                            rowModel.StartPosition = firstAxisValue;
                                        table.IsDirty = true;
                                    }
                                }
                                // Every later uncommented row for this target is handled by the
                                // clearing branch below.
                                firstAxisFound = true;
                            }
                            else
                            {
                                // Rows after the first lose their single start value in every
                                // case.
                                rowModel.StartPosition = null;
                                if (isWarelevant)
                                {
                                    if (rowModel.StartPositions != null)
                                    {
                                        rowModel.StartPositions = null;
                                        table.IsDirty = true;
                                    }
                                }
                                else//wasGroup
                                {
                                    if (rowModel.StartPositions != null)
                                    {
                                        // For a group row counted through one member axis, only
                                        // that member's entry is cleared, leaving the group's
                                        // other axes untouched.
                                        int oldIndex = (rowModel.Target as GMASGroupTargetModel).Axes[targetName].NumberAxis - 1;
                                        if (rowModel.StartPositions.Length > oldIndex)
                                        {
                                            if ((rowModel.StartPositions)[oldIndex] != null)
                                            {
                                                (rowModel.StartPositions)[oldIndex] = null;
                                                rowModel.StartPositions = rowModel.StartPositions.ToArray();
                                                table.IsDirty = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (rowModel.StartPosition != null || rowModel.StartPositions != null)
                        {
                            // A commented row only records its values to seed the first
                            // uncommented row after it; it is never modified.
                            if (isWarelevant)
                            {
                                firstAxisValue = rowModel.StartPosition;
                                firstAxisValues = rowModel.StartPositions;
                            }
                            else if (rowModel.StartPositions != null)
                            {
                                // From a commented group row, only the entry for this member axis
                                // is taken.
                                int oldIndex = (rowModel.Target as GMASGroupTargetModel).Axes[targetName].NumberAxis - 1;
                                if (rowModel.StartPositions.Length > oldIndex)
                                {
                                    firstAxisValue = rowModel.StartPositions[oldIndex];
                                }
                            }
                        }
                    }
                }
                // After an ACS group, the same rule is applied to each member axis by name,
                // covering rows that target those axes directly.
                if (isGroup)
                {
                    if (isAcs && target is GMASGroupTargetModel)
                    {
                        foreach (var val in (target as GMASGroupTargetModel).Axes)
                        {
                            SetPositionEnableForTarget(table, val.Key, null, false, isAcs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Listens for axis property changes only while the tool is visible, and stops listening
        /// when it is hidden.
        /// </summary>
        public void OnToolVisibleChanged(bool isVisible)
        {
            if (isVisible)
                Messenger.Instance.GetEvent<AxisPropItemChangedEvent>().Subscribe(ScriptCommand_AxisPropItemChanged);
            else
                Messenger.Instance.GetEvent<AxisPropItemChangedEvent>().Unsubscribe(ScriptCommand_AxisPropItemChanged);
        }

        /// <summary>
        /// Asks the worker to stop and then blocks the calling thread, polling every 100 ms up to
        /// 200 times, at most 20 seconds, until it no longer runs. Returns false in every case.
        /// </summary>
        public bool StopSimulatorIfRunning()
        {
            if (IsRunning)
            {
                RuntimeWorker.Stop();
                for (int i = 0; i < 200 && IsRunning; i++)//wait 20 seconds if needed
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        }

        /// <param name="onConnected">Whether the personality should be reloaded.</param>
        public void UpdateTargets(bool onConnected)
        {
            //init personality
            if (onConnected)
            {
                // The personality is reloaded only on connection; it supplies default limits in
                // SetLimitsForSelectedTarget.
                LoadPersonality();
            }
            // Axes are cleared for every tab before the rows are re-evaluated against the current
            // targets.
            AxesManager.ClearAxes();

            // Every path simulation tab is refreshed, not only the current TableModel.
            foreach (TableEditingBaseModel tab in _toolModel.Model.TablesList)
            {
                PathSimulTableEditingModel tableModel = tab as PathSimulTableEditingModel;
                if (tableModel != null)
                {
                    PathSimulGeneralSettingsModel settings = tableModel.Settings as PathSimulGeneralSettingsModel;
                    if (settings != null)
                    {
                        // Tabs that follow the target's cycle time take it again; this requires
                        // SelectedMaestro to be set.
                        if (settings.UseTargetCycleTime)
                        {
                            settings.CycleTime = SelectedMaestro.Parameters.CycleTime;
                        }
                    }

                    // Axis elements are rebuilt from scratch from the rows below.
                    tableModel.AxesList.Clear();

                    foreach (PathSimulationTableRowModel rowModel in tableModel.TableRows)
                    {
                        // Rows with no target, or with a target still among AxisTargets, are kept
                        // and refreshed.
                        if (rowModel.Target == null || AxisTargets.Contains(rowModel.Target))
                        {
                            if (rowModel.IsGroupTarget)
                            {
                                GMASGroupTargetModel group = rowModel.Target as GMASGroupTargetModel;
                                // A group whose axis count no longer matches the row is marked
                                // invalid, keeping the row's axis count.
                                if (group.Axes.Count != rowModel.NumOfAxes)
                                {
                                    rowModel.OnTargetBecameInValid(new InvalidTarget(rowModel.Target.Name, true, SelectedMaestro) { NumOfAxes = rowModel.NumOfAxes });
                                }
                                // ACS group rows with start positions re-apply the first-row rule
                                // for the group and its member axes.
                                if (rowModel.StartPositions != null && rowModel.IsACS_Mode)
                                {
                                    SetPositionEnableForTarget(tableModel, group.Name, group, true, true);
                                }
                            }
                            else if (rowModel.Target != null)
                            {
                                SetPositionEnableForTarget(tableModel, rowModel.Target.Name, rowModel.Target, false, rowModel.IsACS_Mode);
                            }
                            // Rows marked invalid above get no axis elements.
                            if (!rowModel.IsInValidTarget)
                            {
                                AddAxisElement(tableModel, rowModel);
                            }
                        }
                        else
                        {
                            // Rows whose target is missing become InvalidTarget with the same
                            // name; for group targets the flag passed is true and the group's axis
                            // count is kept.
                            if (!(rowModel.Target is InvalidTarget))
                            {
                                bool isAcs = false;
                                int numOfAxes = 0;
                                if (rowModel.Target is GMASGroupTargetModel)
                                {
                                    isAcs = true;
                                    numOfAxes = (rowModel.Target as GMASGroupTargetModel).Axes.Count;
                                }
                                rowModel.Target = new InvalidTarget(rowModel.Target.Name, isAcs, SelectedMaestro) { NumOfAxes = numOfAxes };
                            }
                        }

                        if (rowModel.MotionCommand != null)
                        {
                            // Axis properties of each row's command are rebound to the current
                            // target list.
                            ScriptCommandFactory.SetAxisProperties(AxisTargets, rowModel.Target, rowModel.MotionCommand.PropertyList, false, AxesManager, null);
                        }
                    }
                }
            }

            // The file-limits option depends on whether the Maestro is connected, so its enable
            // state is recomputed.
            ApplyParametersFromFileCanExecute();
        }

        /// <summary>
        /// Reloads the personality and, when the Maestro is connected, switches every tab to
        /// default limits and invalidates all cached limits so they are read from the device next
        /// time. It then rebuilds the tabs through UpdateTargets.
        /// </summary>
        public void InitDataOfSelectedMaestro()
        {
            LoadPersonality();

            PathSimulGeneralSettingsModel settings = null;
            //init upper limits...........
            if (TableModel != null && SelectedMaestro.Connected)
            {
                PathSimulGeneralSettingsModel simulSettings = null;

                foreach (TableEditingBaseModel tab in _toolModel.Model.TablesList)
                {
                    simulSettings = tab.Settings as PathSimulGeneralSettingsModel;
                    if (simulSettings != null)
                    {
                        simulSettings.TakeLimitsFromFilePath = null;//if we choose it to be still takn from file and there will be no limits for groups and axes, they will not be initialzed.
                        simulSettings.UseDefaultLimits = true;
                        // Tab visibility flags are reset only for tabs that show upper limits.
                        if (simulSettings.ShowUpperLimits)
                        {
                            foreach (AxisRecorderData axisRecorderData in tab.AxesRecorderTabs)
                            {
                                axisRecorderData.IsUpperLimitsVisibilityUpToDate = false;
                            }
                        }
                        // Every cached target limit is marked unloaded, so
                        // SetLimitsForSelectedTarget reads it again.
                        foreach (UpperLimits upperLimits in simulSettings.UpperLimitsForTarget.Values)
                        {
                            upperLimits.IsLoaded = false;
                        }
                    }
                }
                // Listeners are notified only once the charts hold data.
                if (TableModel.ChartsData.IsInitialized)
                {
                    if (LimitsChangedEvent != null)
                        LimitsChangedEvent(null, null);
                }
            }
            
            {
                int resolutionIndex = 0;
                if (TableModel != null)
                {
                    if (settings != null)
                    {
                        resolutionIndex = settings.SelectedResolutionIndex;
                    }

                    // The personality was already loaded above, so UpdateTargets is told not to
                    // reload it.
                    UpdateTargets(false);
                }

                ApplyParametersFromFileCanExecute();

                bool wasDirty = TableModel != null && TableModel.IsDirty;
                if (settings != null)
                {
                    SetResolutionListByCycleTime(settings);

                    //if selected resolution index was not changed, return the IsDirty to what it was
                    settings.SelectedResolutionIndex = resolutionIndex;
                    TableModel.IsDirty = wasDirty;
                }
            }
        }

        /// <summary>
        /// Uses the personality matching the Maestro's version, or the default device personality
        /// when that version has none.
        /// </summary>
        void LoadPersonality()
        {
            _personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, SelectedMaestro.Version) as MaestroPersonality;
            if (_personality == null)
            {
                log.Info(string.Format("Personality version {0} not found, using default Personality", SelectedMaestro.Version));
                _personality = PersonalitiesRepository.Instance.GetDefaultPersonality(DeviceType.GMAS) as MaestroPersonality;
            }
        }

        /// <summary>
        /// Rechecks every axis element with checkWasRun false, so existing recorder tabs no longer
        /// keep elements alive; only use by uncommented rows does.
        /// </summary>
        internal void ClearUnRelevantAxesElement()
        {
            // Iterates a copy because the checks remove items from AxesList.
            foreach (var tableRow in TableModel.AxesList.ToList())
            {
                var simulAxis = tableRow as PathSimulAxisElement;
                if (tableRow != null)
                {
                    // MCS group members without a target are skipped here; they are removed
                    // together with their group header.
                    if (simulAxis == null || simulAxis.Target != null || !simulAxis.IsMCS || String.IsNullOrEmpty(simulAxis.GroupName))
                    {
                        if (simulAxis != null && simulAxis.IsGroup)
                        {
                            // A header's mode is derived from IsMCS, and its group and members are
                            // removed if no row uses them in that mode.
                            CheckRemoveGroupAxesElements(simulAxis.Target as GMASGroupTargetModel, !simulAxis.IsMCS, false);
                        }
                        else
                        {
                            // Other elements are checked by their target's name, or by their own
                            // name when they have no target.
                            string name = (tableRow.Target != null) ? tableRow.Target.Name : tableRow.Name;
                            CheckRemoveAxisElement(name, tableRow.IsGroup, false);
                        }
                    }
                }
            }
        }
        #endregion

    }
}
