/*
 * Holds recorder tool settings: two folders set by ResetFolders plus three persisted flags for
 * signal lists and index values. Every property here is written as an XML element. Clone returns a
 * shallow copy typed as object.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class RecorderToolSettingsModel : ToolSettingsModel
    {
        private string _recorderSettingsPath;
        private bool _extendedSignalsList;
        private bool _extendedSignalsListForTriggers;

        private bool _saveIndexValuesInFile;

        /// <summary>
        /// LoadSavePath goes to the recorder folder, and the separate settings path goes to the
        /// recorder settings folder.
        /// </summary>
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.RecorderFolder;
            RecorderSettingsPath = userFilesModel.RecorderSettingsFolder;
        }

        [XmlElement]
        public string RecorderSettingsPath { get { return _recorderSettingsPath; } set { _recorderSettingsPath = value; } }

        [XmlElement]
        public bool ExtendedSignalsList { get { return _extendedSignalsList; } set { _extendedSignalsList = value; } }

        [XmlElement]
        public bool ExtendedSignalsListForTriggers { get { return _extendedSignalsListForTriggers; } set { _extendedSignalsListForTriggers = value; } }

        [XmlElement]
        public bool SaveIndexValuesInFile
        {
            get { return _saveIndexValuesInFile;}
            set 
            {
                // The value is stored only when it differs from the current one; the end state is
                // the same either way.
                if (_saveIndexValuesInFile != value)
                    _saveIndexValuesInFile = value;
            }
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly. Since the fields here are bools and strings,
        /// the copy can be changed without affecting this instance. Callers must cast the returned
        /// object.
        /// </summary>
        public object Clone()
        {
            return (RecorderToolSettingsModel)MemberwiseClone();
        }
    }
}
