/*
 * Holds the application-tools settings, a cogging compensation settings object and an auto-save
 * folder path, in a form that can be serialized to XML and cloned. When a user files model is
 * given, the path is taken from its application tools folder. Otherwise a messenger folder event
 * fills the path in later, but only while it is still empty. Both constructors subscribe to that
 * event. Listeners see path changes through PropertyChanged and are told of saves through
 * SettingsSavedEvent, which OnSettingsSaved raises.
 */
using SyreLio.Core.Base.Prism;
using SyreLio.Settings.Model.ApplicationTools;
using System;
using System.ComponentModel;
using System.Resources;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class ApplicationToolsToolSettingsModel : ToolSettingsModel, INotifyPropertyChanged, ICloneable
    {
        // *** Fields ***

        #region Fields

        // Events
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler SettingsSavedEvent;

        // Auto save path field
        private string _autoSavePath;

        #endregion

        // *** Properties ***

        #region Properties

        [XmlElement]
        public CoggingCompensationSettings CoggingCompensationSettings
        {
            get { return _coggingCompensationSettings; }
            set { _coggingCompensationSettings = value; }
        }
        private CoggingCompensationSettings _coggingCompensationSettings = new CoggingCompensationSettings();

        [XmlAttribute]
        public string AutoSavePath
        {
            get { return _autoSavePath; }
            set
            {
                // Notifies only on a real change, so assigning the same path again raises no
                // PropertyChanged.
                if ( _autoSavePath != value )
                {
                    _autoSavePath = value;
                    if ( PropertyChanged != null ) PropertyChanged( this, new PropertyChangedEventArgs( "AutoSavePath" ) );
                }
            }
        }

        #endregion

        // *** Constructors ***

        #region Constructors

        public ApplicationToolsToolSettingsModel()
        {
            SubscribeApplicationToolsFolderChanged();
        }

        public ApplicationToolsToolSettingsModel( UserFilesModel userFilesModel )
        {
            // userFilesModel must not be null here; its folder becomes the starting path.
            AutoSavePath = userFilesModel.ApplicationToolsFolder;
            SubscribeApplicationToolsFolderChanged();
        }

        #endregion

        // *** Methods ***

        #region Methods

        public void ResetToFactoryDefaults( UserFilesModel userFilesModel )
        {
            AutoSavePath = userFilesModel.ApplicationToolsFolder;;
            CoggingCompensationSettings.ResetToFactoryDefaults();
        }

        public object Clone()
        {
            // MemberwiseClone shares reference fields, including the event handler lists, with the
            // original.
            ApplicationToolsToolSettingsModel clone = (ApplicationToolsToolSettingsModel)this.MemberwiseClone();
            // Cloning the cogging settings separately keeps edits to the copy from reaching the
            // original.
            clone.CoggingCompensationSettings = (CoggingCompensationSettings)this.CoggingCompensationSettings.Clone();
            return clone;
        }

        private void OnApplicationToolsFolderChanged( FolderEventData args )
        {
            // A path that is already set is kept, so the folder event never overwrites it.
            if ( string.IsNullOrEmpty( AutoSavePath ) ) AutoSavePath = args.Path;
        }

        public void SubscribeApplicationToolsFolderChanged()
        {
            Messenger.Instance.GetEvent<ApplicationToolsFolderEvent>().Subscribe( OnApplicationToolsFolderChanged );
        }

        public void OnSettingsSaved()
        {
            if ( SettingsSavedEvent != null ) SettingsSavedEvent( this, EventArgs.Empty );
        }

        #endregion
    }
}
