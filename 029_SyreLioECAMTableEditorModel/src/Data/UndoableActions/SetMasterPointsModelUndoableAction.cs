using SyreLio.Core.Base.Undo;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.Model.Data.TableActions;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.ECAMTableEditor.Model.Data.UndoableActions
{
    /// <summary>
    /// The replacement of a table's master points. Each undo or redo gives the table a fresh copy
    /// of the points, so later edits do not alter what the step restores.
    /// </summary>
    public class SetMasterPointsModelUndoableAction : IUndoableAction
    {
        private readonly MasterPointsModel _newPoints;
        private readonly MasterPointsModel _oldPoints;

        public SetMasterPointsModelUndoableAction(MasterPointsModel newPoints, MasterPointsModel oldPoints)
        {
            _newPoints = newPoints;
            _oldPoints = oldPoints;
        }

        public void Undo(object parameter)
        {
            Apply(parameter, _oldPoints);
        }

        public void Redo(object parameter)
        {
            Apply(parameter, _newPoints);
        }

        private static void Apply(object parameter, MasterPointsModel points)
        {
            GeneralSettingsModel settings;
            var model = ECAMTableActions.GetDataModel(parameter, out settings) as ECAMTableDataModelWithDynamicMaster;
            if (model != null && points != null)
                model.SetMasterPoints(points.CloneReferences(), true);
        }
    }
}
