/*
 * Opens the variable properties editor for a variable whose project is writable and not connected.
 * Database events are paused while the editor is open. A background task resumes them three
 * seconds after the editor returns and then raises a programs event carrying the variable's ID.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable
{
    public class EditVariablePropertiesIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);
            if (pm == null)
                return;

            var variable = GetVariableModelEx(parameter);
            if (variable == null || variable.Project == null)
                return;

            // Pausing before the editor opens keeps the database events caused by the edit from
            // being handled one by one.
            pm.PauseDBEvents = true;

            VariablePropertiesControl.EditVariable(variable, 480, 365);

            // The task runs on a pool thread, which is why the event is fired through the
            // cross-thread method; PauseDBEvents stays true for those 3000 ms.
            Task.Factory.StartNew(() => { Thread.Sleep(3000); pm.PauseDBEvents = false; pm.FireProgramsEventCrossThread(458754u, variable.VariableID); });
        }

        #region ICommand implementation
        public override bool CanExecute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);
            if (pm == null)
                return false;

            var variable = GetVariableModelEx(parameter);
            if (variable == null || variable.Project == null || variable.Project.ReadOnly)
                return false;

            return variable.Project.IsProjectNotConnected;
        }
        #endregion
    }
}
