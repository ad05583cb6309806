using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// For internal use. Edit variables editor find command.
    /// </summary>
    public class VariablesEditorFindIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return;

            EditVariablesModel variable = GetEditVariablesModel(parameter);
            // Unlike the other variables editor commands, this one also checks Editor for null
            // because the dialog needs a live editor.
            if (variable == null || variable.Project == null || variable.EditorContext == null || variable.EditorContext.Editor == null) return;

            // Opens a 400 by 320 find dialog on the editor, seeded with the text to search for.
            FindControl.ShowModal(variable.EditorContext.Editor, GetSelection(parameter, variable.EditorContext.Editor), "", 400d, 320d);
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
            // Find is read-only in effect, so it is enabled whenever an editor exists, even for
            // read-only or connected projects.
            if (variable == null || variable.Project == null || variable.EditorContext == null || variable.EditorContext.Editor == null) return false;

            return true;
        }

        /// <summary>
        /// Gets the selection.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="editor">The editor.</param>
        /// <returns>System.String.</returns>
        private string GetSelection(object parameter, Edit editor)
        {
            // A non-blank string parameter takes priority; otherwise the editor's current
            // selection seeds the search.
            string text = GetString(parameter);
            if (string.IsNullOrWhiteSpace(text)) return editor.GetSelText();
            return text;
        }
    }
}
