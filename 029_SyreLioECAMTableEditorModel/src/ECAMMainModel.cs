/*
 * Keeps the ECAM editor's sheets for each target device and tracks which sheet is current. It also
 * records, by device name, the index of the current sheet, and turns global ECAM events into
 * validation and sync calls on the current sheet's selected table. Activate subscribes the event
 * handler and Deactivate removes it, so events reach this model only between those two calls.
 * CreateNewSheet asks HelperFiles for a new file name, appends a sheet of the table type that fits
 * the target, and makes that sheet current.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Base;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.Properties;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Undo;

namespace SyreLio.ECAMTableEditor.Model
{
    /// <summary>
    /// Owns the per-device sheet collections and the current sheet, and raises PropertyChanged for
    /// CurrentSheetModel so bound views follow sheet switches.
    /// </summary>
    public class ECAMMainModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only read by LoadSavePath when SettingsModel is null, which is the case after the
        /// path-based constructor.
        /// </summary>
        private string _loadSavePath;
        /// <summary>
        /// Backing field for CurrentSheetModel; the setter compares it by reference to skip
        /// repeated assignments.
        /// </summary>
        private ECAMMultiTablesModel _currentSheetModel;

        /// <summary>
        /// Keyed by the TargetModel instance itself. CreateNewSheet adds the collection for a
        /// device the first time a sheet is made for it.
        /// </summary>
        public Dictionary<TargetModel, ObservableCollection<ECAMMultiTablesModel>> DevicesTables =
            new Dictionary<TargetModel, ObservableCollection<ECAMMultiTablesModel>>();

        /// <summary>
        /// Keyed by the target's Name string rather than the TargetModel. Each value is the
        /// position of that device's current sheet within its DevicesTables collection, so two
        /// targets with the same name share one entry.
        /// </summary>
        public Dictionary<string, int> SelectedSheets = new Dictionary<string, int>();

        /// <summary>
        /// With this constructor LoadSavePath follows the settings model, so later changes to the
        /// settings path are picked up.
        /// </summary>
        public ECAMMainModel(TargetModel selectedTarget, ToolSettingsModel settingsModel)
        {
            SelectedTarget = selectedTarget;
            SettingsModel = settingsModel;
        }

        /// <summary>
        /// Leaves SettingsModel null, so LoadSavePath always returns the given path.
        /// </summary>
        public ECAMMainModel(TargetModel selectedTarget, string path)
        {
            SelectedTarget = selectedTarget;
            _loadSavePath = path;
        }

        /// <summary>
        /// Per-kind counters handed to HelperFileModel in CreateNewSheet and written back
        /// afterwards, so Maestro and drive file names are numbered separately.
        /// </summary>
        public int CounterForMaestroInFolder { get; set; }
        public int CounterForDriveInFolder { get; set; }
        public ToolSettingsModel SettingsModel { get; set; }

        public string LoadSavePath
        {
            get
            {
                // The settings model takes priority over the constructor path whenever one is set.
                return SettingsModel!=null ? SettingsModel.LoadSavePath : _loadSavePath;
            }
        }

        /// <summary>
        /// Target for the new created sheet.
        /// Target for the first sheet until a new sheet is created.
        /// </summary>
        public TargetModel SelectedTarget { get; set; }

        /// <summary>
        /// CurrentSheetModel will be selected when clicking on the tab item or when creating a new sheet
        /// </summary>
        public ECAMMultiTablesModel CurrentSheetModel
        {
            get { return _currentSheetModel; }
            set
            {
                // Reassigning the same sheet does nothing: no index update, no PropertyChanged and
                // no GUI event.
                if (_currentSheetModel == value)
                    return;
                _currentSheetModel = value;
                // Save the selected sheet of the device only when changing the sheet in tab control
                if (!SelectedSheets.ContainsKey(SelectedTarget.Name))
                    SelectedSheets.Add(SelectedTarget.Name, 0);
                // The index is stored only when the device already has a collection. A sheet not
                // in it, including null, stores 0. For example, CreateNewSheet first sets null (0
                // is stored), then sets the new model appended as the third sheet, which stores 2.
                if (DevicesTables.ContainsKey(SelectedTarget))
                {
                    if (DevicesTables[SelectedTarget].Contains(_currentSheetModel))
                        SelectedSheets[SelectedTarget.Name] = DevicesTables[SelectedTarget].IndexOf(_currentSheetModel);
                    else
                        SelectedSheets[SelectedTarget.Name] = 0;
                }

                // The binding notification comes first, then the GUI event, so listeners to the
                // event see the new sheet already set.
                NotifyProperty("CurrentSheetModel");
                ECAMGuiEventData.Publish(ECAMGuiEventTypes.CurrentSheetModelChanged);
            }
        }

        public void Activate()
        {
            // Each call subscribes the handler; Deactivate is the matching call that removes it.
            ECAMGlobalEventData.Subscribe(ECAMGlobalEventHandler);
        }

        /// <summary>
        /// Every event is ignored when there is no current sheet, when the sheet blocks events, or
        /// when no table is selected. This lets the cases below read SelectedTable without their
        /// own null checks.
        /// </summary>
        private void ECAMGlobalEventHandler(ECAMGlobalEventData sender)
        {
            if (CurrentSheetModel == null || CurrentSheetModel.IsBlockEvents || CurrentSheetModel.SelectedTable == null)
                return;

            switch (sender.EventType)
            {
                // The sender decides the scope: a single row checks the gaps around that row,
                // while a whole data model checks every row.
                case ECAMGlobalEventTypes.ValidateMasterGapConsistent:
                    if (sender.Sender is ECAMTableRowModel)
                    {
                        // Checks run on the edited row and the row after it, plus the third row
                        // when the index is 1. For index 1 the rows checked are 1, 2 and 3.
                        int index = (sender.Sender as ECAMTableRowModel).Index;
                        // In the raw data view of a drive table only the raw model is checked, and
                        // the Gmas cycle-time step below is skipped.
                        if (CurrentSheetModel.SelectedTable is DriveECAMTableModel && CurrentSheetModel.SelectedTable.IsRawDataView)
                        {
                            (CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel.CheckMasterGapConsistent(index);
                            (CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel.CheckMasterGapConsistent(index + 1);
                        }
                        else if (CurrentSheetModel.CommonTablePoints || CurrentSheetModel.CommonMasterPoints)
                        {
                            // With shared points every table's model checks the two rows. The
                            // index + 2 check and the Gmas cycle-time check always go to the
                            // selected table, once per loop pass.
                            foreach (var table in CurrentSheetModel.Tables)
                            {
                                table.DataModel.CheckMasterGapConsistent(index);
                                table.DataModel.CheckMasterGapConsistent(index + 1);
                                if (index == 1)
                                    CurrentSheetModel.SelectedTable.DataModel.CheckMasterGapConsistent(index + 2);
                                if (CurrentSheetModel.SelectedTable.DataModel is GmasECAMTableDataModel)
                                    (CurrentSheetModel.SelectedTable.DataModel as GmasECAMTableDataModel).ValidateCycleTime(index, CurrentSheetModel.MasterSpeed, CurrentSheetModel.MasterAxis, SelectedTarget);
                            }
                        }
                        else
                        {
                            CurrentSheetModel.SelectedTable.DataModel.CheckMasterGapConsistent(index);
                            CurrentSheetModel.SelectedTable.DataModel.CheckMasterGapConsistent(index + 1);
                            if (index == 1)
                                CurrentSheetModel.SelectedTable.DataModel.CheckMasterGapConsistent(index + 2);
                            if (CurrentSheetModel.SelectedTable.DataModel is GmasECAMTableDataModel)
                                (CurrentSheetModel.SelectedTable.DataModel as GmasECAMTableDataModel).ValidateCycleTime(index, CurrentSheetModel.MasterSpeed, CurrentSheetModel.MasterAxis, SelectedTarget);
                        }

                        // After any of the three branches, a Gmas table also validates its master
                        // gap against the selected table's settings, and a drive table validates
                        // the pitch at the row index.
                        if (CurrentSheetModel.SelectedTable.DataModel is GmasECAMTableDataModel)
                            (CurrentSheetModel.SelectedTable.DataModel as GmasECAMTableDataModel).ValidateMasterGap(CurrentSheetModel.SelectedTable.Settings);
                        if (CurrentSheetModel.SelectedTable.DataModel is DriveECAMTableDataModel)
                            (CurrentSheetModel.SelectedTable.DataModel as DriveECAMTableDataModel).ValidatePitch(index);
                    }
                    else if (sender.Sender is IECAMDataModel)
                    {
                        // Uses the raw model in a drive table's raw data view and the normal data
                        // model otherwise. Each row is then checked by its own Index.
                        IECAMDataModel model;
                        if (CurrentSheetModel.SelectedTable is DriveECAMTableModel &&
                            CurrentSheetModel.SelectedTable.IsRawDataView)
                            model = (CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel;
                        else
                            model = CurrentSheetModel.SelectedTable.DataModel;

                        foreach (var row in model.TableRows)
                            model.CheckMasterGapConsistent(row.Index);
                        // This overload takes no row index and checks cycle time for the table as
                        // a whole.
                        if (CurrentSheetModel.SelectedTable.DataModel is GmasECAMTableDataModel)
                            (CurrentSheetModel.SelectedTable.DataModel as GmasECAMTableDataModel).ValidateCycleTime(CurrentSheetModel.MasterSpeed, CurrentSheetModel.MasterAxis, SelectedTarget);
                    }
                    break;
                // Applies only to Gmas data models; other table types ignore this event.
                case ECAMGlobalEventTypes.ValidateCycleTime:
                    if (CurrentSheetModel.SelectedTable.DataModel is GmasECAMTableDataModel)
                        (CurrentSheetModel.SelectedTable.DataModel as GmasECAMTableDataModel).ValidateCycleTime(CurrentSheetModel.MasterSpeed, CurrentSheetModel.MasterAxis, SelectedTarget);
                    break;
                case ECAMGlobalEventTypes.PitchChanged:
                    // A pitch edit clears IsMasterGapFixed on the data model, not the raw model.
                    // The pitch is then validated only when the sender is a row.
                    if (CurrentSheetModel != null && CurrentSheetModel.SelectedTable != null && CurrentSheetModel.SelectedTable.DataModel is DriveECAMTableDataModel)
                    {
                        (CurrentSheetModel.SelectedTable.DataModel as DriveECAMTableDataModel).IsMasterGapFixed = false;
                        if (sender.Sender is ECAMTableRowModel)
                            (CurrentSheetModel.SelectedTable.DataModel as DriveECAMTableDataModel).
                                ValidatePitch((sender.Sender as ECAMTableRowModel).Index);
                    }
                    break;
                case ECAMGlobalEventTypes.RawMasterPosChanged:
                    // Nothing is recalculated unless the raw model is currently marked as having a
                    // fixed master gap.
                    if (CurrentSheetModel != null && CurrentSheetModel.SelectedTable != null && CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                    {
                        var rawDataModel = (CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel;
                        if (rawDataModel == null)//should not be null
                            return;
                        if (!rawDataModel.IsMasterGapFixed)
                            return;
                        var settingsModel = CurrentSheetModel.SelectedTable.Settings as DriveECAMTableSettings;
                        if (settingsModel == null)//should not be null
                            return;
                        //A work around until the drive will support flexible rows
                        if (sender.Sender is DriveRawDataECAMTableRowModel)
                        {
                            var lastRow = sender.Sender as DriveRawDataECAMTableRowModel;
                            // The last row is the one whose Index equals the row count.
                            if (lastRow != null && lastRow.Index == rawDataModel.TableRows.Count())
                            {
                                settingsModel.IgnoreEvents = true;
                                // The cast drops any fraction before the modulo. For example,
                                // MasterPos 1050 with MasterGap 100 gives remainder 50 and
                                // LastGapShortening 50, while MasterPos 1000 gives 0.
                                var remainder = (int)lastRow.MasterPos % rawDataModel.MasterGap;
                                settingsModel.LastGapShortening = remainder == 0 ? 0 : rawDataModel.MasterGap - remainder;
                                settingsModel.IgnoreEvents = false;
                            }
                        }
                        int masterGap;
                        // A null result leaves both IsMasterGapFixed and MasterGap unchanged.
                        // Otherwise both are replaced by the computed values.
                        var isMasterGapFixed = rawDataModel.CheckMasterGapFixed(out masterGap, settingsModel.LastGapShortening);
                        if (isMasterGapFixed != null)
                        {
                            rawDataModel.IsMasterGapFixed = (bool)isMasterGapFixed;
                            rawDataModel.MasterGap = masterGap;
                        }
                    }
                    break;
                // Hands the selected table's settings to the raw model's FixMasterPosByGap; only
                // drive tables qualify.
                case ECAMGlobalEventTypes.RawFixMasterPosByGap:
                    if (CurrentSheetModel != null && CurrentSheetModel.SelectedTable != null && CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                    {
                        var rawDataModel = (CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel;
                        rawDataModel.FixMasterPosByGap(CurrentSheetModel.SelectedTable.Settings);
                    }
                    break;
                // When table points are shared, table 0 is the source: its style is applied to its
                // own data and then copied into every other table's settings.
                case ECAMGlobalEventTypes.FixedCurveStyleChanged:
                    if (CurrentSheetModel.CommonTablePoints)
                    {
                        if (CurrentSheetModel.Tables.Count == 0)
                            break;
                        var settingsModel1 = CurrentSheetModel.Tables[0].Settings as GMASECAMTableSettings;
                        if (settingsModel1 == null)
                            break;
                        var dataModel1 = CurrentSheetModel.Tables[0].DataModel as GmasECAMTableDataModel;
                        if (dataModel1 != null)
                            dataModel1.ChangeAllCurveStyles(settingsModel1);
                        // Starts at 1 because table 0 is the source. IgnoreEvents is raised only
                        // for the two property copies, and cleared before that table's data model
                        // is updated.
                        for (int i = 1; i < CurrentSheetModel.Tables.Count; i++)
                        {
                            var settingsModel = CurrentSheetModel.Tables[i].Settings as GMASECAMTableSettings;
                            if (settingsModel != null)
                            {
                                settingsModel.IgnoreEvents = true;
                                settingsModel.CurveStyle = settingsModel1.CurveStyle;
                                settingsModel.IsCurveStyleFixed = settingsModel1.IsCurveStyleFixed;
                                settingsModel.IgnoreEvents = false;
                                var dataModel = CurrentSheetModel.Tables[i].DataModel as GmasECAMTableDataModel;
                                // A table sharing table 0's data model was already changed above.
                                if (dataModel != null && dataModel != dataModel1)
                                    dataModel.ChangeAllCurveStyles(settingsModel);
                            }
                        }
                    }
                    else
                    {
                        // Without shared table points only the selected table's curves change.
                        GmasECAMTableDataModel dataModel = CurrentSheetModel.SelectedTable.DataModel as GmasECAMTableDataModel;
                        if (dataModel != null)
                            dataModel.ChangeAllCurveStyles(CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings);
                    }
                    break;
                case ECAMGlobalEventTypes.CurveStyleChanged:
                    // Any manual curve style change on a Gmas table clears its fixed-style flag.
                    GMASECAMTableSettings settings = CurrentSheetModel.SelectedTable.Settings as GMASECAMTableSettings;
                    if (settings != null && settings.IsCurveStyleFixed)
                        settings.IsCurveStyleFixed = false;
                    break;
                case ECAMGlobalEventTypes.DataModelChanged:
                    // Marks both the selected table's data and the whole sheet as dirty.
                    CurrentSheetModel.SelectedTable.IsDataDirty = true;
                    CurrentSheetModel.IsDirty = true;
                    break;
                case ECAMGlobalEventTypes.UpdateECAMMultiTableIsDirty:
                    CurrentSheetModel.IsDirty = true;
                    break;
                case ECAMGlobalEventTypes.UpadateRawModelTablesIndexes:
                    // Only drive tables trigger the sheet's raw data index repair.
                    if (CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                        CurrentSheetModel.DriveRawDataIndexesFix();
                    break;
                case ECAMGlobalEventTypes.IsEcamActiveChanged:
                    // The activity summary is refreshed first. Adding or deleting tables is then
                    // locked exactly while the selected table is active.
                    CurrentSheetModel.RefreshIsOneOfTheTablesActive();
                    CurrentSheetModel.LockAddOrDeleteTables = CurrentSheetModel.SelectedTable.IsECAMActive;
                    break;
                case ECAMGlobalEventTypes.DriveSettingsChanged:
                    // Matches by reference, so only the table that owns the settings object that
                    // raised the event is marked not applied.
                    foreach (var table in CurrentSheetModel.Tables)
                    {
                        if (table.Settings == sender.Sender)
                            table.IsApplied = false;
                    }
                    break;
                case ECAMGlobalEventTypes.GmasMasterGapIsFixedOrValueChanged:
                    // Runs only when points are shared. It copies table 0's master gap value and
                    // fixed flag into the other Gmas tables, inside the IgnoreEvents window.
                    if (CurrentSheetModel.CommonTablePoints || CurrentSheetModel.CommonMasterPoints)
                    {
                        if (CurrentSheetModel.Tables.Count == 0)
                            break;
                        var settingsModel1 = CurrentSheetModel.Tables[0].Settings as GMASECAMTableSettings;
                        if (settingsModel1 == null)
                            break;
                        for (int i = 1; i < CurrentSheetModel.Tables.Count; i++)
                        {
                            var settingsModel = CurrentSheetModel.Tables[i].Settings as GMASECAMTableSettings;
                            if (settingsModel != null)
                            {
                                settingsModel.IgnoreEvents = true;
                                settingsModel.MasterGapValue = settingsModel1.MasterGapValue;
                                settingsModel.IsMasterGapFixed = settingsModel1.IsMasterGapFixed;
                                settingsModel.IgnoreEvents = false;
                            }
                        }
                    }
                    break;
                case ECAMGlobalEventTypes.LastGapShorteningChanged:
                    // Re-runs FixMasterPosByGap on the drive table's raw model with the updated
                    // settings.
                    if (CurrentSheetModel.SelectedTable is DriveECAMTableModel)
                    {
                        (CurrentSheetModel.SelectedTable as DriveECAMTableModel).RawDataModel.FixMasterPosByGap(CurrentSheetModel.SelectedTable.Settings);
                    }
                    break;
                case ECAMGlobalEventTypes.AddRemoveOrRowsUndoableActionAdded:
                    // With shared master points in a Gmas sheet, the same undo action is added to
                    // every table except the first one. This way each table's undo history also
                    // holds the row add/remove.
                    if (CurrentSheetModel.TableType == TableTypes.GmasECAM && CurrentSheetModel.CommonMasterPoints && sender.Sender is IUndoableAction)
                    {
                        IUndoableAction model = sender.Sender as IUndoableAction;
                        foreach (var table in CurrentSheetModel.Tables)
                        {
                            if (table.IsFirstTable)
                                continue;
                            table.DataModel.UndoModel.AddUndoCommand(model);
                        }
                    }
                    break;
            }
        }

        public void Deactivate()
        {
            // After this call global events no longer update this model until Activate is called
            // again.
            ECAMGlobalEventData.Unsubscribe(ECAMGlobalEventHandler);
        }

        public void CreateNewSheet()
        {
            // The file extension and the folder counter both depend on whether the target is a
            // Maestro.
            string lastSaveExtensionInFolder = SelectedTarget.IsMaestro() ? ".gcx" : ".dcx";
            int counterForFolder = SelectedTarget.IsMaestro() ? CounterForMaestroInFolder : CounterForDriveInFolder;
            // NewFile sets FileName on fileModel and may change CounterForFolder, which is written
            // back to the matching counter.
            var fileModel = new HelperFileModel(LoadSavePath, null, counterForFolder);
            HelperFiles.NewFile(Resource1.DefaultFileTitle, lastSaveExtensionInFolder, fileModel);
            if (SelectedTarget.IsMaestro())
                CounterForMaestroInFolder = fileModel.CounterForFolder;
            else
                CounterForDriveInFolder = fileModel.CounterForFolder;

            TableTypes type = SelectedTarget.IsMaestro() ? TableTypes.GmasECAM : TableTypes.DriveECAM;
            // Clearing first stores index 0 and publishes a change. The assignment of the new
            // model then always counts as a change, and records its position.
            CurrentSheetModel = null;
            var model = new ECAMMultiTablesModel(type) {Name = fileModel.FileName};
            if (!DevicesTables.ContainsKey(SelectedTarget))
                DevicesTables.Add(SelectedTarget, new ObservableCollection<ECAMMultiTablesModel>());
            // Appended at the end, so its stored index becomes Count - 1.
            DevicesTables[SelectedTarget].Add(model);
            CurrentSheetModel = model;
            // Cleared after the sheet is made current, so a new sheet starts not dirty whatever
            // its creation set.
            CurrentSheetModel.IsDirty = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        private void NotifyProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
