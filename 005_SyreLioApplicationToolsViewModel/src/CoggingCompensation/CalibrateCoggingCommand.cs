/*
 * Starts a full cogging compensation run from the cogging page. It first checks that a page, a
 * tool model and a connected target exist, switches the cogging model out of test-only mode and
 * sends a setup command to the drive. It then runs CoggingCommand in compensation mode. That
 * Execute returns only after its modal progress dialog has closed, so the success flag read
 * afterwards reflects the finished run. The page is told about completion only on success.
 */
using System;
using System.Windows.Input;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.ApplicationTools.ViewModel.CoggingCompensation;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Model;
using SyreLio.Recorder.Model;

namespace SyreLio.ApplicationTools.ViewModel.CoggingCompensation
{
    public class CalibrateCoggingCommand : ICommand
    {
        /// <summary>
        /// Always enabled; the real checks happen in Execute, and CanExecuteChanged is never
        /// raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {                
            CoggingPageModel pageModel = parameter as CoggingPageModel;
            ApplicationToolsToolModel toolModel = pageModel != null ? pageModel.AppToolModel : null;

            // A missing page, tool model or target, or a disconnected target, makes the command do
            // nothing and show no message.
            if (pageModel == null || toolModel == null || toolModel.SelectedTarget == null || !toolModel.SelectedTarget.Connected)
            {
                return;
            }

            toolModel.CoggingModel.IsTestOnly = false;
            toolModel.CoggingModel.VerifyDisplay = null;

            string errors;
            ErrorProcessing.DeviceErrorMessage errorMessage;
            // The command is sent with a timeout of 500; on failure the drive's error message is
            // shown and the run does not start.
            if (!toolModel.SelectedDrive.SendCommandCheckErr("NF[3]=0", out errors, out errorMessage, timeout: 500))
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                return;
            }

            CoggingCommand command = new CoggingCommand(false);
            command.Execute(pageModel);

            if (toolModel.CoggingModel.IsSucceeded)
            {
                pageModel.OnCoggingCompleted();
            }
        }

    }
}
