/*
 * Holds the parameters upload tool's settings; ResetFolders points LoadSavePath at the same GMAS
 * parameters folder used for download.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class GmasParametersUploadToolSettingsModel : ToolSettingsModel
    {
        /// <summary>
        /// Static key, separate from the download key, so the two tools' settings stay apart.
        /// </summary>
        public static string SettingsID = "GmasParametersUploadSettings";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.GmasParametersFolder;
        }
    }
}
