/*
 * Lets a selected tree item report whether it is a file.
 */
namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public interface ISelectedTreeItem
    {
        bool IsFile { get; }
    }
}
