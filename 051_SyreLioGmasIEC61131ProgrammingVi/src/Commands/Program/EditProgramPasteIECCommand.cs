/*
 * Forwards a paste request to the editor by firing an EditorCommandPasteArgv through the
 * ProgrammingModel, wrapping either the ProgramModel from the parameter or the ProgramContainer.
 * CanExecute allows paste only for editable, unconnected projects whose EditorContext reports
 * CanPaste.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class EditProgramPasteIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                // Nothing to do
                return;
            }

            // A ProgramModel in the parameter takes precedence; otherwise the container object
            // itself goes into the arguments.
            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null != programContainer))
                {
                    programmingModel.FireEditorCommand(new EditorCommandPasteArgv(programContainer));
                }
            }
            else
            {
                programmingModel.FireEditorCommand(new EditorCommandPasteArgv(program));
            }
        }

        /// <summary>
        /// Resolves the program the same way as Execute, reading Program from a container when
        /// needed.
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
            // Paste changes content, so read-only or connected projects disable it.
            if (((null == program) || ((null == program.Project)
                                       || program.Project.ReadOnly
                                       || program.Project.IsProjectConnected)))
            {
                return false;
            }

            // A missing EditorContext means paste is not offered.
            return ((null != program.EditorContext) && program.EditorContext.CanPaste);
        }
    }
}
