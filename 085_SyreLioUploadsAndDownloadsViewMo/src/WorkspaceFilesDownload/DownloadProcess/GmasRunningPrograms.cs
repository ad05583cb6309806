/*
 * Holds a target model, a flag asking to stop all programs, and a list of program names to stop.
 */
using System.Collections.Generic;
using SyreLio.Target.Model;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess
{
    public class GmasRunningPrograms
    {
        public TargetModel GmasTarget { get; set; }

        public bool StopAllPrograms { get; set; }

        public List<string> ProgramsNameToStop { get; set; }
    }
}
