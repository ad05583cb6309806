/*
 * Sets the GMAS axes motion tool's LoadSavePath to the user's axes motion folder when folders are
 * reset.
 */
using System;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class GamsAxesMotionToolSettingsModel : ToolSettingsModel
    {
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.GmasAxesMotionFolder;
        }
    }
}
