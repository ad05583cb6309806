/*
 * Keeps cam tables in sheets, with one list of sheets per target in Model.DevicesTables, and turns
 * each table's rows into position, velocity, acceleration and jerk chart signals. Showing the tool
 * subscribes the GUI, communication and user-unit handlers and makes sure the selected target has
 * a sheet; hiding it unsubscribes them. Switching targets and deactivating write each target's
 * sheet paths to ECAMTable.xml, which is read back when a target has no sheets yet. Row edits go
 * to the table's data model, or to a drive table's raw data model in raw view, and most end by
 * refreshing the selected table so the charts follow the rows.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using GalaSoft.MvvmLight.Command;
using SyreLio.Communication.Base;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.Data.TableActions;
using SyreLio.ECAMTableEditor.Model.Data.UndoableActions;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.ECAMTableEditor.ViewModel.Commands.Activation_Commands;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Recorder.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Target.Model.Config.Enums;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.WPF.TableEditor;
using SyreLio.View.Model.TableEditor;
using SyreLio.Core.Base.Undo;
using SyreLio.View.Model.Commands;
using DraleLix.GMAS.MMCLibDotNET;
using System.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using SyreLio.Recorder.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.ECAMTableEditor.ViewModel.Commands;
using SyreLio.ECAMTableEditor.ViewModel.Properties;
using SyreLio.Core.Base.Elements;

namespace SyreLio.ECAMTableEditor.ViewModel
{
    /// <summary>
    /// Tool view model for the cam table editor. The base class supplies SelectedTarget, the
    /// recorder charts and the chart visibility flags. Model owns the sheets of every target, and
    /// its CurrentSheetModel is the sheet that nearly every member reads. Many members reach
    /// through Model.CurrentSheetModel.SelectedTable without checks, so they expect a current sheet
    /// with a selected table.
    /// </summary>
    public class ECAMTableEditorViewModel : TableEditorToolViewModel
    {
        /// <summary>
        /// Shared logger; load, save and chart failures are logged here rather than shown to the
        /// user.
        /// </summary>
        private readonly static global::Common.Logging.ILog log = global::Common.Logging.LogManager.GetLogger(typeof(ECAMTableEditorViewModel));

        /// <summary>
        /// Sheet that was current at the last SelectedTableChanged event. It lets the handler see
        /// when the sheet appears or goes away, which is when HasSelectedSheet must be raised.
        /// </summary>
        private ECAMMultiTablesModel _lastSheet = null;
        private ECAMMainModel _model;
        private EcamStatusUpdater _ecamStatusUpdater;
        private ECAMTableEditorTableSettingsModel _settingsModel = null;
        /// <summary>
        /// Jerk chart visibility saved when raw data view hides the jerk chart, so leaving raw view
        /// can restore it.
        /// </summary>
        private bool _beforeHideJerkGraphVisible;

        #region DriveRequests

        /// <summary>
        /// Backing value of IsDriveRawDataView; the setter also copies it onto the selected table.
        /// </summary>
        private bool _isDriveRawDataView = false;

        #endregion

        /// <summary>
        /// Cache for SortedCurves; it stays null until the first read builds it.
        /// </summary>
        private IEnumerable<CurveStyle> _sortedCurves;
        /// <summary>
        /// True draws every chart against master position; false turns the velocity, acceleration
        /// and jerk x values into time by dividing by master speed.
        /// </summary>
        private bool isPositionBaseGraph = true;

        #region Loading

        private bool _loadingFlag = false;
        private string _loadingText;

        #endregion Loading

        #region PlotOnlyDataDesign

        /// <summary>
        /// Passed to the quadratic raw-data interpolation. Setting it refreshes the selected table.
        /// </summary>
        private bool plotOnlyDataDesign = false;

        #endregion PlotOnlyDataDesign

        /// <summary>
        /// Reading SettingsModel here looks up or creates the tool settings before the main model
        /// exists. Commands are created before the charts are set up in XY mode. The workspace
        /// handler attached at the end is never detached in the code shown.
        /// </summary>
        public ECAMTableEditorViewModel()
        {
            Model = new ECAMMainModel(SelectedTarget, SettingsModel);
            SettingsPartVisible = true;

            InitCommands();

            InitCharts(SyreLio.Recorder.Model.RecorderToolMode.XY);

            MainModel.Instance.Workspace.LoadedChanged += new EventHandler(Workspace_LoadedChanged);
        }

        /// <summary>
        /// Handles GUI events from the cam models. OnVisibleChanged subscribes it while the tool is
        /// shown and unsubscribes it when hidden. Each case raises the bound properties the event
        /// can change. A new selected table also rebuilds chart data and refreshes that table.
        /// </summary>
        private void ECAMGuiEventHandler(ECAMGuiEventData sender)
        {
            switch (sender.EventType)
            {
                case ECAMGuiEventTypes.TableCountChanged:
                    NotifyPropertyChanged("TableCount");
                    UpdateButtonsToolTipText();
                    break;
                case ECAMGuiEventTypes.ViewAllTablePlotsChanged:
                    NotifyPropertyChanged("ViewAllTablePlots");
                    break;
                case ECAMGuiEventTypes.SelectedTableChanged:
                    // HasSelectedSheet can only change when there was no sheet before or there is
                    // none now, so it is raised only in those cases.
                    if (_lastSheet == null || Model == null || Model.CurrentSheetModel == null)
                    {
                        NotifyPropertyChanged("HasSelectedSheet");
                    }

                    if (Model != null && Model.CurrentSheetModel != null)
                    {
                        // The sheet's GMAS axes are reloaded from the selected target before the
                        // sheet is remembered in _lastSheet.
                        Model.CurrentSheetModel.RefreshGMASAxes(SelectedTarget);
                        _lastSheet = Model.CurrentSheetModel;
                    }
                    else
                        _lastSheet = null;

                    NotifyPropertyChanged("JerkChartEnabled");
                    NotifyPropertyChanged("TableCount");
                    // ChangeChartsData runs before the refresh command, so a first table that is
                    // still new has its charts set up before signals are added.
                    ChangeChartsData();
                    RefreshTableCommand.Execute(null);
                    break;
                case ECAMGuiEventTypes.TableRemoved:
                    // The four charts in ChartDataList are position, velocity, acceleration and
                    // jerk, in that order. With fewer than four charts the event is ignored.
                    if (_recorderModel == null || _recorderModel.DispData == null || 
                        _recorderModel.DispData.ChartDataList == null || 
                        _recorderModel.DispData.ChartDataList.Count < 4)
                        return;

                    // Sender carries the removed table's name, which is also the key of its signal
                    // in each chart.
                    string tableName = (string)sender.Sender;
                    ChartData chart1 = _recorderModel.DispData.ChartDataList[0];
                    ChartData chart2 = _recorderModel.DispData.ChartDataList[1];
                    ChartData chart3 = _recorderModel.DispData.ChartDataList[2];
                    ChartData chart4 = _recorderModel.DispData.ChartDataList[3];

                    RemoveSignalFromChart(chart1, tableName);
                    RemoveSignalFromChart(chart2, tableName);
                    RemoveSignalFromChart(chart3, tableName);
                    RemoveSignalFromChart(chart4, tableName);
                    break;
                case ECAMGuiEventTypes.LockCommonMasterPointsWhenRelativeMasterPoint:
                    if (Model == null || Model.CurrentSheetModel == null || Model.CurrentSheetModel.SelectedTable == null)
                        return;

                    // When this event comes for a table other than the first while common master
                    // points are on, sharing is turned off. ChangeCommonMasterPoints then unlocks
                    // the tables and gives them separate points.
                    if (!Model.CurrentSheetModel.SelectedTable.IsFirstTable && Model.CurrentSheetModel.CommonMasterPoints)
                    {
                        Model.CurrentSheetModel.CommonMasterPoints = false;
                        ChangeCommonMasterPoints();
                    }
                    break;
                case ECAMGuiEventTypes.CurrentSheetModelChanged:
                    // The raw view flag follows the new sheet's selected table. The
                    // number-of-points property is raised in either case.
                    if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null)
                        IsDriveRawDataView = Model.CurrentSheetModel.SelectedTable.IsRawDataView;

                    NotifyPropertyChanged("DriveRawNumberOfPoints");
                    break;
                case ECAMGuiEventTypes.NumberOfPointsChanged:
                    NotifyPropertyChanged("DriveRawNumberOfPoints");
                    break;
            }
        }

        public ECAMMainModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
            }
        }

        /// <summary>
        /// Sheets of the selected target, or null when no target is selected or it has no list yet.
        /// The remove commands change this same collection inside Model.DevicesTables.
        /// </summary>
        public ObservableCollection<ECAMMultiTablesModel> CurrentTargetSheets
        {
            get
            {
                if (SelectedTarget != null && Model.DevicesTables.ContainsKey(SelectedTarget))
                    return Model.DevicesTables[SelectedTarget];
                return null;
            }
        }

        public override ToolSettingsModel SettingsModel
        {
            get
            {
                // The tool settings are created once per settings model, with default folders, and
                // stored under the settings ID, where the workspace download page reads them too.
                if (_settingsModel == null)
                {
                    SettingsModel mainSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    string key = ECAMTableEditorTableSettingsModel.SettingsID;
                    if (mainSettingsModel.ToolSettings.ContainsKey(key))
                    {
                        _settingsModel = mainSettingsModel.ToolSettings[key] as ECAMTableEditorTableSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new ECAMTableEditorTableSettingsModel();
                        _settingsModel.ResetFolders(mainSettingsModel.UserFilesSettings);
                        mainSettingsModel.ToolSettings[key] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
            set
            {
                // A value of another settings type is stored as null, so the next read of the
                // getter looks up or creates the settings again.
                _settingsModel = value as ECAMTableEditorTableSettingsModel;
            }
        }

        #region LifeCycle

        /// <summary>
        /// Each activation makes a new status updater for the target that is selected at that
        /// moment.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            _ecamStatusUpdater = new EcamStatusUpdater(SelectedTarget, this);
            UpdateButtonsToolTipText();
        }

        /// <summary>
        /// Writes the sheet list of every workspace target to its ECAMTable.xml, not only the list
        /// of the selected target.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
           
            foreach (var t in MainModel.Instance.Workspace.Targets)
                SaveFilesForTarget(t);

            UpdateButtonsToolTipText();
        }

        /// <summary>
        /// Attaches or detaches the one target event this view model listens to: parameter updates
        /// for SingleAxisTargetModel and axis changes for MaestroTargetModel. Other types and null
        /// fall through both checks, so callers may pass an old or missing target. Removing with a
        /// new delegate still works because delegates for the same method and instance compare
        /// equal.
        /// </summary>
        private void RegisterTargetEvent(TargetModel trg, bool isRegister)
        {
            if (isRegister)
            {
                if (trg is SingleAxisTargetModel)
                    ((trg) as SingleAxisTargetModel).UpToDateParamsContainer.ParameterUpdatedEvent += new ParameterUpdated(UpToDateParamsContainer_ParameterUpdatedEvent);
                else if (trg is MaestroTargetModel)
                    ((trg) as MaestroTargetModel).AxesChangedEvent += new EventHandler(ECAMTableEditorViewModel_AxesChangedEvent);
            }
            else
            {
                if (trg is SingleAxisTargetModel)
                    ((trg) as SingleAxisTargetModel).UpToDateParamsContainer.ParameterUpdatedEvent -= new ParameterUpdated(UpToDateParamsContainer_ParameterUpdatedEvent);
                else if (trg is MaestroTargetModel)
                    ((trg) as MaestroTargetModel).AxesChangedEvent -= ECAMTableEditorViewModel_AxesChangedEvent;
            }
        }

        /// <summary>
        /// A changed axis set can change display units, so the stored units are checked again.
        /// </summary>
        void ECAMTableEditorViewModel_AxesChangedEvent(object sender, EventArgs e)
        {
            CheckAndUpdateUserUnits();
        }
        /// <summary>
        /// Restores the sheet last chosen for the selected target, found by target name in
        /// SelectedSheets. A missing entry gives index 0, and an index past the end falls back to
        /// sheet 0, so the target's list must hold at least one sheet. Example: a remembered index
        /// of 3 with two sheets selects sheet 0.
        /// </summary>
        private void SetCurrentSheetModel()
        {
            int sheetIndex;
            if (_model.SelectedSheets.ContainsKey(SelectedTarget.Name))
                sheetIndex = _model.SelectedSheets[SelectedTarget.Name];
            else
                sheetIndex = 0;

            if (_model.DevicesTables[SelectedTarget].Count > sheetIndex)
                _model.CurrentSheetModel = _model.DevicesTables[SelectedTarget][sheetIndex];
            else
                _model.CurrentSheetModel = _model.DevicesTables[SelectedTarget][0];
        }
        /// <summary>
        /// Showing subscribes the handlers, activates the model and ensures a sheet exists. Hiding
        /// undoes each subscription and registration. Any subscription added to the visible branch
        /// needs its matching unsubscribe in the hidden branch, or handlers would pile up across
        /// show and hide cycles.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                ECAMGuiEventData.Subscribe(ECAMGuiEventHandler);
                if (Model != null)
                    Model.Activate();

                // ThreadOption.UIThread makes Prism call these handlers on the UI thread, where
                // they change bound properties and show message panels.
                Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(TargetModelCommunicationEvent, ThreadOption.UIThread);
                Messenger.Instance.GetEvent<UserUnitsChangedEvent>().Subscribe(TargetModelUserUnitsChangedEvent, ThreadOption.UIThread);

                // Ensures the selected target has a sheet list with at least one sheet. An
                // existing list restores the remembered sheet, and an empty or missing list gets a
                // new sheet.
                if (SelectedTarget != null)
                {
                    if (Model.SelectedTarget != SelectedTarget)
                        Model.SelectedTarget = SelectedTarget;

                    if (_model.DevicesTables.ContainsKey(SelectedTarget))
                    {
                        if (_model.DevicesTables[SelectedTarget].Count > 0)
                            SetCurrentSheetModel();
                        else
                            CreateNewSheet();
                    }
                    else
                    {
                        _model.DevicesTables.Add(SelectedTarget, new ObservableCollection<ECAMMultiTablesModel>());
                        CreateNewSheet();
                    }

                    RegisterTargetEvent(SelectedTarget, true);
                }

                NotifyPropertyChanged("CurrentTargetSheets");
                CheckAndUpdateUserUnits();
            }
            else
            {
                ECAMGuiEventData.Unsubscribe(ECAMGuiEventHandler);

                if (Model != null)
                    this.Model.Deactivate();

                Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(TargetModelCommunicationEvent);
                Messenger.Instance.GetEvent<UserUnitsChangedEvent>().Unsubscribe(TargetModelUserUnitsChangedEvent);

                RegisterTargetEvent(SelectedTarget, false);
            }

            // Runs both when shown and when hidden, and recomputes chart data for every table of
            // the current sheet.
            RefreshAllTablesData();
        }

        /// <summary>
        /// After the workspace load state changes, the sheet lists are cleared only while the tool
        /// is hidden. The next show then starts from empty lists and creates a new sheet.
        /// </summary>
        void Workspace_LoadedChanged(object sender, EventArgs e)
        {
            if (!Visible)
                Model.DevicesTables.Clear();
        }

        /// <summary>
        /// Ignored while hidden. The old target's sheet paths are saved before the base class
        /// switches targets. Event registration then moves from the old target to the new one. A
        /// new target with sheets gets its remembered sheet back; one without sheets loads its
        /// saved sheets from disk.
        /// </summary>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            if (!Visible)
                return;

            if (e.OldTarget != null)
            {
                SaveFilesForTarget(e.OldTarget);
            }

            base.OnSelectedTargetChanged(e);

            #region Change from target combobox or from settings menu

            Model.SelectedTarget = e.NewTarget;

            // The raw view flag is taken from the current sheet only when it is a DriveECAM sheet.
            if (Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null && Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
                IsDriveRawDataView = Model.CurrentSheetModel.SelectedTable.IsRawDataView;

            RegisterTargetEvent(e.OldTarget, false);
            RegisterTargetEvent(e.NewTarget, true);

            if (e.NewTarget != null)
            {
                if (_model.DevicesTables.ContainsKey(e.NewTarget) && _model.DevicesTables[e.NewTarget].Count > 0)
                    SetCurrentSheetModel();
                else
                    LoadFilesForTarget(SelectedTarget);
            }

            // Reloads the current sheet's GMAS axes against the target that is now selected. This
            // line reads CurrentSheetModel without a null check.
            this.Model.CurrentSheetModel.RefreshGMASAxes(SelectedTarget);
            
            #endregion

            CheckAndUpdateUserUnits();
            NotifyPropertyChanged("CurrentTargetSheets");
            UpdateButtonsToolTipText();
        }

        /// <summary>
        /// Reacts only to the EM and ET parameters, the same ones DriveUpload reads and
        /// DriveClearET writes, with the name compared case-insensitively. Every table of the
        /// selected target is then marked not applied, which enables DownloadCommand again.
        /// </summary>
        void UpToDateParamsContainer_ParameterUpdatedEvent(object sender, ParameterChangedEventArgs args)
        {
            string name = args.Name.ToUpper();
            if (name == "EM" || name == "ET")
            {
                if (Model.DevicesTables.ContainsKey(SelectedTarget))
                {
                    foreach (ECAMMultiTablesModel sheet in Model.DevicesTables[SelectedTarget])
                    {
                        foreach (ECAMTableModel table in sheet.Tables)
                        {
                            table.IsApplied = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a disconnect, every table of that target is marked inactive, and each table with GMAS
        /// settings has its LastTableHandler set back to 0.
        /// </summary>
        private void TargetModelCommunicationEvent(CommunicationEventData data)
        {
            if (data.CommunicationEventType == CommunicationEventType.Disconnect)
            {
                if (Model.DevicesTables.ContainsKey(data.TargetModel))
                {
                    ObservableCollection<ECAMMultiTablesModel> tablesList = Model.DevicesTables[data.TargetModel];
                    foreach (ECAMMultiTablesModel sheet in tablesList)
                    {
                        foreach (ECAMTableModel table in sheet.Tables)
                        {
                            table.IsECAMActive = false;
                            if (table.Settings is GMASECAMTableSettings)
                                (table.Settings as GMASECAMTableSettings).LastTableHandler = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only for a MaestroTargetModel with DispatchEventOnSetAxes set, and only while the
        /// selected table has GMAS settings. Units are checked when the changed axis is the sheet's
        /// master axis or the table's slave axis. A change on the master axis with a GMAS data
        /// model also publishes a cycle time check.
        /// </summary>
        private void TargetModelUserUnitsChangedEvent(UserUnitsChangedEventData data)
        {
            if (SelectedTarget == null)
                return;

            MaestroTargetModel gmasTarget = SelectedTarget as MaestroTargetModel;
            if (gmasTarget == null)
                return;

            if (!gmasTarget.DispatchEventOnSetAxes)
                return;


            if (!(Model.CurrentSheetModel.SelectedTable.Settings is GMASECAMTableSettings))
                return;

            if (SelectedTarget == data.GmasTarget)
            {
                if (Model.CurrentSheetModel.MasterAxis == data.AxisTarget ||
                    (Model.CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings).SlaveAxis == data.AxisTarget)
                {
                    CheckAndUpdateUserUnits();
                }
            }

            if (SelectedTarget == data.GmasTarget && Model.CurrentSheetModel.MasterAxis == data.AxisTarget &&
                Model.CurrentSheetModel.SelectedTable.DataModel is GmasECAMTableDataModel)
            {
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateCycleTime, this);
            }

        }
        #endregion

        #region Commands

        /// <summary>
        /// Switches the selected drive table between its profile rows and its raw data rows. On a
        /// real change in a DriveECAM sheet, raw view hides the jerk chart and leaving raw view
        /// restores the saved visibility. The value is then written to the selected table and the
        /// master gap rules are applied again, even when the value did not change.
        /// </summary>
        public bool IsDriveRawDataView
        {
            get { return _isDriveRawDataView; }
            set
            {
                if (_isDriveRawDataView != value)
                {
                    _isDriveRawDataView = value;
                    NotifyPropertyChanged("IsDriveRawDataView");
                    NotifyPropertyChanged("JerkChartEnabled");

                    if (Model != null && Model.CurrentSheetModel != null &&
                        Model.CurrentSheetModel.TableType == TableTypes.DriveECAM && RecorderViewModel != null &&
                        RecorderViewModel.ChartLayoutList[3] != null)
                    {
                        if (_isDriveRawDataView)
                        {
                            _beforeHideJerkGraphVisible = JerkChartVisible;
                            JerkChartVisible = false;
                        }
                        else
                        {
                            JerkChartVisible = _beforeHideJerkGraphVisible;
                        }
                    }
                }

                if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null)
                {
                    Model.CurrentSheetModel.SelectedTable.IsRawDataView = _isDriveRawDataView;

                    ChangeMasterGapType(Model.CurrentSheetModel.SelectedTable);
                }
            }
        }

        static public bool IsGmasSupportEcam(MaestroTargetModel maestro)
        {
            // Returns false only when a personality is found for the controller's version and it
            // lacks the ECAM support feature. A version without a known personality counts as
            // supported.
            MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, maestro.Version) as MaestroPersonality;
            if (personality != null && !personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_ECAM_SUPPORT))
                return false;
            else
                return true;
        }
        #region CurevData

        /// <summary>
        /// Lists every CurveStyle value in the Order of its DescriptionAndTooltipAttribute, which
        /// is taken as the value's first custom attribute; a value with no attribute gets order 0.
        /// Array.Sort reorders the values by the parallel array of orders. Example: orders 2, 0, 1
        /// give the values at positions 1, 2, 0. The result is built once and then reused.
        /// </summary>
        public IEnumerable<CurveStyle> SortedCurves
        {
            get
            {
                if (_sortedCurves == null)
                {
                    IEnumerable<CurveStyle> c = Enum.GetValues(typeof(CurveStyle)).Cast<CurveStyle>();

                    CurveStyle[] Identifire = c.ToArray();

                    int[] Identifire_Converte = Array.ConvertAll(Identifire, delegate(CurveStyle e)
                    {
                        FieldInfo fi = e.GetType().GetField(e.ToString());
                        object[] attributes = fi.GetCustomAttributes(false);
                        if (attributes.Length == 0)
                        {
                            return 0; //Incase there is no atribute defiend
                        }
                        else
                        {
                            DescriptionAndTooltipAttribute myAttribute = attributes[0] as DescriptionAndTooltipAttribute;
                            return myAttribute.Order;
                        }
                    });

                    Array.Sort(Identifire_Converte, Identifire);

                    _sortedCurves = Identifire;
                }
                return _sortedCurves;
            }
        }
        #endregion

        #region Sheet

        /// <summary>
        /// Reads and writes the current sheet's table count. It reads 0 when there is no sheet, and
        /// writes are dropped then. The warning is checked only when the count grows to exactly 20,
        /// so a growth from 21 to 22 does not warn again and a shrink never warns.
        /// </summary>
        public int TableCount
        {
            get
            {
                if (Model == null || Model.CurrentSheetModel == null)
                    return 0;
                else
                    return Model.CurrentSheetModel.TableCount;
            }
            set
            {
                if (Model == null || Model.CurrentSheetModel == null)
                    return;

                if (Model.CurrentSheetModel.TableCount != value)
                {
                    var increasing = Model.CurrentSheetModel.TableCount < value;

                    Model.CurrentSheetModel.TableCount = value;
                    NotifyPropertyChanged("TableCount");

                    if (increasing && Model.CurrentSheetModel.TableCount == 20)
                    {
                        ValidateTablesCount();
                    }
                }
            }
        }

        /// <summary>
        /// Turning this on checks the 20-table warning; turning it off never warns.
        /// </summary>
        public bool ViewAllTablePlots
        {
            get
            {
                if (Model == null || Model.CurrentSheetModel == null)
                    return false;

                return Model.CurrentSheetModel.ViewAllTablePlots;
            }
            set
            {
                if (Model == null || Model.CurrentSheetModel == null)
                    return;

                if (Model.CurrentSheetModel.ViewAllTablePlots != value)
                {
                    Model.CurrentSheetModel.ViewAllTablePlots = value;

                    if (value)
                    {
                        ValidateTablesCount();
                    }

                    NotifyPropertyChanged("ViewAllTablePlots");
                }
            }
        }

        /// <summary>
        /// Warns when all table plots are shown and the sheet has 20 or more tables. RefreshCharts
        /// draws at most 20 table signals.
        /// </summary>
        private void ValidateTablesCount()
        {
            if (Model.CurrentSheetModel.ViewAllTablePlots && Model.CurrentSheetModel.TableCount >= 20)
            {
                MessagePanel.ShowWarningMessagePanel(Properties.Resources.MoreThan20TablesWarningTitle, Properties.Resources.MoreThan20TablesWarningText, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Point count of the selected drive table's raw data. It is 0 for other table types or
        /// when nothing is selected. The setter casts without checks, so it needs a drive table to
        /// be selected.
        /// </summary>
        public int DriveRawNumberOfPoints
        {
            get
            {
                if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null &&
                    Model.CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                {
                    return (Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel.NumberOfPoints;
                }
                else
                    return 0;
            }
            set
            {
                (Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel.UpdateNumberOfPoints(value, Model.CurrentSheetModel.SelectedTable.Settings);

                NotifyPropertyChanged("DriveRawNumberOfPoints");
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// The chart visibility overrides copy the base value into the recorder layouts at indexes
        /// 0 to 3 (position, velocity, acceleration, jerk). These layouts must exist before any of
        /// these setters runs.
        /// </summary>
        public override bool PositionChartVisible
        {
            get { return base.PositionChartVisible; }
            set
            {
                base.PositionChartVisible = value;
                RecorderViewModel.ChartLayoutList[0].ChartData.ChartVolatile.Visible = value;
            }
        }

        public override bool VelocityChartVisible
        {
            get { return base.VelocityChartVisible; }
            set
            {
                base.VelocityChartVisible = value;
                RecorderViewModel.ChartLayoutList[1].ChartData.ChartVolatile.Visible = value;
            }
        }

        public override bool AccelerationChartVisible
        {
            get { return base.AccelerationChartVisible; }
            set
            {
                base.AccelerationChartVisible = value;
                RecorderViewModel.ChartLayoutList[2].ChartData.ChartVolatile.Visible = value;
            }
        }

        public override bool JerkChartVisible
        {
            get { return base.JerkChartVisible; }
            set
            {
                base.JerkChartVisible = value;
                RecorderViewModel.ChartLayoutList[3].ChartData.ChartVolatile.Visible = value;
            }
        }

        /// <summary>
        /// The jerk chart can be toggled only with a sheet selected and outside raw data view,
        /// where IsSupportJerk is false.
        /// </summary>
        public bool JerkChartEnabled
        {
            get { return HasSelectedSheet && IsSupportJerk; }
        }

        public override bool HasSelectedSheet
        {
            get { return Model != null && Model.CurrentSheetModel != null; }
        }

        /// <summary>
        /// Rebuilds a target's sheets from ECAMTable.xml in its workspace folder, the file that
        /// SaveFilesForTarget writes: a root element with one FilePath per sheet and a
        /// SelectedIndex. Each path is opened through the LoadECAM_File command; files that fail
        /// are logged and skipped. The result is true once the root element has been read, even if
        /// some files failed. If no current sheet with tables results, a new sheet is created.
        /// </summary>
        private bool LoadFilesForTarget(TargetModel target)
        {
            if (target == null)
                return false;

            // The target's list is created first, because GetSheetForTarget below and the
            // new-sheet fallback work on it.
            if (!_model.DevicesTables.ContainsKey(target))
                _model.DevicesTables.Add(target, new ObservableCollection<ECAMMultiTablesModel>());

            bool res = false;
            string targetPath = MainModel.Instance.Workspace.GetTargetPath(target);

            if (targetPath != null)
            {
                string historyFilePath = System.IO.Path.Combine(targetPath, "ECAMTable.xml");
                if (System.IO.File.Exists(historyFilePath))
                {
                    try
                    {
                        System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(historyFilePath);
                        System.Xml.Linq.XElement root = doc.Element("root");
                        if (root != null)
                        {
                            var tablesFilesElements = root.Elements("FilePath");
                            foreach (var fileElement in tablesFilesElements)
                            {
                                LoadECAM_File command = new LoadECAM_File();
                                command.FilePath = fileElement.Value;
                                command.Execute(this);
                                if (!command.Result)
                                {
                                    log.Error(string.Format("Error loading '{0}'", command.FilePath));
                                }


                                // The current sheet is cleared after each file, so no loaded sheet
                                // stays current until the saved index picks one.
                                Model.CurrentSheetModel = null;
                            }


                            System.Xml.Linq.XElement selectedIndexElement = root.Element("SelectedIndex");
                            int selectedIndex = 0;
                            if (selectedIndexElement != null)
                            {
                                // A missing or non-numeric index leaves 0, the first sheet. An
                                // index past the end makes GetSheetForTarget return null, which
                                // leads to a new sheet below.
                                int.TryParse(selectedIndexElement.Value, out selectedIndex);
                            }

                            Model.CurrentSheetModel = GetSheetForTarget(target, selectedIndex);

                            res = true;
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error(e.ToString());
                    }
                }
            }

            if (!res || Model.CurrentSheetModel == null || Model.CurrentSheetModel.Tables == null || Model.CurrentSheetModel.Tables.Count == 0)
            {
                CreateNewSheet();
            }

            return res;
        }

        /// <summary>
        /// Returns the sheet at the given index in the target's list. It returns null for a null
        /// target, an unknown target or an index past the end. Example: index 2 with two sheets
        /// gives null.
        /// </summary>
        private ECAMMultiTablesModel GetSheetForTarget(TargetModel target, int indx)
        {
            ECAMMultiTablesModel res = null;
            if (target != null && Model.DevicesTables.ContainsKey(target))
            {
                ObservableCollection<ECAMMultiTablesModel> sheetsList = Model.DevicesTables[target];
                if (sheetsList.Count > indx)
                {
                    res = sheetsList[indx];
                }
            }

            return res;
        }

        /// <summary>
        /// Writes ECAMTable.xml for one target: a FilePath element for each sheet that has a file
        /// path, so unsaved new sheets are left out, plus the target's selected sheet index. It
        /// returns false without writing when the target has no folder or no sheet list. Any
        /// exception, including a target name missing from SelectedSheets, is logged and gives
        /// false.
        /// </summary>
        private bool SaveFilesForTarget(TargetModel target)
        {
            bool res = false;
            string targetPath = MainModel.Instance.Workspace.GetTargetPath(target);

            if (targetPath != null && Model.DevicesTables.ContainsKey(target))
            {
                string historyFilePath = System.IO.Path.Combine(targetPath, "ECAMTable.xml");

                try
                {
                    System.Xml.Linq.XDocument doc = new System.Xml.Linq.XDocument();
                    System.Xml.Linq.XElement root = new System.Xml.Linq.XElement("root");
                    doc.Add(root);

                    foreach (var sheet in Model.DevicesTables[target])
                    {
                        if (sheet != null && !string.IsNullOrEmpty(sheet.FilePath))
                        {                            
                            System.Xml.Linq.XElement fileElement = new System.Xml.Linq.XElement("FilePath", sheet.FilePath);
                            root.Add(fileElement);
                        }
                    }

                    System.Xml.Linq.XElement selectedIndexElement = new System.Xml.Linq.XElement("SelectedIndex", Model.SelectedSheets[target.Name]);
                    root.Add(selectedIndexElement);

                    doc.Save(historyFilePath);
                    res = true;
                }
                catch (Exception e)
                {
                    log.Error(e.ToString());
                    res = false;
                }
            }

            return res;
        }

        /// <summary>
        /// Collects every dirty sheet of every target, not only the selected one, as a savable file
        /// named after the sheet.
        /// </summary>
        public override List<FileModel> GetUnsavedFiles()
        {
            List<FileModel> files = new List<FileModel>();

            foreach (var p in Model.DevicesTables)
            {
                var target = p.Key;
                var sheets = p.Value;

                foreach (var sheet in sheets)
                {
                    if (sheet.IsDirty)
                    {
                        var file = new FileModel()
                        {
                            ToolModel = this.Name,
                            FileName = sheet.Name,
                            CanBeSaved = true
                        };

                        files.Add(file);
                    }
                }
            }

            return files;
        }
        #endregion Files

        #region Loading

        /// <summary>
        /// Bound busy indicator and its text. Each set raises a change notification, even when the
        /// value is the same.
        /// </summary>
        public bool LoadingFlag
        {
            get { return _loadingFlag; }
            set
            {
                _loadingFlag = value;
                NotifyPropertyChanged("LoadingFlag");
            }
        }
        public string LoadingText
        {
            get { return _loadingText; }
            set
            {
                _loadingText = value;
                NotifyPropertyChanged("LoadingText");
            }
        }
        #endregion Loading

        #region Refresh

        /// <summary>
        /// Recomputes the selected table's profile and redraws the charts. A DriveECAM sheet
        /// refreshes only the selected table. A GmasECAM sheet that shows all plots and shares
        /// master or table points refreshes every table, because the shared points affect every
        /// curve. RefreshAllTablesData redraws by itself, so in that case RefreshCharts runs twice.
        /// </summary>
        public void RefreshSelectedTableData()
        {
            if (_model.CurrentSheetModel == null || _model.CurrentSheetModel.SelectedTable == null)
                return;

            if (Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
            {
                DriveRefreshTableData(_model.CurrentSheetModel.SelectedTable as DriveECAMTableModel);
            }
            else
            {
                if (_model.CurrentSheetModel.ViewAllTablePlots && (_model.CurrentSheetModel.CommonMasterPoints || _model.CurrentSheetModel.CommonTablePoints))
                    RefreshAllTablesData();
                else
                    GMASRefreshTableData(_model.CurrentSheetModel.SelectedTable);
            }

            RefreshCharts();
        }

        /// <summary>
        /// Recomputes every table of the current sheet, using the drive or the GMAS routine
        /// according to the sheet type, and then redraws the charts once.
        /// </summary>
        public void RefreshAllTablesData()
        {
            if (_model.CurrentSheetModel == null)
                return;

            foreach (var table in _model.CurrentSheetModel.Tables)
            {
                if (Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
                {
                    DriveRefreshTableData(table as DriveECAMTableModel);
                }
                else
                {
                    GMASRefreshTableData(table);
                }
            }

            RefreshCharts();
        }

        /// <summary>
        /// Fills one drive table's chart data. The selected table in raw view is interpolated from
        /// its raw points, quadratically or linearly as its settings say. Any other drive table is
        /// run through the fixed-size profiler. A failed algorithm resets the chart data to nulls
        /// and returns.
        /// </summary>
        public void DriveRefreshTableData(DriveECAMTableModel table)
        {
            DriveECAMTableSettings settings = table.Settings as DriveECAMTableSettings;
            if (_model.CurrentSheetModel.SelectedTable == table && _model.CurrentSheetModel.SelectedTable.IsRawDataView && settings != null)
            {
                List<double> positionValues, jerkValue, velocityValues, accelerationValues;

                if (settings.IsQuadraticInterpolationType)
                {
                    positionValues = null;
                    jerkValue = null;
                    accelerationValues = null;
                    velocityValues = null;

                    // The input ratio is passed as numerator over denominator, for example 1 over
                    // 4 gives 0.25. Both are cast to double first, so the division is not an
                    // integer division that would give 0.
                    if (!DriveRawDataGraphAlgorithm.GetQuadraticInterpolation(table, 
                        ProfilerAlgorithmMaxChartsViewPoints, 
                        PlotOnlyDataDesign, 
                        out positionValues, out velocityValues, out accelerationValues, out jerkValue,
                        settings.StartingPosition, (double)settings.InputRatioNumerator / (double)settings.InputRatioDenominator, _model.CurrentSheetModel.MasterSpeed))
                    {
                        table.ChartsData.Init(null, null, 
                            null,
                            null,
                            null,
                            null,
                            null, null);
                        return;
                    }

                    table.ChartsData.Init(positionValues, velocityValues, 
                        positionValues,
                        accelerationValues,
                        positionValues,
                        jerkValue,
                        null, null);
                }
                else
                {
                    List<double> positionValues2 = null;
                    List<double> velocityValues2 = null;
                    List<double> jerkValue2 = null;
                    List<double> accelerationValues2 = null;
                    List<double> positionValues3 = null;
                    List<double> jerkValue3 = null;

                    // Linear interpolation also returns a second position list and a second jerk
                    // list, which are passed in place of the repeated positionValues used by the
                    // quadratic branch.
                    if (!DriveRawDataGraphAlgorithm.GetLinearInterpolation(table,out positionValues2,
                        out velocityValues2,
                        out accelerationValues2, 
                        out jerkValue2, out positionValues3, out jerkValue3, 
                        settings.StartingPosition, (double)settings.InputRatioNumerator / (double)settings.InputRatioDenominator, _model.CurrentSheetModel.MasterSpeed))
                    {
                        table.ChartsData.Init(null, null,
                            null,
                            null,
                            null,
                            null,
                            null, null);
                        return;
                    }

                    table.ChartsData.Init(positionValues2, velocityValues2, 
                        accelerationValues2, 
                        jerkValue2, 
                        positionValues3, 
                        jerkValue3, 
                        null, null);
                }
            }
            else
            {
                try
                {
                    List<double> positionValues = null;
                    List<double> velocityValues = null;
                    List<double> jerkValue = null;
                    List<double> accelerationValues = null;
                    List<double> gapPoints = null;

                    // The profile run uses scaling 1, the ratio as denominator over numerator (4
                    // over 1 gives 4), the starting position as offset, and 0 as the last
                    // argument.
                    if (!ECAMProfilerWrapper.RunAlgorithmFixedSize(table, _model.CurrentSheetModel.MasterSpeed,
                        ProfilerAlgorithmMaxChartsViewPoints,
                        out positionValues, 
                        out velocityValues,
                        out accelerationValues, 
                        out jerkValue, 
                        out gapPoints, 
                        1, 
                        (double)settings.InputRatioDenominator / (double)settings.InputRatioNumerator,
                        settings.StartingPosition , 
                        0))
                    {
                        table.ChartsData.Init(null, null,
                            null,
                            null,
                            null,
                            null,
                            null, null);
                        return;
                    }
                    
                    if (table != null && table.DataModel.TableRows.Count() > 0)
                    {
                        for (int i = 0; i < table.DataModel.TableRows.Count(); ++i)
                        {
                            GMASECAMTableRowModel row =
                                table.DataModel.TableRows[i] as GMASECAMTableRowModel;

                            if (row != null)
                            {
                                // Only rows of type GMASECAMTableRowModel are updated. Each row is
                                // matched by exact double equality between a profiler x value and
                                // its master position plus the starting position; for example,
                                // master 100 with start 50 looks for 150. A row whose point is not
                                // exactly on the profiler's grid is logged and left unchanged.
                                int validMasterIndexCalc = positionValues.FindIndex(x => 
                                    x == row.MasterPos.Position + settings.StartingPosition);

                                if (validMasterIndexCalc >= 0)
                                {
                                    // ConnectingVel takes the value at the matched index from
                                    // accelerationValues, and ConnectingAcc takes it from
                                    // jerkValue. Both are rounded to 5 decimals, with halves
                                    // rounded away from zero.
                                    row.ConnectingVel = Math.Round(accelerationValues[validMasterIndexCalc], 5, MidpointRounding.AwayFromZero);
                                    row.ConnectingAcc = Math.Round(jerkValue[validMasterIndexCalc], 5, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    log.Error("Failed to refresh ConnectingVel and ConnectingAcc. can't find master position = " + row.MasterPos.Position);
                                }
                            }
                        }
                    }
                    
                    table.ChartsData.Init(positionValues, velocityValues,
                        positionValues,
                        accelerationValues,
                        positionValues,
                        jerkValue,
                        positionValues, gapPoints);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Runs the profiler for one table with its master and slave scaling and offsets. It puts
        /// the derived lists into the slave axis's velocity units, updates each row's connecting
        /// values and stores the lists as the table's chart data. A failed run resets the chart
        /// data to nulls and returns.
        /// </summary>
        public void GMASRefreshTableData(ECAMTableModel table)
        {
            try
            {
                List<double> positionValues = null;
                List<double> velocityValues = null;
                List<double> jerkValue = null;
                List<double> accelerationValues = null;
                List<double> gampPoint = null;

                GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
                if (!ECAMProfilerWrapper.RunAlgorithmFixedSize(table, _model.CurrentSheetModel.MasterSpeed,
                    ProfilerAlgorithmMaxChartsViewPoints,
                    out positionValues, 
                    out velocityValues,
                    out accelerationValues, 
                    out jerkValue,
                    out gampPoint, 
                    settings.MasterScaling, 
                    settings.SlaveScaling,
                    settings.MasterOffset, 
                    settings.SlaveOffset))
                {
                    table.ChartsData.Init(null, null,
                        null,
                        null,
                        null,
                        null,
                        null, null);
                    return;
                }

                // When the slave axis's velocity and position user-unit factors differ, the
                // acceleration, jerk and gap lists are multiplied by velocity factor over position
                // factor; for example, factors 10 and 1000 give 0.01. positionValues and
                // velocityValues stay as the profiler returned them.
                if (settings.SlaveAxis != null && settings.SlaveAxis is GMASNetworkTargetModel)
                {
                    GMASNetworkTargetModel axis =
                        settings.SlaveAxis as GMASNetworkTargetModel;

                    if (axis.PositionUserUnitsFactor != axis.VelocityUserUnitsFactor)
                    {
                        double uuValue = 1;

                        uuValue = axis.VelocityUserUnitsFactor / axis.PositionUserUnitsFactor;

                        for (int i = 0; i < accelerationValues.Count; i++)
                        {
                            accelerationValues[i] *= uuValue;
                            jerkValue[i] *= uuValue;
                            gampPoint[i] *= uuValue;

                        }
                    }
                }

                
                if (table != null && table.DataModel.TableRows.Count() > 0)
                {
                    for (int i = 0; i < table.DataModel.TableRows.Count(); ++i)
                    {
                        GMASECAMTableRowModel row =
                            table.DataModel.TableRows[i] as GMASECAMTableRowModel;

                        if (row != null)
                        {
                            // The row is matched by exact equality with its scaled master
                            // position, (MasterPos + MasterOffset) × MasterScaling; for example,
                            // (100 + 10) × 2 = 220.
                            int validMasterIndexCalc = positionValues.FindIndex(x =>
                                x == ((row.MasterPos.Position + settings.MasterOffset) * settings.MasterScaling));

                            if (validMasterIndexCalc >= 0)
                            {
                                row.ConnectingVel = Math.Round(accelerationValues[validMasterIndexCalc], 5, MidpointRounding.AwayFromZero);
                                row.ConnectingAcc = Math.Round(jerkValue[validMasterIndexCalc], 5, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                log.Error("Failed to refresh ConnectingVel and ConnectingAcc. can't find master position = " + row.MasterPos.Position);
                            }
                        }
                    }
                }

                table.ChartsData.Init(positionValues, velocityValues,
                    positionValues,
                    accelerationValues,
                    positionValues,
                    jerkValue,
                    positionValues,
                    gampPoint);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The charts are based on the sheet's first table, not the selected one. A first table
        /// still marked IsNew gets its charts set up once and is then cleared of that mark; after
        /// that, the base class receives its chart data.
        /// </summary>
        public void ChangeChartsData()
        {
            if (this.Model.CurrentSheetModel != null && this.Model.CurrentSheetModel.SelectedTable != null)
            {
                if (this.Model.CurrentSheetModel.FirstTable.IsNew)
                {
                    this.InitCharts(this.Model.CurrentSheetModel.FirstTable.ChartsData);
                    this.Model.CurrentSheetModel.FirstTable.IsNew = false;
                }
                base.UpdateCurrentChartsData(Model.CurrentSheetModel.FirstTable.ChartsData);
            }
        }

        /// <summary>
        /// Redraws the four charts from the chart data of every table. The selected table uses the
        /// Actual style; the others use the overview style and appear only when ViewAllTablePlots
        /// is on. A table whose chart data is not initialised has its signals removed. Signals of
        /// tables no longer in the sheet are then pruned and the layout is refreshed. Errors are
        /// logged.
        /// </summary>
        public void RefreshCharts()
        {
            try
            {
                #region data

                ChartData positionChartData = this.Model.CurrentSheetModel.FirstTable.ChartsData.PositionChartData;
                ChartData velocityChartData = this.Model.CurrentSheetModel.FirstTable.ChartsData.VelocityChartData;
                ChartData accelerationChartData = this.Model.CurrentSheetModel.FirstTable.ChartsData.AccelerationChartData;
                ChartData jerkChartData = this.Model.CurrentSheetModel.FirstTable.ChartsData.JerkChartData;

                // Gives the recorder recording data before signals are added to it.
                if (this.RecorderModel.DispData.RecordingData == null)
                    this.RecorderModel.DispData.RecordingData = new SyreLio.Recorder.Model.RecordingData();

                SetChartsAxesName();

                int signalIndex = 0;
                // At most 20 tables are drawn, and one slot is kept for the selected table until
                // the loop reaches it. Example: with 25 tables and the selected one at index 22,
                // tables 0 to 18 use 19 slots, tables 19 to 21 are hidden because only one slot is
                // left, table 22 takes that slot, and tables 23 and 24 are hidden.
                int numOfTablesToDisplay = 20;
                bool foundSelected = false;
                bool bShowTable = false;


                double masterSpeed = Model.CurrentSheetModel.MasterSpeed;
                // uuFactor is the master axis's position user-unit factor over its velocity
                // factor, or 1 when the master is not a GMASNetworkTargetModel. In time mode each
                // x becomes x / masterSpeed × uuFactor; for example, x 1000 at speed 500 with
                // equal factors gives 2.
                double uuFactor = 1;
                if (this.Model.CurrentSheetModel.MasterAxis != null &&
                    this.Model.CurrentSheetModel.MasterAxis is GMASNetworkTargetModel)
                {
                    uuFactor = (this.Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).PositionUserUnitsFactor / (this.Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).VelocityUserUnitsFactor;
                }

                foreach (var table in this.Model.CurrentSheetModel.Tables)
                {
                    LineStyleGallerex lineStyle = LineStyleGallerex.OverviewCurve;
                    bShowTable = true;

                    // Tables are matched to the selection by name, and the name is also the key of
                    // the chart signal, so names have to be unique within a sheet.
                    if (table.Name == this.Model.CurrentSheetModel.SelectedTable.Name)
                    {
                        lineStyle = LineStyleGallerex.Actual;
                        foundSelected = true;
                    }
                    else
                    {
                        bShowTable = this.Model.CurrentSheetModel.ViewAllTablePlots;

                        if (!foundSelected && numOfTablesToDisplay < 2)
                        {
                            bShowTable = false;
                        }

                        else if (numOfTablesToDisplay < 1)
                        {
                            bShowTable = false;
                        }
                    }

                    // A table whose chart data is not initialised is never drawn, even when it is
                    // the selected one.
                    if (!table.ChartsData.IsInitialized)
                    {
                        bShowTable = false;
                    }


                    if (bShowTable)
                    {
                        AddSignalToChart(positionChartData, table.Name, signalIndex, table.ChartsData.Position.XValues, table.ChartsData.Position.Values, lineStyle);

                        // Position stays against master position in both modes; velocity,
                        // acceleration and jerk get time x values when the graph is not position
                        // based.
                        if (!this.IsPositionBaseGraph)
                        {
                            var preVelocityX = table.ChartsData.Velocity.XValues;
                            var velocityXValues = preVelocityX.Select(x => x / masterSpeed * uuFactor).ToList();
                            AddSignalToChart(velocityChartData, table.Name, signalIndex, velocityXValues, table.ChartsData.Velocity.Values, lineStyle);
                        }
                        else
                        {
                            AddSignalToChart(velocityChartData, table.Name, signalIndex, table.ChartsData.Velocity.XValues, table.ChartsData.Velocity.Values, lineStyle);
                        }


                        if (!this.IsPositionBaseGraph)
                        {
                            var preAccelerationX = table.ChartsData.Acceleration.XValues;
                            var accelerationXValues = preAccelerationX.Select(x => x / masterSpeed * uuFactor).ToList();
                            AddSignalToChart(accelerationChartData, table.Name, signalIndex, accelerationXValues, table.ChartsData.Acceleration.Values, lineStyle);
                        }
                        else
                        {
                            AddSignalToChart(accelerationChartData, table.Name, signalIndex, table.ChartsData.Acceleration.XValues, table.ChartsData.Acceleration.Values, lineStyle);
                        }


                        // Jerk is drawn only when its x values are present.
                        if (table.ChartsData.Jerk.XValues != null)
                        {
                            if (!this.IsPositionBaseGraph)
                            {
                                var preJerk = table.ChartsData.Jerk.XValues;
                                var jerkXValues = preJerk.Select(x => x / masterSpeed * uuFactor).ToList();
                                AddSignalToChart(jerkChartData, table.Name, signalIndex, jerkXValues, table.ChartsData.Jerk.Values, lineStyle);
                            }
                            else
                            {
                                AddSignalToChart(jerkChartData, table.Name, signalIndex, table.ChartsData.Jerk.XValues, table.ChartsData.Jerk.Values, lineStyle);
                            }

                        }

                        // Only tables that are drawn use a slot and move signalIndex on, so the
                        // signal indexes of drawn tables stay consecutive.
                        --numOfTablesToDisplay;

                        ++signalIndex;
                    }
                    else
                    {
                        // A hidden table's signal is removed from all four charts, so an earlier
                        // drawing of it does not stay on screen.
                        RemoveSignalFromChart(positionChartData, table.Name);
                        RemoveSignalFromChart(velocityChartData, table.Name);
                        RemoveSignalFromChart(accelerationChartData, table.Name);
                        RemoveSignalFromChart(jerkChartData, table.Name);
                    }
                }
                #endregion

                // Removes signals whose names match no table in the sheet any more, such as those
                // of removed or renamed tables.
                RemoveSignalsThatNotInModel(positionChartData);
                RemoveSignalsThatNotInModel(velocityChartData);
                RemoveSignalsThatNotInModel(accelerationChartData);
                RemoveSignalsThatNotInModel(jerkChartData);

                RefreshChartsLayout(this.Model.CurrentSheetModel.FirstTable.ChartsData, true);

            }
            catch (Exception e)
            {
                log.Error("Failed to refresh charts, ex = " + e);
            }

        }

        /// <summary>
        /// Sets the y axis names from display units and the x axis names from the graph mode.
        /// DriveECAM sheets always use count-based names. A GmasECAM sheet uses unit-less names
        /// when other plotted tables show different slave units, and otherwise shows the selected
        /// table's units in brackets. In time mode, velocity, acceleration and jerk get a time x
        /// axis, while position keeps master counts.
        /// </summary>
        private void SetChartsAxesName()
        {
            bool diffMasterUnitsFound = false;
            bool diffDrveUnitsFound = false;

            GMASECAMTableSettings selectedTableSettings = this.Model.CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings;

            if (this.Model.CurrentSheetModel.TableType == TableTypes.GmasECAM && selectedTableSettings != null &&
                this.Model.CurrentSheetModel.ViewAllTablePlots)
            {
                foreach (var table in this.Model.CurrentSheetModel.Tables)
                {
                    // The loop stops once both differences have been seen. Each comparison
                    // replaces the previous flags, and a table without GMAS settings sets both
                    // flags.
                    if (diffMasterUnitsFound && diffDrveUnitsFound)
                        break;

                    var tableSettings = table.Settings as GMASECAMTableSettings;
                    if (tableSettings == null)
                    {
                        diffMasterUnitsFound = diffDrveUnitsFound = true;
                        continue;
                    }

                    diffMasterUnitsFound = selectedTableSettings.SlaveAxisPositionDisplayUnits != tableSettings.SlaveAxisPositionDisplayUnits;
                    diffDrveUnitsFound = selectedTableSettings.SlaveAxisVelocityDisplayUnits != tableSettings.SlaveAxisVelocityDisplayUnits;
                }
            }

            if (this.Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
            {
                this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlaveCnt;
                this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlaveCntSec;
                this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlaveCntSec2;
                this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlaveCntSec3;

            }
            else
            {
                if (diffDrveUnitsFound)
                {
                    this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlaveSec;
                    this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlaveSec2;
                    this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlaveSec3;
                }
                else
                {
                    this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.YAxisName = string.Format(Properties.Resources.YAxisNameSlaveFormat, GetChartAxisName(selectedTableSettings.SlaveAxisVelocityDisplayUnits, 1));
                    this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.YAxisName = string.Format(Properties.Resources.YAxisNameSlaveFormat, GetChartAxisName(selectedTableSettings.SlaveAxisVelocityDisplayUnits, 2));
                    this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.YAxisName = string.Format(Properties.Resources.YAxisNameSlaveFormat, GetChartAxisName(selectedTableSettings.SlaveAxisVelocityDisplayUnits, 3));
                }
                if (diffMasterUnitsFound)
                    this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.YAxisName = Properties.Resources.YAxisNameSlave;
                else
                    this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.YAxisName = string.Format(Properties.Resources.YAxisNameSlaveFormat, GetChartAxisName(selectedTableSettings.SlaveAxisPositionDisplayUnits));

            }


            if (IsPositionBaseGraph)
            {
                // Master count naming is used for DriveECAM sheets and when no master axis is set;
                // otherwise the x axes show the master's position display units.
                if (Model.CurrentSheetModel.TableType == TableTypes.DriveECAM || Model.CurrentSheetModel.MasterAxis == null)
                    this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.XAxisName = this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.XAxisName =
                    this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.XAxisName = this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.XAxisName = Properties.Resources.YAxisNameMasterCnt;
                else
                    this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.XAxisName = this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.XAxisName =
                    this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.XAxisName = this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.XAxisName =
                    string.Format(Properties.Resources.YAxisNameMasterFormat, GetChartAxisName(Model.CurrentSheetModel.MasterAxisPositionDisplayUnits));

                this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.XBaseName = SyreLio.Recorder.Action.Properties.Resources.XBaseName_X;

                this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.XBaseName = this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.XBaseName =
                    this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.XBaseName = SyreLio.Recorder.Action.Properties.Resources.XBaseName_X;
            }
            else
            {
                this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.XAxisName = Properties.Resources.YAxisNameMasterCnt;

                this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.XAxisName = this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.XAxisName =
                this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.XAxisName = Properties.Resources.YAxisNameTimeCnt;

                this.RecorderViewModel.ChartLayoutList[0].ChartData.ChartPersistent.XBaseName = SyreLio.Recorder.Action.Properties.Resources.XBaseName_X;

                this.RecorderViewModel.ChartLayoutList[1].ChartData.ChartPersistent.XBaseName = this.RecorderViewModel.ChartLayoutList[2].ChartData.ChartPersistent.XBaseName =
                    this.RecorderViewModel.ChartLayoutList[3].ChartData.ChartPersistent.XBaseName = SyreLio.Recorder.Action.Properties.Resources.XBaseName_Time;
            }
        }

        /// <summary>
        /// Looks up the core resource named PositionDisplayUnits_ followed by the enum value's name
        /// and wraps it in square brackets. Any exception during the lookup gives an empty string.
        /// </summary>
        public static string GetChartAxisName(PositionDisplayUnits value)
        {
            try
            {
                var _resourceManager = new System.Resources.ResourceManager(typeof(SyreLio.Core.Resources.Properties.Resources));
                string name = "PositionDisplayUnits_" + value.ToString();
                return string.Format("[{0}]", _resourceManager.GetString(name));
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// chartNum picks the unit family: 1 for velocity, 2 for acceleration and 3 for jerk, each
        /// keyed with the name of the VelocityDisplayUnits value. Example: chart 2 with value V
        /// looks up AccelerationDisplayUnits_V. Numbers outside 1 to 3 give an empty string.
        /// </summary>
        public static string GetChartAxisName(VelocityDisplayUnits value, int chartNum)
        {
            if (chartNum < 1 || chartNum > 3)
                return string.Empty;

            try
            {
                var _resourceManager = new System.Resources.ResourceManager(typeof(SyreLio.Core.Resources.Properties.Resources));

                string name = string.Empty;
                switch (chartNum)
                {
                    case 1:
                        name = "VelocityDisplayUnits_";
                        break;
                    case 2:
                        name = "AccelerationDisplayUnits_";
                        break;
                    case 3:
                    default:
                        name = "JerkDisplayUnits_";
                        break;
                }

                return string.Format("[{0}]", _resourceManager.GetString(name + value.ToString()));
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Works on a copy of the signal list, because removing a signal changes the list being
        /// read.
        /// </summary>
        void RemoveSignalsThatNotInModel(ChartData chartData)
        {
            var signalsArray = chartData.SignalDisplayDataList.ToArray();
            for (int i = 0; i < signalsArray.Length; i++)
            {
                var data = signalsArray[i];
                var table = this.Model.CurrentSheetModel.Tables.Where(x => x.Name == data.Name).FirstOrDefault();
                if (table == null)
                {
                    RemoveSignalFromChart(chartData, data);
                }
            }
        }

        /// <summary>
        /// In time mode, converts the chart's x values with the same formula as RefreshCharts; in
        /// position mode it returns the list itself.
        /// </summary>
        protected override List<double> GetChartPointsXValues(ChartPoints chart)
        {
            double masterSpeed = Model.CurrentSheetModel.MasterSpeed;
            double uuFactor = this.GetUUFactor();

            if (!this.IsPositionBaseGraph)
                return chart.XValues.Select(x => x / masterSpeed * uuFactor).ToList();
            else
                return chart.XValues;
        }

        /// <summary>
        /// In time mode, returns three converted values: the first, the second and the last x, so
        /// the list needs at least two entries. Example: x values 0, 100 and 2000 at speed 100 with
        /// factor 1 give 0, 1 and 20.
        /// </summary>
        protected override List<double> GetReducedPositionValues(List<double> signalXValues)
        {
            if (IsPositionBaseGraph)
                return base.GetReducedPositionValues(signalXValues);

            double masterSpeed = 1;

            masterSpeed = Model.CurrentSheetModel.MasterSpeed;
            double uuFactor = this.GetUUFactor();

            return new List<double>() { signalXValues.First() / masterSpeed * uuFactor, signalXValues[1] / masterSpeed * uuFactor, signalXValues.Last() / masterSpeed * uuFactor };
        }

        /// <summary>
        /// Setting it, even to the same value, refreshes the selected table, which redraws the
        /// signals and renames the axes for the new mode.
        /// </summary>
        public bool IsPositionBaseGraph
        {
            get { return isPositionBaseGraph; }
            set
            {
                this.isPositionBaseGraph = value;

                this.NotifyPropertyChanged("IsPositionBaseGraph");

                RefreshSelectedTableData();
            }
        }

        #region PlotOnlyDataDesign

        public bool PlotOnlyDataDesign
        {
            get { return plotOnlyDataDesign; }
            set
            {
                plotOnlyDataDesign = value;
                this.NotifyPropertyChanged("PlotOnlyDataDesign");
                RefreshSelectedTableData();
            }
        }

        #endregion PlotOnlyDataDesign
        #endregion Refresh

        /// <summary>
        /// Raw data view has no jerk support.
        /// </summary>
        public override bool IsSupportJerk
        {
            get { return !IsDriveRawDataView; }
        }

        /// <summary>
        /// Settings of the selected table; reading it needs a current sheet with a selected table.
        /// </summary>
        public override GeneralSettingsModel Settings
        {
            get { return Model.CurrentSheetModel.SelectedTable.Settings; }
        }

        /// <summary>
        /// Same factor as in RefreshCharts: position factor over velocity factor of a
        /// GMASNetworkTargetModel master, else 1. Example: factors 1000 and 10 give 100.
        /// </summary>
        private double GetUUFactor()
        {
            double uuFactor = 1;
            if (Model.CurrentSheetModel.MasterAxis != null &&
                Model.CurrentSheetModel.MasterAxis is GMASNetworkTargetModel)
            {
                uuFactor = (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).PositionUserUnitsFactor / (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).VelocityUserUnitsFactor;
            }

            return uuFactor;
        }
        #region Commands

        /// <summary>
        /// Creates every command once, in the constructor. Row edits are guarded by the lock check
        /// and the selection check, drive commands need a connected target, and download,
        /// activation and save each have their own rule. The activation command objects receive
        /// this view model.
        /// </summary>
        private void InitCommands()
        {
            OpenFileCommand = new SyreLio.ECAMTableEditor.ViewModel.Commands.OpenECAM_File();
            CopyTableCommand = new RelayCommand(CopyTable, canCopyTable);
            DuplicateTableCommand = new RelayCommand(DuplicateTable, canDuplicateTable);
            ChangeChartsViewComamnd = new RelayCommand(ChangeChartsView);
            RefreshTableCommand = new RelayCommand(RefreshSelectedTableData);
            RefreshAllTablesCommand = new RelayCommand(RefreshAllTablesData);

            ChangeTableCommand = new RelayCommand(ChangeTable);
            CheckAndUpdateUserUnitsCommand = new RelayCommand(CheckAndUpdateUserUnits);

            CreateNewSheetComamnd = new RelayCommand(this.CreateNewSheet);
            RemoveSheetCommand = new RelayCommand<ECAMMultiTablesModel>(this.RemoveSheet);
            RemoveAllSheetsCommand = new RelayCommand(this.RemoveAllSheets);
            RemoveAllSheetsButThisCommand = new RelayCommand<ECAMMultiTablesModel>(this.RemoveAllSheetsButThis);


            ChangeCommonMasterPointsCommand = new RelayCommand(this.ChangeCommonMasterPoints);
            ChangeCommonTablePointsCommand = new RelayCommand(this.ChangeCommonTablePoints);
            ChangeMasterGapTypeCommand = new RelayCommand<ECAMTableModel>(this.ChangeMasterGapType);
            ChangeRelativeMasterPointsCommand = new RelayCommand<ECAMTableModel>(this.ChangeRelativeMasterPoints);


            //DriveUploadCommand
            DriveUploadCommand = new RelayCommand(this.DriveUpload, this.IsTargetConnectedCanExecute);

            //DriveClearETCommand
            DriveClearETCommand = new RelayCommand(this.DriveClearET, this.IsTargetConnectedCanExecute);

            //DriveGenerateCommand
            DriveGenerateCommand = new RelayCommand(this.DriveGenerate, this.DriveGenerateCommandCanExecute);

            //DownloadCommand
            DownloadCommand = new RelayCommand(this.Download, this.DownloadCommandCanExecute);

            //SendSaveCommandToDriveCommand
            SendSaveCommandToDriveCommand = new RelayCommand(this.SendSaveCommandToDrive, this.SendSaveCommandToDriveCanExecute);

            //ActivateOrDeactivateCommand
            ActivateOrDeactivateCommand = new RelayCommand(this.ActivateOrDeactivate, this.ActivateOrDeactivateCommandCanExecute);

            DriveActivateCommand = new DriveActivateCommand(this);
            DriveDeactivateCommand = new DriveDeactivateCommand(this);
            GmasActivateCommand = new GmasActivateCommand(this);
            GmasDeactivateCommand = new GmasDeactivateCommand(this);

            //Edit Commands
            CutCommand = new RelayCommand(this.CutRows, this.HasSelectionCanExecute);
            CopyCommand = new RelayCommand(this.CopyRows, this.HasSelectionCanExecute);
            PasteCommand = new RelayCommand(this.PasteRows);

            AddCommand = new RelayCommand(this.AddRow);
            AddAfterSelctionCommand = new RelayCommand(this.AddRowsAfterSelection);

            RemoveCommand = new RelayCommand(this.RemoveRows, this.HasSelectionCanExecute);
            RemoveAllCommand = new RelayCommand(this.RemoveAllRows, this.RemoveAllRowsCanExecute);

            UndoCommand = new RelayCommand(this.Undo, this.UndoCanExecute);
            RedoCommand = new RelayCommand(this.Redo, this.RedoCanExecute);
        }

        public CommandImpl OpenFileCommand { get; set; }


        #region Copy Table Settings

        public RelayCommand CopyTableCommand { get; set; }

        /// <summary>
        /// After the user confirms, copies the selected table's data into every other table of the
        /// sheet and gives them its dirty flag; drive tables then have their raw data indexes
        /// recalculated. The selected table's applied and dirty flags are captured first and
        /// written back at the end, so the copy leaves them as they were.
        /// </summary>
        private void CopyTable()
        {
            if (Model.CurrentSheetModel == null || Model.CurrentSheetModel.SelectedTable == null)
                return;

            if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.CopySettingsToAllQuestionTitle, string.Format(Properties.Resources.CopySettingsToAllQuestionText, Model.CurrentSheetModel.SelectedTable.Name), MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                return;

            bool isApplied = Model.CurrentSheetModel.SelectedTable.IsApplied;
            bool isDataDirty = Model.CurrentSheetModel.SelectedTable.IsDataDirty;
            foreach (var table in Model.CurrentSheetModel.Tables)
            {
                if (table != Model.CurrentSheetModel.SelectedTable)
                {
                    table.CopyDataFromTable(Model.CurrentSheetModel.SelectedTable);
                    table.IsDataDirty = isDataDirty;
                }
            }

            if (Model.CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                Model.CurrentSheetModel.DriveRawDataIndexesFix();

            Model.CurrentSheetModel.SelectedTable.IsDataDirty = isDataDirty;
            Model.CurrentSheetModel.SelectedTable.IsApplied = isApplied;

            RefreshAllTablesData();
        }

        /// <summary>
        /// Copying needs at least two tables.
        /// </summary>
        private bool canCopyTable()
        {
            return (TableCount > 1);
        }

        #endregion
        #region Duplicate Table Settings

        public RelayCommand DuplicateTableCommand { get; set; }

        /// <summary>
        /// Adds one table through the TableCount setter and copies the selected table into the last
        /// table of the sheet, which is taken to be the new one. Both dirty flags, including the
        /// one after apply, are copied along.
        /// </summary>
        private void DuplicateTable()
        {

            var selectedTable = Model.CurrentSheetModel.SelectedTable;

            TableCount += 1;

            var lastTable = Model.CurrentSheetModel.Tables.Last();

            if (lastTable != null)
            {
                lastTable.CopyDataFromTable(selectedTable);

                lastTable.IsDataDirty = selectedTable.IsDataDirty;
                lastTable.IsDataDirtyAfterApply = selectedTable.IsDataDirtyAfterApply;

                RefreshAllTablesData();
            }

            if (Model.CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                Model.CurrentSheetModel.DriveRawDataIndexesFix();
        }

        /// <summary>
        /// Duplication is off for a sheet whose name ends with the CAM suffix, with case ignored,
        /// and at 99 tables or more.
        /// </summary>
        private bool canDuplicateTable()
        {
            if (Model.CurrentSheetModel.Name.EndsWith(Properties.Resources.CAMSuffix, StringComparison.InvariantCultureIgnoreCase))
                return false;

            if (Model.CurrentSheetModel.TableCount >= 99)
                return false;

            return true;
        }
        #endregion

        public RelayCommand ChangeChartsViewComamnd { get; set; }

        /// <summary>
        /// Toggles between one and two columns: 1 becomes 2 and 2 becomes 1. Any other count maps
        /// by parity, so 3 becomes 2.
        /// </summary>
        private void ChangeChartsView()
        {
            this.RecorderModel.ColumnsCount = (this.RecorderModel.ColumnsCount % 2 + 1);
        }

        public RelayCommand CheckAndUpdateUserUnitsCommand { get; set; }

        /// <summary>
        /// For a GmasECAM sheet, compares the units stored on the sheet (master) and on the
        /// selected table's settings (slave) with the axes' current display units. Any difference
        /// is reported in one warning that names the changed axes, the stored units are overwritten
        /// with the axes' units, and all tables are recomputed. Axes that are not
        /// GMASNetworkTargetModel never count as changed.
        /// </summary>
        private void CheckAndUpdateUserUnits()
        {

            if (Model.CurrentSheetModel == null || Model.CurrentSheetModel.TableType != TableTypes.GmasECAM || Model.CurrentSheetModel.SelectedTable == null)
                return;

            GMASECAMTableSettings settings = Model.CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings;
            if (settings == null)
                return;

            bool diffMasterUnitsFound = false, diffDrveUnitsFound = false;

            if (Model.CurrentSheetModel.MasterAxis is GMASNetworkTargetModel)
            {
                diffMasterUnitsFound = (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).PositionDisplayUnits != Model.CurrentSheetModel.MasterAxisPositionDisplayUnits ||
                    (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).VelocityDisplayUnits != Model.CurrentSheetModel.MasterAxisVelocityDisplayUnits;
            }

            if (settings.SlaveAxis is GMASNetworkTargetModel)
            {
                diffDrveUnitsFound = (settings.SlaveAxis as GMASNetworkTargetModel).PositionDisplayUnits != settings.SlaveAxisPositionDisplayUnits ||
                    (settings.SlaveAxis as GMASNetworkTargetModel).VelocityDisplayUnits != settings.SlaveAxisVelocityDisplayUnits;
            }

            if (diffMasterUnitsFound)
            {
                if (diffDrveUnitsFound)
                {
                    MessagePanel.ShowWarningMessagePanel(Properties.Resources.UserUnitsConflictWarningTitle, string.Format(Properties.Resources.UserUnitsConflictWarningText, Model.CurrentSheetModel.MasterAxis.Name + ", " + settings.SlaveAxis.Name), MessageBoxButtons.OK);
                    Model.CurrentSheetModel.MasterAxisPositionDisplayUnits = (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).PositionDisplayUnits;
                    Model.CurrentSheetModel.MasterAxisVelocityDisplayUnits = (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).VelocityDisplayUnits;
                    settings.SlaveAxisPositionDisplayUnits = (settings.SlaveAxis as GMASNetworkTargetModel).PositionDisplayUnits;
                    settings.SlaveAxisVelocityDisplayUnits = (settings.SlaveAxis as GMASNetworkTargetModel).VelocityDisplayUnits;
                    RefreshAllTablesData();
                }
                else
                {
                    MessagePanel.ShowWarningMessagePanel(Properties.Resources.UserUnitsConflictWarningTitle, string.Format(Properties.Resources.UserUnitsConflictWarningText, Model.CurrentSheetModel.MasterAxis.Name), MessageBoxButtons.OK);
                    Model.CurrentSheetModel.MasterAxisPositionDisplayUnits = (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).PositionDisplayUnits;
                    Model.CurrentSheetModel.MasterAxisVelocityDisplayUnits = (Model.CurrentSheetModel.MasterAxis as GMASNetworkTargetModel).VelocityDisplayUnits;
                    RefreshAllTablesData();
                }
            }
            else if (diffDrveUnitsFound)
            {
                MessagePanel.ShowWarningMessagePanel(Properties.Resources.UserUnitsConflictWarningTitle, string.Format(Properties.Resources.UserUnitsConflictWarningText, settings.SlaveAxis.Name), MessageBoxButtons.OK);
                settings.SlaveAxisPositionDisplayUnits = (settings.SlaveAxis as GMASNetworkTargetModel).PositionDisplayUnits;
                settings.SlaveAxisVelocityDisplayUnits = (settings.SlaveAxis as GMASNetworkTargetModel).VelocityDisplayUnits;
                RefreshAllTablesData();
            }


        }

        public RelayCommand ChangeTableCommand { get; set; }

        /// <summary>
        /// After a table change, the raw view flag follows the new table on DriveECAM sheets and is
        /// turned off otherwise.
        /// </summary>
        private void ChangeTable()
        {
            if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null &&
                Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
                IsDriveRawDataView = Model.CurrentSheetModel.SelectedTable.IsRawDataView;
            else
                IsDriveRawDataView = false;
        }

        public RelayCommand RefreshTableCommand { get; set; }
        public RelayCommand RefreshAllTablesCommand { get; set; }

        public RelayCommand CreateNewSheetComamnd { get; set; }

        private void CreateNewSheet()
        {
            this.Model.CreateNewSheet();
        }

        public RelayCommand<ECAMMultiTablesModel> RemoveSheetCommand { get; set; }

        /// <summary>
        /// A dirty sheet asks whether to save. Yes runs the SaveECAM_File command from the class
        /// factory and then removes the sheet, No removes it without saving, and Cancel keeps it. A
        /// null sheet is ignored.
        /// </summary>
        private void RemoveSheet(ECAMMultiTablesModel toRemoveSheet)
        {
            if (toRemoveSheet != null)
            {
                if (toRemoveSheet.IsDirty)
                {
                    DialogResult result =
                        MessagePanel.ShowQuestionMessagePanel(Properties.Resources.SaveFileQuestionTitle,
                            String.Format(Properties.Resources.SaveFileQuestionText, System.IO.Path.GetFileName(toRemoveSheet.FilePath)),
                            MessageBoxButtons.YesNoCancel);

                    if (result == DialogResult.Yes)
                    {
                        // The save command gets this view model as its parameter; if the factory
                        // returns no command, the sheet is still removed.
                        var cmd = ClassFactory.Instance.GetObject("SaveECAM_File") as System.Windows.Input.ICommand;
                        if (cmd != null)
                            cmd.Execute(this);
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                this.CurrentTargetSheets.Remove(toRemoveSheet);
            }
        }

        public RelayCommand RemoveAllSheetsCommand { get; set; }

        /// <summary>
        /// Clears all sheets of the selected target without asking about unsaved changes.
        /// </summary>
        private void RemoveAllSheets()
        {
            this.CurrentTargetSheets.Clear();
        }

        public RelayCommand<ECAMMultiTablesModel> RemoveAllSheetsButThisCommand { get; set; }

        private void RemoveAllSheetsButThis(ECAMMultiTablesModel currentSheet)
        {
            // Iterates over a copy, because removing a sheet changes the collection.
            foreach (var sheet in CurrentTargetSheets.ToArray())
            {
                if (sheet != currentSheet)
                    CurrentTargetSheets.Remove(sheet);
            }
        }

        public RelayCommand ChangeCommonMasterPointsCommand { get; set; }

        /// <summary>
        /// Applies the sheet's CommonMasterPoints flag as it now stands; nothing happens while
        /// common table points are on. Turning it on makes the first table the source: its gap
        /// settings go to the other tables, which take its master points and are locked against
        /// point and row changes. Turning it off unlocks all tables, gives each later table its own
        /// copy of the points, clears its undo history and keeps the first table's applied flag.
        /// Each GMAS data model then checks gap consistency and cycle time.
        /// </summary>
        private void ChangeCommonMasterPoints()
        {
            ECAMMultiTablesModel sheet = Model.CurrentSheetModel;
            if (sheet == null || sheet.CommonTablePoints)
                return;
            if (sheet.CommonMasterPoints)
            {
                if (sheet.TableCount < 2)
                    return;

                bool first = true;

                bool isMasterGapFixed = false;

                int masterGapValue = 0;

                foreach (var table in sheet.Tables)
                {
                    GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
                    // Returns at the first table without GMAS settings; tables handled before it
                    // keep their changes.
                    if (settings == null)
                        return;

                    if (first)
                    {
                        isMasterGapFixed = settings.IsMasterGapFixed;
                        masterGapValue = settings.MasterGapValue;
                        table.DataModel.LockMasterPoints(false);
                        table.IsAddingOrDeletingRowsLock = false;
                        first = false;
                    }
                    else
                    {
                        settings.IsMasterGapFixed = isMasterGapFixed;

                        if (settings.IsMasterGapFixed)
                        {
                            settings.MasterGapValue = masterGapValue;
                        }

                        // Each later table takes the first table's master points and then has them
                        // locked, so only the first table can edit them.
                        table.DataModel.SetMasterPoints(sheet.Tables[0].DataModel.MasterPoints, false);
                        table.DataModel.LockMasterPoints(true);
                        table.IsAddingOrDeletingRowsLock = true;
                    }
                }

                RefreshAllTablesData();
            }
            else
            {
                bool first = true;
                bool isApplied = false;

                foreach (var table in sheet.Tables)
                {
                    table.IsAddingOrDeletingRowsLock = false;
                    if (first)
                    {
                        isApplied = table.IsApplied;
                        first = false;
                    }
                    else
                    {
                        table.DataModel.LockMasterPoints(false);
                        table.DataModel.CloneMasterPoints();
                        table.DataModel.UndoModel.ClearUndoStack();
                    }
                }

                if (sheet.Tables.Count > 0)
                {
                    sheet.Tables[0].IsApplied = isApplied;
                }
            }

            foreach (var table in sheet.Tables)
            {
                if (table != null)
                {
                    GmasECAMTableDataModel gmasDataModel =
                        table.DataModel as GmasECAMTableDataModel;

                    if (gmasDataModel != null)
                    {
                        gmasDataModel.CheckMasterGapConsistent();

                        if (table.Settings is GMASECAMTableSettings)
                        {
                            gmasDataModel.ValidateCycleTime(sheet.MasterSpeed, sheet.MasterAxis,
                                (table.Settings as GMASECAMTableSettings).SlaveAxis);
                        }
                    }
                }
            }
        }

        public RelayCommand ChangeCommonTablePointsCommand { get; set; }

        /// <summary>
        /// Works like ChangeCommonMasterPoints but shares whole data models. Turning it on copies
        /// the first table's gap and curve style settings to the other tables and points each later
        /// table's DataModel at the first table's. Turning it off gives each later table a clone of
        /// the model and keeps the first table's applied flag. Gap consistency and cycle time are
        /// checked at the end.
        /// </summary>
        private void ChangeCommonTablePoints()
        {
            ECAMMultiTablesModel sheet = Model.CurrentSheetModel;
            if (sheet.CommonTablePoints)
            {
                if (sheet.TableCount < 2)
                    return;

                bool first = true;

                bool isMasterGapFixed = false;

                int masterGapValue = 0;

                bool isCurveStyleFixed = false;

                CurveStyle CurveStyleValue = CurveStyle.LinearInterp;

                foreach (var table in sheet.Tables)
                {
                    GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
                    if (settings == null)
                        return;

                    if (first)
                    {
                        isMasterGapFixed = settings.IsMasterGapFixed;
                        masterGapValue = settings.MasterGapValue;
                        isCurveStyleFixed = settings.IsCurveStyleFixed;
                        CurveStyleValue = settings.CurveStyle;
                        table.IsCommonTablePoints = false;
                        first = false;
                    }
                    else
                    {
                        settings.IsMasterGapFixed = isMasterGapFixed;

                        if (settings.IsMasterGapFixed)
                        {
                            settings.MasterGapValue = masterGapValue;
                        }

                        settings.IsCurveStyleFixed = isCurveStyleFixed;

                        if (settings.IsCurveStyleFixed)
                        {
                            settings.CurveStyle = CurveStyleValue;
                        }

                        table.IsCommonTablePoints = true;
                        // This assigns the same object, so an edit to the rows of any sharing
                        // table shows up in all of them.
                        table.DataModel = sheet.Tables[0].DataModel;
                    }
                }

                RefreshAllTablesData();
            }
            else
            {
                bool first = true;
                bool isApplied = false;

                foreach (var table in sheet.Tables)
                {
                    if (first)
                    {
                        isApplied = table.IsApplied;
                        first = false;
                    }
                    else
                    {
                        table.IsCommonTablePoints = false;
                        table.CloneDataModel();
                    }
                }

                if (sheet.Tables.Count > 0)
                {
                    sheet.Tables[0].IsApplied = isApplied;
                }
            }

            foreach (var table in sheet.Tables)
            {
                if (table != null)
                {
                    GmasECAMTableDataModel gmasDataModel =
                        table.DataModel as GmasECAMTableDataModel;

                    if (gmasDataModel != null)
                    {
                        gmasDataModel.CheckMasterGapConsistent();

                        if (table.Settings is GMASECAMTableSettings)
                        {
                            gmasDataModel.ValidateCycleTime(sheet.MasterSpeed, sheet.MasterAxis,
                                (table.Settings as GMASECAMTableSettings).SlaveAxis);
                        }
                    }
                }
            }
        }

        public RelayCommand<ECAMTableModel> ChangeMasterGapTypeCommand { get; set; }

        /// <summary>
        /// Applies the master gap rules again after a gap mode or view change. For GMAS data, a
        /// fixed gap rebuilds the rows' master positions; with relative master points and a first
        /// row not at 0, the user confirms first, and declining turns the fixed gap off again.
        /// Consistency and cycle time are then checked for the selected table, or for all tables
        /// while points are shared. Drive tables rebuild their raw or profile rows by gap, or else
        /// recalculate raw data indexes.
        /// </summary>
        private void ChangeMasterGapType(ECAMTableModel table)
        {
            if (table == null || table.DataModel == null || Model.CurrentSheetModel == null)
                return;

            if (table.DataModel is GmasECAMTableDataModel)
            {
                GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;

                if (settings == null)
                    return;

                if (settings.IsMasterGapFixed)
                {
                    if (settings.RelativeMasterPoints && (table.DataModel as GmasECAMTableDataModel).TableRows.Count > 0 &&
                        (table.DataModel as GmasECAMTableDataModel).TableRows[0].MasterPos != 0)
                    {
                        if (MessagePanel.ShowQuestionMessagePanel(
                            Properties.Resources.ChangeToFixedMasterGapTypeQuestionTitle,
                            Properties.Resources.ChangeToFixedMasterGapTypeQuestionText,
                            MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            (table.DataModel as GmasECAMTableDataModel).FixRowsMasterPositionGap(settings, true);
                        }
                        else
                        {
                            settings.IsMasterGapFixed = false;
                        }
                    }
                    else
                    {
                        (table.DataModel as GmasECAMTableDataModel).FixRowsMasterPositionGap(settings, false);
                    }
                }

                foreach (var tb in Model.CurrentSheetModel.Tables)
                {
                    if (tb != null)
                    {
                        if (tb == Model.CurrentSheetModel.SelectedTable || Model.CurrentSheetModel.CommonTablePoints || Model.CurrentSheetModel.CommonMasterPoints)
                        {
                            GmasECAMTableDataModel gmasDataModel =
                                tb.DataModel as GmasECAMTableDataModel;

                            if (gmasDataModel != null)
                            {
                                gmasDataModel.CheckMasterGapConsistent();

                                if (tb.Settings is GMASECAMTableSettings)
                                {
                                    gmasDataModel.ValidateCycleTime(Model.CurrentSheetModel.MasterSpeed, Model.CurrentSheetModel.MasterAxis,
                                        (tb.Settings as GMASECAMTableSettings).SlaveAxis);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (IsDriveRawDataView)
                {
                    if ((table as DriveECAMTableModel).RawDataModel.IsMasterGapFixed)
                        (table as DriveECAMTableModel).RawDataModel.FixMasterPosByGap(Model.CurrentSheetModel.SelectedTable.Settings);
                }
                else
                {
                    if (table.DataModel is DriveECAMTableDataModel && (table.DataModel as DriveECAMTableDataModel).IsMasterGapFixed)
                        (table.DataModel as DriveECAMTableDataModel).FixRowsConstantPitch(table.Settings as DriveECAMTableSettings);
                    else
                    {
                        //If the DriveRawData settings are the same as DriveTable Settings, the DriveTable table 
                        //should become with fixed master gap. The indexes are the same and the data shouldn't be 
                        //changed.

                        Model.CurrentSheetModel.DriveRawDataIndexesFix();
                    }
                }
            }

            RefreshSelectedTableData();
        }

        public RelayCommand<ECAMTableModel> ChangeRelativeMasterPointsCommand { get; set; }

        /// <summary>
        /// Turning on relative master points for a GMAS table with a fixed gap and a first row not
        /// at 0 asks before rebuilding the master positions; declining turns relative points off
        /// again. Turning them off, or any other case, changes nothing here. The table needs at
        /// least one row.
        /// </summary>
        private void ChangeRelativeMasterPoints(ECAMTableModel table)
        {
            if (table == null || table.Settings == null || table.DataModel == null || !(table.DataModel is GmasECAMTableDataModel) || table.DataModel.TableRows.Count < 1)
                return;

            GMASECAMTableSettings settings = table.Settings as GMASECAMTableSettings;
            if (settings == null)
                return;

            if (settings.RelativeMasterPoints)
            {
                if (settings.IsMasterGapFixed && table.DataModel.TableRows[0].MasterPos != 0)
                {
                    if (MessagePanel.ShowQuestionMessagePanel(
                        Properties.Resources.ChangeToRelativeMasterPointsQuestionTitle,
                        Properties.Resources.ChangeToRelativeMasterPointsQuestionText,
                        MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        (table.DataModel as GmasECAMTableDataModel).FixRowsMasterPositionGap(settings, true);

                        foreach (var tb in Model.CurrentSheetModel.Tables)
                        {
                            if (tb != null)
                            {
                                // While points are shared, every table is checked, because the
                                // rebuilt positions reach the other tables too.
                                if (tb == Model.CurrentSheetModel.SelectedTable || Model.CurrentSheetModel.CommonTablePoints || Model.CurrentSheetModel.CommonMasterPoints)
                                {
                                    GmasECAMTableDataModel gmasDataModel =
                                        tb.DataModel as GmasECAMTableDataModel;

                                    if (gmasDataModel != null)
                                    {
                                        gmasDataModel.CheckMasterGapConsistent();

                                        if (tb.Settings is GMASECAMTableSettings)
                                        {
                                            gmasDataModel.ValidateCycleTime(Model.CurrentSheetModel.MasterSpeed, Model.CurrentSheetModel.MasterAxis,
                                                (tb.Settings as GMASECAMTableSettings).SlaveAxis);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        settings.RelativeMasterPoints = false;
                    }
                }
            }
        }

        #region AddRemoveRow

        /// <summary>
        /// Row edits are blocked without a selected table and on tables locked by common master
        /// points through IsAddingOrDeletingRowsLock.
        /// </summary>
        private bool canAddOrRemoveRowsCommand()
        {
            if (Model.CurrentSheetModel == null || Model.CurrentSheetModel.SelectedTable == null)
                return false;

            return !Model.CurrentSheetModel.SelectedTable.IsAddingOrDeletingRowsLock;
        }
        #endregion AddRemoveRow

        public RelayCommand CutCommand { get; set; }
        public RelayCommand CopyCommand { get; set; }
        public RelayCommand PasteCommand { get; set; }
        public RelayCommand AddCommand { get; set; }
        public RelayCommand AddAfterSelctionCommand { get; set; }
        public RelayCommand RemoveCommand { get; set; }
        public RelayCommand RemoveAllCommand { get; set; }
        public RelayCommand UndoCommand { get; set; }
        public RelayCommand RedoCommand { get; set; }

        /// <summary>
        /// The model that row edits act on: the raw data model for a drive table in raw view,
        /// otherwise the table's data model, and null without a selected table.
        /// </summary>
        private IECAMDataModel GetCurrentDataModel()
        {
            if (Model.CurrentSheetModel == null || Model.CurrentSheetModel.SelectedTable == null)
                return null;

            var driveTable = Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
            if (driveTable != null && driveTable.IsRawDataView)
            {
                return driveTable.RawDataModel;
            }
            return Model.CurrentSheetModel.SelectedTable.DataModel;
        }

        private bool HasSelectionCanExecute()
        {
            if (!canAddOrRemoveRowsCommand())
                return false;

            var model = GetCurrentDataModel();

            if (model == null || model.SelectedItems == null)
                return false;

            // SelectedItems is declared as object[].
            return model.SelectedItems.Count() > 0;
        }

        #region Cut Rows

        /// <summary>
        /// Copies, then removes; each step checks the lock again.
        /// </summary>
        private void CutRows()
        {
            if (!canAddOrRemoveRowsCommand())
                return;
            CopyRows();
            RemoveRows();
        }

        #endregion Cut Rows

        #region Copy Rows

        /// <summary>
        /// Puts the selected rows on the clipboard as the joined GetRowString text of each row, in
        /// the order of SelectedItems. Items that are not rows are skipped.
        /// </summary>
        private void CopyRows()
        {
            if (!canAddOrRemoveRowsCommand())
                return;

            string toClipboardString = string.Empty;

            IECAMDataModel dataModel;
            DriveECAMTableModel driveModel = Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
            if (driveModel != null && Model.CurrentSheetModel.SelectedTable.IsRawDataView)
            {
                dataModel = driveModel.RawDataModel;
            }
            else
            {
                dataModel = Model.CurrentSheetModel.SelectedTable.DataModel;
            }

            if (dataModel.SelectedItems == null)
                return;

            foreach (object obj in dataModel.SelectedItems)
            {
                if (obj is ECAMTableRowModel)
                    toClipboardString += dataModel.GetRowString(obj as ECAMTableRowModel);
            }

            System.Windows.Clipboard.SetText(toClipboardString.ToString());
        }

        #endregion Copy Rows

        #region Paste Rows

        /// <summary>
        /// Pastes clipboard text into the raw or the normal data model, one row per line, and then
        /// refreshes the table.
        /// </summary>
        private void PasteRows()
        {
            if (!canAddOrRemoveRowsCommand())
                return;

            string newLine = Environment.NewLine;

            String clipboardText = System.Windows.Clipboard.GetText();
            // The trailing line break is cut by its two characters, so splitting does not give an
            // empty last row.
            if (clipboardText.EndsWith(newLine))
                clipboardText = clipboardText.Remove(clipboardText.Count() - 2);

            string[] copiedRows = clipboardText.Split(new string[] { newLine }, System.StringSplitOptions.None);


            IECAMDataModel dataModel;
            DriveECAMTableModel driveModel = Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
            if (driveModel != null && Model.CurrentSheetModel.SelectedTable.IsRawDataView)
            {
                dataModel = driveModel.RawDataModel;
            }
            else
            {
                dataModel = Model.CurrentSheetModel.SelectedTable.DataModel;
            }

            // Without a selection, the index is the row count. With one, it is the largest of
            // SelectedIndex (negative counts as 0) and the selected rows' Index values. One less
            // is passed on. Example: rows with Index 3 and 5 selected and SelectedIndex 2 give 5,
            // so 4 is passed.
            int index;
            if (dataModel.SelectedItems == null || dataModel.SelectedItems.Count() == 0)
            {
                index = dataModel.TableRows.Count;
            }
            else
            {
                index = dataModel.SelectedIndex < 0 ? 0 : dataModel.SelectedIndex;

                foreach (object obj in dataModel.SelectedItems)
                {
                    if (obj is ECAMTableRowModel && (obj as ECAMTableRowModel).Index > index)
                        index = (obj as ECAMTableRowModel).Index;
                }
            }

            dataModel.AddRowsWithData(Model.CurrentSheetModel.SelectedTable.Settings, copiedRows, index - 1);
            RefreshSelectedTableData();
        }

        #endregion Paste Rows

        #region Add Row

        private void AddRow()
        {
            if (!canAddOrRemoveRowsCommand())
                return;
            if (Model.CurrentSheetModel.SelectedTable is DriveECAMTableModel && Model.CurrentSheetModel.SelectedTable.IsRawDataView)
            {
                (Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel.AddRow(Model.CurrentSheetModel.SelectedTable.Settings);
            }
            else
            {
                Model.CurrentSheetModel.SelectedTable.DataModel.AddRow(Model.CurrentSheetModel.SelectedTable.Settings);
            }
            RefreshSelectedTableData();
        }

        private void AddRowsAfterSelection()
        {
            if (!canAddOrRemoveRowsCommand())
                return;
            IECAMDataModel model = GetCurrentDataModel();

            // The new row goes in at the model's SelectedIndex.
            int index = model.SelectedIndex;

            model.AddRow(Model.CurrentSheetModel.SelectedTable.Settings, index);
            RefreshSelectedTableData();
        }

        #endregion Add Row

        #region Remove Row

        private void RemoveRows()
        {
            if (!canAddOrRemoveRowsCommand())
                return;
            IECAMDataModel model = GetCurrentDataModel();

            if (model.SelectedItems == null || model.SelectedItems.Count() < 1)
                return;

            // Row Index values count from 1, so they are turned into positions from 0; for
            // example, rows 1 and 3 become 0 and 2.
            model.DeleteRows(Model.CurrentSheetModel.SelectedTable.Settings, false,
                                model.SelectedItems.OfType<ECAMTableRowModel>().Select(x => x.Index - 1).ToArray());

            RefreshSelectedTableData();
        }

        private void RemoveAllRows()
        {
            if (!canAddOrRemoveRowsCommand())
                return;
            IECAMDataModel model = GetCurrentDataModel();

            // Passes null instead of a list of indexes.
            model.DeleteRows(Model.CurrentSheetModel.SelectedTable.Settings, false, null);

            RefreshSelectedTableData();
        }

        /// <summary>
        /// Remove All is enabled on a drive table only with more than one row, and on other tables
        /// with at least one row.
        /// </summary>
        private bool RemoveAllRowsCanExecute()
        {
            if (!canAddOrRemoveRowsCommand())
                return false;

            IECAMDataModel model = GetCurrentDataModel();
            if (model == null || model.TableRows == null)
                return false;

            if (Model.CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                return model.TableRows.Count > 1;

            return (model.TableRows.Count > 0);
        }

        #endregion DeleteRow

        #region Undo

        /// <summary>
        /// Cached undo command, reused while it wraps the undo model of the data being edited.
        /// </summary>
        private UndoCommand undoModelCommand = null;

        /// <summary>
        /// Returns an undo command for the undo model of the data being edited, raw or normal. The
        /// cached command is reused while that model is the same; a new one is made after the table
        /// or the view changes.
        /// </summary>
        private UndoCommand UndoModelCommand
        {
            get
            {
                if (Model.CurrentSheetModel == null || Model.CurrentSheetModel.SelectedTable == null || Model.CurrentSheetModel.SelectedTable.DataModel == null)
                    return null;

                UndoModel undoModel;

                var driveTable = Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
                if (driveTable != null && driveTable.IsRawDataView)
                {
                    undoModel = driveTable.RawDataModel.UndoModel;
                }
                else
                {
                    undoModel = (Model.CurrentSheetModel.SelectedTable.DataModel).UndoModel;
                }

                if (undoModelCommand == null || undoModel != undoModelCommand.UndoModel)
                    undoModelCommand = new UndoCommand(undoModel);

                return undoModelCommand;
            }
        }

        /// <summary>
        /// The command receives the edited data model and the selected table's settings as a tuple;
        /// the table is refreshed afterwards.
        /// </summary>
        private void Undo()
        {
            UndoCommand undoCommand = this.UndoModelCommand;

            if (undoCommand == null)
                return;

            IECAMDataModel model = this.GetCurrentDataModel();

            Tuple<IECAMDataModel, GeneralSettingsModel> data = new Tuple<IECAMDataModel, GeneralSettingsModel>(model, Model.CurrentSheetModel.SelectedTable.Settings);

            undoCommand.Execute(data);

            RefreshSelectedTableData();
        }

        /// <summary>
        /// Asks the command with the same tuple that Undo would pass.
        /// </summary>
        private bool UndoCanExecute()
        {
            UndoCommand undoCommand = this.UndoModelCommand;

            if (undoCommand == null)
                return false;

            IECAMDataModel model = this.GetCurrentDataModel();

            Tuple<IECAMDataModel, GeneralSettingsModel> data = new Tuple<IECAMDataModel, GeneralSettingsModel>(model, Model.CurrentSheetModel.SelectedTable.Settings);

            return undoCommand.CanExecute(data);
        }
        #endregion Undo

        #region Redo

        /// <summary>
        /// Cached redo command, kept apart from the undo one so each tracks its own undo model.
        /// </summary>
        private RedoCommand redoModelCommand = null;

        /// <summary>
        /// Same caching as UndoModelCommand, wrapping the same undo model in a RedoCommand.
        /// </summary>
        private RedoCommand RedoModelCommand
        {
            get
            {
                if (Model.CurrentSheetModel == null || Model.CurrentSheetModel.SelectedTable == null || Model.CurrentSheetModel.SelectedTable.DataModel == null)
                    return null;

                UndoModel undoModel;

                var driveTable = Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
                if (driveTable != null && driveTable.IsRawDataView)
                {
                    undoModel = driveTable.RawDataModel.UndoModel;
                }
                else
                {
                    undoModel = Model.CurrentSheetModel.SelectedTable.DataModel.UndoModel;
                }

                if (redoModelCommand == null || undoModel != redoModelCommand.UndoModel)
                    redoModelCommand = new RedoCommand(undoModel);

                return redoModelCommand;
            }
        }

        /// <summary>
        /// Same flow as Undo: it passes the tuple and refreshes afterwards.
        /// </summary>
        private void Redo()
        {
            RedoCommand redoCommand = this.RedoModelCommand;

            if (redoCommand == null)
                return;

            IECAMDataModel model = this.GetCurrentDataModel();

            Tuple<IECAMDataModel, GeneralSettingsModel> data = new Tuple<IECAMDataModel, GeneralSettingsModel>(model, Model.CurrentSheetModel.SelectedTable.Settings);

            redoCommand.Execute(data);

            RefreshSelectedTableData();
        }

        private bool RedoCanExecute()
        {
            RedoCommand redoCommand = this.RedoModelCommand;

            if (redoCommand == null)
                return false;

            IECAMDataModel model = this.GetCurrentDataModel();

            Tuple<IECAMDataModel, GeneralSettingsModel> data = new Tuple<IECAMDataModel, GeneralSettingsModel>(model, Model.CurrentSheetModel.SelectedTable.Settings);

            return redoCommand.CanExecute(data);
        }
        #endregion Redo

        #region Drive Only Commands

        #region DriveUploadCommand

        /// <summary>
        /// Drive upload and clear need a selected, connected target.
        /// </summary>
        private bool IsTargetConnectedCanExecute()
        {
            if (SelectedTarget == null)
                return false;

            return SelectedTarget.Connected;
        }

        public RelayCommand DriveUploadCommand { get; set; }

        /// <summary>
        /// Reads the cam table from a connected single-axis drive into the selected table's raw
        /// data model, switching to raw view first. EM values fill the settings and the raw gap,
        /// EM[5] and EM[2] give the first and last ET indexes, and ET values then fill the rows.
        /// Every error path returns from the try; the finally shows either the specific error ID or
        /// the generic upload error with the device's description.
        /// </summary>
        private void DriveUpload()
        {
            SingleAxisTargetModel target = SelectedTarget as SingleAxisTargetModel;
            if (target == null)
                return;

            DriveECAMTableSettings settings = Model.CurrentSheetModel.SelectedTable.Settings as DriveECAMTableSettings;
            if (settings == null)
                return;

            DriveECAMTableModel driveTable = Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
            if (driveTable == null || driveTable.RawDataModel == null)
                return;

            IsDriveRawDataView = true;

            bool error = false;
            string customErrorID = string.Empty;

            string customErrorDescripation = string.Empty;

            try
            {
                int res;
                string result;

                //Get the Periodical Parameter +
                if (!target.SendCommandCheckErr("EM[1]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }

                // EM[1] must parse to 1 or 2; anything else, including text that does not parse,
                // stops the upload with DriveUploadNoEcam.
                if (int.TryParse(result, out res))
                {
                    if (res == 1)//None Periodical
                    {
                        settings.IsPeriodicalWorkMode = false;
                    }
                    else if (res == 2)//Periodical
                    {
                        settings.IsPeriodicalWorkMode = true;
                    }
                    else
                    {
                        error = true;
                        customErrorID = "DriveUploadNoEcam";
                        return;
                    }
                }
                else
                {
                    error = true;
                    customErrorID = "DriveUploadNoEcam";
                    return;
                }
                //Get the Periodical Parameter -

                //Get Input-Ratio Numerator Parameter+
                if (!target.SendCommandCheckErr("EM[9]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }

                // Ratio values that do not parse fall back to numerator 0 and denominator 1.
                if (int.TryParse(result, out res))
                {
                    settings.InputRatioNumerator = res;
                }
                else
                {
                    settings.InputRatioNumerator = 0;
                }
                //Get Input-Ratio Numerator Parameter -

                //Get Input-Ratio Denominator Parameter+
                if (!target.SendCommandCheckErr("EM[10]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }

                if (int.TryParse(result, out res))
                {
                    settings.InputRatioDenominator = res;
                }
                else
                {
                    settings.InputRatioDenominator = 1;
                }
                //Get Input-Ratio Denominator Parameter -

                //Get "Fixed/Custom" Parameter+
                if (!target.SendCommandCheckErr("EM[11]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }

                if (int.TryParse(result, out res))
                {
                    // EM[11] is read as bit flags, where a clear bit sets each setting: bit value
                    // 4 for fixed master gap, 16 for quadratic interpolation, 32 for incremental
                    // index search. Example: 20 has bits 4 and 16 set, so the gap is custom,
                    // interpolation is not quadratic and incremental search is on. A value that
                    // does not parse makes all three true.
                    driveTable.RawDataModel.IsMasterGapFixed = ((res & 4) == 0);
                    settings.IsQuadraticInterpolationType = ((res & 16) == 0);
                    settings.IsIncrementalIndexSearchMode = ((res & 32) == 0);
                }
                else
                {
                    driveTable.RawDataModel.IsMasterGapFixed = true;
                    settings.IsQuadraticInterpolationType = true;
                    settings.IsIncrementalIndexSearchMode = true;
                }
                //Get "Fixed/Custom" Parameter -

                int firstIndex = 0, lastIndex = 0;

                //Get First Index+
                if (!target.SendCommandCheckErr("EM[5]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }
                // A first or last index that does not parse stays 0; a first index of 0 is
                // rejected by the index check below.
                if (int.TryParse(result, out res))
                {
                    firstIndex = res;
                }

                //Get First Index -

                //Get Last Index+
                if (!target.SendCommandCheckErr("EM[2]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }
                if (int.TryParse(result, out res))
                {
                    lastIndex = res;
                }

                //Get Last Index -

                //Get StartPos Parameter+
                if (!target.SendCommandCheckErr("EM[3]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }

                if (int.TryParse(result, out res))
                {
                    settings.StartingPosition = res;
                }
                else
                {
                    settings.StartingPosition = 0;
                }
                //Get StartPos Parameter - -

                //Get GAP Parameter+
                if (!target.SendCommandCheckErr("EM[4]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }

                if (int.TryParse(result, out res))
                {
                    driveTable.RawDataModel.MasterGap = res;
                }
                else
                {
                    driveTable.RawDataModel.MasterGap = 0;
                }
                //Get GAP Parameter - -

                //Get DataCorrectionLst Parameter+
                if (!target.SendCommandCheckErr("EM[7]", out result, out customErrorDescripation))
                {
                    error = true;
                    return;
                }

                if (int.TryParse(result, out res))
                {
                    settings.LastGapShortening = res;
                }
                else
                {
                    settings.LastGapShortening = 0;
                }
                //Get DataCorrectionLst Parameter - -

                if (lastIndex < firstIndex || firstIndex == 0)
                {
                    // The settings read before this check keep their new values when the upload
                    // stops here.
                    error = true;
                    customErrorID = "DriveUploadWrongIndexes";
                    return;
                }

                // Only the first table takes the drive's first index. Every table keeps the
                // drive's span, so LastIndex is its own FirstIndex plus last minus first. Example:
                // drive indexes 11 to 20 and a table with FirstIndex 31 give LastIndex 40.
                if (Model.CurrentSheetModel.SelectedTable.IsFirstTable)
                    settings.FirstIndex = firstIndex;

                settings.LastIndex = settings.FirstIndex + (lastIndex - firstIndex);

                // A fixed gap stores one value per point; a custom gap stores the master block and
                // then the slave block, so the span holds half as many points. Example: indexes 1
                // to 10 give 10 points with a fixed gap and 5 with a custom gap.
                int numOfPoints = driveTable.RawDataModel.IsMasterGapFixed ? settings.LastIndex - settings.FirstIndex + 1 : (settings.LastIndex - settings.FirstIndex + 1) / 2;
                // Raw rows are deleted from the end, or added, until the row count equals the
                // number of points.
                if (driveTable.RawDataModel.TableRows.Count > numOfPoints)
                {
                    while (driveTable.RawDataModel.TableRows.Count > numOfPoints)
                        driveTable.RawDataModel.DeleteRows(settings, true, new int[] { driveTable.RawDataModel.TableRows.Count - 1 });
                }
                else if (driveTable.RawDataModel.TableRows.Count < numOfPoints)
                {
                    while (driveTable.RawDataModel.TableRows.Count < numOfPoints)
                        driveTable.RawDataModel.AddRow(settings);
                }

                if (driveTable.RawDataModel.IsMasterGapFixed)
                {
                    int tableRowIndex = 0;
                    // The loop reads from the drive's first index, not from the table's
                    // FirstIndex.
                    for (int i = firstIndex; i < numOfPoints + firstIndex; i++)
                    {
                        if (!target.SendCommandCheckErr(string.Format("ET[{0}]", i), out result, out customErrorDescripation))
                        {
                            error = true;
                            return;
                        }

                        // Values are parsed with the invariant culture, so a decimal point is
                        // expected whatever the locale; text that does not parse becomes 0.
                        double pos = 0;
                        if (!double.TryParse(result, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pos))
                            pos = 0;

                        driveTable.RawDataModel.TableRows[tableRowIndex].SlavePos = pos;
                        // With a fixed gap the drive stores no master positions, so they are
                        // rebuilt from the gap, the last one shortened by the last gap
                        // shortening read above (the table takes its shortening from its last
                        // point). For example, row 3 with gap 100 gets master position 300.
                        driveTable.RawDataModel.TableRows[tableRowIndex].MasterPos = tableRowIndex * driveTable.RawDataModel.MasterGap
                            - (tableRowIndex == numOfPoints - 1 ? settings.LastGapShortening : 0);
                        tableRowIndex++;
                    }
                }
                else
                {
                    int tableRowIndex = 0;

                    //read all master points
                    for (int i = firstIndex; i < numOfPoints + firstIndex; i++)
                    {
                        if (!target.SendCommandCheckErr(string.Format("ET[{0}]", i), out result, out customErrorDescripation))
                        {
                            error = true;
                            return;
                        }

                        double pos = 0;
                        if (!double.TryParse(result, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pos))
                            pos = 0;

                        driveTable.RawDataModel.TableRows[tableRowIndex].MasterPos = pos;
                        tableRowIndex++;
                    }

                    //read all slave points
                    tableRowIndex = 0;
                    // Slave values follow the master block: point k is read from ET[first + k +
                    // numOfPoints]. Example: first index 1 with 5 points reads masters from ET[1]
                    // to ET[5] and slaves from ET[6] to ET[10].
                    for (int i = firstIndex; i < numOfPoints + firstIndex; i++)
                    {
                        if (!target.SendCommandCheckErr(string.Format("ET[{0}]", i + numOfPoints), out result, out customErrorDescripation))
                        {
                            error = true;
                            return;
                        }

                        double pos = 0;
                        if (!double.TryParse(result, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pos))
                            pos = 0;

                        driveTable.RawDataModel.TableRows[tableRowIndex].SlavePos = pos;
                        tableRowIndex++;
                    }
                }

                RefreshSelectedTableData();
            }
            finally
            {
                if (error)
                {
                    if (string.IsNullOrWhiteSpace(customErrorID))
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Communication, true, "DriveUploadFailed", customErrorDescripation);
                    else
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Communication, true, customErrorID);
                }
            }
        }
        #endregion DriveUploadCommand

        #region Download

        private DownloadCommand _actualDownloadCommand = null;

        /// <summary>
        /// Keeps one download command that matches the sheet type and replaces it when the sheet
        /// switches between DriveECAM and GmasECAM.
        /// </summary>
        public DownloadCommand ActualDownloadCommand
        {
            get
            {
                if (_actualDownloadCommand == null ||
                    (_actualDownloadCommand is DriveDownloadCommand && Model.CurrentSheetModel.TableType == TableTypes.GmasECAM) ||
                    (_actualDownloadCommand is GmasDownloadCommand && Model.CurrentSheetModel.TableType == TableTypes.DriveECAM))
                {
                    if (Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
                    {
                        _actualDownloadCommand = new DriveDownloadCommand(this);
                    }
                    else
                    {
                        _actualDownloadCommand = new GmasDownloadCommand(this);
                    }
                }
                return _actualDownloadCommand;
            }
        }

        public RelayCommand DownloadCommand { get; set; }

        private bool DownloadCommandCanExecute()
        {
            // A sheet with no selected table fails this check, since the lines below read the
            // selected table.
            if (SelectedTarget == null || Model.CurrentSheetModel == null ||
                Model.CurrentSheetModel.SelectedTable == null)
                return false;

            // An active table cannot be downloaded, and an applied table is disabled too. With
            // common table points on a GmasECAM sheet, the first table's applied flag decides.
            if (Model.CurrentSheetModel.SelectedTable.IsECAMActive)
                return false;

            if (!SelectedTarget.Connected)
                return false;

            if (Model.CurrentSheetModel.TableType == TableTypes.GmasECAM && Model.CurrentSheetModel.CommonTablePoints)
                return !Model.CurrentSheetModel.Tables.First().IsApplied;
            else
                return !Model.CurrentSheetModel.SelectedTable.IsApplied;
        }

        private void Download()
        {
            // Download always goes through the command that matches the current sheet type.
            ActualDownloadCommand.Execute(false);
        }
        #endregion Download

        #region Clear ET

        public RelayCommand DriveClearETCommand { get; set; }

        /// <summary>
        /// After confirmation, writes 0 to every ET index from FirstIndex to LastIndex inclusive,
        /// so 1 to 10 sends ten writes. A negative or reversed range shows an info message instead,
        /// and the first failed write stops the loop with an error.
        /// </summary>
        private void DriveClearET()
        {
            SingleAxisTargetModel target = SelectedTarget as SingleAxisTargetModel;
            if (target == null)
                return;

            DriveECAMTableSettings settings = Model.CurrentSheetModel.SelectedTable.Settings as DriveECAMTableSettings;
            if (settings == null)
                return;

            if (settings.FirstIndex < 0 || settings.LastIndex < 0 || settings.FirstIndex > settings.LastIndex)
            {
                MessagePanel.ShowInfoMessagePanel(Properties.Resources.ClearingETValuesTitle, Properties.Resources.ClearingETValuesMessageText, MessageBoxButtons.OK);
                return;
            }

            if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.ClearingETValuesTitle, Properties.Resources.ClearingETValuesQuestionText, MessageBoxButtons.OKCancel) != System.Windows.Forms.DialogResult.OK)
                return;

            for (int i = settings.FirstIndex; i <= settings.LastIndex; ++i)
            {
                string result, customErrDesciption;
                if (!target.SendCommandCheckErr(string.Format("ET[{0}]=0", i), out result, out customErrDesciption))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Communication, true, "DriveClearEtValuesFailed", customErrDesciption);
                    return;
                }
            }
        }
        #endregion Clear ET

        #region DriveGenerateCommand

        public RelayCommand DriveGenerateCommand { get; set; }
        
        /// <summary>
        /// Generation needs a selected table with at least two rows in the model being shown (raw
        /// rows in raw view) and data changes that are not yet generated (IsDataDirty).
        /// </summary>
        private bool DriveGenerateCommandCanExecute()
        {
            if (Model == null || Model.CurrentSheetModel == null || 
                Model.CurrentSheetModel.SelectedTable == null || Model.CurrentSheetModel.SelectedTable.DataModel == null || 
                Model.CurrentSheetModel.SelectedTable.DataModel.TableRows == null)
                return false;
            
            int numberOfTableRows = 0;

            if (Model.CurrentSheetModel.SelectedTable is DriveECAMTableModel && IsDriveRawDataView)
            {
                DriveECAMTableModel drvTable = Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel;
                if (drvTable.RawDataModel == null || drvTable.RawDataModel.TableRows == null)
                    return false;

                numberOfTableRows = (Model.CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel.TableRows.Count;
            }
            else
            {
                numberOfTableRows = Model.CurrentSheetModel.SelectedTable.DataModel.TableRows.Count;
            }
            if (numberOfTableRows < 2)
                return false;
            
            return Model.CurrentSheetModel.SelectedTable.IsDataDirty;
        }

        /// <summary>
        /// Runs generation for the selected table of the current sheet.
        /// </summary>
        public bool DriveGenerateWithoutRefresh(bool ignoreUndo = true)
        {
            return DriveGenerateWithoutRefresh(_model.CurrentSheetModel.SelectedTable, ignoreUndo);
        }

        /// <summary>
        /// Turns a drive table's profile rows into raw data rows. It refuses an invalid fixed gap
        /// or any row whose pitch is too high, runs the fixed-pitch or custom-pitch profiler on the
        /// sheet's selected table, sets LastGapShortening, and replaces the raw rows with one row
        /// per profiler point. Unless ignoreUndo is set, the replacement is recorded as one undo
        /// step. It returns false on any refusal or failure, and true after clearing the selected
        /// table's dirty flag.
        /// </summary>
        public bool DriveGenerateWithoutRefresh(ECAMTableModel table, bool ignoreUndo = true)
        {
            DriveECAMTableDataModel dataModel = table.DataModel as DriveECAMTableDataModel;
            DriveECAMTableSettings settings = table.Settings as DriveECAMTableSettings;

            if (dataModel == null || dataModel.TableRows.Count() < 2 || settings == null)
                return false;

            if (dataModel.IsMasterGapFixed && !dataModel.IsMasterGapValid)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Communication, true, "DriveFailedToGenerateMasterGapNotDivide");
                return false;
            }

            foreach (var row in dataModel.TableRows)
            {
                if (row is DriveECAMTableRowModel && (row as DriveECAMTableRowModel).IsTooHighPitch)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Communication, true, "DriveFailedToGeneratePitchTooHigh", row.Index.ToString());
                    return false;
                }
            }

            List<double> masterPoints = null;
            List<double> slavePoints = null;
            List<double> masterVelocity = null;
            List<double> specificcation = null;
            List<double> curve = null;

            DriveECAMTableModel driveTable = table as DriveECAMTableModel;

            try
            {
                if (dataModel.IsMasterGapFixed)
                {
                    if (!ECAMProfilerWrapper.RunAlgorithmFixedPitch(Model.CurrentSheetModel.SelectedTable, Model.CurrentSheetModel.MasterSpeed, dataModel.MasterGap, false,
                        out masterPoints, out slavePoints, out masterVelocity, out specificcation, out curve, 1, 1, 0, 0))
                    {
                        return false;
                    }

                    // The last row's master position is cut to an int, and the shortening is what
                    // the final gap lacks to be a full gap. Example: last master 1050 with gap 100
                    // gives remainder 50 and shortening 50; 1000 gives 0.
                    int modulu = (int)driveTable.DataModel.TableRows.Last().MasterPos % dataModel.MasterGap;

                    settings.IgnoreEvents = true;
                    settings.LastGapShortening = modulu != 0 ? dataModel.MasterGap - modulu : 0;
                    settings.IgnoreEvents = false;
                }
                else
                {
                    if (!ECAMProfilerWrapper.RunAlgorithmCustomPitch(Model.CurrentSheetModel.SelectedTable, Model.CurrentSheetModel.MasterSpeed,
                        out masterPoints, out slavePoints, out masterVelocity, out specificcation, out curve))
                    {
                        return false;
                    }

                    settings.IgnoreEvents = true;
                    // Custom pitch has no gap to shorten, so the shortening is 0.
                    settings.LastGapShortening = 0;
                    settings.IgnoreEvents = false;
                }
            }
            catch
            {
                return false;
            }

            ObservableCollection<ECAMTableRowModel> rows = new ObservableCollection<ECAMTableRowModel>();

            for (int i = 0; i < masterPoints.Count(); i++)
            {
                // Index counts from 1, slave positions are rounded to whole numbers with halves
                // going to even, and only the first row is marked IsFirstLine. Ignore stays true
                // while the initializer sets the values and is cleared once the row is in the
                // collection.
                DriveRawDataECAMTableRowModel newRow = new DriveRawDataECAMTableRowModel(driveTable.RawDataModel.UndoModel)
                {
                    Ignore = true,
                    Index = i + 1,
                    MasterPos = masterPoints[i],
                    SlavePos = Math.Round(slavePoints[i]),
                    IsFirstLine = (i == 0)
                };

                rows.Add(newRow);
                rows.Last().Ignore = false;
            }

            // The raw model takes the profile's gap and gap mode together with its new rows.
            driveTable.RawDataModel.MasterGap = dataModel.MasterGap;
            driveTable.RawDataModel.IsMasterGapFixed = dataModel.IsMasterGapFixed;

            List<string> orgTableRows = null;
            List<string> newTableRows = null;

            // Row strings of the old and new rows are captured around the swap. The undo step
            // removes the old rows at 0 and adds the new rows at 0, so undoing it brings the
            // earlier raw table back.
            if (!ignoreUndo)
            {
                orgTableRows = new List<string>();
                for (int i = 0; i < driveTable.RawDataModel.TableRows.Count; i++)
                {
                    orgTableRows.Add(driveTable.RawDataModel.GetRowString(driveTable.RawDataModel.TableRows[i]));
                }
            }

            driveTable.RawDataModel.TableRows = rows;

            if (!ignoreUndo)
            {
                newTableRows = new List<string>();
                for (int i = 0; i < driveTable.RawDataModel.TableRows.Count; i++)
                {
                    newTableRows.Add(driveTable.RawDataModel.GetRowString(driveTable.RawDataModel.TableRows[i]));
                }

                ValuesChangedUndoableAction action = new ValuesChangedUndoableAction();
                action.Add(new AddRemoveRowsUndoableAction(false, 0, orgTableRows.ToArray()));
                action.Add(new AddRemoveRowsUndoableAction(true, 0, newTableRows.ToArray()));
                driveTable.RawDataModel.UndoModel.AddUndoCommand(action);
            }

            _model.CurrentSheetModel.SelectedTable.IsDataDirty = false;
            
            return true;
        }

        /// <summary>
        /// Returns false when any drive row other than the first has a PhasePitch below 1. It
        /// returns true when there is no drive table to check.
        /// </summary>
        public bool ValidateAllPitch()
        {
            if (this.Model == null || this.Model.CurrentSheetModel == null || this.Model.CurrentSheetModel.SelectedTable == null
                || this.Model.CurrentSheetModel.SelectedTable.DataModel == null || !(this.Model.CurrentSheetModel.SelectedTable.DataModel is DriveECAMTableDataModel))
            {
                return true;
            }

            DriveECAMTableDataModel dataModel = this.Model.CurrentSheetModel.SelectedTable.DataModel as DriveECAMTableDataModel;

            foreach (ECAMTableRowModel row in dataModel.TableRows)
            {
                DriveECAMTableRowModel drvRow = row as DriveECAMTableRowModel;
                if (drvRow != null && drvRow.PhasePitch < 1 && !drvRow.IsFirstLine)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the pitch, generates with undo recorded, switches to raw view if needed (which
        /// also applies the gap rules again) and refreshes the table.
        /// </summary>
        public void DriveGenerate()
        {
            if (!ValidateAllPitch())
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Communication, true, "DriveIllegalPitch");
                return;
            }

            if (!DriveGenerateWithoutRefresh(false))
                return;
            
            if (!IsDriveRawDataView)
            {
                IsDriveRawDataView = true;
            }

            RefreshSelectedTableData();
        }

        #endregion DriveGenerateCommand

        #endregion

        #region Activate / Deactivate

        /// <summary>
        /// Activation commands created in InitCommands; ActivateOrDeactivate picks one by sheet
        /// type.
        /// </summary>
        public DriveActivateCommand DriveActivateCommand;
        public DriveDeactivateCommand DriveDeactivateCommand;
        public GmasActivateCommand GmasActivateCommand;
        public GmasDeactivateCommand GmasDeactivateCommand;

        public RelayCommand ActivateOrDeactivateCommand { get; set; }

        /// <summary>
        /// An active table can always be deactivated, even with the target disconnected. Activation
        /// needs a connected target and an applied table; with common table points on a GmasECAM
        /// sheet, the first table's flag decides.
        /// </summary>
        private bool ActivateOrDeactivateCommandCanExecute()
        {
            if (this.SelectedTarget == null || Model.CurrentSheetModel == null || Model.CurrentSheetModel.SelectedTable == null)
                return false;

            if (Model.CurrentSheetModel.SelectedTable.IsECAMActive)
                return true;

            if (!SelectedTarget.Connected)
                return false;

            if (Model.CurrentSheetModel.TableType == TableTypes.GmasECAM && Model.CurrentSheetModel.CommonTablePoints)
                return Model.CurrentSheetModel.Tables.First().IsApplied;
            else
                return Model.CurrentSheetModel.SelectedTable.IsApplied;
        }

        /// <summary>
        /// Deactivates an active selected table and activates an inactive one, using the drive or
        /// GMAS command according to the sheet type.
        /// </summary>
        private void ActivateOrDeactivate()
        {
            if (Model.CurrentSheetModel.SelectedTable.IsECAMActive)
            {
                if (Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
                {
                    DriveDeactivateCommand.Execute(false);
                }
                else
                {
                    GmasDeactivateCommand.Execute(false);
                }
            }
            else
            {
                if (Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
                {
                    DriveActivateCommand.Execute(false);
                }
                else
                {
                    GmasActivateCommand.Execute(false);
                }
            }
        }
        #endregion

        #region Send Save Command

        public RelayCommand SendSaveCommandToDriveCommand { get; set; }

        /// <summary>
        /// Sends SV to a connected single-axis drive. A device error is shown as the device
        /// reported it, and success shows an info message.
        /// </summary>
        public void SendSaveCommandToDrive()
        {
            if (SelectedTarget == null || !(SelectedTarget is SingleAxisTargetModel))
                return;

            if (!SelectedTarget.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Communication, true, "DriveCannotSaveToFlash");
                return;
            }

            string result;
            DeviceErrorMessage deviceError;
            if (!(SelectedTarget as SingleAxisTargetModel).SendCommandCheckErr("SV", out result, out deviceError, 3000))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceError);
                return;
            }

            MessagePanel.ShowInfoMessagePanel(Properties.Resources.SaveToFlashMeesageTitle, Properties.Resources.SaveToFlashMeesageText, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Enabled only for a DriveECAM sheet with a connected target.
        /// </summary>
        public bool SendSaveCommandToDriveCanExecute()
        {
            if (Model == null || Model.CurrentSheetModel == null || Model.CurrentSheetModel.TableType != TableTypes.DriveECAM || SelectedTarget == null)
                return false;

            return SelectedTarget.Connected;
        }
        #endregion

        #region Commands Errors

        /// <summary>
        /// Each Description is the verb placed into the error title. The All kinds use a title
        /// without a table name.
        /// </summary>
        public enum GMASEcamErrorType
        {
            [Description("apply")]
            Apply, 
            [Description("apply all")]
            ApplyAll, 
            [Description("activate")]
            Activate,
            [Description("activate all")]
            ActivateAll,
            [Description("deactivate")]
            Deactivate,
            [Description("deactivate all")]
            DeactivateAll
        }

        /// <summary>
        /// Builds a device error from a numeric code through the personality of the given
        /// controller version and shows it with isGmasLibError false.
        /// </summary>
        public static void ShowGmasError(int errorCode, string gmasVersion, string functionName, string targetName, GMASEcamErrorType type, string tableName = null)
        {
            DeviceErrorMessage deviceError;

            DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(errorCode, gmasVersion, out deviceError);
            ShowGmasError(deviceError, functionName, targetName, type, isGmasLibError: false, tableName: tableName);
        }

        /// <summary>
        /// isGmasLibError is true when the exception carries a LibraryError other than NA.
        /// </summary>
        public static void ShowGmasError(MMCException exception, string gmasVersion, string functionName, string targetName, GMASEcamErrorType type, string tableName = null)
        {
            DeviceErrorMessage deviceError;

            DeviceErrorProcessor.Instance.CreateMaestroError(exception, gmasVersion, out deviceError);
            ShowGmasError(deviceError, functionName, targetName, type, isGmasLibError: exception.LibraryError != LibraryErrors.NA, tableName: tableName);
        }

        /// <summary>
        /// Rewrites the message's title and details from resource formats before showing it.
        /// Single-table kinds put the description and the table name in the title, and the
        /// function, target, error source, code and trimmed original details in the text. The All
        /// kinds leave out the table and the target. isGmasLibError chooses between the two
        /// resource texts for the error source.
        /// </summary>
        public static void ShowGmasError(DeviceErrorMessage errorMessage, string functionName, string targetName, GMASEcamErrorType type, bool isGmasLibError, string tableName = null)
        {
            switch (type)
            {
                case GMASEcamErrorType.Apply:
                case GMASEcamErrorType.Activate:
                case GMASEcamErrorType.Deactivate:
                    errorMessage.ErrorMessage = string.Format(Properties.Resources.FailedToTableErrorTitle, EnumHelperUtil.GetEnumDescription(type, GMASEcamErrorType.Apply), tableName);
                    errorMessage.Details = string.Format(Properties.Resources.FailedToTableErrorText, functionName, targetName, isGmasLibError ? Properties.Resources.Maestro : Properties.Resources.LibraryError, errorMessage.CodeID, errorMessage.Details.TrimStart());
                    break;
                case GMASEcamErrorType.ApplyAll:
                case GMASEcamErrorType.ActivateAll:
                case GMASEcamErrorType.DeactivateAll:
                    errorMessage.ErrorMessage = string.Format(Properties.Resources.FailedToErrorTitle, EnumHelperUtil.GetEnumDescription(type, GMASEcamErrorType.Apply));
                    errorMessage.Details = string.Format(Properties.Resources.FailedToErrorText, functionName, isGmasLibError ? Properties.Resources.Maestro : Properties.Resources.LibraryError, errorMessage.CodeID, errorMessage.Details.TrimStart());
                    break;
            }

            ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
        }
        #endregion

        #region Help

        /// <summary>
        /// Picks the help topic by target type and by whether the target has any sheets; the Editor
        /// topics are used once a sheet exists. Without a model or a target, the general ECAMTable
        /// topic is returned.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                if (Model == null || SelectedTarget == null)
                    return "ECAMTable";

                if (Model.DevicesTables == null || Model.DevicesTables.Count == 0 || !Model.DevicesTables.ContainsKey(SelectedTarget) ||
                    Model.DevicesTables[SelectedTarget].Count == 0)
                {
                    if (SelectedTarget is SingleAxisTargetModel)
                        return "ECAMTableEditorForDrive";
                    return "ECAMTableEditorForGMAS";
                }
                else
                {
                    if (SelectedTarget is SingleAxisTargetModel)
                        return "ECAMTableEditorForDriveEditor";
                    return "ECAMTableEditorForGMASEditor";
                }
            }
        }

        public string ActivationButtonToolTipKey
        {
            get
            {
                if (SelectedTarget is SingleAxisTargetModel)
                    return "ECAMTableEditorForDriveActivation";
                return "ECAMTableEditorForGMASActivation";
            }
        }

        /// <summary>
        /// The title reads Deactivate while the selected table is active and Activate otherwise.
        /// </summary>
        public string ActivationButtonToolTipTitle
        {
            get
            {
                if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null &&
                    Model.CurrentSheetModel.SelectedTable.IsECAMActive)
                    return Properties.Resources.DeactivateButtonToolTipTitle;
                return Properties.Resources.ActivateButtonToolTipTitle;
            }
        }

        public string ActivationButtonToolTipDetails
        {
            get
            {
                if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null &&
                    Model.CurrentSheetModel.SelectedTable.IsECAMActive)
                    return Properties.Resources.DectivateButtonToolTipDetails;
                return Properties.Resources.ActivateButtonToolTipDetails;
            }
        }

        public string ApplyButtonToolTipKey
        {
            get
            {
                if (SelectedTarget is SingleAxisTargetModel)
                    return "ECAMTableEditorForDriveUsing";
                return "ECAMTableEditorForGMASUsing";
            }
        }

        public string ApplyButtonToolTipTitle
        {
            get
            {
                // The generate-and-apply texts appear for a drive table with data changes outside
                // raw view, where applying also needs a generation first.
                if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null &&
                    Model.CurrentSheetModel.SelectedTable.IsDataDirty && Model.CurrentSheetModel.TableType == TableTypes.DriveECAM
                    && !Model.CurrentSheetModel.SelectedTable.IsRawDataView)
                    return Properties.Resources.GenerateAndApplyButtonToolTipTitle;
                return Properties.Resources.ApplyButtonToolTipTitle;
            }
        }

        public string ApplyButtonToolTipDetails
        {
            get
            {
                if (Model != null && Model.CurrentSheetModel != null && Model.CurrentSheetModel.SelectedTable != null &&
                    Model.CurrentSheetModel.SelectedTable.IsDataDirty && Model.CurrentSheetModel.TableType == TableTypes.DriveECAM
                    && !Model.CurrentSheetModel.SelectedTable.IsRawDataView)
                    return Properties.Resources.GenerateAndApplyButtonToolTipDetails;
                return Properties.Resources.ApplyButtonToolTipDetails;
            }
        }

        /// <summary>
        /// Raises change notifications for all six tooltip properties, so bound tooltips read them
        /// again after activation, target or table count changes.
        /// </summary>
        public void UpdateButtonsToolTipText()
        {
            NotifyPropertyChanged("ActivationButtonToolTipKey");
            NotifyPropertyChanged("ActivationButtonToolTipTitle");
            NotifyPropertyChanged("ActivationButtonToolTipDetails");

            NotifyPropertyChanged("ApplyButtonToolTipKey");
            NotifyPropertyChanged("ApplyButtonToolTipTitle");
            NotifyPropertyChanged("ApplyButtonToolTipDetails");
        }
        #endregion
        #endregion
        #endregion
    }
}
