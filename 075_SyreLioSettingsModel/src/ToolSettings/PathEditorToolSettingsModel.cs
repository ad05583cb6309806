/*
 * Keeps the path editor tool's settings; ResetFolders points LoadSavePath at the user's path
 * editor folder.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class PathEditorToolSettingsModel : ToolSettingsModel
    {
        /// <summary>
        /// Static identifier; XmlSerializer ignores static fields.
        /// </summary>
        public static string SettingsID = "PathEditor";

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.PathEditorFolder;
        }
    }
}
