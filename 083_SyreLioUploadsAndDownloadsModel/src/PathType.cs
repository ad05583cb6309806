/*
 * Says whether a path is a file to download, a file to upload or a folder.
 */
namespace SyreLio.UploadsAndDownloads.Model
{
	public enum PathType
	{
        FileToDownload,
        FileToUpload,
        Folder
	}
}
