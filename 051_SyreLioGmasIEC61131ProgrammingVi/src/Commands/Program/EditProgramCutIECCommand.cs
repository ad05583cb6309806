/*
 * Forwards a cut request to the editor by firing an EditorCommandCutArgv through the
 * ProgrammingModel, wrapping either the ProgramModel from the parameter or the ProgramContainer.
 * CanExecute allows it only for editable, unconnected projects whose editor reports CanCut.
 */
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class EditProgramCutIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                // Nothing to do
                return;
            }

            // A direct ProgramModel wins; otherwise the container object itself is passed to the
            // editor arguments.
            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null != programContainer))
                {
                    programmingModel.FireEditorCommand(new EditorCommandCutArgv(programContainer));
                }
            }
            else
            {
                programmingModel.FireEditorCommand(new EditorCommandCutArgv(program));
            }
        }

        /// <summary>
        /// Resolves the program as Execute does, reading Program from a container when no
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
            // Cut changes content, so read-only or connected projects disable it.
            if (((null == program) || ((null == program.Project)
                                       || program.Project.ReadOnly
                                       || program.Project.IsProjectConnected)))
            {
                return false;
            }

            // A null EditorContext counts as "cannot cut".
            return ((null != program.EditorContext) && program.EditorContext.CanCut);
        }
    }
}
