/*
 * Runs a cogging verification when given a CoggingPageModel whose tool model has a connected
 * target. It marks the cogging model as test-only, clears earlier verification data and enables
 * compensation by sending NF[3]=6. If the drive reports an error, the message is shown and the run
 * stops. Otherwise a CoggingCommand built with true is executed on the page model.
 */
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.ErrorProcessing;
using System;
using System.Windows.Input;


namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    public class VerifyCoggingCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            CoggingPageModel page = parameter as CoggingPageModel;
            var toolModel = page != null ? page.AppToolModel : null;
            if (page == null || toolModel == null || toolModel.SelectedTarget == null || !toolModel.SelectedTarget.Connected)
                return;

            toolModel.CoggingModel.IsTestOnly = true;
            toolModel.CoggingModel.VerifyDisplay = null;

            string res;
            DeviceErrorMessage message;
            if (!toolModel.SelectedDrive.SendCommandCheckErr(@"NF[3]=6", out res, out message, 500))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(message);
                return;
            }

            CoggingCommand ReadCommand = new CoggingCommand(true);
            ReadCommand.Execute(page);
        }
    }
}
