using SyreLio.ECAMTableEditor.Model.Data.TableActions;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.View.Model.TableEditor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Base.Undo;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Text;
using SyreLio.ECAMTableEditor.Model.Data.UndoableActions;
namespace SyreLio.ECAMTableEditor.Model.Data.DataModels
{
    public class DriveECAMRawTableDataModel : IECAMDataModel, INotifyPropertyChanged
    {
        #region Fields

        private UndoModel _undoModel = null;

        ObservableCollection<ECAMTableRowModel> _tableRows = null;

        ECAMTableRowModel _selectedRow = null;

        int _numberOfPoints = 0;

        int _selectedIndex;

        object[] _selectedItems;

        #endregion

        public DriveECAMRawTableDataModel()
        {
            UndoModel = new UndoModel();

            TableRows = new ObservableCollection<ECAMTableRowModel>();

            // Add one rows as default.
            AddRow(null, -1, true);

            // The constructor always leaves one row at master 0, slave 0, with Index 1.
            _tableRows[0].IsFirstLine = true;
        }

        #region Private Methods

        private void _tableRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateNumberOfPointsAndLastIndex();
        }

        #endregion

        #region Public Members

        private bool _isMasterGapFixed = true;
        public bool IsMasterGapFixed
        {
            get
            {
                return _isMasterGapFixed;
            }
            set
            {
                if (_isMasterGapFixed != value)
                {
                    _isMasterGapFixed = value;

                    NotifyProperty("IsMasterGapFixed");

                    // Update the global Is Dirty var,
                    // Table has changed.
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.UpdateECAMMultiTableIsDirty, this);

                    // Update the indexes in the row model.
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.UpadateRawModelTablesIndexes, this);
                }
            }
        }

        private int _masterGap = 1;
        /// <summary>
        /// The gap on the master axis between to rows (only relevant if IsMasterGapFixed = true)
        /// </summary>
        public int MasterGap
        {
            get
            {
                return _masterGap;
            }
            set
            {
                // This setter publishes DataModelChanged on every assignment, even an unchanged
                // one.
                _masterGap = value;

                NotifyProperty("MasterGap");

                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DataModelChanged, this);
            }
        }

        public UndoModel UndoModel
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
        /// The ECAM table raw model.
        /// </summary>
        public ObservableCollection<ECAMTableRowModel> TableRows
        {
            get { return _tableRows; }
            set
            {
                // Assigning the same collection again skips rehooking and raises no notifications.
                if (object.ReferenceEquals(_tableRows, value))
                {
                    return;
                }

                // The old collection is unhooked so its changes no longer update this model.
                if (_tableRows != null)
                {
                    _tableRows.CollectionChanged -= new NotifyCollectionChangedEventHandler(_tableRows_CollectionChanged);
                }

                _tableRows = value;

                if (_tableRows != null)
                {
                    _tableRows.CollectionChanged += new NotifyCollectionChangedEventHandler(_tableRows_CollectionChanged);
                }

                NotifyProperty("TableRows");
                UpdateNumberOfPointsAndLastIndex();
            }
        }

        public ECAMTableRowModel SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                _selectedRow = value;
                NotifyProperty("selectedRow");
            }
        }

        public int NumberOfPoints
        {
            get
            {
                return _numberOfPoints;
            }
            private set
            {
                _numberOfPoints = value;

                NotifyProperty("NumberOfPoints");
                ECAMGuiEventData.Publish(ECAMGuiEventTypes.NumberOfPointsChanged);
            }
        }

        /// <summary>
        /// Update the number of points in the raw ECAM table.
        /// Add or Remove rows as needed in the end of the table.
        /// </summary>
        /// <param name="numberOfPoints">The new number of points to set</param>
         public void UpdateNumberOfPoints(int numberOfPoints, GeneralSettingsModel settings)
         {
             NumberOfPoints = numberOfPoints;

             // Add new rows
             if (numberOfPoints > this.TableRows.Count)
             {
                 // _numberOfPoints already holds the target count. Each added row fires
                 // CollectionChanged, which resets the count to the current row total until the
                 // target is reached.
                 AddRowsAtTheEnd(settings,_numberOfPoints - this.TableRows.Count);
             }

             // Delete rows
             else if (numberOfPoints < this.TableRows.Count)
             {
                 // Add the indexes that need to be removed.
                 List<int> indexes = new List<int>();

                 // Trailing indexes are listed from the end: 10 rows cut to 7 gives 9, 8, 7.
                 for(int i = 0; i < this.TableRows.Count - this.NumberOfPoints; ++i)
                 {
                     indexes.Add(this.TableRows.Count - 1 - i);
                 }

                 // DeleteRows never removes row 0, so asking for zero points still leaves one row.
                 this.DeleteRows(settings,false, indexes.ToArray());
             }
         }

         private void UpdateNumberOfPointsAndLastIndex()
         {
             // NumberOfPoints tracks the row count on every collection change.
             NumberOfPoints = TableRows.Count;

             // Update the indexes in the row model.
             ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.UpadateRawModelTablesIndexes, this);
         }

         public int SelectedIndex
         {
             get { return _selectedIndex; }
             set
             {
                 _selectedIndex = value;
                 NotifyProperty("SelectedIndex");
             }
         }

         public object[] SelectedItems
         {
             get { return _selectedItems; }
             set
             {
                 _selectedItems = value;
                 NotifyProperty("SelectedItems");
             }
         }

         /// <summary>
         /// Fix the index row int the model, which currentlr
         /// start with 0 for the first row.
         /// </summary>
         public void FixRowsIndexCount()
         {
             int count = 0;
             foreach (ECAMTableRowModel row in _tableRows)
             {
                 // Update the line counter.
                 row.Index = ++count;
             }
         }

         /// <summary>
         /// Fix the master pos by the gap
         /// </summary>
         public ValuesChangedUndoableAction FixMasterPosByGapIgnoreUndo(GeneralSettingsModel settings)
         {
             ValuesChangedUndoableAction chunk = new ValuesChangedUndoableAction();

             // If the master gap is fixed then fix the master pos by the gap according to the index
             if (IsMasterGapFixed)
             {
                 // Row 0 is the anchor and its master position is never moved. Example: row 0 at
                 // 0, gap 100, LastGapShortening 10 and four rows give 0, 100, 200, 290.
                 for (int i = 1; i < TableRows.Count; i++)
                 {
                     ECAMTableRowModel row = TableRows[i];
                     row.Ignore = true;
                     double tmp = row.MasterPos;
                     // if last row then shorten the last gap (if needed)
                     if (i == TableRows.Count - 1)
                     {
                         int lastGapShortening = 0;
                         if (settings is DriveECAMTableSettings)
                         {
                             lastGapShortening = (settings as DriveECAMTableSettings).LastGapShortening;
                         }

                         row.MasterPos = TableRows[i - 1].MasterPos + this.MasterGap - lastGapShortening;
                     }
                     else
                     {
                         row.MasterPos = TableRows[i - 1].MasterPos + this.MasterGap;
                     }

                     if (tmp != row.MasterPos)
                     {
                         // Only positions that actually moved are recorded, so an empty chunk
                         // means nothing changed.
                         chunk.Add(new ValueChangedUndoableAction(tmp, row.MasterPos, 1, row.Index));
                     }
                     row.Ignore = false;
                 }
             }

             // Rows are renumbered from 1 even when the gap is not fixed.
             FixRowsIndexCount();

             return chunk;
         }

         /// <summary>
         /// Fix the master pos by the gap
         /// </summary>
         public void FixMasterPosByGap(GeneralSettingsModel settings)
         {
             ValuesChangedUndoableAction chunk = FixMasterPosByGapIgnoreUndo(settings);

             if (!chunk.IsActionsDataEmpty())
             {
                 UndoModel.AddUndoCommand(chunk);
             }
         }

         /// <summary>
         /// Add row after a specific index 
         /// </summary>
         /// <param name="afterIdx">The index where to add the new row</param>
         public void AddRow(GeneralSettingsModel settings, int afterIdx = -1, bool ignoreUndo = false)
         {
             double newMasterPos = 0;
             double newSlavePos = 0;

             // A negative afterIdx, or one at or past the last row, appends. Otherwise the row is
             // inserted after afterIdx.
             if (afterIdx < 0 || afterIdx >= TableRows.Count - 1)
             {
                 // Appending with the fixed gap needs non-null settings; the constructor passes
                 // null.
                 if (settings != null && IsMasterGapFixed && TableRows.Count > 0)
                 {
                     newMasterPos = TableRows[TableRows.Count - 1].MasterPos + this.MasterGap;
                 }
                 else if (TableRows.Count >= 2)
                 {
                     // Without the fixed gap the last spacing is repeated: rows at 100 and 250
                     // give 400.
                     newMasterPos = TableRows[TableRows.Count - 1].MasterPos + (TableRows[TableRows.Count - 1].MasterPos - TableRows[TableRows.Count - 2].MasterPos);
                 }
                 else
                 {
                     // An empty table starts at 0; a single row is followed by a row 1000 further
                     // on.
                     newMasterPos = TableRows.Count == 0 ? 0 : TableRows[TableRows.Count - 1].MasterPos + 1000;
                 }

                 newSlavePos = TableRows.Count == 0 ? 0 : TableRows[TableRows.Count - 1].SlavePos;
             }
             else
             {
                 if (IsMasterGapFixed)
                 {
                     newMasterPos = TableRows[afterIdx].MasterPos + this.MasterGap;
                 }
                 else
                 {
                     // Without a fixed gap the new row sits at the rounded midpoint of its
                     // neighbours: 100 and 251 give 175.5, which Math.Round rounds to the even
                     // value 176.
                     newMasterPos = Math.Round((TableRows[afterIdx].MasterPos + TableRows[afterIdx + 1].MasterPos) / 2);
                 }

                 newSlavePos = TableRows[afterIdx].SlavePos;
             }

             // Create the new row.
             DriveRawDataECAMTableRowModel tableRow = new DriveRawDataECAMTableRowModel(this.UndoModel, newMasterPos, newSlavePos);

             // Add the new ECAM table row.
             if (afterIdx < 0 || afterIdx >= TableRows.Count - 1)
             {
                 TableRows.Add(tableRow);
             }
             else
             {
                 TableRows.Insert(afterIdx + 1, tableRow);
             }

             // The gap fix and renumbering run even when undo is ignored, so GetRowString below
             // sees the new index.
             ValuesChangedUndoableAction chunk = FixMasterPosByGapIgnoreUndo(settings);
             if (!ignoreUndo)
             {


                 // An explicit -1 means the row went to the end; otherwise it sits right after
                 // afterIdx.
                 int newIndex = (afterIdx == -1 ? this.TableRows.Count() - 1 : afterIdx + 1);

                 AddRemoveRowsUndoableAction action = new AddRemoveRowsUndoableAction(true, newIndex, new string[] { GetRowString(TableRows[newIndex]) });

                 chunk.Add(action);
                 UndoModel.AddUndoCommand(chunk);
             }
         }

         /// <summary>
         /// Insert rows with given data in a specific index in the model. 
         /// 
         /// </summary>
         /// <param name="Data">The data to insert</param>
         /// <param name="AfterIdx"> After</param>
         public void AddRowsWithData(GeneralSettingsModel settings, string[] data, int AfterIdx, bool ignoreUndo = false)
         {
             // Add as many new rows as needed 
             // (if it is the end of the model then add rows until (AfterIdx + TableData.Count+1);
             // (if it is not the last row then +1 is not needed since the table data will to be added the new row in Model.TableData.Count index
             int amountOfNewRowsNeeded = (AfterIdx == -1 ? data.Count() - 1 : data.Count());
             // Each AddRow inserts at AfterIdx + 1, so the new rows form one contiguous block.
             for (int i = 0; i < amountOfNewRowsNeeded; ++i)
             {
                 AddRow(settings, AfterIdx, true);
             }

             // Update the added rows with the new values
             for (int i = 0; i < data.Count(); ++i)
             {
                 // Parsed values overwrite the positions AddRow computed; the gap is not reapplied
                 // afterwards.
                 ParseAndUpdateRowFromString(AfterIdx + i + 1, data[i]);
             }

             if (!ignoreUndo)
             {
                 UndoModel.AddUndoCommand(new AddRemoveRowsUndoableAction(true, AfterIdx + 1, data));
             }
         }

         /// <summary>
         /// Add Multiple rows at the end of the model.
         /// </summary>
         /// <param name="numberOfRows"></param>
         public void AddRowsAtTheEnd(GeneralSettingsModel settings, int numberOfRows)
         {
             // New rows start right after this index, or at 0 when the table is empty.
             int lastExistingRowIndx = TableRows.Count - 1;
             int i = 0;

             for (i = 0; i < numberOfRows; ++i)
             {
                 AddRow(settings, -1, true);
             }

             List<string> chunk = new List<string>();

             for (int j = 0; j < numberOfRows; ++j)
             {
                 chunk.Add(GetRowString(TableRows[lastExistingRowIndx + 1 + j]));
             }

             UndoModel.AddUndoCommand(new AddRemoveRowsUndoableAction(true, lastExistingRowIndx + 1, chunk.ToArray()));
         }

         /// <summary>
         /// Delete rows from the model in specific indexes
         /// </summary>
         /// <param name="indexes">indexes to delete (if null then all the rows excluding row 0 will be deleated)</param>
         public void DeleteRows(GeneralSettingsModel settings, bool ignoreUndo = false, params int[] indexes)
         {
             List<string> deletedIndexes = new List<string>();

             // A null array has to be passed explicitly, because an empty params call passes an
             // empty array. Null keeps only row 0.
             if (indexes == null)
             {
                 for (int i = 1; i < TableRows.Count; ++i)
                 {
                     deletedIndexes.Add(GetRowString(TableRows[i]));
                 }

                 if (!ignoreUndo)
                 {
                     if (deletedIndexes.Count > 0)
                     {
                         // Row strings are captured before the removal loop so the undo entry
                         // holds the deleted data.
                         UndoModel.AddUndoCommand(new AddRemoveRowsUndoableAction(false, 1, deletedIndexes.ToArray()));
                     }
                 }

                 // This branch applies no gap fix.
                 for (int i = TableRows.Count - 1; i > 0; --i)
                 {
                     TableRows.RemoveAt(i);
                 }
             }
             else
             {
                 //# begin: sorting in descending order, skip the first row
                 var sortedArr = indexes.Where(c => c != 0).OrderByDescending(c => c).ToArray();
                 // Rows are removed from the highest index down, so each removal leaves the lower
                 // indexes still to be removed in place. Row 0 is filtered out above and is never
                 // deleted here.
                 foreach (var index in sortedArr)
                 {
                     deletedIndexes.Add(GetRowString(TableRows[index]));
                     TableRows.RemoveAt(index);
                 }

                 //# reverse the list of deleted indexes so it will be added in ascending order
                 deletedIndexes.Reverse();

                 // The gap fix and renumbering run even when undo is ignored.
                 ValuesChangedUndoableAction chunk = FixMasterPosByGapIgnoreUndo(settings);
                 if (!ignoreUndo)
                 {
                     if (deletedIndexes.Count > 0)
                     {
                         // Min is only evaluated when at least one row was deleted, so an empty
                         // index list cannot reach it. The deleted strings were reversed to
                         // ascending order to match this start index.
                         chunk.Add(new AddRemoveRowsUndoableAction(false, sortedArr.Min(), deletedIndexes.ToArray()));
                     }
                     if (!chunk.IsActionsDataEmpty())
                     {
                         UndoModel.AddUndoCommand(chunk);
                     }
                 }
             }

             // update the ECAM multi data model table dirty bit
             // push all the other raw tables so thay will re-generate their table string.
             ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DataModelChanged, this);
         }

         /// <summary>
         /// Get string representation of a given row
         /// </summary>
         /// <param name="tableRow">The row in which to get it's data 
         /// (this method will return null if tableRow is not of type DriveRawDataECAMTableRowModel)</param>
         /// <returns></returns>
         public string GetRowString(ECAMTableRowModel row)
         {
             DriveRawDataECAMTableRowModel tableRow = (row as DriveRawDataECAMTableRowModel);

             if (tableRow == null)
             {
                 return null;
             }

             string replaceNewLine = Environment.NewLine;
             char tabChr = '\t';

             StringBuilder strTableRow = new StringBuilder();

             // Each line is "Index\tMaster\tSlave" plus a newline, for example "3\t200\t5.5".
             // Values use the current culture, which matches the double.TryParse call in
             // ParseAndUpdateRowFromString.
             strTableRow.Append(tableRow.Index.ToString() + tabChr);
             strTableRow.Append(tableRow.MasterPos.ToString() + tabChr);
             strTableRow.Append(tableRow.SlavePos.ToString() + replaceNewLine);

             return strTableRow.ToString();
         }

         /// <summary>
         /// Parse and update a given acm data string in a given row index
         /// </summary>
         /// <param name="index"></param>
         /// <param name="row"></param>
         public void ParseAndUpdateRowFromString(int index, string row)
         {
             // Splitting on '\r' and '\n' separately leaves empty trailing elements; only columns
             // 1 and 2 are read. Column 0, the index, is ignored because rows are renumbered
             // elsewhere.
             string[] colsArr = row.Split(new char[] { '\t', '\n', '\r' });

             int c = 1; // 1st element is index

             double tempValue;

             DriveRawDataECAMTableRowModel tableRow = (TableRows[index] as DriveRawDataECAMTableRowModel);

             // Table row unknown type! exit.
             if (tableRow == null)
             {
                 return;
             }

             tableRow.Ignore = true;


             // The counter advances whenever the column exists, even if parsing fails. An
             // unreadable master value still leaves the slave read from column 2, and a missing or
             // unreadable field becomes 0.
             if ((colsArr.Count() > c) && (double.TryParse((colsArr[c++]), out tempValue) == true))
             {
                 tableRow.MasterPos = tempValue;
             }
             else
             {
                 tableRow.MasterPos = 0;
             }

             if ((colsArr.Count() > c) && (double.TryParse((colsArr[c++]), out tempValue) == true))
             {
                 tableRow.SlavePos = tempValue;
             }
             else
             {
                 tableRow.SlavePos = 0;
             }

             tableRow.Ignore = false;
         }

         /// <summary>
         /// Clone this raw table model and all the sub elements
         /// </summary>
         /// <returns>The cloned raw table model</returns>
         public DriveECAMRawTableDataModel Clone()
         {
             DriveECAMRawTableDataModel newECAM = new DriveECAMRawTableDataModel();

             // The default row added by the constructor is removed before the copies are added.
             newECAM.TableRows.Clear();

             foreach (ECAMTableRowModel row in TableRows)
             {
                 DriveRawDataECAMTableRowModel newRow = new DriveRawDataECAMTableRowModel(UndoModel);

                 newRow.SlavePos = row.SlavePos;
                 newRow.MasterPos = row.MasterPos;
                 newRow.Index = row.Index;
                 newRow.IsFirstLine = row.IsFirstLine;
                 newRow.IsMasterPositionLock = row.IsMasterPositionLock;
                 newRow.MasterPosConsistentError = row.MasterPosConsistentError;

                 newECAM.TableRows.Add(newRow);
             }

             // No gap fix runs, so the copied positions stay as they were. IsMasterGapFixed
             // publishes only when the copied value differs from the default true.
             newECAM.MasterGap = MasterGap;
             newECAM.IsMasterGapFixed = IsMasterGapFixed;

             return newECAM;
         }
         #endregion

         #region INotifyPropertyChanged Members

         public event PropertyChangedEventHandler PropertyChanged;
         private void NotifyProperty(string propertyName)
         {
             PropertyChangedEventHandler handler = PropertyChanged;
             if (handler != null)
             {
                 handler(this, new PropertyChangedEventArgs(propertyName));
             }
         }

         #endregion

        public void CheckMasterGapConsistent(int index)
        {
            //# check if we are in the first line (the one to be ignored)
            int cI = index - 1; //# we get actual index, not displayed index
            // The index is 1-based, so cI is the list position; the first row and any index below
            // 2 are skipped.
            if (cI <= 0) 
            {
                return;
            }
            if (TableRows.Count > cI)
            {
                // An error is flagged when the master position does not strictly increase: a
                // previous row at 200 and this row at 200 is an error.
                TableRows[cI].MasterPosConsistentError = TableRows[cI - 1].MasterPos >= TableRows[cI].MasterPos;
            }
        }

        public bool? CheckMasterGapFixed(out int gap, int lastGapShotening)
        {
            gap = 0;
            if (TableRows.Count < 2)
            {
                return null;
            }
            // The reference gap is the first spacing truncated to int: rows at 0 and 100.7 give
            // 100. With exactly two rows the loop does not run, so the result is true.
            gap = (int)(TableRows[1].MasterPos - TableRows[0].MasterPos);
            for (int i = 2; i < TableRows.Count; i++)
            {
                // The last spacing is measured with the shortening added back. Rows 0, 100, 200,
                // 290 with shortening 10 give 100 for every gap.
                double currGap = (i + 1 == TableRows.Count) ? TableRows[i].MasterPos + lastGapShotening : TableRows[i].MasterPos;
                currGap -= TableRows[i - 1].MasterPos;
                if (currGap != gap)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
