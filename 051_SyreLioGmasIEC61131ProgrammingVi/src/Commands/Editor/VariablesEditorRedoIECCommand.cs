using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// For internal use. Edit variables editor redo command.
    /// </summary>
    public class VariablesEditorRedoIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // The model is not used here, but requiring it keeps Execute in step with CanExecute.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return;

            EditVariablesModel variable = GetEditVariablesModel(parameter);
            if (variable == null || variable.Project == null || variable.EditorContext == null) return;

            // Editor is not null-checked here; this relies on CanExecute having found an editor
            // context.
            variable.EditorContext.Editor.Redo();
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

            EditVariablesModel variable = GetEditVariablesModel(parameter);
            if (variable == null || variable.Project == null || variable.EditorContext == null) return false;

            // Redo changes the text, so it is blocked for read-only projects and while the project
            // is connected.
            if (variable.Project.ReadOnly) return false;
            if (variable.Project.IsProjectConnected) return false;

            return variable.EditorContext.CanRedo;
        }
    }
}
