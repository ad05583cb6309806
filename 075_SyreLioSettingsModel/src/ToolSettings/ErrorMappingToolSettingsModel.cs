/*
 * Stores error-mapping tool settings and keeps the auto-save path filled from folder broadcasts on
 * the shared Messenger. Each constructor subscribes to the folder-changed event, and so does each
 * clone. The handler adopts a broadcast path only while AutoSavePath is null or empty, so a path
 * that is already set is never overwritten. ResetFolders writes the inherited LoadSavePath, not
 * AutoSavePath.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using SyreLio.Core.Base.Prism;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class ErrorMappingToolSettingsModel : ToolSettingsModel, ICloneable, INotifyPropertyChanged
    {
        #region Constructor & Destructor
        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            LoadSavePath = userFilesModel.ErrorMappingFolder;
        }

        public ErrorMappingToolSettingsModel()
        {
            SubscribeErrorMappingFolderChanged();
        }

        /// <summary>
        /// AutoSavePath is assigned before subscribing. A non-empty folder here makes later
        /// broadcasts have no effect.
        /// </summary>
        public ErrorMappingToolSettingsModel(UserFilesModel userFilesModel)
        {
            AutoSavePath = userFilesModel.ErrorMappingFolder;
            
            SubscribeErrorMappingFolderChanged();
        }

        public void SubscribeErrorMappingFolderChanged()
        {
            Messenger.Instance.GetEvent<ErrorMappingFolderEvent>().Subscribe(OnErrorMappingFolderChanged);
        }
        /// <summary>
        /// Example: if AutoSavePath is null and a broadcast carries "D:\Maps", the path becomes
        /// "D:\Maps" and PropertyChanged fires. A later broadcast of "E:\Maps" is ignored.
        /// </summary>
        private void OnErrorMappingFolderChanged(FolderEventData args)
        {
            if (string.IsNullOrEmpty(AutoSavePath))
            {
                AutoSavePath = args.Path;
            }

        }
        #endregion

        #region PUBLIC PROPERTIES

        [XmlAttribute]
        public int DwellTimeBetweenSamples
        {
            get { return _dwellTimeBetweenSamples; }
            // This setter raises no PropertyChanged, so bound views are not told about changes to
            // it.
            set { _dwellTimeBetweenSamples = value; }
        }

        [XmlAttribute]
        public bool IsSavePositions
        {
            get
            {
                return _isSavePositions;
            }
            set
            {
                _isSavePositions = value;
                OnPropertyChanged("IsSavePositions");
            }
        }

        [XmlAttribute]
        public string AutoSavePath
        {
            get
            {
                return _autoSavePath;
            }
            set
            {
                // Notification fires only when the string actually changes.
                if (_autoSavePath != value)
                {
                    _autoSavePath = value;
                    OnPropertyChanged("AutoSavePath");
                }
            }
        }
        #endregion

        #region PUBLIC EVENT HANDLERS
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region PRIVATE METHODS
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region PUBLIC METHODS
        public object Clone()
        {
            // MemberwiseClone is shallow. It also copies the PropertyChanged backing delegate, so
            // subscribers of the original are notified by the clone too.
            var clonedObj = (ErrorMappingToolSettingsModel)MemberwiseClone();
            // The clone needs its own Messenger subscription so that its empty AutoSavePath can be
            // filled by later broadcasts.
            clonedObj.SubscribeErrorMappingFolderChanged();
            return clonedObj;
        }
        #endregion
        #region PUBLIC FIELDS

        public static string SettingsID = "ErrorMapping";
        #endregion

        #region PRIVATE FIELDS
        private int _dwellTimeBetweenSamples;
        private bool _isSavePositions = false;
        private string _autoSavePath;
        #endregion

    }
}
