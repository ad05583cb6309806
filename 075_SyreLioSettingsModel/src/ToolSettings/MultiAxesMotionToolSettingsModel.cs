/*
 * Sets the multi-axes motion tool's LoadSavePath to the user's multi-axes motion folder when
 * folders are reset.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class MultiAxesMotionToolSettingsModel : ToolSettingsModel
    {
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.MultiAxesMotionFolder;
        }
    }
}
