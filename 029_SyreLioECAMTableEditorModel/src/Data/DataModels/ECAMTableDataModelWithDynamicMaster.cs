/*
 * Keeps an editable cam table whose rows mirror an observable collection of master points. Adding,
 * inserting, removing or clearing points raises CollectionChanged, and the handler creates,
 * inserts or removes the matching GMAS or drive row, so AddRow and DeleteRows change MasterPoints
 * rather than TableRows. After rows or points are created or replaced, SyncMasterInTableRows binds
 * each row to the point at the same position. Row edits push commands onto the UndoModel and
 * publish events through ECAMGlobalEventData, with rows written to and parsed from tab-separated
 * lines for the undo data. The concrete subtype, GMAS or drive, chooses the row class, the
 * direction of the gap check and the extra gap validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using SyreLio.View.Model.TableEditor;
using SyreLio.Core.Base.Undo;
using Common.Logging;
using SyreLio.ECAMTableEditor.Model.Data.UndoableActions;
using System.Collections.ObjectModel;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Settings.Model;
using SyreLio.ECAMTableEditor.Model.Data.TableActions;

namespace SyreLio.ECAMTableEditor.Model.Data.DataModels
{
    /// <summary>
    /// Base for the GMAS and drive cam table models; checks on the concrete subtype inside it
    /// choose row classes and validation.
    /// </summary>
    public abstract class ECAMTableDataModelWithDynamicMaster :  IECAMDataModel, INotifyPropertyChanged
    {
        
        #region Properties
        
        /// <summary>
        /// Current point collection; the table listens to its Points so that rows follow every
        /// point change.
        /// </summary>
        private MasterPointsModel _masterPoints;
        public MasterPointsModel MasterPoints
        {
            get { return _masterPoints; }
            // The handler is detached from the old collection before being attached to the new
            // one, so a replaced collection no longer drives TableRows; the new value is
            // dereferenced at once, so it has to be non-null.
            set { 
                if(_masterPoints!=null)
                {
                   _masterPoints.Points.CollectionChanged-=MasterPoints_CollectionChanged;
                }
                _masterPoints = value;
                _masterPoints.Points.CollectionChanged+=MasterPoints_CollectionChanged;
                NotifyProperty("MasterPoints"); }
        }

        private void MasterPoints_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            // isLast is worked out before TableRows changes: an Add at index 3 into 3 rows, or a
            // Remove at index 2 of 3 rows, gives true.
            bool isLast = false;
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                isLast = e.NewStartingIndex == this.TableRows.Count;
                // Only the first new item is turned into a row, inserted at the point's own
                // position.
                AddTableRow(e.NewStartingIndex, e.NewItems[0] as MasterPointModel);
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                isLast = e.OldStartingIndex == this.TableRows.Count-1;
                // The row at the removed point's position is dropped; Replace and Move actions
                // change no rows.
                TableRows.RemoveAt(e.OldStartingIndex);
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                TableRows.Clear();
            }

            // Drive tables recheck the master gap only when an add or remove touched the end of
            // the table.
            if(this is DriveECAMTableDataModel)
            {
                if (isLast)
                {
                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                    {
                        (this as DriveECAMTableDataModel).ValidateMasterGap();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a row of the table's kind. Index -1 appends; any other index inserts and then
        /// renumbers every row, because Index is set to Count+1, which only matches an append. A
        /// null masterPos gives a placeholder point of 0 that a later sync can replace.
        /// </summary>
        private void AddTableRow(int index = -1, MasterPointModel masterPos = null)
        {
            var row = IsDriveTable ? new DriveECAMTableRowModel(UndoModel) : new GMASECAMTableRowModel(UndoModel);
            row.Ignore = true;
            row.Index = TableRows.Count + 1;
            if (masterPos == null)
                row.MasterPos = new MasterPointModel(0);
            else
                row.MasterPos = masterPos;
            if (index == -1)
                TableRows.Add(row);
            else
            {
                TableRows.Insert(index, row);
                FixRowsIndexCount();
            }
            row.Ignore = false;
        }

        public bool IsDriveTable
        {
            get
            {
                return this is DriveECAMTableDataModel;
            }
        }
        /// <summary>
        /// Binds row i to MasterPoints.Points[i] by position, with Ignore held around each
        /// assignment; Points must hold at least as many items as TableRows.
        /// </summary>
        private void SyncMasterInTableRows()
        {
            int i = 0;
            foreach (var row in TableRows)
            {
                ((GMASECAMTableRowModel)row).Ignore = true;
                ((GMASECAMTableRowModel)row).MasterPos = MasterPoints.Points[i++];
                ((GMASECAMTableRowModel)row).Ignore = false;
            }
        }

        /// <summary>
        /// The setter moves the handler to the cloned collection, and every row is then rebound to
        /// the points of that clone.
        /// </summary>
        public void CloneMasterPoints()
        {
            MasterPoints = MasterPoints.CloneReferences();
            SyncMasterInTableRows();
        }

        /// <summary>
        /// Resizes TableRows to the new point count before the collection is swapped, because these
        /// removals act on TableRows directly and the new collection is not observed until it is
        /// assigned. For example, 3 rows and 5 new points add 2 placeholder rows, which the final
        /// sync binds to the last two points.
        /// </summary>
        public void SetMasterPoints(MasterPointsModel masterPoints, bool IgnoreUndo = false)
        {
            // The undo entry holds a clone of the new points and the current collection as the
            // previous state; IgnoreUndo skips it.
            if(!IgnoreUndo)
              UndoModel.AddUndoCommand(new SetMasterPointsModelUndoableAction(masterPoints.CloneReferences(), MasterPoints));
            while (TableRows.Count < masterPoints.Points.Count)
            {
                AddTableRow();
            }

            while (TableRows.Count > masterPoints.Points.Count)
            {
                TableRows.RemoveAt(TableRows.Count - 1);
            }
            MasterPoints = masterPoints;
            // Only row 0 is flagged as the first line; the flags on other rows are left as they
            // are.
            if (TableRows.Count > 0)
                TableRows[0].IsFirstLine = true;

            SyncMasterInTableRows();
        }

        /// <summary>
        /// Sets the master-position lock on every current row; subclasses may override this.
        /// </summary>
        public virtual void LockMasterPoints(bool value) 
        {
            foreach (var row in TableRows)
            {
                row.IsMasterPositionLock = value;
            }
        }

        /// <summary>
        /// Builds a separate copy. A GMAS model gives a GMAS copy and any other subtype gives a
        /// drive copy. Points are cloned, and rows are rebuilt field by field against the copy's
        /// own UndoModel, so edits to the copy record into its own history.
        /// </summary>
        public virtual ECAMTableDataModelWithDynamicMaster Clone()
        {
            ECAMTableDataModelWithDynamicMaster result =null;
            if(this is GmasECAMTableDataModel)
            {
                result = new GmasECAMTableDataModel();
            }
            else
            {
                result = new DriveECAMTableDataModel();
            }

            // Assigning MasterPoints raises no CollectionChanged, so no rows are created here; the
            // Clear makes the copy start with none.
            result.MasterPoints = this.MasterPoints.CloneReferences(); ;
            result.TableRows.Clear();
            foreach (var row in TableRows)
            {
                ECAMTableRowModel clone;
                if (row is DriveECAMTableRowModel)
                {
                    clone = new DriveECAMTableRowModel(result.UndoModel);
                }
                else
                {
                    clone = new GMASECAMTableRowModel(result.UndoModel);
                }

                // Master positions are not copied here; the final SyncMasterInTableRows binds each
                // cloned row to the cloned point at the same position.
                clone.SlavePos = row.SlavePos;
                clone.Index = row.Index;
                clone.IsFirstLine = row.IsFirstLine;

                // Curve and connection settings are copied only for GMAS rows.
                if(clone is GMASECAMTableRowModel)
                {
                      var cloneGmasRow = clone as GMASECAMTableRowModel;
                      var rowGmasRow = row as GMASECAMTableRowModel;

                      cloneGmasRow.CurveStyle=rowGmasRow.CurveStyle;
                      cloneGmasRow.IsConnectingVel = rowGmasRow.IsConnectingVel;
                      cloneGmasRow.ConnectingVel = rowGmasRow.ConnectingVel;
                      cloneGmasRow.IsConnectingAcc = rowGmasRow.IsConnectingAcc;
                      cloneGmasRow.ConnectingAcc = rowGmasRow.ConnectingAcc;

                }

                if(clone is DriveECAMTableRowModel)
                {
                    // PhasePitch is set with Ignore raised, the same way as the other internal
                    // updates.
                    clone.Ignore = true;
                    (clone as DriveECAMTableRowModel).PhasePitch = (row as DriveECAMTableRowModel).PhasePitch;
                    clone.Ignore = false;

                }
                result.TableRows.Add(clone);

 
            }
            result.SyncMasterInTableRows();

            return result;
        }


        private ECAMTableRowModel _selectedRow;


        /// <summary>
        /// Rows shown in the table; their order and count follow MasterPoints.Points.
        /// </summary>
        private ObservableCollection<ECAMTableRowModel> _tableRows=new ObservableCollection<ECAMTableRowModel>();

        private SyreLio.Core.Base.Undo.UndoModel _undoModel;
        public SyreLio.Core.Base.Undo.UndoModel UndoModel
        {
            get
            {
                return _undoModel;
            }
            set
            {
                _undoModel = value;
                NotifyProperty("UndoModel");
            }
        }

        /// <summary>
        /// Replacing this collection raises no notification.
        /// </summary>
        public ObservableCollection<ECAMTableRowModel> TableRows
        {
            get
            {
                return _tableRows;
            }
            set
            {
                _tableRows = value;
            }
        }

        int _selectedIndex;
        public ECAMTableRowModel SelectedRow
        {
            get
            {
                return _selectedRow;
            }
            set
            {
                _selectedRow = value;
                NotifyProperty("selectedRow");
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                NotifyProperty("SelectedIndex");
            }
        }

        object[] _selectedItems;
        public object[] SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            set
            {
                _selectedItems = value;
                NotifyProperty("SelectedItems");
            }
        }

        #endregion //Properties

        /// <summary>
        /// Starts with an empty point collection, no rows and a fresh undo history; MasterPoints is
        /// set first so the handler is attached before any point is added.
        /// </summary>
        public ECAMTableDataModelWithDynamicMaster()
        {
            this.MasterPoints = new MasterPointsModel();
            this.UndoModel = new UndoModel();
        }

        /// <summary>
        /// UndoModel is created first because the initial undo entry and every row built by
        /// AddTableRow use it; the entry records a change from an empty collection to a clone of
        /// masterPoints. Setting MasterPoints raises no collection events, so one row per point is
        /// appended explicitly and then bound by SyncMasterInTableRows.
        /// </summary>
        public ECAMTableDataModelWithDynamicMaster(MasterPointsModel masterPoints)
        {
            this.UndoModel = new UndoModel();
            this.UndoModel.AddUndoCommand(new SetMasterPointsModelUndoableAction(masterPoints.CloneReferences(), new MasterPointsModel()));
            this.MasterPoints = masterPoints;

            for (int i = 0; i < MasterPoints.Points.Count; i++)
            {
                AddTableRow();
            }
            if (TableRows.Count > 0)
                TableRows[0].IsFirstLine = true;
            SyncMasterInTableRows();
            
        }

        #region Functionality

        /// <summary>
        /// fix the index count
        /// </summary>
        public void FixRowsIndexCount()
        {
            // Renumbers rows 1-based in list order; for example, after an insert at position 1
            // into rows numbered 1, 2, 3, the rows read 1, 2, 3, 4.
            int c=0;
            foreach (var item in this._tableRows)
            {
                item.Index = ++c;
            }
        }

        /// <summary>
        /// Works out the new row's master and slave values, then adds or inserts a master point and
        /// lets the collection handler create the row. afterIdx -1 appends; afterIdx n inserts at
        /// n+1. The new row copies the slave value of the row it follows, and drive rows copy that
        /// row's PhasePitch.
        /// </summary>
        public virtual void AddRow(GeneralSettingsModel settings, int afterIdx = -1, bool ignoreUndo = false)
        {
            double newMaster = 0;
            double newSlave = 0;
            // Pitch used when there is no drive row to copy from, including when inserting after
            // row 0.
            uint pitch=1000;
            ValuesChangedUndoableAction multiUndo=null;
            //decide new master and slave position according to table rows count and gap
            if (afterIdx >= 0)
            {
                newSlave = TableRows[afterIdx].SlavePos;
                if (afterIdx!=0 && TableRows[afterIdx] is DriveECAMTableRowModel)
                    pitch = (TableRows[afterIdx] as DriveECAMTableRowModel).PhasePitch;
                if (afterIdx < TableRows.Count - 1)
                {
                    // Inserting between two rows works from the gap to the next row.
                    var gap = (TableRows[afterIdx + 1].MasterPos - TableRows[afterIdx].MasterPos);
                    if (settings is SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings && (settings as SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings).IsMasterGapFixed)
                    {
                        // With a fixed gap in GMAS settings, the new row takes the next row's
                        // master and every later row moves by one gap; for example, masters 0, 10,
                        // 20 with afterIdx 0 give 0, 10, 20, 30. Each shift goes into multiUndo so
                        // it undoes together with the insert.
                        multiUndo = new ValuesChangedUndoableAction();
                        newMaster = TableRows[afterIdx].MasterPos + gap;
                        for (int i = afterIdx + 1; i < TableRows.Count; i++)
                        {
                            GMASECAMTableRowModel row = TableRows[i] as GMASECAMTableRowModel; ;
                            row.MasterPos.IsInternalChange = true;
                            TableRows[i].Ignore = true;
                            multiUndo.Add(new ValueChangedUndoableAction(TableRows[i].MasterPos, TableRows[i].MasterPos + gap, 1, i + 1));
                            TableRows[i].MasterPos += gap;
                            row.MasterPos.IsInternalChange = false;
                            TableRows[i].Ignore = false;
                        }
                    }
                    else
                    {
                        // Otherwise the row goes halfway, rounded with Math.Round's default
                        // to-even rule: 0 and 10 give 5, while 0 and 5 give 2.
                        newMaster = TableRows[afterIdx].MasterPos + Math.Round(gap / 2.0);
                    }

                }
                else if (afterIdx == 0)
                {
                    // Inserting after the only row sets the master to the default gap itself, not
                    // to row 0's master plus the gap.
                    newMaster = ECAMTableSettings.DefaultMasterGapValue;
                }
                else
                {//last row
                    // After the last of several rows, the previous step is repeated, so 0, 10
                    // gives 20; a zero or negative step falls back to the default gap.
                    var gap = TableRows[afterIdx].MasterPos - TableRows[afterIdx - 1].MasterPos;
                    if (gap <= 0)
                    {
                        newMaster = TableRows[afterIdx].MasterPos + ECAMTableSettings.DefaultMasterGapValue;
                    }
                    else
                    {
                        newMaster = TableRows[afterIdx].MasterPos + gap;
                    }
                }
            }
            else if (TableRows.Count >= 2 || (afterIdx < 0 && TableRows.Count >= 2))
            {
                // Appending to two or more rows continues the step between the last two. Unlike
                // the last-row insert above, a negative step is kept, so 20, 10 gives 0; only a
                // zero step uses the default gap.
                double gap;
                if (afterIdx < 0)
                {
                    gap = TableRows[TableRows.Count - 1].MasterPos - TableRows[TableRows.Count - 2].MasterPos;
                    newSlave = TableRows[TableRows.Count - 1].SlavePos;
                    if (TableRows[TableRows.Count - 1] is DriveECAMTableRowModel)
                        pitch = (TableRows[TableRows.Count - 1] as DriveECAMTableRowModel).PhasePitch;
                }
                else
                {
                    gap = TableRows[afterIdx].MasterPos - TableRows[afterIdx - 1].MasterPos;
                    newSlave = TableRows[afterIdx].SlavePos;
                    if (TableRows[TableRows.Count - 1] is DriveECAMTableRowModel)
                        pitch = (TableRows[afterIdx] as DriveECAMTableRowModel).PhasePitch;
                }
                
                if (gap != 0)
                {
                    newMaster = TableRows[TableRows.Count - 1].MasterPos + gap;
                }
                else
                {
                    newMaster = TableRows[TableRows.Count - 1].MasterPos + ECAMTableSettings.DefaultMasterGapValue;
                }

            }
            else if (TableRows.Count > 0)
            {
                // With a single row, the step comes from the fixed GMAS gap setting when it is on,
                // and from the default otherwise; an empty table leaves the first point at 0 with
                // slave 0.
                if (settings is SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings && (settings as SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings).IsMasterGapFixed)
                {
                    newMaster = TableRows[TableRows.Count - 1].MasterPos + (settings as SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings).MasterGapValue;
                }
                else
                {
                    newMaster = TableRows[TableRows.Count - 1].MasterPos + ECAMTableSettings.DefaultMasterGapValue;
                }
            }

            // Changing MasterPoints.Points raises CollectionChanged, which creates the row;
            // afterIdx moves to the new row's position so the code below addresses that row.
            if (afterIdx < 0 || afterIdx > MasterPoints.Points.Count - 1)
            {
                MasterPoints.Points.Add(new MasterPointModel(newMaster));
            }
            else
            {
                MasterPoints.Points.Insert(afterIdx = afterIdx + 1, new MasterPointModel(newMaster));
            }

            // Renumbers once the new row is in the table.
            FixRowsIndexCount();

            if (TableRows.Count == 1)
            {
                TableRows[0].IsFirstLine = true;
            }

            // The new row's slave and pitch are set with Ignore raised. An inserted row is also
            // sent for a master gap consistency check, while an appended row takes the fixed GMAS
            // curve style when that setting is on.
            if (afterIdx >= 0)
            {
                TableRows[afterIdx].Ignore = true;
                TableRows[afterIdx].SlavePos = newSlave;
                if (TableRows[afterIdx] is DriveECAMTableRowModel)
                    (TableRows[afterIdx] as DriveECAMTableRowModel).PhasePitch = pitch;
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateMasterGapConsistent, TableRows[afterIdx]);
                TableRows[afterIdx].Ignore = false;
            }
            else
            {
                TableRows[TableRows.Count - 1].Ignore = true;
                TableRows[TableRows.Count - 1].SlavePos = newSlave;
                if (TableRows[TableRows.Count - 1] is DriveECAMTableRowModel)
                    (TableRows[TableRows.Count - 1] as DriveECAMTableRowModel).PhasePitch = pitch;
                if (settings is SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings && (settings as SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings).IsCurveStyleFixed)
                {
                    (TableRows[TableRows.Count - 1] as GMASECAMTableRowModel).CurveStyle = (settings as SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings).CurveStyle;
                }
                TableRows[TableRows.Count - 1].Ignore = false;
            }

            if (!ignoreUndo)
            {
                // The undo entry stores the new row's string at its position. A fixed-gap insert
                // bundles it with the shifts into one ValuesChangedUndoableAction, so a single
                // undo reverts both; either way the recorded action is also published.
                int rowIndex=(afterIdx == -1 ? MasterPoints.Points.Count() - 1 : afterIdx);
                AddRemoveRowsUndoableAction cm=new AddRemoveRowsUndoableAction(true, rowIndex, new string[] { GetRowString(TableRows[rowIndex])});
                if (multiUndo != null)
                {
                    multiUndo.Add(cm);
                    UndoModel.AddUndoCommand(multiUndo);
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.AddRemoveOrRowsUndoableActionAdded, multiUndo);
                }
                else
                {
                    UndoModel.AddUndoCommand(cm);
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.AddRemoveOrRowsUndoableActionAdded, cm);
                }
            }
        }

        /// <summary>
        /// For AfterIdx of 0 or more, each AddRow call inserts right after AfterIdx, so n calls
        /// open rows AfterIdx+1 to AfterIdx+n, which are then filled from data in order; AfterIdx 2
        /// with three lines fills rows 3, 4 and 5. Undo for each row is suppressed, and one entry
        /// covers the whole block starting at AfterIdx+1; unlike in AddRow, this entry is not
        /// published.
        /// </summary>
        public void AddRowsWithData(GeneralSettingsModel settings, string[] data, int AfterIdx, bool ignoreUndo = false)
        {
            for (int i = 0; i < data.Count(); i++)
            {
                AddRow(settings, AfterIdx, true);
            }


            for (int i = 0; i < data.Count(); i++)
            {
                ParseAndUpdateRowFromString(AfterIdx + i + 1, data[i]);
            }

            if (!ignoreUndo)
            {
                UndoModel.AddUndoCommand(new AddRemoveRowsUndoableAction(true, ++AfterIdx, data));
            }
        }
   

        /// <summary>
        /// A null indexes deletes all rows; an empty array deletes none.
        /// </summary>
        public virtual void DeleteRows(GeneralSettingsModel settings, bool ignoreUndo = false, params int[] indexes)
        {
            List<string> oldData = new List<string>();

            //delete all
            if (indexes == null)
            {
                // Row strings are captured before the clear so undo can restore the table;
                // clearing the points raises Reset, which empties TableRows, so no renumbering is
                // needed.
                foreach (var row in TableRows)
                {
                    oldData.Add(GetRowString(row));
                }
                if (!ignoreUndo)
                {
                    UndoModel.AddUndoCommand(new AddRemoveRowsUndoableAction(false, 0, oldData.ToArray()));
                }
                MasterPoints.Points.Clear();
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DataModelChanged, this);
                return;
            }


            //delete selection
            var indexesToDelete = indexes.OrderByDescending(c => c).ToArray();

            foreach (var index in indexesToDelete)
            {
                oldData.Add(GetRowString(TableRows[index]));
                // Removing the point makes the handler drop the matching row; an index at or past
                // the point count is still read from TableRows but removes nothing.
                if (MasterPoints.Points.Count > index)
                {
                    MasterPoints.Points.RemoveAt(index);
                }
            }
            // The strings were gathered in descending order; reversing them restores table order
            // for an undo that starts at the smallest index.
            oldData.Reverse();
            if (!ignoreUndo && indexes.Length > 0)
            {
                var cm = new AddRemoveRowsUndoableAction(false, indexes.Min(), oldData.ToArray());
                UndoModel.AddUndoCommand(cm);
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.AddRemoveOrRowsUndoableActionAdded, cm);
            }
            // Renumbers, then asks listeners to recheck gap consistency and refresh.
            FixRowsIndexCount();
            ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateMasterGapConsistent,this);

            ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DataModelChanged, this);
        }

        /// <summary>
        /// Get a string of the specified row
        /// </summary>
        /// <param name="row">the row to get the string from</param>
        /// <returns></returns>
        public string GetRowString(ECAMTableRowModel row)
        {
            // Writes Index, master and slave, then CurveStyle, ConnectingVel and ConnectingAcc for
            // GMAS rows or PhasePitch for drive rows, each followed by a tab. The last tab is
            // therefore always replaced by Environment.NewLine; a drive row gives 3, 10, 5 and
            // 1000 joined by tabs plus a newline. The IsConnectingVel and IsConnectingAcc flags
            // are not written.
            string eol = Environment.NewLine;
            char delimiter = '\t';
            StringBuilder res = new StringBuilder();

            res.Append(row.Index.ToString() + delimiter);
            res.Append(row.MasterPos.ToString() + delimiter);
            res.Append(row.SlavePos.ToString() + delimiter);

            if (row is GMASECAMTableRowModel)
            {
                var gmasRow = row as GMASECAMTableRowModel;

                res.Append(gmasRow.CurveStyle.ToString() + delimiter);
                res.Append(gmasRow.ConnectingVel.ToString() + delimiter);
                res.Append(gmasRow.ConnectingAcc.ToString() + delimiter);
            }

            if (row is DriveECAMTableRowModel)
            {
                var driveRow = row as DriveECAMTableRowModel;
                res.Append(driveRow.PhasePitch.ToString() + delimiter);
            }

            if (res[res.Length - 1] == delimiter)
            {
                res.Length -= 1;
                res.Append(eol);
            }
            return res.ToString();
        }


        /// <summary>
        /// Parse and update an string according to delimiters
        /// </summary>
        /// <param name="index">the row's index</param>
        /// <param name="row">the string that containes the data to parse</param>
        public void ParseAndUpdateRowFromString(int index, string row)
        {
            // Splitting on tab, CR and LF lets a line from GetRowString parse whether it ends in
            // CRLF or LF; the empty pieces after the line end fall past the columns that are read.
            char[] delimiters = new char[] { '\t', '\n', '\r' };
            string[] data = row.Split(delimiters);

            // Column 0, the row number, is skipped, and the row keeps its current Index.
            int currColumnIndex = 1;
            double valueTemp;
            var ecamRow = TableRows[index];
            ecamRow.Ignore = true;
            #region GMAS&DRIVE

            if (ecamRow != null)
            {
                var GmasRow = ecamRow;
                if (data.Count() > currColumnIndex)
                {
                    // Columns are read in GetRowString's order. A missing or unparseable value
                    // falls back to 0, so a line with only an index sets master and slave to 0.
                    if (double.TryParse(data[currColumnIndex++], out valueTemp))
                        GmasRow.MasterPos = valueTemp;
                    else
                        GmasRow.MasterPos = 0;
                }
                else
                {
                    GmasRow.MasterPos = 0;
                }

                if (data.Count() > currColumnIndex)
                {
                    if (double.TryParse(data[currColumnIndex++], out valueTemp))
                        GmasRow.SlavePos = valueTemp;
                    else
                        GmasRow.SlavePos = 0;
                }
                else
                {
                    GmasRow.SlavePos = 0;
                }
            }
            #endregion //GMAS&DRIVE


            if (ecamRow is GMASECAMTableRowModel)
            {
                var GmasRow = ecamRow as GMASECAMTableRowModel;
                if (data.Count() > currColumnIndex)
                {
                    CurveStyle curveStyle;
                    // Enum.TryParse accepts member names or numbers; anything else, or a missing
                    // column, gives LinearInterp.
                    if (Enum.TryParse<CurveStyle>(data[currColumnIndex++], out curveStyle))
                        GmasRow.CurveStyle = curveStyle;
                    else
                        GmasRow.CurveStyle = CurveStyle.LinearInterp;
                }
                else
                {
                    GmasRow.CurveStyle = CurveStyle.LinearInterp;
                }

                if (data.Count() > currColumnIndex)
                {
                    if (double.TryParse(data[currColumnIndex++], out valueTemp))
                        GmasRow.ConnectingVel = valueTemp;
                    else
                        GmasRow.ConnectingVel = 0;
                }
                else
                {
                    GmasRow.ConnectingVel = 0;
                }

                if (data.Count() > currColumnIndex)
                {
                    if (double.TryParse(data[currColumnIndex++], out valueTemp))
                        GmasRow.ConnectingAcc = valueTemp;
                    else
                        GmasRow.ConnectingAcc = 0;
                }
                else
                {
                    GmasRow.ConnectingAcc = 0;
                }
            }

            if (ecamRow is DriveECAMTableRowModel)
            {
                var DriveRow = ecamRow as DriveECAMTableRowModel;
                if (data.Count() > currColumnIndex)
                {
                    uint valueTemp1;
                    // PhasePitch must parse as an unsigned integer; a negative or decimal value
                    // sets it to 0, not to the 1000 that AddRow uses.
                    if (uint.TryParse(data[currColumnIndex++], out valueTemp1))
                        DriveRow.PhasePitch = valueTemp1;
                    else
                        DriveRow.PhasePitch = 0;
                }
                else
                {
                    DriveRow.PhasePitch = 0;
                }


            }
            ecamRow.Ignore = false;
        }


        /// <summary>
        /// Checks only row index-1 against the row above it, so index 3 compares TableRows[2] with
        /// TableRows[1], and index 1 or lower does nothing. A GMAS table whose first master exceeds
        /// its second counts as descending and flags a row that is not lower than the previous one.
        /// Every other table counts as ascending and flags a row that is not higher, so equal
        /// masters are always flagged.
        /// </summary>
        public void CheckMasterGapConsistent(int index)
        {
            int i = index - 1;
            if (i <= 0)
                return;
            bool sign = false;
            if (this is GmasECAMTableDataModel)
            {
                if (TableRows.Count >= 2)
                    sign = (TableRows[0].MasterPos > TableRows[1].MasterPos);

            }
            if (TableRows.Count > i)
            {
                if (sign)
                {
                    TableRows[i].MasterPosConsistentError = (TableRows[i - 1].MasterPos <= TableRows[i].MasterPos);
                }
                else
                {
                    TableRows[i].MasterPosConsistentError = (TableRows[i - 1].MasterPos >= TableRows[i].MasterPos);
                }
            }
        }
        /// <summary>
        /// Applies the same rule to every row from the second on; ascending masters 0, 10, 10, 5
        /// flag rows 2 and 3 (zero-based), and row 0 is never touched.
        /// </summary>
        public void CheckMasterGapConsistent()
        {
            bool sign = false;
            if (this is GmasECAMTableDataModel)
            {
                if (TableRows.Count >= 2)
                    sign = (TableRows[0].MasterPos > TableRows[1].MasterPos);

            }

            for (int i = 1; i < TableRows.Count; i++)
            {
                if (sign)
                {
                    TableRows[i].MasterPosConsistentError = (TableRows[i - 1].MasterPos <= TableRows[i].MasterPos);
                }
                else
                {
                    TableRows[i].MasterPosConsistentError = (TableRows[i - 1].MasterPos >= TableRows[i].MasterPos);
                }
            }

        }
        #endregion//Functionality




        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached.
        /// </summary>
        protected void NotifyProperty(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, args);
            }
        }

        #endregion


    }
}
