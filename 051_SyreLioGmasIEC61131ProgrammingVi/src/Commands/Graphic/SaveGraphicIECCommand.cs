/*
 * Asks the programming model to save the graphic found in the command parameter. CanExecute
 * enables this only when the project exists, is writable and is not connected, and when the editor
 * context exists, holds unsaved changes and allows saving.
 */
#region Using Directives

using SyreLio.GmasIEC61131Programming.Model;

#endregion

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Graphic
{
    public class SaveGraphicIECCommand : BaseCommandEx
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

            programmingModel.FireSaveFile(graphic);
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

            // All three conditions must hold. An unmodified graphic disables Save even when
            // CanSave is true, and a missing editor context disables it too.
            return graphic.EditorContext != null && graphic.EditorContext.IsModified && graphic.EditorContext.CanSave;
        }

        #endregion
    }
}
