/*
 * Page model with no members beyond those of WFDPageModelBase.
 */
namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class ParametersHandlingModel : WFDPageModelBase
    {
    }
}
