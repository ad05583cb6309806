/*
 * Keeps layout settings for the script manager view: which tool is shown first, two pane heights
 * and three column widths. All are stored as XML attributes. Each setter compares the new value
 * with the old one and raises PropertyChanged only when they differ, so rebinding the same value
 * causes no refresh. ResetFolders points the inherited LoadSavePath at the user's scripts folder.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class GmasScriptManagerToolSettingsModel : ToolSettingsModel, INotifyPropertyChanged
    {
        /// <summary>
        /// These initial values stay in place when the matching XML attribute is absent, because
        /// XmlSerializer only sets the members it finds.
        /// </summary>
        private bool _motionToolFirst = true;
        private double _firstToolHeight = 1;
        private double _secondToolHeight = 1;
        private double _commandsColumnWidth = 1;
        private double _scriptColumnWidth = 1;
        private double _propertiesColumnWidth = 1;

        [XmlAttribute]
        public bool MotionToolFirst
        {
            get { return _motionToolFirst; }
            set
            {
                // Reading through the getter returns the same field, so this works like the direct
                // field comparisons used by the other setters.
                if (MotionToolFirst != value)
                {
                    _motionToolFirst = value;
                    OnPropertyChanged("MotionToolFirst");
                }
            }
        }

        [XmlAttribute]
        public double FirstToolHeight
        {
            get { return _firstToolHeight; }
            set
            {
                // Doubles are compared exactly. Because NaN != NaN is true, assigning NaN raises
                // PropertyChanged every time.
                if (_firstToolHeight != value)
                {
                    _firstToolHeight = value;
                    OnPropertyChanged("FirstToolHeight");
                }
            }
        }

        [XmlAttribute]
        public double SecondToolHeight
        {
            get { return _secondToolHeight; }
            set
            {
                if (_secondToolHeight != value)
                {
                    _secondToolHeight = value;
                    OnPropertyChanged("SecondToolHeight");
                }
            }
        }

        [XmlAttribute]
        public double CommandsColumnWidth
        {
            get { return _commandsColumnWidth; }
            set
            {
                if (_commandsColumnWidth != value)
                {
                    _commandsColumnWidth = value;
                    OnPropertyChanged("CommandsColumnWidth");
                }
            }
        }

        [XmlAttribute]
        public double ScriptColumnWidth
        {
            get { return _scriptColumnWidth; }
            set
            {
                if (_scriptColumnWidth != value)
                {
                    _scriptColumnWidth = value;
                    OnPropertyChanged("ScriptColumnWidth");
                }
            }
        }

        [XmlAttribute]
        public double PropertiesColumnWidth
        {
            get { return _propertiesColumnWidth; }
            set
            {
                if (_propertiesColumnWidth != value)
                {
                    _propertiesColumnWidth = value;
                    OnPropertyChanged("PropertiesColumnWidth");
                }
            }
        }
        /// <summary>
        /// Only LoadSavePath is reset. The layout values are left unchanged.
        /// </summary>
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.GmasScriptsFolder;
        }

        #region Public Event Handlers

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Methods

        /// <summary>
        /// Called only after a value has really changed, from the setters above.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion       
    }
}
