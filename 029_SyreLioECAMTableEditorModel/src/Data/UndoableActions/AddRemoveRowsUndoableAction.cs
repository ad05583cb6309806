using SyreLio.Core.Base.Undo;
using SyreLio.ECAMTableEditor.Model.Data.TableActions;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.ECAMTableEditor.Model.Data.UndoableActions
{
    /// <summary>
    /// Rows added or removed as a block whose first row stands at a 0-based position; the rows are
    /// kept as the row strings of their data model.
    /// </summary>
    public class AddRemoveRowsUndoableAction : IUndoableAction
    {
        private readonly bool _isAdd;
        private readonly int _index;
        private readonly string[] _rows;

        public AddRemoveRowsUndoableAction(bool isAdd, int index, string[] rows)
        {
            _isAdd = isAdd;
            _index = index;
            _rows = rows ?? new string[0];
        }

        public void Undo(object parameter)
        {
            Apply(parameter, !_isAdd);
        }

        public void Redo(object parameter)
        {
            Apply(parameter, _isAdd);
        }

        private void Apply(object parameter, bool add)
        {
            GeneralSettingsModel settings;
            var model = ECAMTableActions.GetDataModel(parameter, out settings);
            if (add)
                ECAMTableActions.InsertRows(model, settings, _index, _rows);
            else
                ECAMTableActions.RemoveRows(model, settings, _index, _rows.Length);
        }
    }
}
