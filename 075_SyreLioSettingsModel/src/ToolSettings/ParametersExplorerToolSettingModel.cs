/*
 * Keeps four load/save folders for the parameters explorer: the inherited LoadSavePath plus drive,
 * drive Simpliq and workspace paths, each serialized as an XML element.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class ParametersExplorerToolSettingModel : ToolSettingsModel
    {
        [XmlElement]
        public string LoadDriveSavePath { get; set;}

        [XmlElement]
        public string LoadDriveSimpliqSavePath { get; set;}

        [XmlElement]
        public string LoadWorkspaceSavePath { get; set; }

        /// <summary>
        /// Both drive paths start from the same drive parameters folder. The workspace path uses
        /// the application parameters folder.
        /// </summary>
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.GmasParametersFolder;
            LoadDriveSavePath = userFilesModel.DriveParametersFolder;
            LoadDriveSimpliqSavePath = userFilesModel.DriveParametersFolder;
            LoadWorkspaceSavePath = userFilesModel.ApplicationParametersFolder;
        }
    }
}
