using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    /// <summary>
    /// Selects all text in the program editor. The parameter may resolve to a program model or,
    /// failing that, to a program container.
    /// </summary>
    public class EditProgramSelectAllIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            // The program model is tried first. The container is only a fallback, and the event is
            // then raised with the container itself.
            ProgramModel program = GetProgramModel(parameter); // try first to find program model
            if (program == null)
            {
                ProgramContainer pc = GetProgramContainer(parameter); // if can't find program model then  try to finde program container
                if (pc != null)
                    programming.FireEditorCommand(new EditorCommandSelectAllArgv(pc));
                return;
            }
            programming.FireEditorCommand(new EditorCommandSelectAllArgv(program));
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
                // The container's program is read here so the editor state can be checked, even
                // though Execute passes the container on.
                program = pc.Program;
            }

            if (program == null || program.Project == null)
                return false;

            // Select-all is allowed on read-only and connected projects, because it does not
            // change the text.
            return program.EditorContext != null && program.EditorContext.CanSelectAll;
        }
    }
}
