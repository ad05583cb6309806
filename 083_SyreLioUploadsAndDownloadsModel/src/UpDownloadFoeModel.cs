namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// Download of firmware or a PAL file over EtherCAT (FoE) through a GMAS: for a PAL file, its
    /// drive type and version are read when its path is validated.
    /// </summary>
    public class UpDownloadFoeModel : UpDownloadModelBase
    {
        public UpDownloadFoeModel(UploadDownloadWorkingMode uploadDownloadWorkingMode)
            : base(uploadDownloadWorkingMode)
        {
        }

        /// <summary>The GMAS whose network drives receive the file.</summary>
        public ProcessStatus SelectedGMAS { get; set; }

        /// <summary>Version read from the chosen PAL file; empty when none is known.</summary>
        public string PalFileVersion { get; set; }

        /// <summary>Drive type the PAL file is for ("G", "CG", "EG"); empty when none is known.</summary>
        public string PalFileType { get; set; }

        protected override bool IsFileCorrupted()
        {
            if (base.IsFileCorrupted())
                return true;
            string palFileType = string.Empty, palFileVersion = string.Empty;
            if (UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadFoePal)
                DownloadUtilsModel.GetPalFileType(Path, out palFileType, out palFileVersion);
            PalFileType = palFileType;
            PalFileVersion = palFileVersion;
            return false;
        }
    }
}
