/*
 * Lets the user pause a running experiment. The command is enabled only when a tool view model is
 * set, its selected target is connected, and the experiment process exists and reports the running
 * state. Executing only sets the process state to pausing. Any exception in either the check or
 * the execute is swallowed, which leaves the previous enabled flag in place.
 */
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.ExperimentBaseTool.ViewModel.Commands
{
    public class ExperimentPauseCommand : ExperimentToolCommand
    {
        protected override void UpdateCanExecute()
        {
            try
            {
                if (this.toolModel != null &&
                    this.toolModel.SelectedTarget != null &&
                    this.toolModel.SelectedTarget.Connected &&
                    this.toolModel.Model != null &&
                    this.toolModel.Model.ExperimentProcess != null &&
                    this.toolModel.Model.ExperimentProcess.ExperimentState == ExperimentState.ExperimentRunning)
                {
                    this.CanExecuteProp = true;
                }
                else
                {
                    this.CanExecuteProp = false;
                }
            }
            catch
            {
            }
        }

        public override void Execute(object parameter)
        {
            try
            {
                this.toolModel.Model.ExperimentProcess.ExperimentState = ExperimentState.ExperimentPausing;
            }
            catch
            {
            }
        }
    }
}
