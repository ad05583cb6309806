using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// Finds the variable select in all views.
    /// </summary>
    public class GoToVarDefinitionIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // The project is checked too, because GetVariable reads program.Project without a null
            // check.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null || program.Project == null) return;

            Edit editor = FindEditor(parameter);
            if (editor == null) return;

            VariableModel item = GetVariable(editor, program);
            if (item == null) return;

            model.FireSelectVariable(item);
        }

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
        public override bool CanExecute(object parameter)
        {
            // Same checks as Execute so that the command is enabled only when a variable would be
            // found and selected.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return false;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null || program.Project == null) return false;

            Edit editor = FindEditor(parameter);
            if (editor == null) return false;

            return GetVariable(editor, program) != null;
        }

        /// <summary>
        /// Finds the editor.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Edit.</returns>
        public Edit FindEditor(object parameter)
        {
            // Only a direct editor or a program model is accepted; any other parameter gives null.
            Edit editor = GetEditor(parameter);
            if (editor != null) return editor;
            ProgramModel program = GetProgramModelEx(parameter);
            if (program != null)
            {
                if (program.EditorContext == null) return null;
                return program.EditorContext.Editor;
            }

            return null;
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="program">The program.</param>
        /// <returns>VariableModel.</returns>
        public VariableModel GetVariable(Edit editor, ProgramModel program)
        {
            // The name under the caret in the editor; an empty name means no variable is selected.
            string variableName = editor.GetSymbolName();
            if (string.IsNullOrEmpty(variableName)) return null;
            
            // Scopes are searched from narrowest to widest: program-local first, then global, then
            // retain. A name defined in more than one scope therefore resolves to the
            // program-local one. FindVariable returns nonzero when it finds the name.
            if (program.Project.FindVariable(variableName, program.Name) != 0) return new VariableModel(variableName, program.Name, program.Project);
            if (program.Project.IsGlobalVariable(variableName)) return new VariableModel(variableName, "(Global)", program.Project);
            if (program.Project.IsRetainVariable(variableName)) return new VariableModel(variableName, "(Retain)", program.Project);

            return null;
        }
    }
}
