/*
 * Stops a running download: when executed with a DownloadPageModel whose DownloadStatus is
 * Started, it sets the status to Closing and calls the model's Abort. A null or non-model
 * parameter is logged as an error and ignored.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base.Enums;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess
{
    public class WFDProcessStopCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WFDProcessStopCommand));

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            DownloadPageModel uploadModel = parameter as DownloadPageModel;
            if (uploadModel == null)
            {
                log.Error(string.Format("Wrong parameters {0}, going out", (parameter == null ? "NULL" : parameter.ToString())));
                return;
            }

            // Any other status, including Closing from an earlier stop, leaves the model
            // untouched, so a second stop while Closing does not call Abort again.
            if (uploadModel.DownloadStatus == ProcessStatusEnum.Started)
            {
                // Status is set to Closing before Abort is called.
                uploadModel.DownloadStatus = ProcessStatusEnum.Closing;
                uploadModel.Abort();
            }
        }
    }
}
