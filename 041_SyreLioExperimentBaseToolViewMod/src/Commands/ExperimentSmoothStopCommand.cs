/*
 * Lets the user request a smooth stop. It is enabled only when a tool view model is set, its
 * selected target is connected and the process reports the running state, so a paused or pausing
 * experiment cannot be smooth-stopped. Executing sets the process state to smooth stopping, and
 * exceptions in either method are swallowed.
 */
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.ExperimentBaseTool.ViewModel.Commands
{
    public class ExperimentSmoothStopCommand : ExperimentToolCommand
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
                    IsValidState(this.toolModel.Model.ExperimentProcess.ExperimentState))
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
                this.toolModel.Model.ExperimentProcess.ExperimentState = ExperimentState.ExperimentSmoothStopping;
            }
            catch
            {
            }
        }

        private bool IsValidState(ExperimentState experimentState)
        {
            return experimentState == ExperimentState.ExperimentRunning;
        }
    }
}
