/*
 * Names five kinds of GMAS user directory, from error mapping to miscellaneous files.
 */
namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public enum GMASUserDirectoryEnum
    {
        ErrorMapping,
        ECAMTables,
        MotionProfiles,
        GMASUserParameters,
        MiscellaneousUserFiles
    }
}
