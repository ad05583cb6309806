/*
 * Tool settings for the application tools; resetting folders points the load/save path at the user
 * files model's ApplicationToolsFolder.
 */
using SyreLio.Settings.Model.ToolSettings;
using System;

namespace SyreLio.ApplicationTools.Model
{
    [Serializable]
    public class ApplicationToolsSettingsModel : ToolSettingsModel
    {
        #region ToolSettingsModel Members

        public override void ResetFolders(Settings.Model.UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.ApplicationToolsFolder;
        }

        #endregion
    }
}
