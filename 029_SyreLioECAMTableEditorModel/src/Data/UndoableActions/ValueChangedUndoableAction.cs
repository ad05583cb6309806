using SyreLio.Core.Base.Undo;
using SyreLio.ECAMTableEditor.Model.Data.TableActions;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.ECAMTableEditor.Model.Data.UndoableActions
{
    /// <summary>
    /// The change of one value of one row, found by its column and the row's 1-based index in the
    /// data model given to Undo and Redo, so the step applies to whichever table is edited.
    /// </summary>
    public class ValueChangedUndoableAction : IUndoableAction
    {
        private readonly object _oldValue;
        private readonly object _newValue;
        private readonly int _column;
        private readonly int _rowIndex;

        public ValueChangedUndoableAction(object oldValue, object newValue, int column, int rowIndex)
        {
            _oldValue = oldValue;
            _newValue = newValue;
            _column = column;
            _rowIndex = rowIndex;
        }

        public void Undo(object parameter)
        {
            GeneralSettingsModel settings;
            ECAMTableActions.SetCellValue(ECAMTableActions.GetDataModel(parameter, out settings), _column, _rowIndex, _oldValue);
        }

        public void Redo(object parameter)
        {
            GeneralSettingsModel settings;
            ECAMTableActions.SetCellValue(ECAMTableActions.GetDataModel(parameter, out settings), _column, _rowIndex, _newValue);
        }
    }
}
