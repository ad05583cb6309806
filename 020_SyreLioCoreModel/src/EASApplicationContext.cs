/*
 * Holds one shared context object that gives the rest of the program its settings, status and
 * reference models. Instance and GetInstance create it on first use under a lock.
 * CurrentSettingsModel is built lazily. Each assignment to it copies the floating-tools view
 * setting from DefaultSettingsModel and then raises CurrentSettingsModelChanged, and
 * DeSerilizeSettingsModel loads the model from an XML file through that same setter.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Settings.Model;



namespace SyreLio.Core.Model
{
    public class EASApplicationContext
    {
        private static EASApplicationContext _instance;
        private static readonly ILog log = LogManager.GetLogger(typeof(EASApplicationContext));

        public static EASApplicationContext Instance
        {
            get { return GetInstance(); }
        }

        static object syncRoot = new object();

        /// <summary>
        /// The null check and the creation run inside the same lock, so two threads calling at once
        /// get the same object and only one instance is ever built.
        /// </summary>
        public static EASApplicationContext GetInstance()
        {
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new EASApplicationContext();
                }
              
                return _instance;
            }
        }

        /// <summary>
        /// Format for a component resource path; {0} is inserted into the assembly name part before
        /// MainStyle.xaml.
        /// </summary>
        public readonly string STYLE_PATH_FORMAT = @"/SyreLio.{0}Style;component/MainStyle.xaml";

        private EASApplicationContext()
        {
        }
              

        private SettingsModel _defaultSettingsModel = new SettingsModel();
        public SettingsModel DefaultSettingsModel
        {
            get { return _defaultSettingsModel; }
            set
            {
                _defaultSettingsModel = value;
            }
        }

        private StatusModel _statusModel = new StatusModel();
        public StatusModel StatusModel
        {
            get { return _statusModel; }
        }

        private ExtraPersonalityParamsModel _extraModel;
        public ExtraPersonalityParamsModel ExtraParamsModel
        {
            get { return _extraModel; }
            set 
            {
                _extraModel = value;                
            }
        }

        private ExtraGoldTextualParamsModel _extraGoldTextualParamsModel;
        public ExtraGoldTextualParamsModel ExtraGoldTextualParamsModel
        {
            get { return _extraGoldTextualParamsModel; }
            set
            {
                _extraGoldTextualParamsModel = value;
            }
        }

        private HelpModel _helpSettingsModel;
        public HelpModel HelpSettingsModel
        {
            get { return _helpSettingsModel; }
            set
            {
                _helpSettingsModel = value;
            }
        }


        private DriveCommandReferenceModel _goldCommandReferenceModel;
        public DriveCommandReferenceModel GoldCommandReferenceModel
        {
            get { return _goldCommandReferenceModel; }
            set
            {
                _goldCommandReferenceModel = value;
            }
        }

        private DriveCommandReferenceModel _simplIQCommandReferenceModel;
        public DriveCommandReferenceModel SimplIQCommandReferenceModel
        {
            get { return _simplIQCommandReferenceModel; }
            set
            {
                _simplIQCommandReferenceModel = value;
            }
        }


        public event EventHandler CurrentSettingsModelChanged;
        private SettingsModel _settingsModel;
        /// <summary>
        /// The getter never returns null: when nothing has been assigned, or null was assigned, it
        /// builds an empty SettingsModel.
        /// </summary>
        public SettingsModel CurrentSettingsModel
        {
            get 
            {
                if (_settingsModel == null)
                {
                    _settingsModel = new SettingsModel();
                }
                return _settingsModel; 
            }
            set
            {
                _settingsModel = value;
                // This reads through the getter, so a null assignment is replaced here by a new
                // SettingsModel before FloatingTools is copied from the default model. The copy
                // happens before the event, so subscribers see the final value.
                CurrentSettingsModel.ViewSettings.FloatingTools = _defaultSettingsModel.ViewSettings.FloatingTools;
                if (CurrentSettingsModelChanged != null)
                {
                    CurrentSettingsModelChanged(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// The current user files path is passed to StringHelper as the base, or an empty string
        /// when the settings have no UserFilesSettings.
        /// </summary>
        public static string GetExistingDirectoryName(string path)
        {
            string composedPath = "";
            if (Instance != null && Instance.CurrentSettingsModel != null && Instance.CurrentSettingsModel.UserFilesSettings != null)
            {
                composedPath = Instance.CurrentSettingsModel.UserFilesSettings.UserFilesPath;
            }
            return StringHelper.GetExistingDirectoryName(path, composedPath);
        }

        public void DeSerilizeSettingsModel()
        {
            // check if the file exists
            if (File.Exists("SettingsModelProperties.xml"))
            {
                using (XmlReader reader = XmlReader.Create("SettingsModelProperties.xml"))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SettingsModel));
                    try
                    {
                        // Assigning through the property rather than the field means the loaded
                        // model also gets FloatingTools from the default model and raises
                        // CurrentSettingsModelChanged.
                        CurrentSettingsModel = (SettingsModel)serializer.Deserialize(reader);
                    }
                    catch (Exception ex)
                    {
                        // On a deserialization failure the error is logged and the previous
                        // settings are kept; the exception does not reach the caller.
                        log.Error("Exception when deserializing settings", ex);
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
        }
    }
}
