/*
 * Declares an action enum and a mode enum; SelectAction shares UploadOrDownload's value, zero.
 */
namespace SyreLio.Controls.ViewModel
{
    public enum GMASResourcesConflicPreformedActions
    {
        Download,
        Upload,
        EthConfig,
        None,
    }

    public enum GMASResourcesConflictModes
    {
        UploadOrDownload,
        SelectAction = UploadOrDownload, // the name the view model uses
        UploadOrNewConfiguration,
    }
}
