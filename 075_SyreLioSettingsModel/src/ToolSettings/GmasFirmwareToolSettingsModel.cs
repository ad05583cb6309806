/*
 * Keeps the firmware tool's settings; ResetFolders points LoadSavePath at the root user files
 * path.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class GmasFirmwareToolSettingsModel : ToolSettingsModel
    {
        /// <summary>
        /// Static identifier for these settings; XmlSerializer does not write static fields.
        /// </summary>
        public static string SettingsID = "GmasFirmware";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.UserFilesPath;
        }
    }
}
