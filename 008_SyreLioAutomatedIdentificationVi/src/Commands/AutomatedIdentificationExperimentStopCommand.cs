/*
 * Extends the base stop command to cover a single experiment that runs apart from the main run.
 * The command stays enabled while such an experiment runs, even if the base logic disables it.
 * Stopping it sets the stopping flags and aborts the process instead of calling the base stop. The
 * SingleExperimentRunningChanged subscription moves with the process, so the enabled state follows
 * the current process.
 */
using System;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Commands;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    public class AutomatedIdentificationExperimentStopCommand : ExperimentStopCommand
    {
        protected override void UpdateCanExecute()
        {
            try
            {
                base.UpdateCanExecute();
                // The base result is overridden only when it is false and a single experiment is
                // running. Any exception, such as a failed cast or a null Model, is caught and
                // ignored, leaving CanExecuteProp as last set.
                if (!(CanExecuteProp) && (toolModel != null) && ((AutomatedIdentificationExperimentProcessModel)toolModel.Model.ExperimentProcess).SingleExperimentRunning)
                {
                    CanExecuteProp = true;
                }
            }
            catch
            {
                
            }
        }

        public override void Execute(object parameter)
        {
            // The bode verification data is flagged first, then the process is aborted, then the
            // process IsStopping flag is set.
            if (((AutomatedIdentificationExperimentProcessModel)toolModel.Model.ExperimentProcess).SingleExperimentRunning)
            {
                ((AutomatedIdentificationExperimentSettingsModel) toolModel.Model.ExperimentSettings).BodeVerificationData.IsStopping = true;
                ((AutomatedIdentificationExperimentProcessModel) toolModel.Model.ExperimentProcess).Abort();
                toolModel.Model.ExperimentProcess.IsStopping = true;
            }
            else
            {
               // With no single experiment running, the normal stop behavior of the base command
               // applies.
               base.Execute(parameter);
            }
        }

        protected override void OnExperimentProcessModelChanged(ExperimentProcessModel oldExperimentProcess, ExperimentProcessModel newExperimentProcess)
        {
            base.OnExperimentProcessModelChanged(oldExperimentProcess, newExperimentProcess);
            // Unhooking the old process keeps a replaced process from re-evaluating this command.
            if (oldExperimentProcess != null)
            {
                ((AutomatedIdentificationExperimentProcessModel)oldExperimentProcess).SingleExperimentRunningChanged -= ExperimentProcess_SingleExperimentRunningChanged;
            }


            if (newExperimentProcess != null)
            {
                ((AutomatedIdentificationExperimentProcessModel)newExperimentProcess).SingleExperimentRunningChanged += ExperimentProcess_SingleExperimentRunningChanged;
            }
        }

        private void ExperimentProcess_SingleExperimentRunningChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }
    }
}
