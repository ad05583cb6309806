using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Graphic
{
    /// <summary>
    /// For internal use. Edit graphic model editor paste command.
    /// </summary>
    public class EditGraphicPasteIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // The paste is not done here; the model raises an editor command event for the graphic
            // editor to handle.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return;

            GraphicModel graphic = GetGraphicModel(parameter);
            if (graphic == null) return;

            model.FireEditorCommand(new EditorCommandPasteArgv(graphic));
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return false;

            GraphicModel graphic = GetGraphicModel(parameter);
            // Paste changes the graphic, so it is disabled for read-only projects and while the
            // project is connected.
            if (graphic == null || graphic.Project == null || graphic.Project.ReadOnly || graphic.Project.IsProjectConnected) return false;

            // A missing editor context disables the command instead of throwing.
            return graphic.EditorContext != null && graphic.EditorContext.CanPaste;
        }
    }
}
