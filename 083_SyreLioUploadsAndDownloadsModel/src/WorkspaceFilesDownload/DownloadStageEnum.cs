/*
 * Names an idle stage and four stages of a workspace files download.
 */
namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public enum DownloadStageEnum
    {
        Idle,
        Firmware,
        DeviceParameters,
        UserPrograms,
        GmasUserFiles
    }
}
