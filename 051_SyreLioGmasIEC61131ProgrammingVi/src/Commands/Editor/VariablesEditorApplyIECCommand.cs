using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// Apply changes to program buffer.
    /// </summary>
    public class VariablesEditorApplyIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // Apply parses the editor text back into the variable list and saves the project only
            // if the import succeeds.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return;

            EditVariablesModel variable = GetEditVariablesModel(parameter);
            if (variable == null || variable.Project == null || variable.EditorContext == null) return;

            var source = variable.EditorContext.Text;

            if (variable.ImportVariables(source))
            {
                variable.Project.SaveProject();

                // The editor is marked unmodified only after saving, so Apply is disabled again
                // until the next edit.
                variable.EditorContext.Editor.SetModified(false);
            }
            else
            {
                // On failure the old output is cleared first, so only the errors from this import
                // are listed.
                model.FireClearOutputMessage();
                foreach (var item in variable.Errors)
                {
                    PrintMessage(model, item);
                    // Pumps the message loop after each error so the output window updates while a
                    // long list is printed.
                    Application.DoEvents();
                }
            }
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

            // Apply changes the project, so it is disabled for read-only or connected projects.
            if (variable.Project.ReadOnly) return false;
            if (variable.Project.IsProjectConnected) return false;

            // Enabled only when there are unsaved edits and the editor allows saving.
            return variable.EditorContext.IsModified && variable.EditorContext.CanSave;
        }
    }
}
