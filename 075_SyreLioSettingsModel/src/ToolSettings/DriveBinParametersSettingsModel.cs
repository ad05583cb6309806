/*
 * Settings for the tool keyed "DriveBinParametersSettingsModel", where ResetFolders replaces any
 * stored LoadSavePath with the drive parameters folder from the given user-files model.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class DriveBinParametersSettingsModel : ToolSettingsModel
    {
        public static string SettingsID = "DriveBinParametersSettingsModel";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.DriveParametersFolder;
        }
    }
}
