/*
 * Serializable tool settings for move-and-settle: a string-to-string map of settings file paths
 * keyed by target name, a load and save folder taken from the user's files, and two default
 * recording presets kept out of XML serialization.
 */
using SyreLio.Core.Base.Collections;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Settings.Model;
using System;
using System.Xml.Serialization;

namespace SyreLio.MoveAndSettle.Model
{
    [Serializable]
    public class MoveAndSettleSettingsModel : ToolSettingsModel
    {
        public MoveAndSettleSettingsModel() : base() {
            // Built here so that the map is non-null on every new instance before entries are
            // added or loaded.
            this.SettingsFilePathForTargetsName = new SerializableDictionary<string, string>();
        }

        public SerializableDictionary<string, string> SettingsFilePathForTargetsName { get; set; }

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            // Only the load and save path is reset, to the user's move-and-settle folder; other
            // settings stay as they were.
            LoadSavePath = userFilesModel.MoveAndSettleFolder;
        }

        /// <summary>
        /// XmlIgnore keeps both presets out of saved settings, so they are null after XML loading
        /// until code sets them.
        /// </summary>
        [XmlIgnore]
        public RecordingSetup DefaultSingleAxisTestPreset { get; set; }
        [XmlIgnore]
        public RecordingSetup DefaultGroupTestPreset { get; set; }
    }
}
