/*
 * Holds the editing state for path tables: one MaestroPathEditorModel per Maestro target, with the
 * model shown switching when the selected target changes or the tool becomes visible. When the
 * selected sheet or its selected axis recorder changes, event handlers are moved from the old
 * sheet, rows, group settings and axis collections to the new ones. Row commands (add, delete,
 * cut, copy, paste, undo, redo) act on the selected sheet's TableRows and UndoManager, while time
 * edits keep the Time column in line with the spline and time-gap settings. After a successful
 * simulation run, chart signals are rebuilt for the selected axis at once and for the other axes
 * on background tasks, which WaitChartsUpdating joins before the simulator stops. The list of
 * sheet files for each target is written to an XML file in the target folder on deactivation and
 * read back the first time that target is selected.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Base.Undo;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.Core.UI.WPF.TableEditor;
using SyreLio.ErrorProcessing;
using SyreLio.GmasScriptManager.Model;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel.Commands;
using SyreLio.PathEditor.ViewModel.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.View.Model.TableEditor;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.PathEditor.ViewModel
{
    public class PathEditorToolViewModel : TableEditorToolViewModel
    {
        #region Fields

        /// <summary>
        /// Tasks started by _pathSimulationViewModel_RunCompletedEvent to rebuild the charts of the
        /// axis tabs that are not selected. WaitChartsUpdating blocks on every task held here, so
        /// stopping the simulator waits for these charts to finish.
        /// </summary>
        private List<Task> _childThreads = new List<Task>();
        private const string TARGET_FOLDER = @"\Targets\";
        /// <summary>
        /// Extension passed to HelperFiles.NewFile when a new sheet gets its untitled name.
        /// </summary>
        private const string PATH_EDITOR_SUFFIX = ".psx";
        /// <summary>
        /// Name of the per-target XML file that SaveFilesForTarget writes and LoadFilesForTarget
        /// reads. It is joined to the path returned by the workspace for that target.
        /// </summary>
        private const string PATH_EDITOR_FILE_NAME = "PathEditorFiles.xml";
        /// <summary>
        /// True only while Undo or Redo is calling the selected sheet's UndoManager.
        /// </summary>
        private bool undoRedoInProgress;
        /// <summary>
        /// Raised by CheckSelectAllAxesExecute while it adds or clears many axes.
        /// SelectedAxes_CollectionChanged and the SelectedAxes property case skip their own refresh
        /// while it is set, so charts are redrawn once at the end and not once per axis.
        /// </summary>
        private bool _selectAllChanging;
        /// <summary>
        /// Raised while a ChartDimension change fills default X, Y and Z axes. SetDefaultXYZ can
        /// set all three axes, and each would otherwise redraw the position chart on its own; with
        /// the flag set, the ChartDimension case redraws it once.
        /// </summary>
        private bool _chartDimenChanging;
        /// <summary>
        /// Raised by RemoveAxisExecute so SelectedAxes_CollectionChanged does not start a full
        /// refresh. That method removes the axis signals from the charts itself.
        /// </summary>
        private bool _inRemovingAxis;

        #region Commands

        /// <summary>
        /// OpenPathEditorFile instance that OpenFileCommandExec forwards to after its target and
        /// sheet-count checks. It is distinct from the public OpenFileCommand bound to the UI.
        /// </summary>
        private CommandImpl _openFileCommand;
        #endregion

        /// <summary>
        /// Cache filled on the first read of SettingsModel.
        /// </summary>
        protected PathEditorToolSettingsModel _settingsModel;
        /// <summary>
        /// Holds rows copied by CopyRowsCommandExecute until a paste. It is created on the first
        /// copy and then reused, and PasteRowsCommandCanExecute stays false until it exists.
        /// </summary>
        private System.Windows.Forms.DataObject cut_copy_data;

        // Logger
        private static readonly ILog log = LogManager.GetLogger(typeof(PathEditorToolViewModel));

        /// <summary>
        /// Backing field of ModelForTargets, keyed by target instance.
        /// </summary>
        private Dictionary<MaestroTargetModel, MaestroPathEditorModel> _ModelForTargets;
        #endregion

        #region Constructor
        public PathEditorToolViewModel()
        {
            // Must be assigned before AvailableTargets, because the AvailableTargets setter writes
            // into PathSimulationViewModel.AxisTargets. This setter also subscribes to
            // RunCompletedEvent and LimitsChangedEvent.
            PathSimulationViewModel = new PathSimulationViewModel(this);

            TargetsList = new BetterObservableCollection<AxisElement>();
            SelectedRows = new BetterObservableCollection<TableRowModel>();
            SelectedAxesHeaders = new BetterObservableCollection<AxisData>();
            AvailableTargets = new BetterObservableCollection<ITargetModel>();

            // Starts empty. InitDataOfSelectedMaestro adds a model the first time each target is
            // selected.
            ModelForTargets = new Dictionary<SyreLio.Target.Model.TargetDevices.MaestroTargetModel, MaestroPathEditorModel>();

            // Commands are created before any event can arrive, so handlers that refresh
            // CanExecute state find them in place.
            InitCommands();
            XAxisName = "Time(sec)";
            InitCharts();
            // Both subscriptions stay for the life of this instance. Each handler ignores events
            // unless the tool is enabled and visible and the event is about the currently selected
            // target.
            ConnectActionEndedEventData.Subscribe(Target_ConnectedEvent);
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(Target_CommunicationEvent);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Resolves the settings lazily from the application's current settings by tool ID. If none
        /// are stored, or the stored object is not a PathEditorToolSettingsModel, a new one is
        /// created with folders reset from the user file settings and written back under the same
        /// ID, so later lookups get the same object.
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    var settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (settingsModel.ToolSettings.ContainsKey(ID))
                        _settingsModel = settingsModel.ToolSettings[ID] as PathEditorToolSettingsModel;
                    if (_settingsModel == null)
                    {
                        _settingsModel = new PathEditorToolSettingsModel();
                        _settingsModel.ResetFolders(settingsModel.UserFilesSettings);
                        settingsModel.ToolSettings[ID] = _settingsModel;
                    }
                }
                return _settingsModel;
            }

            set
            {
                // The value is cast with as. A value of another settings type leaves the cache
                // null, so the next read resolves the settings again from the shared store.
                _settingsModel = value as PathEditorToolSettingsModel;
            }
        }

        /// <summary>
        /// Keep the last model filled for each target connected.
        /// </summary>
        public Dictionary<MaestroTargetModel, MaestroPathEditorModel> ModelForTargets
        {
            get { return _ModelForTargets; }
            set
            {
                _ModelForTargets = value;
                OnPropertyChanged("ModelForTargets");
            }
        }

        /// <summary>
        /// The model changed.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<MaestroPathEditorModel>> ModelChanged;

        private MaestroPathEditorModel _model;
        /// <summary>
        /// The maestro model that connect to the real Maestro.
        /// </summary>
        public MaestroPathEditorModel Model
        {
            get
            {
                return _model;
            }
            // Nothing happens when the same reference is assigned again. Otherwise OnModelChanged
            // first moves the SelectedTableChanged subscription and rebinds the selected sheet.
            // Only after that do ModelChanged, whose arguments carry the old model, and the Model
            // property notification fire, so listeners see the new sheet already wired.
            set
            {
                if (_model != value)
                {
                    MaestroPathEditorModel oldValue = _model;
                    _model = value;
                    OnModelChanged(oldValue, value);
                    if (ModelChanged != null)
                    {
                        ModelChanged(this, new ValueChangedEventArgs<MaestroPathEditorModel>(oldValue));
                    }
                    OnPropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Each sheet is a target that can be select and fill with experiments.
        /// </summary>
        public TableEditingBaseModel SelectedMaestroTab
        {
            // Null whenever no model is set. Many handlers below dereference it without a check
            // and depend on being reached only while a sheet is selected.
            get
            {
                if (Model == null)
                    return null;
                return Model.SelectedTable;
            }
        }

        /// <summary>
        /// The available targets for experiments.
        /// </summary>
        private BetterObservableCollection<ITargetModel> _availableTargets;
        /// <summary>
        /// The available targets for experiments.
        /// </summary>
        public BetterObservableCollection<ITargetModel> AvailableTargets
        {
            get
            {
                return _availableTargets;
            }
            // The setter passes the same collection instance to
            // PathSimulationViewModel.AxisTargets, so both view models share one target list.
            // FillAvailableTargets replaces the instance, and each replacement is passed on the
            // same way.
            private set
            {
                _availableTargets = value;
                PathSimulationViewModel.AxisTargets = value;
                OnPropertyChanged("AvailableTargets");
            }
        }

        

        private PathSimulationViewModel _pathSimulationViewModel;
        public PathSimulationViewModel PathSimulationViewModel
        {
            get
            {
                return _pathSimulationViewModel;
            }

            // Moves the RunCompletedEvent and LimitsChangedEvent subscriptions from the previous
            // simulation view model to the new one, so only one instance drives chart refreshes
            // after a run.
            set
            {
                if (_pathSimulationViewModel != value)
                {
                    if (_pathSimulationViewModel != null)
                    {
                        _pathSimulationViewModel.RunCompletedEvent -= _pathSimulationViewModel_RunCompletedEvent;
                        _pathSimulationViewModel.LimitsChangedEvent -= _pathSimulationViewModel_LimitsChangedEvent;
                    }
                    _pathSimulationViewModel = value;
                    if (_pathSimulationViewModel != null)
                    {
                        _pathSimulationViewModel.RunCompletedEvent += _pathSimulationViewModel_RunCompletedEvent;
                        _pathSimulationViewModel.LimitsChangedEvent += _pathSimulationViewModel_LimitsChangedEvent;
                    }
                    OnPropertyChanged("PathSimulationViewModel");
                }
            }
        }

        private BetterObservableCollection<AxisElement> _targetsList;
        public BetterObservableCollection<AxisElement> TargetsList
        {
            get { return _targetsList; }
            set
            {
                if (_targetsList != value)
                {
                    _targetsList = value;
                    OnPropertyChanged("TargetsList");
                }
            }
        }

        private BetterObservableCollection<AxisData> _selectedAxesHeaders;
        public BetterObservableCollection<AxisData> SelectedAxesHeaders
        {
            get
            {
                return _selectedAxesHeaders;
            }
            set
            {
                if (_selectedAxesHeaders != value)
                {
                    _selectedAxesHeaders = value;
                    OnPropertyChanged("SelectedAxesHeaders");
                }
            }
        }

        private BetterObservableCollection<TableRowModel> _selectedRows;
        public BetterObservableCollection<TableRowModel> SelectedRows
        {
            get
            {
                return _selectedRows;
            }
            // The new collection is shared with PathSimulationViewModel, so row selection is seen
            // by both view models without copying.
            set
            {
                if (_selectedRows != value)
                {
                    _selectedRows = value;
                    if(PathSimulationViewModel != null)
                    {
                        PathSimulationViewModel.SelectedRows = _selectedRows;
                    }
                    OnPropertyChanged("SelectedRows");
                }
            }
        }

        /// <summary>
        /// Gives the selected sheet's own settings, or null when no sheet is selected.
        /// </summary>
        public override GeneralSettingsModel Settings
        {
            get
            {
                if (SelectedMaestroTab == null)
                    return null;
                return SelectedMaestroTab.Settings;
            }
        }

        /// <summary>
        /// Numbering counter for new untitled sheets. CreateNewSheetExecute passes it into
        /// HelperFileModel and reads back the value that model holds after HelperFiles.NewFile, so
        /// the next sheet continues from there.
        /// </summary>
        public int CounterForFolder { get; set; }


        /// <summary>
        /// Each of these four visibility overrides stores the flag in the base class and copies it
        /// onto the selected sheet's volatile chart. A sheet selected later is not updated by the
        /// setter itself.
        /// </summary>
        public override bool PositionChartVisible
        {
            get
            {
                return base.PositionChartVisible;
            }
            set
            {
                base.PositionChartVisible = value;
                if (SelectedMaestroTab != null)
                    SelectedMaestroTab.ChartsData.PositionChartData.ChartVolatile.Visible = value;
            }
        }

        public override bool VelocityChartVisible
        {
            get
            {
                return base.VelocityChartVisible;
            }
            set
            {
                base.VelocityChartVisible = value;
                if (SelectedMaestroTab != null)
                    SelectedMaestroTab.ChartsData.VelocityChartData.ChartVolatile.Visible = value;
            }
        }

        public override bool AccelerationChartVisible
        {
            get
            {
                return base.AccelerationChartVisible;
            }
            set
            {
                base.AccelerationChartVisible = value;
                if (SelectedMaestroTab != null)
                    SelectedMaestroTab.ChartsData.AccelerationChartData.ChartVolatile.Visible = value;
            }
        }

        public override bool JerkChartVisible
        {
            get
            {
                return base.JerkChartVisible;
            }
            set
            {
                base.JerkChartVisible = value;
                if (SelectedMaestroTab != null)
                    SelectedMaestroTab.ChartsData.JerkChartData.ChartVolatile.Visible = value;
            }
        }

        /// <summary>
        /// OnSelectedTableChanged raises the change notification for this property when a sheet
        /// appears or disappears.
        /// </summary>
        public override bool HasSelectedSheet
        {
            get { return SelectedMaestroTab != null; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// On becoming visible, the selected target's data is loaded before the base class handles
        /// the change. The simulation view model is told in both directions.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                InitDataOfSelectedMaestro();
            }
            base.OnVisibleChanged(e);

            if (this.PathSimulationViewModel != null)
            {
                this.PathSimulationViewModel.OnToolVisibleChanged(Visible);
            }
        }

        /// <summary>
        /// The base call runs first so SelectedTarget already holds the new target when it is
        /// passed to the simulation view model and when InitDataOfSelectedMaestro reads it.
        /// </summary>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            base.OnSelectedTargetChanged(e);
            if (PathSimulationViewModel != null)
            {
                PathSimulationViewModel.SelectedMaestro = base.SelectedTarget;
            }
            InitDataOfSelectedMaestro();
        }
        /// <summary>
        /// Writes the sheet file list for every Maestro target in the workspace. SaveFilesForTarget
        /// returns without writing for targets that never received a model.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            foreach (TargetModel target in MainModel.Instance.Workspace.Targets)
            {
                MaestroTargetModel maestroTarget = target as MaestroTargetModel;
                if (maestroTarget != null)
                    SaveFilesForTarget(maestroTarget);
            }
        }

        

        /// <summary>
        /// A communication event for the selected target only makes the simulation view model
        /// re-evaluate whether parameters can be applied from a file.
        /// </summary>
        private void Target_CommunicationEvent(CommunicationEventData data)
        {
            if (IsEnabled && Visible && PathSimulationViewModel != null && data.TargetModel != null && data.TargetModel == base.SelectedTarget)
            {
                PathSimulationViewModel.ApplyParametersFromFileCanExecute();
            }
        }

        /// <summary>
        /// After a connect attempt on the selected target ends, the target list and the simulation
        /// data are refreshed through DispatchService, but only if the target ended connected. The
        /// can-execute refresh runs either way, so a failed connection also updates the command
        /// state.
        /// </summary>
        private void Target_ConnectedEvent(ConnectActionEndedEventData data)
        {
            if (IsEnabled && Visible && PathSimulationViewModel != null && data.Target != null && data.Target == base.SelectedTarget)
            {
                if (data.Target.Connected)
                {
                    DispatchService.Invoke(() =>
                    {
                        UpdateTargets();
                        PathSimulationViewModel.InitDataOfSelectedMaestro();
                    });
                }
                PathSimulationViewModel.ApplyParametersFromFileCanExecute();
            }
        }

        /// <summary>
        /// Every row of every cached model has IgnoreChanges set while AvailableTargets is rebuilt,
        /// and cleared afterwards. The simulation view model then updates its own targets.
        /// </summary>
        private void UpdateTargets()
        {
            LockModels(true);
            FillAvailableTargets();
            LockModels(false);

            PathSimulationViewModel.UpdateTargets(true);
        }

        /// <summary>
        /// Moves the SelectedTableChanged subscription from the old model to the new one. It then
        /// rebinds the table-level events, passing the old model's selected table as the table to
        /// leave.
        /// </summary>
        private void OnModelChanged(MaestroPathEditorModel oldValue, MaestroPathEditorModel newValue)
        {
            if (oldValue != null)
            {
                oldValue.SelectedTableChanged -= Model_SelectedTableChanged;
                
            }
            if (newValue != null)
            {
                newValue.SelectedTableChanged += Model_SelectedTableChanged;

            }
            OnSelectedTableChanged(oldValue == null ? null : oldValue.SelectedTable);
        }

        /// <summary>
        /// At this point _selectedTable still holds the previous table, because
        /// OnSelectedTableChanged replaces it only after unregistering. That is why it is passed as
        /// the old table.
        /// </summary>
        void Model_SelectedTableChanged(object sender, EventArgs e)
        {
            OnSelectedTableChanged(_selectedTable);
        }

        /// <summary>
        /// The table whose events are currently registered. It can differ from Model.SelectedTable
        /// between a selection change and the OnSelectedTableChanged call that follows it.
        /// </summary>
        TableEditingBaseModel _selectedTable;
        /// <summary>
        /// Unregisters from the previous table, reads the new one from Model, and registers on it.
        /// HasSelectedSheet is raised only when the old or the new side is null, because only then
        /// can its value flip. The simulation view model receives the table only for PathSimulation
        /// sheets and null for any other type.
        /// </summary>
        private void OnSelectedTableChanged(TableEditingBaseModel oldTable)
        {
            UnRegisterTableEditingEvents(_selectedTable);
            if (Model != null)
                _selectedTable = Model.SelectedTable;
            if (_selectedTable == null || oldTable == null)
            {
                OnPropertyChanged("HasSelectedSheet");
            }
            RegisterTableEditingEvents(_selectedTable);
            if(_selectedTable != null && _selectedTable.TableType == TableTypeEnum.PathSimulation)
            {
                PathSimulationViewModel.TableModel = _selectedTable;
            }
            else
            {
                PathSimulationViewModel.TableModel = null;
            }
            // Moves the group-settings subscriptions from the old table's selected recorder to the
            // new table's selected recorder.
            OnSelectedAxisRecorderChanged(oldTable == null ? null : oldTable.SelectedAxisRecorder);
            UndoRedoCanExecute();
        }

        /// <summary>
        /// Row change handlers are attached only to the first existing row. Rows that enter later
        /// are registered through TableRows_CollectionChanged. The group settings of the axis
        /// collection also get the axis sort key used by the simulation utilities.
        /// </summary>
        private void RegisterTableEditingEvents(TableEditingBaseModel table)
        {
            if (table != null)
            {
                PathTableEditingModel pathTableEditingModel = table as PathTableEditingModel;
                if (pathTableEditingModel != null)
                {
                    pathTableEditingModel.TableRows.CollectionChanged += TableRows_CollectionChanged;
                    if (pathTableEditingModel.TableRows.Count > 0)
                        RegisterExperimentStep(pathTableEditingModel.TableRows[0] as PathTableRowModel);
                    pathTableEditingModel.PropetyChangedEvent += PathTableModel_PropetyChanged;
                }
                table.SelectedAxisRecorderChangedEvent += new EventHandler<ValueChangedEventArgs<AxisRecorderData>>(SelectedAxisRecorderChanged);
                table.UndoManager.PropertyChanged += new PropertyChangedEventHandler(UndoManager_PropertyChanged);
                table.AxisCollectionRecorderData.GroupSettings.GetStringToSortAxes = new PathSimulationUtils().GetAxisNameToSort;
            }
        }

        /// <summary>
        /// Mirrors RegisterTableEditingEvents. Removing handlers built with new delegate instances
        /// still works, because delegates compare equal when their target and method match.
        /// </summary>
        private void UnRegisterTableEditingEvents(TableEditingBaseModel table)
        {
            if (table != null)
            {
                PathTableEditingModel pathTableEditingModel = table as PathTableEditingModel;
                if (pathTableEditingModel != null)
                {
                    pathTableEditingModel.TableRows.CollectionChanged -= TableRows_CollectionChanged;
                    pathTableEditingModel.PropetyChangedEvent -= PathTableModel_PropetyChanged;
                }
                table.SelectedAxisRecorderChangedEvent -= new EventHandler<ValueChangedEventArgs<AxisRecorderData>>(SelectedAxisRecorderChanged);
                table.UndoManager.PropertyChanged -= new PropertyChangedEventHandler(UndoManager_PropertyChanged);
            }
        }

        /// <summary>
        /// Only attached to a group recorder's SelectedAxes, so the selected recorder is cast to
        /// GroupRecorderData. After an axis is added or removed, it recomputes SelectAll, fills any
        /// missing X, Y or Z axis, marks the sheet dirty and redraws the charts. It does nothing
        /// during select-all or single-axis removal, which do their own refresh.
        /// </summary>
        void SelectedAxes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_selectAllChanging && !_inRemovingAxis)
            {
                GroupRecorderData groupRecorderData = SelectedMaestroTab.SelectedAxisRecorder as GroupRecorderData;
                SetSelectAll(groupRecorderData);
                SetDefaultXYZ(groupRecorderData.GroupSettings);
                SelectedMaestroTab.IsDirty = true;
                RefreshRecorderDataCharts();
            }
        }

        /// <summary>
        /// SelectAll is three-state. It is true when every axis of the sheet is selected, and null,
        /// never false, for a partial selection. For example, 2 of 3 axes gives null.
        /// CheckSelectAllAxesExecute reads false as a request to clear all axes, so this method
        /// never sets false.
        /// </summary>
        internal void SetSelectAll(GroupRecorderData groupRecorderData)
        {
            if (groupRecorderData.GroupSettings.SelectedAxes.Count == SelectedMaestroTab.AxesList.Count)
                groupRecorderData.GroupSettings.SelectAll = true;
            else
                groupRecorderData.GroupSettings.SelectAll = null;
        }

        void UndoManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UndoRedoCanExecute();
        }

        /// <summary>
        /// Redraws only what the changed property affects. Every property except SelectedAxisItem
        /// marks the sheet dirty, because SelectedAxisItem only tracks the item picked in the list
        /// before it is added.
        /// </summary>
        private void GroupSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GroupSettingsModel groupSettings = sender as GroupSettingsModel;

            bool refreshCharts = true;
            switch (e.PropertyName)
            {
                case "ChartDimension":
                    // The flag brackets SetDefaultXYZ so the XAxis, YAxis and ZAxis notifications
                    // it raises do not each redraw the position chart; a single redraw follows.
                    _chartDimenChanging = true;
                    SetDefaultXYZ(groupSettings);
                    RefreshPositionChart();
                    _chartDimenChanging = false;
                    break;
                case "XAxis":
                case "YAxis":
                case "ZAxis":
                    if (!_chartDimenChanging)
                        RefreshPositionChart();
                    break;
                // When the SelectedAxes collection instance is replaced, the handler is removed
                // from the old collection, if the event arguments carry it, and attached to the
                // new one. Without this, edits to the new collection would not refresh the charts.
                case "SelectedAxes":
                    ExPropertyChangedEventArgs exPropertyChangedEventArgs = e as ExPropertyChangedEventArgs;
                    if (exPropertyChangedEventArgs != null)
                    {
                        if (exPropertyChangedEventArgs.OldValue is BetterObservableCollection<AxisElement>)
                            (exPropertyChangedEventArgs.OldValue as BetterObservableCollection<AxisElement>).CollectionChanged -= SelectedAxes_CollectionChanged;
                    }
                    (_selectedTable.SelectedAxisRecorder as GroupRecorderData).GroupSettings.SelectedAxes.CollectionChanged += SelectedAxes_CollectionChanged;
                    if (!_selectAllChanging)
                        RefreshRecorderDataCharts();
                    break;
                case "SelectedAxisItem":
                    refreshCharts = false;
                    break;
                    
            }
            if (refreshCharts)
                SelectedMaestroTab.IsDirty = true;
        }

        /// <summary>
        /// Does nothing for D1 or when no axes are available for the position chart.
        /// </summary>
        internal void SetDefaultXYZ(GroupSettingsModel groupSettings)
        {
            // Only missing axes are filled in. Y falls back to the first axis when only one
            // exists. Z is filled only for D3 and falls back to Y. For example, available axes [A,
            // B] in D3 give X=A, Y=B, Z=B.
            if (groupSettings.ChartDimension != DimensionsEnum.D1 && groupSettings.AvailableAxesForPositionChart.Count > 0)
            {
                if (groupSettings.XAxis == null)
                    groupSettings.XAxis = groupSettings.AvailableAxesForPositionChart[0];
                if (groupSettings.YAxis == null)
                {
                    if (groupSettings.AvailableAxesForPositionChart.Count > 1)
                        groupSettings.YAxis = groupSettings.AvailableAxesForPositionChart[1];
                    else
                        groupSettings.YAxis = groupSettings.AvailableAxesForPositionChart[0];
                }
                if (groupSettings.ZAxis == null && groupSettings.ChartDimension == DimensionsEnum.D3)
                {
                    if (groupSettings.AvailableAxesForPositionChart.Count > 2)
                        groupSettings.ZAxis = groupSettings.AvailableAxesForPositionChart[2];
                    else
                        groupSettings.ZAxis = groupSettings.YAxis;
                }
            }
        }

        /// <summary>
        /// Rebuilds only the position chart of the selected group recorder. D1 plots every selected
        /// axis against time on an X axis labelled with XAxisName. D2 plots the X axis against the
        /// Y axis. D3 draws nothing, but the layout is still refreshed.
        /// </summary>
        private void RefreshPositionChart()
        {
            GroupRecorderData groupRecorderData = SelectedMaestroTab.SelectedAxisRecorder as GroupRecorderData;
            if (groupRecorderData == null)
                return;
            var groupSettings = groupRecorderData.GroupSettings;

            LineStyleGallerex lineStyleGallerex = LineStyleGallerex.SolidLine;
            int colorIndex = 0;
            switch (groupSettings.ChartDimension)
            {
                case DimensionsEnum.D1:
                    ClearChart(groupRecorderData.ChartData.PositionChartData);
                    SetChartXAxis(groupRecorderData.ChartData.PositionChartData, XAxisName, null);
                    AddSelectedAxesSignalsInGroupTab(groupRecorderData, groupSettings, true, true, lineStyleGallerex, colorIndex, true, false);
                    break;
                case DimensionsEnum.D2:
                    SetPositionChart2D(groupSettings, lineStyleGallerex, groupRecorderData.ChartData.PositionChartData, true);
                    break;
                case DimensionsEnum.D3:
                    break;
                default:
                    break;
            }
            RefreshChartsLayout(groupRecorderData.ChartData);
        }

        /// <summary>
        /// Uses the X axis's position signal as the chart's horizontal data and adds the Y axis's
        /// position signal as the series. Signal capacity only grows: with a capacity of 100 and an
        /// X signal of 250 points it becomes 250, while a 50-point signal leaves it at 100. An axis
        /// without a tab or without signal data is skipped, and the layout is refreshed only when
        /// requested and a Y series was added.
        /// </summary>
        private void SetPositionChart2D(GroupSettingsModel groupSettings, LineStyleGallerex lineStyleGallerex, ChartData chartData, bool refreshChartsLayout)
        {
            ClearChart(chartData);
            if (groupSettings.XAxis != null)
            {
                AxisRecorderData axisRecorderDataX = SelectedMaestroTab.AxesRecorderTabs.FirstOrDefault(x => x.Axis.Name == groupSettings.XAxis.Name);
                if (axisRecorderDataX != null && axisRecorderDataX.ChartData.Position.SignalData != null)
                {
                    int signalCapacity = axisRecorderDataX.ChartData.Position.SignalData.DataCollection.Count;
                    if (chartData.SignalCapacity < signalCapacity)
                        chartData.SignalCapacity = signalCapacity;
                    SetChartXAxis(chartData, axisRecorderDataX.Axis.Name, axisRecorderDataX.ChartData.Position.SignalData);
                }
            }
            if (groupSettings.YAxis != null)
            {
                AxisRecorderData axisRecorderDataY = SelectedMaestroTab.AxesRecorderTabs.FirstOrDefault(x => x.Axis.Name == groupSettings.YAxis.Name);
                if (axisRecorderDataY != null && axisRecorderDataY.ChartData.Position.SignalData != null)
                {
                    AddSignalToChart(chartData,
                                     groupSettings.YAxis.Name,
                                     0,
                                     axisRecorderDataY.ChartData.Position.SignalData,
                                     lineStyleGallerex);
                    if (refreshChartsLayout)
                        RefreshChartLayout(chartData);
                }
            }
        }

        /// <summary>
        /// Routes the path table's property notifications by name. A null or empty name is ignored,
        /// and NumberOfAxes reaches an empty handler.
        /// </summary>
        private void PathTableModel_PropetyChanged(object sender, string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName))
                switch (propertyName)
                {
                    case "AbsoluteTime":
                        PathTableModel_AbsoluteTimeChanged();
                        break;

                    case "NumberOfAxes":
                        PathTableModel_NumberOfAxesChanged();
                        break;

                    case "TimeGap":
                        PT_TableModel_TimeGapChanged();
                        break;
                }
        }

        /// <summary>
        /// Moves row-level handlers from removed rows to added rows. It then renumbers every row's
        /// Index, because inserts and removals shift positions, and marks the sheet dirty.
        /// </summary>
        private void TableRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                UnregisterExperimentSteps(e.OldItems);
            if (e.NewItems != null)
                RegisterExperimentSteps(e.NewItems);
            SelectedMaestroTab.FixTableRowsIndex();
            UpdateHasChanges(true);
            SelectedMaestroTab.IsDirty = true;
        }

        void TableRowModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Time")
            {
                PathTableRowModel row = sender as PathTableRowModel;
                if (row != null)
                {
                    PT_TableEditingModel pathTableEditingModel = SelectedMaestroTab as PT_TableEditingModel;
                    if (pathTableEditingModel != null)
                    {
                        // With constant time spacing in absolute mode, row Index i is expected at
                        // (i-1)*TimeGap; in relative mode every row is expected to hold TimeGap.
                        // For example, gap 0.5 puts row 3 at 1.0. A user edit that breaks this
                        // switches the spline to VariableTime. TimeGapChangingTime stops the bulk
                        // rewrite in PT_TableModel_TimeGapChanged from triggering the switch.
                        if (!pathTableEditingModel.TimeGapChangingTime && pathTableEditingModel.SplineType == PT_SplineTypeEnum.FixedTime
                            && row.Time != (pathTableEditingModel.AbsoluteTime ? (row.Index - 1) * pathTableEditingModel.TimeGap : pathTableEditingModel.TimeGap))
                            pathTableEditingModel.SplineType = PT_SplineTypeEnum.VariableTime;
                    }
                    // The order check runs whether or not the spline type was just switched.
                    CheckTimePosConsistent(row);
                }
            }
            UpdateHasChanges(true);
        }

        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateHasChanges(true);
        }

        /// <summary>
        /// Items of the Values collection arrive as key/value pairs, so each DoubleValue is reached
        /// through Value. Handlers move with the items, so later edits to a cell also reach
        /// item_PropertyChanged.
        /// </summary>
        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (KeyValuePair<object, DoubleValue> doubleValue in e.OldItems)
                {
                    doubleValue.Value.PropertyChanged -= item_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (KeyValuePair<object, DoubleValue> doubleValue in e.NewItems)
                {
                    doubleValue.Value.PropertyChanged += item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Runs only for FixedTime splines and rewrites every row's Time from the gap. With gap 0.2
        /// in absolute mode, rows 1 to 4 get 0, 0.2, 0.4 and 0.6; in relative mode each row gets
        /// 0.2. Evenly spaced times cannot be out of order, so each row's error flag is cleared.
        /// </summary>
        private void PT_TableModel_TimeGapChanged()
        {
            PT_TableEditingModel pathTableEditingModel = SelectedMaestroTab as PT_TableEditingModel;
            if (pathTableEditingModel != null && pathTableEditingModel.TableRows != null)
            {
                if (pathTableEditingModel.SplineType == PT_SplineTypeEnum.FixedTime)
                {
                    // Set around the rewrite so TableRowModel_PropertyChanged does not read these
                    // Time changes as user edits and switch the spline to VariableTime.
                    pathTableEditingModel.TimeGapChangingTime = true;
                    foreach (PathTableRowModel row in pathTableEditingModel.TableRows)
                    {
                        if (pathTableEditingModel.AbsoluteTime)
                            row.Time = (row.Index - 1) * pathTableEditingModel.TimeGap;
                        else
                            row.Time = pathTableEditingModel.TimeGap;
                        row.TimePosConsistentError = false;
                    }
                    pathTableEditingModel.TimeGapChangingTime = false;
                }
            }
        }

        private void PathTableModel_NumberOfAxesChanged()
        {
        }

        /// <summary>
        /// Reacts to a switch between absolute and relative time. FixedTime PositionTime sheets
        /// have their times rewritten as in PT_TableModel_TimeGapChanged. Other sheets check each
        /// row's order in absolute mode and clear the error flag in relative mode, where times are
        /// not compared.
        /// </summary>
        private void PathTableModel_AbsoluteTimeChanged()
        {
            PathTableEditingModel pathTableEditingModel = SelectedMaestroTab as PathTableEditingModel;
            if (pathTableEditingModel != null)
            {
                PT_TableEditingModel pt_TableEditingModel = null;
                foreach (PathTableRowModel row in SelectedMaestroTab.TableRows)
                {
                    if (pathTableEditingModel.TableType == TableTypeEnum.PositionTime)
                    {
                        pt_TableEditingModel = pathTableEditingModel as PT_TableEditingModel;
                        if (pt_TableEditingModel != null)
                        {
                            if (pt_TableEditingModel.SplineType == PT_SplineTypeEnum.FixedTime)
                            {
                                if (pathTableEditingModel.AbsoluteTime)
                                    row.Time = (row.Index - 1) * pt_TableEditingModel.TimeGap;
                                else
                                    row.Time = pt_TableEditingModel.TimeGap;
                            }
                            else
                            {
                                if (pathTableEditingModel.AbsoluteTime)
                                    CheckTimePosConsistent(row);
                                else
                                    row.TimePosConsistentError = false;
                            }
                        }
                    }
                    else
                        if (pathTableEditingModel.AbsoluteTime)
                            CheckTimePosConsistent(row);
                        else
                            row.TimePosConsistentError = false;
                }
            }
        }

        void SelectedAxisRecorderChanged(object sender, ValueChangedEventArgs<AxisRecorderData> eventArgs)
        {
            OnSelectedAxisRecorderChanged(eventArgs.OldValue);

        }

        /// <summary>
        /// Removes the handlers from the old group recorder. It then attaches them to the newly
        /// selected recorder and brings that recorder's charts up to date on a background task.
        /// Signals are built first if stale. After that the charts are fully redrawn if the data is
        /// stale, or only the limit lines are redrawn if just their visibility is stale.
        /// </summary>
        private void OnSelectedAxisRecorderChanged(AxisRecorderData oldAxisRecorder)
        {
            if (oldAxisRecorder != null)
            {
                GroupRecorderData groupRecorderData = oldAxisRecorder as GroupRecorderData;
                if (groupRecorderData != null)
                {
                    groupRecorderData.GroupSettings.PropertyChanged -= GroupSettings_PropertyChanged;
                    groupRecorderData.GroupSettings.SelectedAxes.CollectionChanged -= SelectedAxes_CollectionChanged;
                }
            }

            if (SelectedMaestroTab != null && SelectedMaestroTab.SelectedAxisRecorder != null)
            {
                GroupRecorderData groupRecorderData = _selectedTable.SelectedAxisRecorder as GroupRecorderData;
                if (groupRecorderData != null)
                {
                    // Removing before adding keeps a recorder that is selected again from
                    // collecting duplicate handlers, which would refresh its charts twice.
                    groupRecorderData.GroupSettings.PropertyChanged -= GroupSettings_PropertyChanged;
                    groupRecorderData.GroupSettings.SelectedAxes.CollectionChanged -= SelectedAxes_CollectionChanged;
                    groupRecorderData.GroupSettings.PropertyChanged += GroupSettings_PropertyChanged;
                    groupRecorderData.GroupSettings.SelectedAxes.CollectionChanged += SelectedAxes_CollectionChanged;
                }
                ChartsDataObject chartsData = SelectedMaestroTab.SelectedAxisRecorder.ChartData;
                // Done on the calling thread before the background task starts. The heavier signal
                // and chart work runs inside the task.
                UpdateCurrentChartsData(chartsData);
                Task task = new Task(() =>
                {
                    if (!chartsData.IsSignalsDataUpToDate)
                        SetAxisRecorderDataSignals(SelectedMaestroTab.SelectedAxisRecorder, false,false, false);
                    if (!SelectedMaestroTab.SelectedAxisRecorder.IsDataUpToDate)
                        RefreshRecorderDataCharts(false);
                    else if (!SelectedMaestroTab.SelectedAxisRecorder.IsUpperLimitsVisibilityUpToDate)
                    {
                        RefreshLimitsCharts(EnumLimits.AllLimits);
                        SelectedMaestroTab.SelectedAxisRecorder.IsUpperLimitsVisibilityUpToDate = true;
                    }
                });
                task.Start();
            }
        }

        /// <summary>
        /// Redraws the selected recorder. refreshAnyway, true by default, redraws even when
        /// IsDataUpToDate is already set. While a simulation sheet's chart data is being updated
        /// after a run, the work moves to a background task so the caller does not block on the
        /// chart locks held by that update.
        /// </summary>
        private void RefreshRecorderDataCharts(bool refreshAnyway = true)
        {
            if (SelectedMaestroTab != null && SelectedMaestroTab.SelectedAxisRecorder != null)
            {
                if (NeedToRefreshInTask())
                {
                    Task task = new Task(() =>
                    {
                        RefreshAxisRecorderData(SelectedMaestroTab.SelectedAxisRecorder, refreshAnyway, true);
                    });
                    task.Start();
                }
                else
                    RefreshAxisRecorderData(SelectedMaestroTab.SelectedAxisRecorder, refreshAnyway, true);
            }
        }

        /// <summary>
        /// True only for simulation sheets whose runtime model reports chart data still being
        /// updated.
        /// </summary>
        private bool NeedToRefreshInTask()
        {
            if (SelectedMaestroTab.TableType == TableTypeEnum.PathSimulation && PathSimulationViewModel.RuntimeModel.ChartsDataInUpdating)
                return true;
            return false;
        }
        
        /// <summary>
        /// Moves the raw per-axis values into the SignalData collections the charts use. This
        /// happens only once the chart data is initialized and while its signals are stale.
        /// Position.XValues serves as the horizontal data for all four signals. Each Values array
        /// is set to null once applied, and IsSignalsDataUpToDate stops the transfer from
        /// repeating. Exceptions are logged, not rethrown.
        /// </summary>
        private void SetAxisRecorderDataSignals(AxisRecorderData axisRecorderData, bool refreshAnyway, bool refreshCharts, bool refreshLimits)
        {
            try
            {
                {
                    ChartsDataObject chartData = axisRecorderData.ChartData;
                    // The chart lock is shared with RefreshAxisRecorderData, so the signal
                    // transfer and the chart redraw of the same recorder do not interleave across
                    // the background tasks.
                    lock (chartData.ChartsDataLocker)
                    {
                        if (chartData.IsInitialized && !chartData.IsSignalsDataUpToDate)
                        {
                            if (chartData.Position.SignalData == null)
                                chartData.Position.SignalData = new SignalData();
                            if (chartData.Velocity.SignalData == null)
                                chartData.Velocity.SignalData = new SignalData();
                            if (chartData.Acceleration.SignalData == null)
                                chartData.Acceleration.SignalData = new SignalData();
                            if (chartData.Jerk.SignalData == null)
                                chartData.Jerk.SignalData = new SignalData();
                            DispatchService.Invoke(() =>
                            {
                                chartData.Position.SignalData.DataCollection.SetData(chartData.Position.XValues, chartData.Position.Values);
                                chartData.Position.Values = null;
                                chartData.Velocity.SignalData.DataCollection.SetData(chartData.Position.XValues, chartData.Velocity.Values);
                                chartData.Velocity.Values = null;
                                chartData.Acceleration.SignalData.DataCollection.SetData(chartData.Position.XValues, chartData.Acceleration.Values);
                                chartData.Acceleration.Values = null;
                                chartData.Jerk.SignalData.DataCollection.SetData(chartData.Position.XValues, chartData.Jerk.Values);
                                chartData.Jerk.Values = null;
                            });
                            chartData.IsSignalsDataUpToDate = true;
                        }
                    }
                    // The redraw is requested after the lock is released. RefreshAxisRecorderData
                    // takes the same lock itself.
                    if (refreshCharts)
                        RefreshAxisRecorderData(axisRecorderData, refreshAnyway, refreshLimits);
                }
            }
            catch (Exception exp)
            {
                log.Error(exp);
            }
        }

        /// <summary>
        /// Redraws one recorder's charts under its chart lock, unless they are up to date and
        /// refreshAnyway is false. A recorder still marked IsNew has its charts initialized first.
        /// Group recorders combine the signals of their selected axes. Any other recorder plots its
        /// own signals, named with the axis name and a suffix format. Either way IsDataUpToDate is
        /// set at the end.
        /// </summary>
        private void RefreshAxisRecorderData(AxisRecorderData axisRecorderData, bool refreshAnyway, bool refreshLimits)
        {
            lock (axisRecorderData.ChartData.ChartsDataLocker)
            {
                if (refreshAnyway || !axisRecorderData.IsDataUpToDate)
                {
                    if (axisRecorderData.IsNew)
                    {
                        InitCharts(axisRecorderData.ChartData);
                        axisRecorderData.IsNew = false;
                    }
                    GroupRecorderData groupRecorderData = axisRecorderData as GroupRecorderData;
                    if (groupRecorderData != null)
                    {
                        DispatchService.Invoke(() =>
                        {
                            ClearCharts(axisRecorderData.ChartData);
                        });
                        
                        var groupSettings = groupRecorderData.GroupSettings;
                        // Individual axes are added to the position chart only in D1. D2 draws X
                        // against Y instead.
                        bool refreshPositionChart = groupSettings.ChartDimension == DimensionsEnum.D1;
                        LineStyleGallerex lineStyleGallerex = LineStyleGallerex.SolidLine;
                        int colorIndex = 0;
                        // When the group has a target of its own, its series takes color 0 and the
                        // selected axes continue from color 1.
                        if (groupRecorderData.GroupTarget != null)
                        {
                            RefreshRecorderDataCharts(axisRecorderData.Axis.Name, null, groupRecorderData.ChartData,
                                colorIndex, lineStyleGallerex, false, false, false, false);
                            colorIndex++;
                        }
                        bool refreshOnlyPositionChart = groupRecorderData.GroupTarget != null && !groupRecorderData.ShowVectorProjections;//If showing vector proj then need to update mean + sum charts!
                        AddSelectedAxesSignalsInGroupTab(axisRecorderData, groupSettings, refreshPositionChart, refreshOnlyPositionChart, lineStyleGallerex, colorIndex, false, false);
                        switch (groupSettings.ChartDimension)
                        {
                            case DimensionsEnum.D2:
                                SetPositionChart2D(groupSettings, lineStyleGallerex, groupRecorderData.ChartData.PositionChartData, false);
                                break;
                            case DimensionsEnum.D3:
                                break;
                            default:
                                break;
                        }
                        RefreshChartsLayout(axisRecorderData.ChartData, refreshLimits);
                        axisRecorderData.IsDataUpToDate = true;
                    }
                    else
                    {
                        ClearCharts(axisRecorderData.ChartData);
                        RefreshRecorderDataCharts(null, true, axisRecorderData.Axis.Name + ".{0}", axisRecorderData.ChartData, refreshLimits);
                        axisRecorderData.IsDataUpToDate = true;
                    }
                }
            }
        }

        /// <summary>
        /// For each selected axis, finds that axis's own recorder tab, builds its signals if stale,
        /// and adds them to this recorder's charts with the next color. For example, starting at
        /// color 1 with axes A, B and C, where B has no tab, A gets 1 and C gets 2. Group elements
        /// are skipped when only the position chart is refreshed, and they never go on the position
        /// chart.
        /// </summary>
        private void AddSelectedAxesSignalsInGroupTab(AxisRecorderData axisRecorderData, GroupSettingsModel groupSettings, bool refreshPosChart, bool refreshOnlyPositionChart, LineStyleGallerex lineStyleGallerex, int colorIndex, bool refreshChartsLayout = true, bool refreshLimits = true)
        {
            foreach (var axisElement in groupSettings.SelectedAxes)
            {
                if (refreshOnlyPositionChart && axisElement.IsGroup)
                    continue;
                AxisRecorderData axisRecorderData2 = SelectedMaestroTab.AxesRecorderTabs.FirstOrDefault(x => x.Axis.Name == axisElement.Name);
                if (axisRecorderData2 != null)
                {
                    //While running heavy muli-thread workload, no need to refresh signals data again
                    if (!axisRecorderData2.ChartData.IsSignalsDataUpToDate) 
                        SetAxisRecorderDataSignals(axisRecorderData2, false, false, false);
                    if (axisRecorderData2.ChartData.IsInitialized)
                    {
                        bool refreshPosChart2 = refreshPosChart && !axisElement.IsGroup;
                        RefreshRecorderDataCharts(axisRecorderData2.Axis.Name, null, axisRecorderData2.ChartData, axisRecorderData.ChartData,
                            colorIndex, lineStyleGallerex, 
                            false, refreshPosChart2, refreshOnlyPositionChart, refreshLimits);
                        colorIndex++;
                    }
                }

            }
            // Layouts are refreshed only for the charts that received signals: position when
            // requested, and velocity, acceleration and jerk unless only the position chart was
            // refreshed.
            if(refreshChartsLayout)
            {
                if (refreshPosChart)
                    RefreshChartLayout(axisRecorderData.ChartData.PositionChartData);
                if (!refreshOnlyPositionChart)
                {
                    RefreshChartLayout(axisRecorderData.ChartData.VelocityChartData);
                    RefreshChartLayout(axisRecorderData.ChartData.AccelerationChartData);
                    RefreshChartLayout(axisRecorderData.ChartData.JerkChartData);
                }
            }
        }

        

        /// <summary>
        /// Runs only for a successful run. AllPointsCount is the velocity sample count of the first
        /// chart entry times the number of entries; for example, 500 samples and 3 entries give
        /// 1500. Every axis tab except the last, and the axis collection recorder, is marked stale.
        /// The selected recorder is rebuilt at once and the rest on background tasks.
        /// </summary>
        private void _pathSimulationViewModel_RunCompletedEvent(object sender, EventArgs e)
        {
            if (PathSimulationViewModel.RuntimeWorker.IsRunSucceed)
            {
                SelectedMaestroTab.AllPointsCount = PathSimulationViewModel.RuntimeModel.
                    ChartsData.First().Value.Velocity.Values.Count *
                    PathSimulationViewModel.RuntimeModel.ChartsData.Count;
                // Set before any refresh starts so that RefreshRecorderDataCharts, called while
                // this work is in progress, moves to a background task. The final task clears it
                // after every tracked task has finished.
                PathSimulationViewModel.RuntimeModel.ChartsDataInUpdating = true;
                var tabsToCalculate = SelectedMaestroTab.AxesRecorderTabs.Take(SelectedMaestroTab.AxesRecorderTabs.Count - 1);
                foreach (AxisRecorderData axisRecorderTab in tabsToCalculate)
                {
                    axisRecorderTab.IsDataUpToDate = false;
                    axisRecorderTab.ChartData.IsSignalsDataUpToDate = false;
                    axisRecorderTab.IsUpperLimitsVisibilityUpToDate = false;
                }
                SelectedMaestroTab.AxisCollectionRecorderData.IsDataUpToDate = false;
                SelectedMaestroTab.AxisCollectionRecorderData.ChartData.IsSignalsDataUpToDate = false;
                // The selected recorder is rebuilt synchronously with signals, charts and limits,
                // so the visible tab shows the new run first.
                SetAxisRecorderDataSignals(SelectedMaestroTab.SelectedAxisRecorder, true, true, true);
                {
                    foreach (AxisRecorderData axisRecorderTab in tabsToCalculate)
                    {
                        // The selected tab was already rebuilt above, so only the other tabs get a
                        // task. Each task is kept in _childThreads so WaitChartsUpdating can join
                        // it.
                        if (axisRecorderTab != SelectedMaestroTab.SelectedAxisRecorder)
                        {
                            Task task = new Task(() =>
                            {
                                try
                                {
                                    RefreshAxisData(axisRecorderTab, false);
                                }
                                catch { }//No problem there is a race collection but won't create a mess
                            });
                            task.Start();
                            _childThreads.Add(task);
                        }
                    }
                    // The axis collection recorder is redrawn on its own task unless it is the
                    // selected one, which was already handled.
                    if (SelectedMaestroTab.AxisCollectionRecorderData != SelectedMaestroTab.SelectedAxisRecorder)
                    {
                        Task axisRecorderTask = new Task(() =>
                        {
                            try
                            {
                                RefreshAxisRecorderData(SelectedMaestroTab.AxisCollectionRecorderData, false, false);
                            }
                            catch { }//No problem there is a race collection but won't create a mess
                        });
                        axisRecorderTask.Start();
                        _childThreads.Add(axisRecorderTask);
                    }
                    // This task is not added to _childThreads, so WaitChartsUpdating does not wait
                    // for the flag to be cleared.
                    Task clearUpdatingTask = new Task(() =>
                    {
                        WaitChartsUpdating();
                        PathSimulationViewModel.RuntimeModel.ChartsDataInUpdating = false;
                    });
                    clearUpdatingTask.Start();
                }
            }
        }

        /// <summary>
        /// Builds the signals and then redraws the charts without forcing a redraw of data that is
        /// already current. A null tab is ignored.
        /// </summary>
        private void RefreshAxisData(AxisRecorderData axisRecorderTab, bool refreshLimits)
        {
            if (axisRecorderTab != null)
            {
                SetAxisRecorderDataSignals(axisRecorderTab, false, true, refreshLimits);
            }
        }

        

        /// <summary>
        /// The group recorder, identified by name, is skipped. For an individual axis all limit
        /// lines are redrawn and the recorder is marked so OnSelectedAxisRecorderChanged does not
        /// redraw them again.
        /// </summary>
        void _pathSimulationViewModel_LimitsChangedEvent(object sender, EventArgs e)
        {
            if(SelectedMaestroTab.SelectedAxisRecorder.Axis.Name != SelectedMaestroTab.GroupRecorderName)
            {
                RefreshLimitsCharts(EnumLimits.AllLimits);
                SelectedMaestroTab.SelectedAxisRecorder.IsUpperLimitsVisibilityUpToDate = true;
            }
            
        }

        /// <summary>
        /// Stops a running simulation before the tree selection moves, unless the tool is hidden or
        /// the change was already cancelled.
        /// </summary>
        void Target_TreeNodeSelectionChanging(object sender, Core.UI.Tree.TreeNodeModelCancelEventArgs e)
        {
            if (!Visible || e.Cancel)
                return;
            StopSimulatorIfRunning();
        }

        /// <summary>
        /// Stops the simulator and always allows hiding. It never vetoes.
        /// </summary>
        public override bool CanUnVisible()
        {
            StopSimulatorIfRunning();
            return true;
        }

        /// <summary>
        /// Stops the simulator and always allows deactivation. It never vetoes.
        /// </summary>
        public override bool CanDeactivate()
        {
            StopSimulatorIfRunning();
            return true;
        }

        /// <summary>
        /// The tree handler is attached or removed only when exactly one tree selection model
        /// exists and it is not null.
        /// </summary>
        protected override void SubscribeToTreeSelectionModelsEvents(bool subscribe)
        {
            base.SubscribeToTreeSelectionModelsEvents(subscribe);
            if (_treeSelectionModels.Count == 1 && _treeSelectionModels[0] != null)
            {
                if (subscribe)
                    TreeSelectionModels[0].TreeNodeSelectionChanging += Target_TreeNodeSelectionChanging;
                else
                    TreeSelectionModels[0].TreeNodeSelectionChanging -= Target_TreeNodeSelectionChanging;
            }
        }

        /// <summary>
        /// Applies only while a simulation sheet is selected. Stopping the simulator and then
        /// waiting for the chart tasks run as a LoadingControl command, so the charts are complete
        /// before the tool is deactivated or replaced.
        /// </summary>
        private void StopSimulatorIfRunning()
        {
            if (SelectedMaestroTab != null && SelectedMaestroTab.TableType == TableTypeEnum.PathSimulation)
            {
                var loadingControl = new LoadingControl();
                loadingControl.Command = new RelayCommand(() =>
                    {
                        PathSimulationViewModel.StopSimulatorIfRunning();
                        //make sure all charts are up to date before deactivating and creating new tool
                        WaitChartsUpdating();
                    });
                loadingControl.StartLoading();
            }
        }

        /// <summary>
        /// Blocks until every tracked refresh task has ended. Those tasks catch all their
        /// exceptions, so WaitAll does not throw for them.
        /// </summary>
        public void WaitChartsUpdating()
        {
            Task.WaitAll(_childThreads.ToArray());
        }

        /// <summary>
        /// Returns false while the selected sheet's charts are not initialized. For simulation
        /// sheets the limits for the selected target are loaded before true is returned.
        /// </summary>
        protected override bool BeforeDrawLimits()
        {
            if (!SelectedMaestroTab.ChartsData.IsInitialized)
                return false;
            if(SelectedMaestroTab.TableType == TableTypeEnum.PathSimulation)
            {
                PathSimulationViewModel.SetLimitsForSelectedTarget();
            }
            return true;
        }

        #region Commands
        /// <summary>
        /// The public commands bound to the view are created here. Cut, copy and paste are not tied
        /// to a single sheet type, while add-after-selection and delete depend on the current
        /// selection through their CanExecute methods.
        /// </summary>
        void InitCommands()
        {
            CreateNewSheetComamnd = new RelayCommand<TableTypeEnum>(CreateNewSheetExecute);
            OpenFileCommand = new RelayCommand(OpenFileCommandExec, OpenFileCommandCanExec);
            AddAxisComamnd = new RelayCommand(AddAxisExecute);
            RemoveAxisComamnd = new RelayCommand<AxisElement>(RemoveAxisExecute);
            CheckSelectAllAxesComamnd = new RelayCommand(CheckSelectAllAxesExecute);
            _openFileCommand = new OpenPathEditorFile();
            //set experiment commands
            AddRowCommand = new RelayCommand(AddRowCommandExecute);
            AddRowAfterSelctionCommand = new RelayCommand(AddRowAfterSelctionCommandExecute, AddRowAfterSelctionCanExecute);
            DeleteRowsCommand = new RelayCommand(DeleteRowsCommandExecute, DeleteRowsCanExecute);
            DeleteAllRowsCommand = new RelayCommand(DeleteAllRowsCommandExecute, DeleteAllRowsCanExecute);
            UndoCommand = new RelayCommand(Undo);
            RedoCommand = new RelayCommand(Redo);
            CutRowsCommand = new RelayCommand(CutRowsCommandExecute, CutRowsCommandCanExecute);
            CopyRowsCommand = new RelayCommand(CopyRowsCommandExecute, CopyRowsCommandCanExecute);
            PasteRowsCommand = new RelayCommand(PasteRowsCommandExecute, PasteRowsCommandCanExecute);

            ShowVectorProjectionsComamnd = new RelayCommand(ShowVectorProjectionsComamndExecute);
            OnClosingTablesCommand = new RelayCommand<ClosingSheetsEventArgs>(OnClosingTablesCommandExecute);
        }

        /// <summary>
        /// Opening a file is allowed only while the simulation runtime exists and reports
        /// NotRunning.
        /// </summary>
        private bool OpenFileCommandCanExec()
        {
            if (PathSimulationViewModel != null && PathSimulationViewModel.RuntimeModel != null && PathSimulationViewModel.RuntimeModel.IsRunning == IsRunningState.NotRunning)
                return true;

            return false;
        }

        /// <summary>
        /// Init data of new target if needed.
        /// </summary>
        private void InitDataOfSelectedMaestro()
        {
            // With no target, Model becomes null, which unhooks the table events and clears the
            // simulation table.
            if (SelectedTarget == null)
            {
                Model = null;
                return;
            }

            // Targets that are not MaestroTargetModel leave the current model in place.
            MaestroTargetModel target = SelectedTarget as MaestroTargetModel;
            if (target != null)
            {
                bool loadFiles = false;
                // The first selection of a target creates its model and marks it for loading the
                // sheet files saved for that target.
                if (!ModelForTargets.ContainsKey(target))
                {
                    ModelForTargets.Add(target, new MaestroPathEditorModel());
                    loadFiles = true;
                }
                LockModels(true);
                FillAvailableTargets();
                LockModels(false);
                if (Model != ModelForTargets[target])
                {
                    // LockModels(false) just above unlocked every model, so the outgoing model is
                    // locked again here. Its rows keep IgnoreChanges set while another target's
                    // model is active.
                    LockModel(true, Model);
                    Model = ModelForTargets[target];
                }
                _recorderModel.SelectedTarget = target;
                if (loadFiles)
                {
                    // Loading reads and fills Model.TablesList, so Model must already be this
                    // target's model.
                    LoadFilesForTarget(target);
                }
                if(PathSimulationViewModel != null)
                {
                    PathSimulationViewModel.TableModel = Model.SelectedTable;
                    PathSimulationViewModel.InitDataOfSelectedMaestro();
                }
            }
        }

        /// <summary>
        /// Index is 1-based, so the previous row sits at TableRows[Index - 2]. Row 1 has no
        /// predecessor and is skipped. In absolute mode a row is flagged when the previous row's
        /// Time is greater than or equal to its own; for example, 1.0 followed by 1.0 is flagged.
        /// Relative mode always clears the flag.
        /// </summary>
        public void CheckTimePosConsistent(PathTableRowModel row)
        {
            if ((SelectedMaestroTab as PathTableEditingModel).AbsoluteTime)
            {
                int index = row.Index - 1;
                if (index <= 0)
                {
                    return;
                }
                if (SelectedMaestroTab.TableRows.Count > index)
                {
                    PathTableRowModel previousRow = SelectedMaestroTab.TableRows[index - 1] as PathTableRowModel;
                    if (previousRow != null)
                        row.TimePosConsistentError = previousRow.Time >= row.Time;
                }
            }
            else
            {
                row.TimePosConsistentError = false;
            }
        }

        /// <summary>
        /// Collects the selected Maestro's child targets of the two GMAS network drive types and
        /// groups, sorted by name. Assigning a new collection also replaces the simulation view
        /// model's AxisTargets through the property setter. Nothing changes when no target is
        /// selected.
        /// </summary>
        private void FillAvailableTargets()
        {
            if (SelectedTarget != null)
            {
                IList<ITargetModel> maestroAndChildren = new List<ITargetModel>();
                TargetModelsCollection targetChildren = new TargetModelsCollection();
                MainModel.Instance.Workspace.Targets.GetMaestroChildren(SelectedTarget.Name, ref targetChildren);
                foreach (TargetModel target in targetChildren)
                {
                    if (target.TargetType == TargetType.DriveNGGMASNetwork || target.TargetType == TargetType.DriveSimpleIQGMASNetwork || target.TargetType == TargetType.Group)
                        maestroAndChildren.Add(target);
                }

                AvailableTargets = new BetterObservableCollection<ITargetModel>(maestroAndChildren.OrderBy(target => target.Name));
            }
        }

        /// <summary>
        /// Sets IgnoreChanges on every row of every cached model.
        /// </summary>
        private void LockModels(bool isLocked)
        {
            foreach (MaestroPathEditorModel model in ModelForTargets.Values)
            {
                LockModel(isLocked, model);
            }
        }

        /// <summary>
        /// A null model is ignored. Every row of every table in the model receives the same
        /// IgnoreChanges value.
        /// </summary>
        private static void LockModel(bool isLocked, MaestroPathEditorModel model)
        {
            if (model == null)
                return;
            foreach (TableEditingBaseModel table in model.TablesList)
            {
                foreach (TableRowModel row in table.TableRows)
                {
                    row.IgnoreChanges = isLocked;
                }
            }
        }

        /// <summary>
        /// Detaches the row, Values-collection and cell handlers that RegisterExperimentStep
        /// attached, so removed rows no longer mark the sheet as changed.
        /// </summary>
        private void UnregisterExperimentSteps(System.Collections.IList tableRows)
        {
            foreach (PathTableRowModel row in tableRows)
            {
                row.PropertyChanged -= TableRowModel_PropertyChanged;
                if (row.Values != null)
                {
                    row.Values.CollectionChanged -= new NotifyCollectionChangedEventHandler(Values_CollectionChanged);
                    foreach (DoubleValue item in row.Values.Values)
                    {
                        item.PropertyChanged -= item_PropertyChanged;
                    }
                }
            }
        }

        private void RegisterExperimentSteps(System.Collections.IList tableRows)
        {
            foreach (PathTableRowModel row in tableRows)
            {
                RegisterExperimentStep(row);
            }
        }

        /// <summary>
        /// Attaches the row handler and the Values-collection handler, plus a handler on each
        /// existing cell value. Cells added later are attached through Values_CollectionChanged. A
        /// null row, which comes from a failed cast, is ignored.
        /// </summary>
        private void RegisterExperimentStep(PathTableRowModel rowModel)
        {
            if (rowModel != null)
            {
                rowModel.PropertyChanged += TableRowModel_PropertyChanged;
                if (rowModel.Values != null)
                {
                    rowModel.Values.CollectionChanged += new NotifyCollectionChangedEventHandler(Values_CollectionChanged);
                    foreach (DoubleValue item in rowModel.Values.Values)
                    {
                        item.PropertyChanged += item_PropertyChanged;
                    }
                }
            }
        }

        public void UpdateHasChanges(bool hasChanges)
        {

        }

        /// <summary>
        /// Create new sheet.
        /// </summary>
        public RelayCommand<TableTypeEnum> CreateNewSheetComamnd
        {
            get;
            set;
        }
        /// <summary>
        /// Requires a target and a model and caps a target at 20 sheets, since more than 19 is
        /// refused. Unknown sheet types return without creating a sheet. The new sheet is named
        /// through HelperFiles, marked dirty so it counts as unsaved, and selected, which rebinds
        /// all table events through SelectedTableChanged.
        /// </summary>
        public void CreateNewSheetExecute(TableTypeEnum sheetType)
        {
            if (SelectedTarget == null || Model == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Application, true, "NoTargetSelected");
                return;
            }
            if (Model.TablesList.Count > 19)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Application, true, "MaxOpendTabs");
                return;
            }
            TableEditingBaseModel sheetModel = null;
            switch (sheetType)
            {
                case TableTypeEnum.PositionVelocityTime:
                    sheetModel = new PVT_TableEditingModel(sheetType);
                    break;
                case TableTypeEnum.PositionTime:
                    sheetModel = new PT_TableEditingModel(sheetType);
                    break;
                case TableTypeEnum.Position:
                    sheetModel = new P_TableEditingModel(sheetType);
                    break;
                case TableTypeEnum.PathSimulation:
                    sheetModel = new PathSimulTableEditingModel(sheetType);
                    break;
                default:
                    return;
            }
            var helperFileModel = new HelperFileModel(SettingsModel.LoadSavePath, sheetModel.Name, CounterForFolder);
            HelperFiles.NewFile(Core.Resources.Properties.Resources.Untitled, PATH_EDITOR_SUFFIX, helperFileModel);
            CounterForFolder = helperFileModel.CounterForFolder;
            sheetModel.Name = helperFileModel.FileName;
            sheetModel.IsDirty = true;
            Model.TablesList.Add(sheetModel);
            Model.SelectedTable = sheetModel;
        }
        /// <summary>
        /// Open path editor file.
        /// </summary>
        public RelayCommand OpenFileCommand { get; set; }

        /// <summary>
        /// Applies the same target and 20-sheet checks as CreateNewSheetExecute before handing this
        /// view model to the file-open command.
        /// </summary>
        private void OpenFileCommandExec()
        {
            if (Model == null || SelectedTarget == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Application, true, "NoTargetSelected");
                return;
            }
            if (Model.TablesList.Count > 19)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Application, true, "MaxOpendTabs");
                return;
            }
            if (_openFileCommand.CanExecute(this))
                _openFileCommand.Execute(this);
        }

        /// <summary>
        /// Add axis to group settings command.
        /// </summary>
        public ICommand AddAxisComamnd { get; set; }
        /// <summary>
        /// Adds the picked axis in sort order if it is not already selected. A null pick adds
        /// nothing. SelectAll is then recomputed with the same rule as SetSelectAll. The selected
        /// recorder is assumed to be a group recorder.
        /// </summary>
        private void AddAxisExecute()
        {
            GroupSettingsModel groupSettings = (SelectedMaestroTab.SelectedAxisRecorder as GroupRecorderData).GroupSettings;
            if (!groupSettings.SelectedAxes.Contains(groupSettings.SelectedAxisItem) && groupSettings.SelectedAxisItem != null)
                groupSettings.SelectedAxes.AddSorted(groupSettings.SelectedAxisItem, new PathSimulationUtils().GetAxisNameToSort);
            if (groupSettings.SelectedAxes.Count == SelectedMaestroTab.AxesList.Count)
                groupSettings.SelectAll = true;
            else
                groupSettings.SelectAll = null;
        }

        /// <summary>
        /// Remove axis from group settings command.
        /// </summary>
        public RelayCommand<AxisElement> RemoveAxisComamnd { get; set; }
        /// <summary>
        /// Removes one axis from the group selection and takes its series off the charts directly
        /// instead of through a full refresh. In D1 it leaves the position chart; in D2 and D3 any
        /// emptied X, Y or Z slot is refilled by SetDefaultXYZ. SelectAll becomes null because the
        /// selection is now partial.
        /// </summary>
        private void RemoveAxisExecute(AxisElement axis)
        {
            GroupRecorderData groupRecorderData = SelectedMaestroTab.SelectedAxisRecorder as GroupRecorderData;
            if (groupRecorderData == null)
                return;
            _inRemovingAxis = true;
            groupRecorderData.GroupSettings.SelectedAxes.Remove(axis);
            ChartsDataObject chartData = SelectedMaestroTab.SelectedAxisRecorder.ChartData;
            if (groupRecorderData.GroupSettings.ChartDimension == DimensionsEnum.D1)
            {
                RemoveSignalFromChart(chartData.PositionChartData, axis.Name);
            }
            else
            {
                SetDefaultXYZ(groupRecorderData.GroupSettings);
            }
            RemoveSignalFromChart(chartData.VelocityChartData, axis.Name);
            RemoveSignalFromChart(chartData.AccelerationChartData, axis.Name);
            RemoveSignalFromChart(chartData.JerkChartData, axis.Name);
            RefreshChartsLayout(chartData, false);
            groupRecorderData.GroupSettings.SelectAll = null;
            _inRemovingAxis = false;
        }

        /// <summary>
        /// Add/Remove all axes to/from group settings select axes command.
        /// </summary>
        public RelayCommand CheckSelectAllAxesComamnd { get; set; }
        /// <summary>
        /// Acts on the SelectAll value already held by the group settings. True adds every missing
        /// axis in sort order and fills the default axes. False clears the selection. Null changes
        /// nothing but still redraws. Nothing happens when the sheet has no axes.
        /// </summary>
        private void CheckSelectAllAxesExecute()
        {
            _selectAllChanging = true;
            if (SelectedMaestroTab.AxesList.Count > 0)
            {
                GroupRecorderData groupRecorderData = SelectedMaestroTab.SelectedAxisRecorder as GroupRecorderData;
                if (groupRecorderData == null)
                    return;
                GroupSettingsModel groupSettings = groupRecorderData.GroupSettings;
                if (groupSettings.SelectAll == true)
                {
                    foreach (AxisElement axis in SelectedMaestroTab.AxesList)
                    {
                        if (!groupSettings.SelectedAxes.Contains(axis))
                            groupSettings.SelectedAxes.AddSorted(axis, new PathSimulationUtils().GetAxisNameToSort);
                    }
                    SetDefaultXYZ(groupSettings);
                }
                else if (groupSettings.SelectAll == false)
                {
                    groupSettings.SelectedAxes.Clear();
                }
                RefreshRecorderDataCharts(true);
            }
            _selectAllChanging = false;
        }

        RelayCommand _showVectorProjectionsComamnd;
        public RelayCommand ShowVectorProjectionsComamnd
        {
            get
            {
                return _showVectorProjectionsComamnd;
            }
            set
            {
                _showVectorProjectionsComamnd = value;
                OnPropertyChanged("ShowVectorProjectionsComamnd");
            }
        }
        /// <summary>
        /// Follows the recorder's current ShowVectorProjections value: the selected axes' velocity,
        /// acceleration and jerk series are added starting at color 1, or removed. The position
        /// chart is left as it is.
        /// </summary>
        public void ShowVectorProjectionsComamndExecute()
        {
            GroupRecorderData groupRecorderData = SelectedMaestroTab.SelectedAxisRecorder as GroupRecorderData;
            if (groupRecorderData != null)
            {
                int colorIndex = 1;
                if (groupRecorderData.ShowVectorProjections)
                {
                    AddSelectedAxesSignalsInGroupTab(groupRecorderData, groupRecorderData.GroupSettings, false, false, LineStyleGallerex.SolidLine, colorIndex);
                }
                else
                {
                    RemoveSelectedAxesSignalsInGroupTab(groupRecorderData);
                }
            }
        }

        public RelayCommand<ClosingSheetsEventArgs> OnClosingTablesCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Collects the dirty sheets being closed. With one, the message names it; with several,
        /// the names are listed one per line. Yes saves each through the simulation save utility,
        /// Cancel sets Cancel so closing is aborted, and No closes without saving. A null sheet
        /// list returns at once.
        /// </summary>
        public void OnClosingTablesCommandExecute(ClosingSheetsEventArgs event_args)
        {
            if (event_args.SheetModels == null)
                return;

            List<TableEditingBaseModel> sheetsToSave = new List<TableEditingBaseModel>();
            StringBuilder sb = new StringBuilder();
            foreach (SheetBaseModel sheet in event_args.SheetModels)
            {
                if (sheet.IsDirty)
                {
                    sb.AppendLine(sheet.Name);
                    sheetsToSave.Add(sheet as TableEditingBaseModel);
                }
            }

            if (sheetsToSave.Count > 0)
            {
                string message;
                if (sheetsToSave.Count == 1)
                {
                    message = string.Format(Resources.ScriptNotSavedMessage, sheetsToSave[0].Name);
                }
                else
                {
                    message = string.Format(Resources.ScriptsNotSavedMessage, sb.ToString());
                }
                var result = MessagePanel.ShowQuestionMessagePanel(
                    Resources.ScriptNotSavedTitle,
                    message,
                    MessageBoxButtons.YesNoCancel);
                switch (result)
                {
                    case DialogResult.Yes:
                        SavePathSimulationUtils savePathSimulUtils = new SavePathSimulationUtils();
                        foreach (TableEditingBaseModel item in sheetsToSave)
                        {
                            savePathSimulUtils.SavePathSimulationTable(this, item);
                        }
                        break;
                    case DialogResult.Cancel:
                        event_args.Cancel = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Takes each selected axis's series off the three charts held under those keys in the
        /// recorder's display data, then refreshes their layouts.
        /// </summary>
        private void RemoveSelectedAxesSignalsInGroupTab(GroupRecorderData groupRecorderData)
        {
            IDictionary<int, ChartData> chartDataList = _recorderModel.DispData.ChartDataList;
            foreach (var selectedAxisItem in groupRecorderData.GroupSettings.SelectedAxes)
            {
                RemoveSignalFromChart(chartDataList[1], selectedAxisItem.Name);
                RemoveSignalFromChart(chartDataList[2], selectedAxisItem.Name);
                RemoveSignalFromChart(chartDataList[3], selectedAxisItem.Name);
            }
            RefreshChartLayout(chartDataList[1]);
            RefreshChartLayout(chartDataList[2]);
            RefreshChartLayout(chartDataList[3]);
        }

        #region Edit Commands
        public RelayCommand CutRowsCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Copies before deleting, so the copy holds the rows being removed. The delete records its
        /// own undo action.
        /// </summary>
        private void CutRowsCommandExecute()
        {
            CopyRowsCommandExecute();
            DeleteRowsCommandExecute();
        }

        private bool CutRowsCommandCanExecute()
        {
            return DeleteRowsCanExecute();
        }

        public RelayCommand CopyRowsCommand
        {
            get;
            set;
        }
        /// <summary>
        /// The list holds the selected row objects themselves, and each paste clones them, so
        /// pasting twice gives independent rows. A selected row that is not a simulation row
        /// becomes a null entry.
        /// </summary>
        private void CopyRowsCommandExecute()
        {
            if (cut_copy_data == null)
            {
                cut_copy_data = new System.Windows.Forms.DataObject();
            }
            List<PathSimulationTableRowModel> copiedRows = new List<PathSimulationTableRowModel>();
            foreach (TableRowModel row in SelectedRows)
            {
                copiedRows.Add(row as PathSimulationTableRowModel);
            }
            cut_copy_data.SetData(typeof(List<PathSimulationTableRowModel>).FullName, copiedRows);
        }

        private bool CopyRowsCommandCanExecute()
        {
            return DeleteRowsCanExecute();
        }

        public RelayCommand PasteRowsCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Inserts clones of the copied rows. With no selection they go at the end. Otherwise they
        /// go at list position equal to the highest selected 1-based Index, which is just after
        /// that row; for example, with rows 2 and 4 selected, they land after row 4. The pasted
        /// rows become the new selection and are recorded as one chained undo action.
        /// </summary>
        private void PasteRowsCommandExecute()
        {
            if (SelectedMaestroTab == null)
                return;
            System.Windows.Forms.DataObject dataObject = cut_copy_data;
            if (dataObject.GetDataPresent(typeof(List<PathSimulationTableRowModel>).FullName))
            {
                Object copiedData = dataObject.GetData(typeof(List<PathSimulationTableRowModel>).FullName, true);
                if (copiedData != null)
                {
                    int index = 0;
                    if (SelectedRows.Count == 0)
                    {
                        index = SelectedMaestroTab.TableRows.Count;
                    }
                    else
                    {
                        index = SelectedRows.Max(x => x.Index);
                    }
                    SelectedRows.Clear();

                    PathSimulationViewModel.StartChainChange();

                    List<PathSimulationTableRowModel> copiedRows = copiedData as List<PathSimulationTableRowModel>;
                    foreach (PathSimulationTableRowModel copiedRow in copiedRows)
                    {
                        PathSimulationTableRowModel pasteRow = copiedRow.Clone() as PathSimulationTableRowModel;
                        SelectedMaestroTab.TableRows.Insert(index++, pasteRow);
                        SelectedRows.Add(pasteRow);
                    }

                }
            }
            SelectedMaestroTab.UndoManager.AddUndoCommand(PathSimulationViewModel.EndChainChange(new AddRowsUndoableAction(SelectedRows.ToList<TableRowModel>())));
        }

        private bool PasteRowsCommandCanExecute()
        {
            return SelectedMaestroTab != null && SelectedMaestroTab.TableRows != null && cut_copy_data != null;
        }

        public RelayCommand AddRowCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Path tables grow by raising NumberOfPoints. Simulation sheets get a duplicate of the
        /// single selected row, or a new row, appended with a 1-based Index of count plus one and
        /// recorded for undo.
        /// </summary>
        private void AddRowCommandExecute()
        {
            if (SelectedMaestroTab == null)
                return;
            PathTableEditingModel pathTableEditingModel = SelectedMaestroTab as PathTableEditingModel;
            if (pathTableEditingModel != null)
            {
                pathTableEditingModel.NumberOfPoints++;
            }
            else
            {
                if (SelectedMaestroTab.TableType == TableTypeEnum.PathSimulation)
                {
                    PathSimulationViewModel.StartChainChange();

                    PathSimulationTableRowModel tableRowDuplicate = GetDuplicatedRow() as PathSimulationTableRowModel;
                    tableRowDuplicate.Index = SelectedMaestroTab.TableRows.Count + 1;
                    SelectedMaestroTab.TableRows.Add(tableRowDuplicate);
                    SelectedMaestroTab.UndoManager.AddUndoCommand(PathSimulationViewModel.EndChainChange(new AddRowsUndoableAction(
                        
                        new List<PathSimulationTableRowModel>(){ tableRowDuplicate })));
                    
                }
            }
        }
        public RelayCommand DeleteAllRowsCommand
        {
            get;
            set;
        }

        private bool DeleteAllRowsCanExecute()
        {
            if (SelectedMaestroTab == null || SelectedMaestroTab.TableRows.Count < 1)
                return false;
            return true;
        }

        /// <summary>
        /// Path tables first set NumberOfPoints to 0. The undo action is created from a copy of all
        /// rows before the table is cleared, so undo can restore them.
        /// </summary>
        private void DeleteAllRowsCommandExecute()
        {
            if (SelectedMaestroTab == null)
                return;
            PathTableEditingModel pathTableEditingModel = SelectedMaestroTab as PathTableEditingModel;
            if (pathTableEditingModel != null)
            {
                pathTableEditingModel.NumberOfPoints = 0;
            }
            List<TableRowModel> rows = SelectedMaestroTab.TableRows.ToList<TableRowModel>();
            SelectedMaestroTab.UndoManager.AddUndoCommand(new DeleteRowsUndoableAction(rows));
            SelectedMaestroTab.TableRows.Clear();
            SelectedRows.Clear();
        }

        public RelayCommand DeleteRowsCommand
        {
            get;
            set;
        }

        private bool DeleteRowsCanExecute()
        {
            if (SelectedMaestroTab == null || SelectedRows.Count < 1)
                return false;
            return true;
        }

        /// <summary>
        /// Records the undo action, removes the selected rows and renumbers. It then selects the
        /// row now at the 0-based position of the last removed row, stepping back when past the
        /// end. For example, deleting row 2 of 5 selects the former row 3, and deleting row 5 of 5
        /// selects the new last row.
        /// </summary>
        private void DeleteRowsCommandExecute()
        {
            if (SelectedMaestroTab == null)
                return;
            var rows = SelectedRows.ToList<TableRowModel>();
            SelectedMaestroTab.UndoManager.AddUndoCommand(new DeleteRowsUndoableAction(rows));
            int index = 0;
            foreach (TableRowModel r in rows)
            {
                if (r != null)
                {
                    index = r.Index;
                    SelectedMaestroTab.TableRows.Remove(r);
                }
            }
            PathTableEditingModel pathTableEditingModel = SelectedMaestroTab as PathTableEditingModel;
            if (pathTableEditingModel != null && SelectedRows != null)
            {
                pathTableEditingModel.UpdateNumberOfPoints(SelectedMaestroTab.TableRows.Count);
            }
            SelectedMaestroTab.FixTableRowsIndex();
            SelectedRows.Clear();
            index--;
            bool found = false;
            while (!found && index > -1)
            {
                if (SelectedMaestroTab.TableRows.Count > index)
                {
                    SelectedRows.Add(SelectedMaestroTab.TableRows[index]);
                    found = true;
                }
                else
                {
                    index--;
                }
            }
        }

        public RelayCommand AddRowAfterSelctionCommand
        {
            get;
            set;
        }

        /// <summary>
        /// SelectedIndex -1 means no row is selected, so there is nothing to insert after.
        /// </summary>
        private bool AddRowAfterSelctionCanExecute()
        {
            if (SelectedMaestroTab == null || SelectedMaestroTab.SelectedIndex == -1)
                return false;
            return true;
        }

        /// <summary>
        /// Path tables get an empty row after the selection and their point count is raised by one.
        /// Simulation sheets get a duplicate inserted there and recorded for undo. Both renumber
        /// the rows afterwards.
        /// </summary>
        private void AddRowAfterSelctionCommandExecute()
        {
            if (SelectedMaestroTab == null)
                return;
            PathTableEditingModel pathTableEditingModel = SelectedMaestroTab as PathTableEditingModel;
            if (pathTableEditingModel != null)
            {
                pathTableEditingModel.TableRows.Insert(pathTableEditingModel.SelectedIndex + 1, new PathTableRowModel());
                pathTableEditingModel.UpdateNumberOfPoints(pathTableEditingModel.NumberOfPoints + 1);
                pathTableEditingModel.FixTableRowsIndex();
            }
            else
            {
                if (SelectedMaestroTab.TableType == TableTypeEnum.PathSimulation)
                {
                    PathSimulationTableRowModel tableRowDuplicate = GetDuplicatedRow() as PathSimulationTableRowModel;
                    SelectedMaestroTab.TableRows.Insert(SelectedMaestroTab.SelectedIndex + 1, tableRowDuplicate);
                    SelectedMaestroTab.UndoManager.AddUndoCommand(new AddRowsUndoableAction(
                        new List<PathSimulationTableRowModel>(){ tableRowDuplicate }));
                    SelectedMaestroTab.FixTableRowsIndex();
                }
            }
        }

        /// <summary>
        /// Clones the selected row only when exactly one is selected. Otherwise it returns a new
        /// empty simulation row.
        /// </summary>
        private TableRowModel GetDuplicatedRow()
        {
            if (SelectedRows.Count == 1)
                return (SelectedRows[0] as PathSimulationTableRowModel).Clone() as PathSimulationTableRowModel;
            return new PathSimulationTableRowModel();
        }

        #region Undo Redo
        public RelayCommand UndoCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Both flags are raised only for the duration of the UndoManager call. Button states are
        /// then recomputed from the manager's new undo and redo state.
        /// </summary>
        private void Undo()
        {
            if (SelectedMaestroTab == null)
                return;
            undoRedoInProgress = true;
            SelectedMaestroTab.UndoRedoInProgress = true;
            SelectedMaestroTab.UndoManager.Undo(SelectedMaestroTab.TableRows);
            undoRedoInProgress = false;
            SelectedMaestroTab.UndoRedoInProgress = false;
            UndoRedoCanExecute();
        }
        public RelayCommand RedoCommand
        {
            get;
            set;
        }
        private void Redo()
        {
            if (SelectedMaestroTab == null)
                return;
            undoRedoInProgress = true;
            SelectedMaestroTab.UndoRedoInProgress = true;
            SelectedMaestroTab.UndoManager.Redo(SelectedMaestroTab.TableRows);
            undoRedoInProgress = false;
            SelectedMaestroTab.UndoRedoInProgress = false;
        }

        private bool _redoButtonIsEnabled;
        public bool RedoButtonIsEnabled
        {
            get
            {
                return _redoButtonIsEnabled;
            }
            set
            {
                _redoButtonIsEnabled = value;
                OnPropertyChanged("RedoButtonIsEnabled");
            }
        }

        private bool _undoButtonIsEnabled;
        public bool UndoButtonIsEnabled
        {
            get
            {
                return _undoButtonIsEnabled;
            }
            set
            {
                _undoButtonIsEnabled = value;
                OnPropertyChanged("UndoButtonIsEnabled");
            }
        }

        /// <summary>
        /// Undo and redo are enabled only while no simulation is running and the selected sheet's
        /// UndoManager allows them. With no sheet the button states are left unchanged.
        /// </summary>
        private void UndoRedoCanExecute()
        {
            if (!(SelectedMaestroTab == null))
            {
                bool idleState = PathSimulationViewModel == null ||
                    PathSimulationViewModel.RuntimeModel.IsRunning == IsRunningState.NotRunning;
                RedoButtonIsEnabled = idleState && SelectedMaestroTab.UndoManager.CanRedo;
                UndoButtonIsEnabled = idleState && SelectedMaestroTab.UndoManager.CanUndo;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Reads the saved file list with DTD processing prohibited and no resolver. Each FilePath
        /// entry is loaded in document order through LoadPathEditorFile, and failures are logged
        /// and skipped. The result is true once the root element is found, even if some files
        /// failed. A missing file or folder returns false.
        /// </summary>
        private bool LoadFilesForTarget(MaestroTargetModel target)
        {
            if (target == null)
                return false;
            bool operationResult = false;
            string targetPath = MainModel.Instance.Workspace.GetTargetPath(target);
            if (targetPath != null)
            {
                string filePath = Path.Combine(targetPath, PATH_EDITOR_FILE_NAME);
                if (File.Exists(filePath))
                {
                    try
                    {
                        XDocument doc;
                        XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        using (XmlReader reader = XmlReader.Create(filePath, readerSettings))
                        {
                            doc = XDocument.Load(reader);
                        }
                        XElement root = doc.Element(ROOT);
                        if (root != null)
                        {
                            IEnumerable<XElement> fileList = root.Elements(FILE_PATH);
                            foreach (XElement fl in fileList)
                            {
                                LoadPathEditorFile loadPathEditorFile = new LoadPathEditorFile();
                                loadPathEditorFile.FilePath = fl.Value;
                                //add in order we add the list

                                loadPathEditorFile.Execute(this);
                                if (!loadPathEditorFile.Result)
                                {
                                    log.Error(string.Format("Error loading '{0}'", loadPathEditorFile.FilePath));
                                }
                            }

                            if (Model.TablesList.Count > 1)//because 1st tab is path simulation
                            {
                                var selectedIndexElement = root.Element(SELECTED_INDEX);
                                int selectedIndex = 0;
                                // Only indexes from 1 to count minus 1 are restored; anything else
                                // selects the first sheet. With 3 sheets, a saved 2 selects sheet
                                // 2, while a saved 0, -1 or 5 selects sheet 0.
                                if (selectedIndexElement != null && int.TryParse(selectedIndexElement.Value, out selectedIndex)
                                    && selectedIndex > 0 && selectedIndex < Model.TablesList.Count)
                                {
                                    Model.SelectedTable = Model.TablesList[selectedIndex];
                                }
                                else
                                {
                                    Model.SelectedTable = Model.TablesList[0];

                                }
                            }
                            operationResult = true;
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error(e);
                    }
                }
            }
            return operationResult;
        }

        /// <summary>
        /// Element names of the saved layout: a root element containing one FilePath element per
        /// sheet file, followed by one SelectedIndex element.
        /// </summary>
        const string ROOT = "root";
        const string FILE_PATH = "FilePath";
        const string SELECTED_INDEX = "SelectedIndex";
        /// <summary>
        /// Overwrites the target's file list with every sheet that has a file path. The selected
        /// index is the position of the selected sheet in the full TablesList, or -1 when none is
        /// selected. Targets without a model or path write nothing, and write errors are logged and
        /// reported as false.
        /// </summary>
        private bool SaveFilesForTarget(MaestroTargetModel target)
        {
            bool operationResult = false;
            string targetPath = MainModel.Instance.Workspace.GetTargetPath(target);
            if (targetPath != null)
            {
                if (ModelForTargets.ContainsKey(target))
                {
                    MaestroPathEditorModel maestroPathEditorModel = ModelForTargets[target];
                    string filePath = Path.Combine(targetPath, PATH_EDITOR_FILE_NAME);
                    try
                    {
                        XDocument doc = new XDocument();
                        XElement root = new XElement(ROOT);
                        doc.Add(root);
                        foreach (TableEditingBaseModel tableEditingModel in maestroPathEditorModel.TablesList)
                        {
                            if (tableEditingModel != null)
                            {
                                if (!String.IsNullOrEmpty(tableEditingModel.FilePath))
                                {
                                    XElement fileElement = new XElement(FILE_PATH, tableEditingModel.FilePath);
                                    root.Add(fileElement);
                                }
                            }
                        }
                        XElement selectedFile = new XElement(SELECTED_INDEX, 
                            maestroPathEditorModel.TablesList.IndexOf(maestroPathEditorModel.SelectedTable));
                        root.Add(selectedFile);
                        doc.Save(filePath);

                        operationResult = true;
                    }
                    catch (Exception e)
                    {
                        log.Error(e.ToString());
                        operationResult = false;

                    }
                }
            }
            return operationResult;
        }
        #endregion

        /// <summary>
        /// The name of the manual that can be open for this toolmodel.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                return "PathEditor";
            }
        }

        /// <summary>
        /// Removes selected group axes that are no longer in the sheet's axis list. An axis whose
        /// name and group flag still match an element in the list is kept, with its target updated
        /// instead. Axis tabs other than the last are dropped when their axis is gone, and missing
        /// X, Y and Z axes are then filled in.
        /// </summary>
        public void ClearUnRelevantSelectedAxes()
        {
            GroupSettingsModel groupSettings = SelectedMaestroTab.AxisCollectionRecorderData.GroupSettings;
            PathSimulationViewModel.ClearUnRelevantAxesElement();
            foreach (AxisElement axis in groupSettings.SelectedAxes.ToList())
            {
                if (!SelectedMaestroTab.AxesList.Contains(axis))
                {
                    AxisElement axisElement = SelectedMaestroTab.AxesList.FirstOrDefault(x => x.Name == axis.Name && x.IsGroup == axis.IsGroup);
                    if (axisElement == null)
                        groupSettings.SelectedAxes.Remove(axis);
                    else
                    {
                        axis.Target = axisElement.Target;
                    }
                }
            }
            // The list is copied with ToList so tabs can be removed from the collection during the
            // loop.
            foreach (AxisRecorderData axisRecorderData in SelectedMaestroTab.AxesRecorderTabs.Take(SelectedMaestroTab.AxesRecorderTabs.Count - 1).ToList())
            {
                if (!SelectedMaestroTab.AxesList.Contains(axisRecorderData.Axis))
                {
                    SelectedMaestroTab.AxesRecorderTabs.Remove(axisRecorderData);
                }
            }

            SetDefaultXYZ(groupSettings);
        }

        /// <summary>
        /// Drops every tab's signal data and clears its charts. SetAxisRecorderDataSignals creates
        /// new SignalData objects the next time the signals are built.
        /// </summary>
        public void ClearAllChartsData()
        {
            foreach (AxisRecorderData axisRecorderData in SelectedMaestroTab.AxesRecorderTabs)
            {
                axisRecorderData.ChartData.Position.SignalData = null;
                axisRecorderData.ChartData.Velocity.SignalData = null;
                axisRecorderData.ChartData.Acceleration.SignalData = null;
                axisRecorderData.ChartData.Jerk.SignalData = null;
                ClearCharts(axisRecorderData.ChartData);
            }
        }

        /// <summary>
        /// Lists every dirty sheet across all targets' models, not only the selected target, each
        /// named by its sheet name and tagged with this tool's name.
        /// </summary>
        public override List<FileModel> GetUnsavedFiles()
        {
            List<FileModel> files = new List<FileModel>();
            if (ModelForTargets != null)
            {
                foreach (var keyValue in ModelForTargets)
                {
                    var model = keyValue.Value;
                    if (model.TablesList != null)
                        foreach (TableEditingBaseModel sheetModel in model.TablesList)
                        {
                            if (sheetModel.IsDirty)
                                files.Add(new FileModel()
                                   {
                                       FileName = sheetModel.Name,
                                       ToolModel = Name,
                                       CanBeSaved = true
                                   });
                        }

                }
            }

            return files;
        }
        #endregion
    }
}
