using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Model;
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
    /// <summary>
    /// Class ShowFBInfoIECCommand.
    /// </summary>
    public class ShowFBInfoIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // All three lookups must succeed, and they run in the same order as CanExecute so the
            // enabled state matches what Execute does.
            ProgrammingModel model = GetProgrammingModel(parameter);
            if (model == null) return;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null) return;

            Edit editor = FindEditor(parameter);
            if (editor == null) return;

            // Null when the editor has no type under the caret or the type is not a known function
            // block; nothing is shown then.
            FBItem item = GetFBItem(editor, program);
            if (item == null) return;

            model.FireShowFBInfo(item);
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

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null) return false;

            Edit editor = FindEditor(parameter);
            if (editor == null) return false;

            // Resolving the item here also applies the instance name to it, so CanExecute has the
            // same side effect as Execute.
            return GetFBItem(editor, program) != null;
        }

        /// <summary>
        /// Finds the editor.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Edit.</returns>
        public Edit FindEditor(object parameter)
        {
            // Only a direct editor or a program model is accepted; graphic and project models give
            // null here.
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
        /// Gets the fb item.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="program">The program.</param>
        /// <returns>FBItem.</returns>
        public FBItem GetFBItem(Edit editor, ProgramModel program)
        {
            // An empty type name means there is no function block to look up.
            string type = editor.GetTypeName();
            if (string.IsNullOrEmpty(type)) return null;

            FBItem item = FBUtil.FindFunctionBlock(program.Project.FunctionBlocks, type);
            if (item == null) return null;

            // The symbol name of the current instance and the program name are applied to the item
            // found, so the info shown refers to this instance.
            string instance = editor.GetSymbolName();
            if (!string.IsNullOrEmpty(type)) item.ApplyInstance(instance, program.Name);
            return item;
        }
    }
}
