/*
 * Sets the status monitor tool's LoadSavePath to the user's status monitor folder whenever folders
 * are reset.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class StatusMonitorToolSettingsModel : ToolSettingsModel
    {
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.StatusMonitorFolder;
        }
    }
}
