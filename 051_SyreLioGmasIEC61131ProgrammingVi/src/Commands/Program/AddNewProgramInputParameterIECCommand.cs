/*
 * Creates a new input parameter variable for a program, saves the project, and then selects and
 * announces the variable from a background task. The program is found from the parameter in three
 * steps: a program model, else a program container's Program, else the program named by a
 * variable's GroupName in that variable's project. Execute and CanExecute use the same lookup.
 * Database events on the programming model are paused around the creation and resumed afterwards,
 * and IsOk records whether creation succeeded.
 */
#region Using Directives

using SyreLio.Core.UI;
using SyreLio.GmasIEC61131Programming.Model;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Interop;
using Point = SyreLio.GmasIEC61131Programming.Wrappers.WinAPI.Types.POINT;

#endregion

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class AddNewProgramInputParameterIECCommand : BaseCommandEx
    {
        #region Public Methods

        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }

            var programModel = GetProgramModel(parameter);
            if (programModel == null)
            {
                var programContainer = GetProgramContainer(parameter);
                if (programContainer != null)
                {
                    programModel = programContainer.Program;
                }

                if (programModel == null)
                {
                    var variable = GetVariableModel(parameter);
                    if (variable != null && variable.Project != null)
                    {
                        programModel = variable.Project.GetProgram(variable.GroupName);
                    }
                }
            }

            if (programModel == null || programModel.Project == null)
            {
                return;
            }

            // Events are paused before creation. Each path past this point resumes them: the
            // failure path right away, the success path inside the task.
            programmingModel.PauseDBEvents = true;
            var newVariable = VariableModel.CreateProgramInputParameter(programModel);

            if (newVariable == null)
            {
                IsOk = false;
                programmingModel.PauseDBEvents = false;
                return;
            }

            IsOk = true;
            // The project is saved on the calling thread before the task starts, while events are
            // still paused.
            programModel.Project.SaveProject();
            // The task selects the variable, then waits 3000 ms with events still paused. It then
            // resumes events and raises a program event with the new variable's ID through the
            // cross-thread method, since the task runs off the calling thread.
            Task.Factory.StartNew(() =>
            {
                programmingModel.FireSelectVariable(newVariable);
                Thread.Sleep(3000);
                programmingModel.PauseDBEvents = false;
                programmingModel.FireProgramsEventCrossThread(458753u, newVariable.VariableID);
            });
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }

            var programModel = GetProgramModel(parameter);
            if (programModel == null)
            {
                var programContainer = GetProgramContainer(parameter);
                if (programContainer != null)
                {
                    programModel = programContainer.Program;
                }

                if (programModel == null)
                {
                    var variable = GetVariableModel(parameter);
                    if (variable != null && variable.Project != null)
                    {
                        programModel = variable.Project.GetProgram(variable.GroupName);
                    }
                }
            }

            if (programModel == null ||  programModel.Project == null ||
                programModel.Project.ReadOnly ||
                programModel.Project.IsProjectConnected)
            {
                return false;
            }

            // The command is enabled only when IsProgram() returns false for the resolved model.
            return !programModel.IsProgram();
        }

        #endregion
    }
}
