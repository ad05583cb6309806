/*
 * Provides the download tool's settings, whose ResetFolders points LoadSavePath at the root user
 * files path rather than a subfolder.
 */
namespace SyreLio.Settings.Model.ToolSettings
{
    [System.Serializable]
    public class DownloadGmasUserFilesToolSettingsModel : ToolSettingsModel
    {
        /// <summary>
        /// Static, so XmlSerializer does not write it with the settings.
        /// </summary>
        public static string SettingsID = "DownloadGmasUserFiles";


        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.UserFilesPath;
        }
    }
}
