/*
 * Holds the parameters download tool's settings; ResetFolders points LoadSavePath at the GMAS
 * parameters folder.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class GmasParametersDownloadToolSettingsModel : ToolSettingsModel
    {
        /// <summary>
        /// Static key for this tool's settings, distinct from the upload tool's key.
        /// </summary>
        public static string SettingsID = "GmasParametersDownloadSettings";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.GmasParametersFolder;
        }
    }
}
