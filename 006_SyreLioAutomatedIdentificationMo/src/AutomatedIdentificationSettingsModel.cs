/*
 * Serializable per-user settings for the tool: remembers the last file path and, when folders are
 * reset, points LoadSavePath at the user's automated identification folder.
 */
using System;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Settings.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.AutomatedIdentification.Model
{
    [Serializable]
    public class AutomatedIdentificationSettingsModel : ToolSettingsModel
    {
        public String LastFilePath { get; set; }

        #region Abstract Method
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.AutomatedIdentificationFolder;
        }
        #endregion
    }
}
