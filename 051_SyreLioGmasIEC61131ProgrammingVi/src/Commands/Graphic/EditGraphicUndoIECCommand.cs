/*
 * Sends an undo request for the graphic found in the command parameter to the programming model as
 * an editor command, and does not undo anything itself. CanExecute also needs a project that
 * exists, is not read-only and is not connected, plus an editor context that reports CanUndo.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Graphic
{
    public class EditGraphicUndoIECCommand : BaseCommandEx
    {
        #region Public Methods

        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }

            var graphic = GetGraphicModel(parameter);
            if (graphic == null)
            {
                return;
            }

            // Whoever handles the fired editor command performs the undo. Execute does not repeat
            // the project and editor checks made in CanExecute.
            programmingModel.FireEditorCommand(new EditorCommandUndoArgv(graphic));
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }

            var graphic = GetGraphicModel(parameter);
            if (graphic == null ||
                graphic.Project == null ||
                graphic.Project.ReadOnly ||
                graphic.Project.IsProjectConnected)
            {
                return false;
            }

            return graphic.EditorContext != null && graphic.EditorContext.CanUndo;
        }

        #endregion
    }
}
