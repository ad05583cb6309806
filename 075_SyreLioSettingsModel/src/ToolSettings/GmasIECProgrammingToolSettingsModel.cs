/*
 * Resets the IEC programming tool's LoadSavePath to the IEC 61131 projects folder, but only when
 * that folder exists.
 */
using System;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class GmasIECProgrammingToolSettingsModel : ToolSettingsModel
    {
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            // A null model or a folder missing on disk leaves the current LoadSavePath untouched.
            if (userFilesModel == null || !System.IO.Directory.Exists(userFilesModel.IEC61131ProjectsFolder))
                return;
         

            LoadSavePath = userFilesModel.IEC61131ProjectsFolder;
        }
    }
}
