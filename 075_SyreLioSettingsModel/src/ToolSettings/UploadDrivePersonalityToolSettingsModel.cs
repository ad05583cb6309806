namespace SyreLio.Settings.Model.ToolSettings
{
    [System.Serializable]
    public class UploadDrivePersonalityToolSettingsModel : ToolSettingsModel
    {
        public static string SettingsID = "UploadDrivePersonalitySettings";

        /// <summary>
        /// A personality uploaded from a drive is saved under the user files path.
        /// </summary>
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.UserFilesPath;
        }
    }
}
