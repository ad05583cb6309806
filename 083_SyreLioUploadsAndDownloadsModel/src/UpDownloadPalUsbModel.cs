using SyreLio.UploadsAndDownloads.Model.Properties;

namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// Download of a PAL file over USB to single-axis drives: the chosen file is checked and read
    /// when its path is validated, giving its version and its PAL lists per drive type.
    /// </summary>
    public class UpDownloadPalUsbModel : UpDownloadModelBase
    {
        public UpDownloadPalUsbModel(UploadDownloadWorkingMode uploadDownloadWorkingMode)
            : base(uploadDownloadWorkingMode)
        {
            PalLists = new PalListByDriveTypeModel();
        }

        /// <summary>Version read from the chosen PAL file; null until a file is read.</summary>
        public string PalFileVersion { get; set; }

        public PalListByDriveTypeModel PalLists { get; private set; }

        protected override bool IsFileCorrupted()
        {
            if (base.IsFileCorrupted())
                return true;
            string palFileVersion = null;
            if (!DownloadUtilsModel.AnalyzeFile(Path, ref palFileVersion, false, PalLists))
            {
                ContainerDialogError = Resources.FileSystem_FileCorrupted;
                return true;
            }
            PalFileVersion = palFileVersion;
            return false;
        }
    }
}
