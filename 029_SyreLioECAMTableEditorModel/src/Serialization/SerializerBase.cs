using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SyreLio.ECAMTableEditor.Model.Data;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.TableSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    /// <summary>
    /// What the cam table file formats share: saving the current sheet, finishing a load, and
    /// looking up tables, rows and axes. Each format overrides the loading and saving it supports;
    /// the others report failure.
    /// </summary>
    public abstract class SerializerBase : IECAMSerializer
    {
        /// <summary>
        /// Whether the load or save was asked for by the user, who may then be asked questions.
        /// </summary>
        public bool UserAction { get; set; }

        public ECAMSerializerErrorMethod ErrorMethodology { get; set; }

        /// <summary>
        /// The name of the table to select once a load is finished.
        /// </summary>
        protected string ActiveTableName { get; set; }

        public virtual bool Load(string path, ECAMMainModel mainModel, TargetModel target)
        {
            return false;
        }

        /// <summary>
        /// Saves the current sheet. A sheet saved in a sheet format takes the file as its own and
        /// counts as unmodified; a single table written to a ".cam" file leaves the sheet as it
        /// was.
        /// </summary>
        public virtual bool Save(string path, ECAMMainModel mainModel)
        {
            if (mainModel == null || mainModel.CurrentSheetModel == null || string.IsNullOrEmpty(path))
                return false;

            var sheet = mainModel.CurrentSheetModel;
            if (!Save(path, sheet))
                return false;

            if (!string.Equals(Path.GetExtension(path), ".cam", StringComparison.InvariantCultureIgnoreCase))
            {
                sheet.FilePath = path;
                sheet.IsDirty = false;
                sheet.LastModifiedDateTime = File.GetLastWriteTime(path);
            }

            return true;
        }

        public virtual bool Save(string path, ECAMMultiTablesModel multiTables)
        {
            return false;
        }

        /// <summary>
        /// The value written for one row of a table.
        /// </summary>
        protected virtual object GetDataValue(ECAMTableModel table, int i)
        {
            var row = GetRow(table, i);
            return row == null ? null : string.Format("{0}, {1}", row.MasterPos, row.SlavePos);
        }

        /// <summary>
        /// Reads the raw rows of the tables, for formats that keep them.
        /// </summary>
        protected virtual void LoadRawTableData(XDocument doc, ECAMMainModel mainModel)
        {
        }

        protected int GetTableCount(ECAMMultiTablesModel multiTables)
        {
            return multiTables == null ? 0 : multiTables.Tables.Count;
        }

        /// <summary>
        /// 1 when the table's master gap is fixed, 0 otherwise: GMAS tables keep the flag in their
        /// settings, drive tables in their data model.
        /// </summary>
        protected int GetFixGap(ECAMTableModel table)
        {
            if (table == null)
                return 0;

            var gmasSettings = table.Settings as GMASECAMTableSettings;
            if (gmasSettings != null)
                return gmasSettings.IsMasterGapFixed ? 1 : 0;

            var driveData = table.DataModel as DriveECAMTableDataModel;
            if (driveData != null)
                return driveData.IsMasterGapFixed ? 1 : 0;

            return 0;
        }

        /// <summary>
        /// The network axis of the controller target with the given name, or null.
        /// </summary>
        protected TargetModel GetGmasNetworkChild(TargetModel target, string name)
        {
            return ECAMMultiTablesModel.FindNetworkChild(target, name);
        }

        /// <summary>
        /// The position units of a network axis, written beside its name; empty for other targets.
        /// </summary>
        protected string GetUnitsForTarget(TargetModel target)
        {
            var axis = target as GMASNetworkTargetModel;
            return axis == null ? string.Empty : axis.PositionDisplayUnits.ToString();
        }

        /// <summary>
        /// The row at the 0-based position, or null past the end.
        /// </summary>
        protected ECAMTableRowModel GetRow(ECAMTableModel table, int index)
        {
            if (table == null || table.DataModel == null || index < 0 || index >= table.DataModel.TableRows.Count)
                return null;
            return table.DataModel.TableRows[index];
        }

        /// <summary>
        /// Gives the loaded sheet its file, selects the named table (the first when none matches),
        /// and leaves every table unapplied and the sheet unmodified.
        /// </summary>
        protected void FinishLoad(ECAMMainModel mainModel, string path, string activeTableName, bool viewAllTablePlots)
        {
            if (mainModel == null || mainModel.CurrentSheetModel == null)
                return;

            var sheet = mainModel.CurrentSheetModel;
            sheet.FilePath = path;
            sheet.Name = Path.GetFileName(path);
            sheet.ViewAllTablePlots = viewAllTablePlots;

            ECAMTableModel active = null;
            if (!string.IsNullOrEmpty(activeTableName))
                active = sheet.Tables.FirstOrDefault(t => t.Name == activeTableName);
            sheet.SelectedTable = active ?? sheet.FirstTable;

            foreach (var table in sheet.Tables)
            {
                table.IsDataDirty = false;
                table.IsApplied = false;
                table.IsDataDirtyAfterApply = false;
            }

            sheet.LastModifiedDateTime = File.Exists(path) ? File.GetLastWriteTime(path) : DateTime.MinValue;
            sheet.IsDirty = false;
        }
    }
}
