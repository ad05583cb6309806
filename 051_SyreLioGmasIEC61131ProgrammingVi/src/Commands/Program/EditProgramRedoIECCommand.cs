/*
 * Forwards a redo request to the editor by firing an EditorCommandRedoArgv through the
 * ProgrammingModel, built from either the ProgramModel in the parameter or the ProgramContainer.
 * CanExecute allows redo only for editable, unconnected projects whose EditorContext reports
 * CanRedo.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class EditProgramRedoIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                // Nothing to do
                return;
            }

            // A direct ProgramModel wins; otherwise the container object itself, not its Program,
            // goes into the arguments.
            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null != programContainer))
                {
                    programmingModel.FireEditorCommand(new EditorCommandRedoArgv(programContainer));
                }
            }
            else
            {
                programmingModel.FireEditorCommand(new EditorCommandRedoArgv(program));
            }
        }

        /// <summary>
        /// Resolves the program the same way as Execute, reading Program from a container when no
        /// ProgramModel is supplied.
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
            // Redo changes content, so read-only or connected projects disable it.
            if (((null == program) || ((null == program.Project)
                                       || program.Project.ReadOnly
                                       || program.Project.IsProjectConnected)))
            {
                return false;
            }

            // Without an EditorContext redo is reported as unavailable.
            return ((null != program.EditorContext) && program.EditorContext.CanRedo);
        }
    }
}
