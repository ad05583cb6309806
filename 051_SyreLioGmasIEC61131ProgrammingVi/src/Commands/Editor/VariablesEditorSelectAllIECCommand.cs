using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// For internal use. Edit variables editor select all command.
    /// </summary>
    public class VariablesEditorSelectAllIECCommand : BaseCommandEx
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

            // Editor is used without a null check, relying on the editor context always holding
            // one.
            variable.EditorContext.Editor.SelectAll();
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
        public override bool CanExecute(object parameter)
        {
            // Selecting does not change the text, so read-only and connected projects still allow
            // it.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return false;

            EditVariablesModel variable = GetEditVariablesModel(parameter);
            if (variable == null || variable.Project == null || variable.EditorContext == null) return false;

            return variable.EditorContext.CanSelectAll;
        }
    }
}
