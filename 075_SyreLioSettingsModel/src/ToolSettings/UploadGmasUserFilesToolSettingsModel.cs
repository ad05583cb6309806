namespace SyreLio.Settings.Model.ToolSettings
{
    [System.Serializable]
    public class UploadGmasUserFilesToolSettingsModel : ToolSettingsModel
    {
        public static string SettingsID = "UploadGmasUserFiles";

        /// <summary>
        /// User files uploaded from the controller go to the root of the user files path, where
        /// the download tool takes them from.
        /// </summary>
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.UserFilesPath;
        }
    }
}
