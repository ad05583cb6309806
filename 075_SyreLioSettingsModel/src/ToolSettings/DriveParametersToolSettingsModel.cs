/*
 * Keeps the drive parameters tool's settings; ResetFolders sends LoadSavePath to the user's drive
 * parameters folder.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class DriveParametersToolSettingsModel : ToolSettingsModel
    {
        /// <summary>
        /// Static key for this tool's settings; XmlSerializer skips static fields.
        /// </summary>
        public static string SettingsID = "DriveParametersSettings";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.DriveParametersFolder;
        }
    }
}
