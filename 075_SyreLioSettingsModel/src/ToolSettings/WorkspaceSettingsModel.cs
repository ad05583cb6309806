/*
 * Workspace tool settings whose folder reset sets the load/save path to the user files model's
 * workspaces folder.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class WorkspaceSettingsModel : ToolSettingsModel
    {
        public static string SettingsID = "WorkspaceSettings";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.WorkspacesFolder;
        }
    }
}
