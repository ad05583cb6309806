using System;
using System.Windows.Input;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Reads every parameter of a paged tool from its drive again: the drive's kept values and
    /// the tool's changes are dropped, and the pages refresh from the drive.
    /// </summary>
    public class ForceUploadCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return DriveCommandUtils.CanSend(parameter);
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            ParametersToolModelWithPages toolModel = (ParametersToolModelWithPages)parameter;
            toolModel.SelectedDrive.ResetParams();
            toolModel.ResetParams(false, false);
            toolModel.RefreshPageModelsStates(UpdateSource.RevertCalled);
        }
    }
}
