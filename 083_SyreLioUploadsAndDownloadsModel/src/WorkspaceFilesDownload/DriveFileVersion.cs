using System;
using System.IO;
using SyreLio.Core.Base.Strings;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// A drive firmware or PAL file (.abs, .gabs, .pbin). A PAL file names its drive type and
    /// version inside; other files carry the version in their name after the first '_'.
    /// </summary>
    public class DriveFileVersion : FileVersion
    {
        private string _version = string.Empty;

        public override string Version
        {
            get { return _version; }
        }

        public DateTime VersionDate { get; private set; }

        /// <summary>Drive type a PAL file is for ("G", "CG", "EG"); empty for other files.</summary>
        public string PalGconType { get; private set; }

        /// <summary>Version read from a PAL file; empty for other files.</summary>
        public string PalFileVersion { get; private set; }

        protected override void SetFileVersion()
        {
            _version = string.Empty;
            PalGconType = string.Empty;
            PalFileVersion = string.Empty;
            if (FileProp == null)
                return;

            VersionDate = FileProp.LastWriteTime;
            if (string.Equals(FileProp.Extension, NotationConventions.PbinExtension, StringComparison.OrdinalIgnoreCase))
            {
                string gconType, palVersion;
                DownloadUtilsModel.GetPalFileType(FileProp.FullName, out gconType, out palVersion);
                PalGconType = gconType;
                PalFileVersion = palVersion;
                _version = palVersion;
            }
            else
            {
                string name = Path.GetFileNameWithoutExtension(FileProp.Name);
                int index = name.IndexOf('_');
                if (index != -1)
                    _version = name.Substring(index + 1);
            }
        }
    }
}
