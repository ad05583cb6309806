/*
 * Creates a new output-parameter variable for a resolved program, saves the project, and then, on
 * a started task, selects the variable, waits about 3000 ms, resumes database events and fires a
 * programs event carrying the new VariableID. Execute and CanExecute find the target the same way:
 * a ProgramModel in the parameter, else a ProgramContainer's Program, else the program that the
 * variable's project returns for its GroupName. PauseDBEvents on the shared ProgrammingModel is
 * set before creation and cleared on the failure exit or at the end of the task.
 */
using System.Threading.Tasks;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class AddNewProgramOutputParameterIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Returns with no change when no ProgrammingModel or no program with a Project can be
        /// resolved; IsOk is left untouched on those early exits.
        /// </summary>
        public override void Execute(object parameter)
        {
            ProgrammingModel programmingModel = GetProgrammingModel(parameter);
            if ((null == programmingModel))
            {
                // Nothing to do
                return;
            }

            // Each fallback runs only when the lookup before it gave null, so a ProgramModel in
            // the parameter takes precedence over a container or a variable.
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

            // A null result means no variable was created: IsOk becomes false, events are resumed
            // at once and nothing is saved.
            VariableModel newVariable = VariableModel.CreateProgramOutputParameter(program);
            if ((null == newVariable))
            {
                IsOk = false;

                // Proceed and refresh
                programmingModel.PauseDBEvents = false;

                return;
            }

            // The project is saved only after a variable was created.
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

                                          // The flag is cleared only after the sleep, so the pause
                                          // covers the save plus roughly three seconds before the
                                          // event below is raised.
                                          programmingModel.PauseDBEvents = false;
                                          // The event code is passed as a fixed literal together
                                          // with the VariableID of the variable captured by the
                                          // lambda.
                                          programmingModel.FireProgramsEventCrossThread(458753u,
                                                                                        newVariable.VariableID);
                                      });
        }

        /// <summary>
        /// Uses the same target lookup as Execute, but also disables the command for read-only or
        /// connected projects.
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

            // Enabled only for items whose IsProgram() is false; a variable whose GroupName
            // resolves to an item with IsProgram() true disables the command.
            return !program.IsProgram();
        }
    }
}
