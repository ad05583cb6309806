using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// For internal use. Edit variables editor copy command.
    /// </summary>
    public class VariablesEditorCopyIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // Copy does not change the text, so unlike cut and paste it is not blocked by
            // read-only or connected state.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return;

            EditVariablesModel variable = GetEditVariablesModel(parameter);
            if (variable == null || variable.Project == null || variable.EditorContext == null) return;

            // Editor is used without a null check, relying on the editor context always holding
            // one.
            variable.EditorContext.Editor.Copy();
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
        public override bool CanExecute(object parameter)
        {
            // Only the model and context must exist; the project state is not checked because copy
            // does not change anything.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return false;

            EditVariablesModel variable = GetEditVariablesModel(parameter);
            if (variable == null || variable.Project == null || variable.EditorContext == null) return false;

            return variable.EditorContext.CanCopy;
        }
    }
}
