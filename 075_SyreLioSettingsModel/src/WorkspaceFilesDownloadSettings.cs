/*
 * Passes the category name "WorkspaceFilesDownload" to CategoryItem and adds no members.
 */
using System.Xml.Serialization;
using SyreLio.Core.Base;

namespace SyreLio.Settings.Model
{
    public class WorkspaceFilesDownloadSettings : CategoryItem
    {
        public WorkspaceFilesDownloadSettings() : base("WorkspaceFilesDownload")
        {
        }
    }
}
