/*
 * Sets the status viewer tool's LoadSavePath to the user's status viewer folder whenever folders
 * are reset.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class MaestroStatusViewerToolSettingsModel : ToolSettingsModel
    {
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.MaestroStatusViewerFolder;
        }
    }
}
