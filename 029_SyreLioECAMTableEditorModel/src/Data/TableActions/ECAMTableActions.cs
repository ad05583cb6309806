using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.ECAMTableEditor.Model.Data.TableActions
{
    /// <summary>
    /// The columns of a cam table row, in the order of its row string.
    /// </summary>
    public enum TableSettingsColumns
    {
        Index = 0,
        MasterPosition = 1,
        SlavePosition = 2,
        CurveStyle = 3,
        ConnectingVelocity = 4,
        ConnectingAcceleration = 5,
        PhasePitch = 6,
    }

    /// <summary>
    /// Changes applied to a table's data model by undo and redo: set one value of a row, insert a
    /// block of rows given as row strings, remove a block of rows. None of them records undo steps.
    /// </summary>
    public static class ECAMTableActions
    {
        /// <summary>
        /// The undo parameter is the data model with its settings, or the data model alone.
        /// </summary>
        public static IECAMDataModel GetDataModel(object parameter, out GeneralSettingsModel settings)
        {
            settings = null;
            var pair = parameter as Tuple<IECAMDataModel, GeneralSettingsModel>;
            if (pair != null)
            {
                settings = pair.Item2;
                return pair.Item1;
            }

            return parameter as IECAMDataModel;
        }

        /// <summary>
        /// Sets one value of the row with the given 1-based index. Unknown rows and columns are
        /// left alone.
        /// </summary>
        public static void SetCellValue(IECAMDataModel model, int column, int rowIndex, object value)
        {
            if (model == null || model.TableRows == null || rowIndex < 1 || rowIndex > model.TableRows.Count)
                return;

            var row = model.TableRows[rowIndex - 1];
            var gmasRow = row as GMASECAMTableRowModel;
            bool wasIgnore = row.Ignore;
            row.Ignore = true;
            // Shared master points tell every row holding them; an internal change keeps those rows
            // from recording the undo itself.
            if (gmasRow != null && gmasRow.MasterPos != null)
                gmasRow.MasterPos.IsInternalChange = true;
            try
            {
                switch ((TableSettingsColumns)column)
                {
                    case TableSettingsColumns.MasterPosition:
                        row.MasterPos = Convert.ToDouble(value);
                        break;
                    case TableSettingsColumns.SlavePosition:
                        row.SlavePos = Convert.ToDouble(value);
                        break;
                    case TableSettingsColumns.CurveStyle:
                        if (gmasRow != null)
                            gmasRow.CurveStyle = (CurveStyle)Enum.ToObject(typeof(CurveStyle), value);
                        break;
                    case TableSettingsColumns.ConnectingVelocity:
                        if (gmasRow != null)
                            gmasRow.ConnectingVel = Convert.ToDouble(value);
                        break;
                    case TableSettingsColumns.ConnectingAcceleration:
                        if (gmasRow != null)
                            gmasRow.ConnectingAcc = Convert.ToDouble(value);
                        break;
                    case TableSettingsColumns.PhasePitch:
                        var driveRow = row as DriveECAMTableRowModel;
                        if (driveRow != null)
                            driveRow.PhasePitch = Convert.ToUInt32(value);
                        break;
                }
            }
            finally
            {
                if (gmasRow != null && gmasRow.MasterPos != null)
                    gmasRow.MasterPos.IsInternalChange = false;
                row.Ignore = wasIgnore;
            }

            if (column == (int)TableSettingsColumns.MasterPosition)
                ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateMasterGapConsistent, row);
        }

        /// <summary>
        /// Inserts the rows so that the first one stands at the 0-based position. Rows are
        /// appended and then all rows from the position on are rewritten, which every data model
        /// supports.
        /// </summary>
        public static void InsertRows(IECAMDataModel model, GeneralSettingsModel settings, int position, string[] rows)
        {
            if (model == null || rows == null || rows.Length == 0)
                return;

            var data = new List<string>(rows);
            // A first row left in place of a removed block is overwritten by the first new row.
            if (position <= 0 && model.TableRows.Count == 1 && model.TableRows[0].IsPlaceholder)
            {
                model.TableRows[0].IsPlaceholder = false;
                model.ParseAndUpdateRowFromString(0, data[0]);
                data.RemoveAt(0);
                position = 1;
            }

            position = Math.Max(0, Math.Min(position, model.TableRows.Count));
            var tail = new List<string>();
            for (int i = position; i < model.TableRows.Count; i++)
                tail.Add(model.GetRowString(model.TableRows[i]));

            for (int i = 0; i < data.Count; i++)
                model.AddRow(settings, -1, true);

            data.AddRange(tail);
            for (int i = 0; i < data.Count && position + i < model.TableRows.Count; i++)
                model.ParseAndUpdateRowFromString(position + i, data[i]);

            model.FixRowsIndexCount();
        }

        /// <summary>
        /// Removes count rows from the 0-based position on. A model that always keeps its first
        /// row keeps it when the whole table goes; that row then waits to be replaced.
        /// </summary>
        public static void RemoveRows(IECAMDataModel model, GeneralSettingsModel settings, int position, int count)
        {
            if (model == null || count <= 0)
                return;

            int before = model.TableRows.Count;
            int[] indexes = Enumerable.Range(position, count).Where(i => i >= 0 && i < before).ToArray();
            if (indexes.Length == 0)
                return;

            model.DeleteRows(settings, true, indexes);

            if (position == 0 && model.TableRows.Count == before - indexes.Length + 1 && model.TableRows.Count > 0)
            {
                // The first row stayed: the row after the block moves up into it.
                if (model.TableRows.Count > 1)
                {
                    model.ParseAndUpdateRowFromString(0, model.GetRowString(model.TableRows[1]));
                    model.DeleteRows(settings, true, 1);
                }
                else
                {
                    model.TableRows[0].IsPlaceholder = true;
                }
            }

            model.FixRowsIndexCount();
        }
    }
}
