using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    /// <summary>
    /// Workspace files download: the folder and name of its settings file, and the folder that
    /// environments are exported to and imported from.
    /// </summary>
    [Serializable]
    public class WorkspaceFilesDownloadToolSettingsModel : ToolSettingsModel
    {
        public static string SettingsID = "WorkspaceFilesDownload";

        [XmlAttribute]
        public string SettingsFileName { get; set; }

        [XmlAttribute]
        public string ExportImportFolder { get; set; }

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.WorkspaceFilesDownloadFolder;
            ExportImportFolder = userFilesModel.WorkspaceFilesExportFolder;
        }
    }
}
