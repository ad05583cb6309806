using System.Collections.ObjectModel;

namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// Download of a text parameters file: keeps the output log of the run, one ErrorItem per
    /// message, counted per device when the run ends.
    /// </summary>
    public class UpDownloadDwonloadTxtParametersModel : UpDownloadModelBase
    {
        public UpDownloadDwonloadTxtParametersModel(UploadDownloadWorkingMode uploadDownloadWorkingMode)
            : base(uploadDownloadWorkingMode)
        {
            Errors = new ObservableCollection<ErrorItem>();
        }

        public ObservableCollection<ErrorItem> Errors { get; private set; }
    }
}
