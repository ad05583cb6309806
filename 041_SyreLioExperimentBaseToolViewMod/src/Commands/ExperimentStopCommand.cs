/*
 * Lets the user request a hard stop at any point before the process reports itself stopped,
 * including while paused or pausing, as long as a tool view model is set and its selected target
 * is connected. Executing sets the process state to stopping. Exceptions in the check and the
 * execute are swallowed, so a failed check keeps the last enabled flag.
 */
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.ExperimentBaseTool.ViewModel.Commands
{
    public class ExperimentStopCommand : ExperimentToolCommand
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
                    IsValidState())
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
                this.toolModel.Model.ExperimentProcess.ExperimentState = ExperimentState.ExperimentStopping;
            }
            catch
            {
            }
        }

        private bool IsValidState()
        {
            return !this.toolModel.Model.ExperimentProcess.IsExperimentStopped;
        }
    }
}
