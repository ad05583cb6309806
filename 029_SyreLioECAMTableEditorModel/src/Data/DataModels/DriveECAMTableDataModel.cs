using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base.Undo;
using SyreLio.ECAMTableEditor.Model.Data.TableActions;
using SyreLio.ECAMTableEditor.Model.Data.UndoableActions;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.ECAMTableEditor.Model.Data.DataModels
{
    /// <summary>
    /// Represents a Drive ECAM Table Data Model
    /// </summary>
    public class DriveECAMTableDataModel : ECAMTableDataModelWithDynamicMaster
    {
        #region Private Members

        /// <summary>
        /// Starts fixed, so FixRowsConstantPitch applies the gap pitch until the flag is cleared.
        /// </summary>
        private bool _isMasterGapFixed = true;      // Is Master Gap Fixed
        private int _masterGap = 1000;              // Master Gap Value
        private bool _isMasterGapValid;             // Is Master Gap Between Table Rows Valid

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DriveECAMTableDataModel()
        {
            // Every drive table begins with one first row that cannot be deleted, locked or
            // repitched, so it is created here before anything else touches TableRows.
            AddAndInitFirstLine();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets or gets if the Master Gap is fixed
        /// </summary>
        public bool IsMasterGapFixed
        {
            get { return _isMasterGapFixed; }
            set
            {
                _isMasterGapFixed = value;
                NotifyProperty("IsMasterGapFixed");
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.UpdateECAMMultiTableIsDirty, this);
            }
        }

        /// <summary>
        /// Sets or gets the Master Gap Value
        /// </summary>
        public int MasterGap
        {
            get { return _masterGap; }
            set
            {
                // Stored before validation so ValidateMasterGap compares the new value against the
                // last row.
                _masterGap = value;
                NotifyProperty("MasterGap");
                ValidateMasterGap();
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DataModelChanged, this);
            }
        }

        /// <summary>
        /// IS Master Gap Valid
        /// </summary>
        public bool IsMasterGapValid
        {
            get { return _isMasterGapValid; }
            set { _isMasterGapValid = value; NotifyProperty("IsMasterGapValid"); }
        }

        /// <summary>
        /// Validate Master Gap Again Last Row In Table
        /// Master Gap Must Be <= Last Row MasterPos
        /// </summary>
        public void ValidateMasterGap()
        {
            // An empty table has nothing to compare the gap against, so any gap counts as valid.
            if (TableRows.Count == 0)
            {
                IsMasterGapValid = true;
                return;
            }

            double lastRowMasterPos = TableRows.Last().MasterPos;
            // A last master position of 0 means no span has been set yet, so the gap is not
            // flagged.
            if (lastRowMasterPos == 0)
            {
                IsMasterGapValid = true;
                return;
            }

            // gap value bigger than last row Master Position
            if (MasterGap > lastRowMasterPos)
            {
                IsMasterGapValid = false;
                return;
            }

            IsMasterGapValid = true;
            return;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Add First Line
        /// </summary>
        private void AddAndInitFirstLine()
        {
            // Added with the ignore flag set, so creating the first row records no undo step.
            AddRow(null, -1, true);

            TableRows[0].Ignore = true;     // needs to be in order to disable the Undo for first changing

            // Later code skips rows marked as first line when applying pitch, and delete never
            // removes index 0.
            TableRows[0].IsFirstLine = true;
            (TableRows[0] as DriveECAMTableRowModel).PhasePitch = 0;

            TableRows[0].Ignore = false;    // from this point, we record the undo actions in all pitch actions
        }

        /// <summary>
        /// Constantly Change All Rows Except First Row
        /// </summary>
        /// <param name="value">is Locked</param>
        public override void LockMasterPoints(bool value)
        {
            // Relies on TableRows[0] being the first line that AddAndInitFirstLine set up.
            bool isFirstRow = true;
            foreach (ECAMTableRowModel row in TableRows)
            {
                // first row not lockable/unlockable
                if (isFirstRow)
                {
                    isFirstRow = false;
                    continue;
                }

                // change is master lock 
                row.IsMasterPositionLock = value;
            }
        }

        /// <summary>
        /// Fix Rows Constant Pitch
        /// </summary>
        /// <param name="settings">Additional settings</param>
        public void FixRowsConstantPitch(DriveECAMTableSettings settings)
        {
            // the pitch needs to change automatically according the master gap
            if (!IsMasterGapFixed)
            {
                // When the gap is not fixed, existing pitches are left alone and no undo entry is
                // made.
                return;
            }

            // no rows in table
            if (TableRows.Count() < 1)
            {
                return;
            }

            // get pitch value and initialize values changed actions
            uint pitch = (uint)(MasterGap > 0 ? MasterGap : 1);
            // All pitch changes go into one action, so a single undo restores every row.
            ValuesChangedUndoableAction actions = new ValuesChangedUndoableAction();

            // update pitch value for all model rows except first line
            foreach (DriveECAMTableRowModel row in TableRows)
            {
                // Rows that already hold the pitch add no undo entry, so a repeat call with the
                // same gap adds no undo command.
                if (!row.IsFirstLine && row.PhasePitch != pitch)
                {
                    // ignore validate pitch in multi table when phase pitch changes
                    row.Ignore = true;

                    // fix the undo/redo with value changed action
                    actions.Add(new ValueChangedUndoableAction(row.PhasePitch, pitch, (int)TableSettingsColumns.PhasePitch, row.Index));

                    // update pitch
                    row.PhasePitch = pitch;

                    // validate pitch in single table
                    ValidatePitch(row.Index);

                    // set ignore to false
                    row.Ignore = false;
                }
            }

            // add undo command
            if (!actions.IsActionsDataEmpty())
            {
                // Pushed only when at least one row changed.
                UndoModel.AddUndoCommand(actions);
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.UpadateRawModelTablesIndexes, this);
            }
        }

        /// <summary>
        /// Validate Pitch For Drive For Specific Row
        /// </summary>
        /// <param name="index">row index</param>
        public void ValidatePitch(int index)
        {
            // find prev index according index
            int prevIndex = index - 1;

            // bad index
            if (prevIndex < 1 || TableRows.Count <= prevIndex)
            {
                return;
            }

            // set ignore phase pitch state in prev index used for displaying validation
            DriveECAMTableRowModel row = TableRows[prevIndex] as DriveECAMTableRowModel;
            if (row == null)
            {
                return;
            }

            // get master pos diff from current index and prev index
            double masterDiff = TableRows[prevIndex].MasterPos - TableRows[prevIndex - 1].MasterPos;

            // change validation display 
            row.IsTooHighPitch = row.PhasePitch > masterDiff;
        }

        /// <summary>
        /// Delete Row and Call Event to Update Model
        /// </summary>
        /// <param name="settings">GeneralSettingsModel</param>
        /// <param name="ignoreUndo">Ignore Undo Command (Don't Add to Undo Stack)</param>
        /// <param name="indexes">row indexes for deleting</param>
        public override void DeleteRows(GeneralSettingsModel settings, bool ignoreUndo = false, params int[] indexes)
        {
            List<string> rowsStr = new List<string>();

            // remove all
            if (indexes == null)
            {
                // Starts at 1 so the first row is kept and left out of the undo data.
                for (int i = 1; i < TableRows.Count; i++)
                {
                    rowsStr.Add(GetRowString(TableRows[i]));
                }

                // add undo action in model
                if (!ignoreUndo && rowsStr.Count > 0)
                {
                    // Start index 1 matches the first removed row, so undo reinserts rows after
                    // the first line.
                    UndoModel.AddUndoCommand(new AddRemoveRowsUndoableAction(false, 1, rowsStr.ToArray()));
                }

                // remove the data from the end
                for (int i = TableRows.Count - 1; i > 0; i--)
                {
                    MasterPoints.Points.RemoveAt(i);
                }

                return;
            }

            // remove indexes
            int[] removedIndexes = indexes.Where(x => x != 0).OrderByDescending(c => c).ToArray();

            // remove the data from the end
            foreach (int index in removedIndexes)
            {
                rowsStr.Add(GetRowString(TableRows[index]));
                MasterPoints.Points.RemoveAt(index);
            }

            // need to reverse the ordering 
            rowsStr.Reverse();

            // add undo action
            if (!ignoreUndo && rowsStr.Count > 0)
            {
                UndoModel.AddUndoCommand(new AddRemoveRowsUndoableAction(false, removedIndexes.Min(), rowsStr.ToArray()));
            }

            // Renumbering must happen before the events, so listeners see correct row indexes.
            FixRowsIndexCount();
            ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateMasterGapConsistent, this);
            ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DataModelChanged, this);
        }

        /// <summary>
        /// Insert rows with data loaded from xml files (called from the model)
        /// </summary>
        /// <param name="data">array of strings data</param>
        public void AddRowsWithDataFromFile(string[] data)
        {
            // add the needed rows
            for (int i = 1; i < data.Count(); i++)
            {
                AddRow(null,-1,true);
            }

            // update each row with data
            for (int i = 0; i < data.Count(); i++)
            {
                // Row i gets data[i], so row 0 is overwritten from the first string.
                ParseAndUpdateRowFromString(i, data[i]);
            }
        }

        #endregion

        #region Overrides

        public override ECAMTableDataModelWithDynamicMaster Clone()
        {
            DriveECAMTableDataModel newTableModel = base.Clone() as DriveECAMTableDataModel;
            return newTableModel;
        }

        #endregion
    }
}
