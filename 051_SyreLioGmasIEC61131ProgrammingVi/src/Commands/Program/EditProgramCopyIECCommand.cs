/*
 * Forwards a copy request to the editor by firing an EditorCommandCopyArgv through the
 * ProgrammingModel, built from either the ProgramModel in the parameter or the ProgramContainer.
 * CanExecute defers to the program's EditorContext.CanCopy.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class EditProgramCopyIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                // Nothing to do
                return;
            }

            // When a ProgramModel is present it is used; otherwise the container itself, not its
            // Program, is wrapped in the arguments.
            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null != programContainer))
                {
                    programmingModel.FireEditorCommand(new EditorCommandCopyArgv(programContainer));
                }
            }
            else
            {
                programmingModel.FireEditorCommand(new EditorCommandCopyArgv(program));
            }
        }

        /// <summary>
        /// Copy is not blocked by read-only or connected projects, unlike cut, paste and redo.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                return false;
            }

            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null == programContainer))
                {
                    // Nothing to do
                    return false;
                }
                program = programContainer.Program;
            }
            if (((null == program) || ((null == program.Project))))
            {
                return false;
            }

            // A program without an EditorContext cannot copy.
            return ((null != program.EditorContext) && program.EditorContext.CanCopy);
        }
    }
}
