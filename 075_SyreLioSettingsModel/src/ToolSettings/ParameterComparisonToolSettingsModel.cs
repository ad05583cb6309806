/*
 * Resets the parameter comparison tool's LoadSavePath to the drive parameters folder, the same one
 * the drive parameters tool uses.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class ParameterComparisonToolSettingsModel : ToolSettingsModel
    {
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.DriveParametersFolder;
        }
    }
}
