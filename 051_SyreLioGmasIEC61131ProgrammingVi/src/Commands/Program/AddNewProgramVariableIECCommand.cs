/*
 * Creates a new variable for a resolved program through the VariablePropertiesControl helper,
 * saves the project, and then, on a started task, selects the variable, waits about 3000 ms,
 * resumes database events and fires a programs event with the new VariableID. The target is looked
 * up from a ProgramModel, a ProgramContainer, or the program named by a VariableModel's GroupName,
 * in that order, in both Execute and CanExecute. PauseDBEvents is turned on before the variable is
 * created and turned off either on the failure exit or inside the started task.
 */
using System.Threading.Tasks;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class AddNewProgramVariableIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Silent no-op when the ProgrammingModel or a program with a Project is missing; IsOk is
        /// only set after creation is attempted.
        /// </summary>
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                // Nothing to do
                return;
            }

            // Each later source is consulted only while program is still null, so a directly
            // supplied ProgramModel takes precedence.
            ProgramModel program = GetProgramModel(parameter);
            if ((null == program))
            {
                ProgramContainer programContainer = GetProgramContainer(parameter);
                if ((null != programContainer))
                {
                    program = programContainer.Program;
                }

                if ((null == program))
                {
                    VariableModel variable = GetVariableModel(parameter);
                    if ((null != variable) && ((null != variable.Project)))
                    {
                        program = variable.Project.GetProgram(variable.GroupName);
                    }
                }
            }
            if (((null == program) || ((null == program.Project))))
            {
                // Nothing to do
                return;
            }

            // Wait for GMAS_BACKEND
            programmingModel.PauseDBEvents = true;

            // The two integer arguments are passed through as given; a null return is treated as
            // "nothing created".
            VariableModel newVariable = VariablePropertiesControl.CreateNewVariable(program, 480, 365);
            if ((null == newVariable))
            {
                // On failure events are resumed straight away and the project is not saved.
                IsOk = false;

                // Proceed and refresh
                programmingModel.PauseDBEvents = false;

                return;
            }

            // Reached only with a non-null variable, which the started task captures below.
            IsOk = true;

            // Add and save project
            program.Project.SaveProject();

            // Delay project events until GMAS_BACKEND
            Task.Factory.StartNew(() =>
                                      {
                                          // Clever hack to display the new variable in MainTabControl
                                          programmingModel.FireSelectVariable(newVariable);

                                          // Wait 3 sec for GMAS_BACKEND
                                          System.Threading.Thread.Sleep(3000);

                                          // Cleared only after the three-second sleep, so the
                                          // pause spans the save and the delay before the event is
                                          // raised.
                                          programmingModel.PauseDBEvents = false;
                                          programmingModel.FireProgramsEventCrossThread(458753u,
                                                                                        newVariable.VariableID);
                                      });
        }

        /// <summary>
        /// Same lookup as Execute; read-only or connected projects disable the command.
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
                if ((null != programContainer))
                {
                    program = programContainer.Program;
                }

                if ((null == program))
                {
                    VariableModel variable = GetVariableModel(parameter);
                    if ((null != variable) && ((null != variable.Project)))
                    {
                        program = variable.Project.GetProgram(variable.GroupName);
                    }
                }
            }
            if (((null == program) || ((null == program.Project)
                                       || program.Project.ReadOnly
                                       || program.Project.IsProjectConnected)))
            {
                return false;
            }

            // Unlike the output-parameter command, no IsProgram() check is made, so any resolved
            // program with an editable, unconnected project enables this command.
            return true;
        }
    }
}
