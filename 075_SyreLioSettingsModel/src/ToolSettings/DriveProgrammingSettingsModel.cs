/*
 * Holds drive programming settings: a reset LoadSavePath under the user projects folder plus two
 * options that stay in memory only. Both options carry [XmlIgnore], so XmlSerializer neither saves
 * nor restores them. Because XmlSerializer builds objects through the parameterless constructor, a
 * freshly loaded instance always starts with NewProjectCreateFolder true and CompileLite.
 */
using System;
using SyreLio.Core.Programs;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class DriveProgrammingSettingsModel : ToolSettingsModel
    {
        private bool _newProjectCreateFolder;
        private CompilationMode _compilationMode;

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.DriveUserProjectsFolder;
        }

        /// <summary>
        /// These constructor values are the only source of both options after any load.
        /// </summary>
        public DriveProgrammingSettingsModel()
        {
            string s = LoadSavePath;
            NewProjectCreateFolder = true;
            CompilationMode = CompilationMode.CompileLite;
        }

        [XmlIgnore]
        public bool NewProjectCreateFolder { get { return _newProjectCreateFolder; } set { _newProjectCreateFolder = value; } }

        [XmlIgnore]
        public CompilationMode CompilationMode { get { return _compilationMode; } set { _compilationMode = value; } }
    }
}
