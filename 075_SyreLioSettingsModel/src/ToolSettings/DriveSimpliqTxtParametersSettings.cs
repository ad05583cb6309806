/*
 * Settings keyed "DriveSimpliqTxtParametersSettings", whose ResetFolders replaces the stored
 * LoadSavePath with the drive parameters folder of the given user-files model.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class DriveSimpliqTxtParametersSettings : ToolSettingsModel
    {
        public static string SettingsID = "DriveSimpliqTxtParametersSettings";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.DriveParametersFolder;
        }
    }
}
