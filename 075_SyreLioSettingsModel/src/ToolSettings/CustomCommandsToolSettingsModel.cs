/*
 * Sets the custom-commands tool's LoadSavePath to the drive command macros folder of the given
 * user files model when folders are reset.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class CustomCommandsToolSettingsModel : ToolSettingsModel
    {
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.DriveCommandMacrosFolder;
        }
    }
}
