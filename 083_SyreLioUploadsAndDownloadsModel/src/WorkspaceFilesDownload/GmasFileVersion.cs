using System.IO;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    /// <summary>
    /// A controller firmware file (.gms, .pms). Its name holds the version after the first '_'
    /// and the build after the next space, e.g. "GMAS_1.2.3 B12.gms".
    /// </summary>
    public class GmasFileVersion : FileVersion
    {
        private string _version = string.Empty;
        private string _versionBuild = string.Empty;

        public override string Version
        {
            get { return _version; }
        }

        public string VersionBuild
        {
            get { return _versionBuild; }
        }

        protected override void SetFileVersion()
        {
            _version = string.Empty;
            _versionBuild = string.Empty;
            if (FileProp == null)
                return;

            string name = Path.GetFileNameWithoutExtension(FileProp.Name);
            int index = name.IndexOf('_');
            if (index == -1)
                return;

            string[] parts = name.Substring(index + 1).Split(new[] { ' ' }, 2);
            _version = parts[0];
            if (parts.Length > 1)
                _versionBuild = parts[1].Trim();
        }
    }
}
