using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controls.ViewModel.MessageBoxes;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess
{
    /// <summary>
    /// Command that asks the user to confirm a download before it starts: it opens the validation
    /// message of the download page; closing the message goes on with the download when OK was
    /// chosen. CanExecute is always true.
    /// </summary>
    public class WFDProcessValidationCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WFDProcessValidationCommand));

        /// <summary>
        /// The page models of the stages, by stage, as the download will use them.
        /// </summary>
        public Dictionary<DownloadStageEnum, object> PagesModels { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            DownloadPageViewModel downloadPage = parameter as DownloadPageViewModel;
            if (downloadPage == null)
            {
                log.Error(string.Format("Wrong parameters {0}, going out", (parameter == null ? "NULL" : parameter.ToString())));
                return;
            }

            // The message model is set before the message opens, since closing it reads the model.
            downloadPage.ValidationMessageVM = new ValidationBeforeStartingWFD_VM();
            downloadPage.OpenValidationMessage = true;
        }
    }
}
