/*
 * Saves a resolved program and runs its compile check, then reports success or failure in a
 * message box naming the program and its project. The target comes from a ProgramModel in the
 * parameter or, failing that, from a ProgramContainer's Program; there is no variable fallback
 * here. CanExecute enables the command only when the project reports IsProjectNotConnected.
 */
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class CheckProgramIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            // Every missing piece (model, container or program) ends the command silently without
            // a message.
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                // Nothing to do
                return;
            }

            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null == programContainer))
                {
                    // Nothing to do
                    return;
                }
                program = programContainer.Program;
            }
            if ((null == program))
            {
                // Nothing to do
                return;
            }

            // The cursor keeper is disposed when the block ends, including when the save or
            // compile check throws.
            using (new WfCursorKeeper())
            {
                // Saving is requested before CanBeCompiled runs, so the check follows the save
                // request.
                programmingModel.FireSaveFile(program);
                // The ProgrammingModel's OutputBuildHandle is handed to the check.
                if (program.CanBeCompiled(programmingModel.OutputBuildHandle))
                {
                    MessageModelHelper.ShowMessage(string.Format(Resources.CheckProgramIECCommand_Execute_Done_compiling_program,
                                                      program.Name, program.Project.Name),
                                    Resources.CheckProgramIECCommand_Execute_Compiling_Succeeded);
                }
                else
                {
                    // The failure text uses the same formatted string as success; only the caption
                    // and the error-style message differ.
                    MessageModelHelper.ShowErrorMessage(string.Format(Resources.CheckProgramIECCommand_Execute_Done_compiling_program,
                                                      program.Name, program.Project.Name),
                                   Resources.CheckProgramIECCommand_Execute_Compiling_Failed);
                }
            }
        }

        /// <summary>
        /// Resolves the target the same way as Execute.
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

            // ReadOnly is not consulted, so a read-only but unconnected project can still be
            // checked; a null program or project yields false.
            return ((null == program) || ((null == program.Project))
                        ? false
                        : program.Project.IsProjectNotConnected);
        }
    }
}
