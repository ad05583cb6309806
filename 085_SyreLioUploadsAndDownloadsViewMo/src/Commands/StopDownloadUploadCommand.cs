/*
 * Stops the upload or download model passed as the command parameter; the command is always
 * enabled.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.UploadsAndDownloads.Model;

namespace SyreLio.UploadsAndDownloads.ViewModel.Commands
{
    public class StopDownloadUploadCommand : ICommand
    {
        private ILog log = LogManager.GetLogger(typeof(StopDownloadUploadCommand));

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            UpDownloadModelBase model = parameter as UpDownloadModelBase;
            if (model == null)
            {
                // A missing or wrongly typed parameter is logged at fatal level and the call
                // returns without stopping anything.
                log.Fatal("Model is Null");
                return;
            }

            model.Stop();
        }
    }
}
