/*
 * Declares the contract for an ECAM table's editable data: an observable collection of row models
 * with selection state and an undo model, plus operations that add, delete and convert rows to and
 * from text.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.View.Model.TableEditor;
using System.Collections.ObjectModel;

namespace SyreLio.ECAMTableEditor.Model.Data.DataModels
{
    public interface IECAMDataModel
    {
        UndoModel UndoModel { get; set; }
        ObservableCollection<ECAMTableRowModel> TableRows { get; set; }
        ECAMTableRowModel SelectedRow { get; set; }
        int SelectedIndex { get; set; }
        object[] SelectedItems { get; set; }
        void FixRowsIndexCount();
        void AddRow(GeneralSettingsModel settings, int afterIdx = -1, bool ignoreUndo = false);
        void AddRowsWithData(GeneralSettingsModel settings, string[] data, int AfterIdx, bool ignoreUndo = false);
        /// <summary>
        /// Because indexes is a params array after the optional ignoreUndo, a caller passing
        /// indexes positionally must also pass ignoreUndo.
        /// </summary>
        void DeleteRows(GeneralSettingsModel settings, bool ignoreUndo = false, params int[] indexes);
        string GetRowString(ECAMTableRowModel row);
        void ParseAndUpdateRowFromString(int index, string row);
        void CheckMasterGapConsistent(int index);
    }
}
