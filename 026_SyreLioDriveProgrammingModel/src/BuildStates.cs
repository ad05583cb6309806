/*
 * Enumerates the phases of a build run (compiling, downloading and uploading), each with its own
 * started, finished and error values, alongside idle, start and stop states.
 */
namespace SyreLio.DriveProgramming.Model
{
    public enum BuildStates
    {
        Idle = 0,
        StartProgram = 1,
        StopRun = 2,
        Compiling = 3,
        CompilingStarted = 4,
        CompilingFinish = 5,
        CompilingError = 6,
        Build = 7,
        Downloading = 8,
        DownloadingStarted = 9,
        DownloadingFinished = 10,
        DownloadError = 11,
        UploadStarted = 12,
        Uploading = 13,
        UploadFinished = 14,
        UploadError = 15
    }
}
