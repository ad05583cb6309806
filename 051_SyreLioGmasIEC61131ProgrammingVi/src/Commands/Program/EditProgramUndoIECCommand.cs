/*
 * Routes an undo request for an IEC program editor through the programming model. Execute and
 * CanExecute find their target the same way: first a program model from the parameter, otherwise a
 * program container. Execute then raises an undo editor command, and CanExecute decides from the
 * project state and the editor context's CanUndo flag.
 */
using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class EditProgramUndoIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            ProgramModel program = GetProgramModel(parameter); // try first to find program model
            if (program == null)
            {
                ProgramContainer pc = GetProgramContainer(parameter); // if can't find program model then  try to finde program container
                // With no program model, the container itself, not its Program, is wrapped in the
                // undo argument. A parameter that gives neither a program model nor a container
                // does nothing.
                if (pc != null)
                    programming.FireEditorCommand(new EditorCommandUndoArgv(pc));
                return;
            }
            programming.FireEditorCommand(new EditorCommandUndoArgv(program));
        }
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            ProgramModel program = GetProgramModel(parameter); // try first to find program model

            if (program == null)
            {
                ProgramContainer pc = GetProgramContainer(parameter); // if can't find program model then  try to finde program container
                if (pc == null)
                    return false;
                program = pc.Program;
            }

            // Undo is refused for a read-only project, while the project is connected, and when
            // the container holds no program.
            if (program == null 
                || program.Project == null 
                || program.Project.ReadOnly
                || program.Project.IsProjectConnected)
                return false;

            return program.EditorContext != null && program.EditorContext.CanUndo;
        }
    }
}
