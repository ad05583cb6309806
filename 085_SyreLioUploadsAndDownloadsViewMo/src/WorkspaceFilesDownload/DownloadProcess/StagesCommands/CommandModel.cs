/*
 * Pairs an ICommand with the argument its Execute receives, so the two can be queued as one
 * runnable step.
 */
using System.Windows.Input;
using System;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess.StagesCommands
{
    public class CommandModel
    {
        public ICommand Command { get; set; }
        public Object CommandParameter { get; set; }
    }
}
