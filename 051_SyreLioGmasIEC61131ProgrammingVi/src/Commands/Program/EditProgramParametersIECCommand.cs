/*
 * Opens the parameters dialog for a sub-program or UDFB, applies changed parameters to the
 * program, saves its project, and reports the change in the build output. The program comes from
 * GetProgramModelEx or, failing that, from the program named by a VariableModel's GroupName. When
 * parameters change, PauseDBEvents is set before applying them and cleared by a started task after
 * about 3000 ms, which then fires a programs event carrying the ProgramID.
 */
using System.Threading.Tasks;
using System.Windows;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class EditProgramParametersIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel tool = GetProgrammingModel(parameter);
            if ((null == tool))
            {
                // Nothing to do
                return;
            }

            // Execute does not repeat CanExecute's sub-program/UDFB check; it relies on the
            // command being disabled otherwise.
            ProgramModel program = GetProgramModelEx(parameter);
            if ((null == program))
            {
                VariableModel variable = GetVariableModel(parameter);
                if ((null != variable) && ((null != variable.Project)))
                {
                    program = variable.Project.GetProgram(variable.GroupName);
                }

                if ((null == program))
                {
                    // Nothing to do
                    return;
                }
            }

            ProjectModel project = program.Project;
            if ((null == project))
            {
                // Nothing to do
                return;
            }

            // Saving is requested before the dialog is built from the program.
            tool.FireSaveFile(program);
            ProgramProperties programProperties = new ProgramProperties(program);

            // The dialog result becomes IsOk; a false result ends the command with nothing
            // applied.
            IsOk = NewProgramControl.ShowModal(programProperties, Resources.EditProgramParametersIECCommand_Execute_Program_Parameters, true,
                                               ResizeMode.NoResize, 360, 530);
            if (!IsOk)
            {
                // Nothing to do
                return;
            }

            ProgramParameters programParameters = programProperties.Parameters;
            // Null or unchanged parameters end the command without saving, pausing events or
            // printing a build message.
            if (((null == programParameters) || programParameters.IsEqualParameters(program)))
            {
                // Nothing to do
                return;
            }

            // Paused before ApplyParameters and SaveProject, and resumed only by the task started
            // below.
            tool.PauseDBEvents = true;

            programParameters.ApplyParameters(program);
            project.SaveProject();

            Task.Factory.StartNew(() =>
                                      {
                                          // The task waits roughly three seconds after the save
                                          // before resuming events and raising the event with the
                                          // program's ID.
                                          System.Threading.Thread.Sleep(3000);

                                          tool.PauseDBEvents = false;
                                          tool.FireProgramsEventCrossThread(131082u,
                                                                            program.ProgramID);
                                      });

            // Runs immediately, not after the delayed event.
            PrintBuildMessage(tool, string.Format(Resources.EditProgramParametersIECCommand_Execute_Program_parameters_have_been_changed, program.Name));
        }

        /// <summary>
        /// Enabled only for sub-programs or UDFBs that belong to a project; read-only or connected
        /// state is not checked here.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                return false;
            }

            ProgramModel program = GetProgramModelEx(parameter);
            if ((null == program))
            {
                VariableModel variable = GetVariableModel(parameter);
                if ((null != variable) && ((null != variable.Project)))
                {
                    program = variable.Project.GetProgram(variable.GroupName);
                }

                if ((null == program))
                {
                    // Nothing to do
                    return false;
                }
            }

            if ((!program.IsSubProgram())
                && (!program.IsUDFB()))
            {
                // Only for sub and UDFB
                return false;
            }

            ProjectModel project = program.Project;
            return (null != project);
        }
    }
}
