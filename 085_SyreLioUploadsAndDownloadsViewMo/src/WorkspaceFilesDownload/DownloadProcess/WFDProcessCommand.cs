/*
 * Starts a download when executed with a DownloadPageModel: the model and the shared PagesModels
 * dictionary are handed to the single WFDProcessWorker created in the constructor, then
 * RunWorkerAsync is called. Any other parameter, including null, is logged as an error and
 * ignored. CanExecute always returns true and CanExecuteChanged is never raised, so the command
 * stays enabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Logging;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess
{
    public class WFDProcessCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WFDProcessCommand));

        private WFDProcessWorker _downloadWorker;


        public Dictionary<DownloadStageEnum, object> PagesModels { get; set; }

        public WFDProcessCommand()
        {
            _downloadWorker = new WFDProcessWorker();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            DownloadPageModel downloadModel = parameter as DownloadPageModel;
            if (downloadModel == null)
            {
                log.Error(string.Format("Wrong parameters {0}, going out", (parameter == null ? "NULL" : parameter.ToString())));
                return;
            }
            // Both properties are set before RunWorkerAsync so the worker starts with them; the
            // one worker is reused, so each Execute replaces the previous model.
            _downloadWorker.DownloadModel = downloadModel;
            _downloadWorker.PagesModels = PagesModels;

            log.Info("Command is executing");
            _downloadWorker.RunWorkerAsync();
            log.Info("Command execution done");
        }
    }
}
