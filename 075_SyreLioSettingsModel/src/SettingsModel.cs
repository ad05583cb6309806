/*
 * Holds the application's persisted settings as one XML-serializable object graph, with one field
 * per settings area, each exposed through a get/set property that the XML serializer reads and
 * writes. Most fields start as default instances, so an XML file that lacks an element leaves that
 * section at its default instead of null. When called, Initialize fills the display name and
 * description of the listed sections from the resource table, keyed by each section's ID.
 * OnFirstSetting applies defaults that depend on screen size and registers the tuning wizard model
 * in the tool-settings dictionary. Perspectives live in a dictionary that is created lazily and
 * reached through GetPerspective and SetPerspective.
 */
using SyreLio.Settings.Model.ApplicationTools;
using SyreLio.Core.Base.Collections;
using SyreLio.Perspectives.Model;
using SyreLio.Settings.Model.Recorder;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Settings.Model.Tuner;
using System.Windows;
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// Main Model Setting
    /// </summary>
    [Serializable]
    public class SettingsModel
    {
        /// <summary>
        /// Has no default, so ActivityType stays null until a setter or the loaded XML supplies it.
        /// </summary>
        private string _activityType;

        /// <summary>
        /// Assigned in the constructor, not here, because its default needs the user files location
        /// taken from FileSystemUtility.
        /// </summary>
        private UserFilesModel _userFilesSettings;

        /// <summary>
        /// Starts null. GetPerspective treats null as an empty set and SetPerspective creates the
        /// dictionary on its first write, so neither depends on the other running first.
        /// </summary>
        private SerializableDictionary<string, Perspective> _currentPerspectives;
        /// <summary>
        /// Starts empty, so CurrentToolsets returns an empty dictionary unless the XML or a caller
        /// assigns another one.
        /// </summary>
        private SerializableDictionary<string, string> _currentToolSets = new SerializableDictionary<string, string>();

        /// <summary>
        /// Replacing this through the GeneralSettings setter compares the SR reading thread flag of
        /// the old and new instances.
        /// </summary>
        private GeneralSettings _generalSettings = new GeneralSettings();

        /// <summary>
        /// This field and the section fields that follow are created with their default
        /// constructors. XmlSerializer builds SettingsModel through its parameterless constructor,
        /// so these instances survive for any element that the file omits.
        /// </summary>
        private LoggerSettings _loggerSettings = new LoggerSettings();

        private TunerSettings _tunerSettings = new TunerSettings();

        private ApplicationToolsSettings _applicationToolsSettings = new ApplicationToolsSettings();

        private RecorderToolSettingsModel _recorderToolSettingsModel = new RecorderToolSettingsModel();

        /// <summary>
        /// Its property is XmlIgnore, so after a load this field always holds this fresh default.
        /// </summary>
        private RecorderGeneralSettings _recorderGeneralSettings = new RecorderGeneralSettings();

        private EtherCATConfigSettings _etherCATConfigSettings = new EtherCATConfigSettings();

        private ErrorMappingSettings _errorMappingSettings = new ErrorMappingSettings();

        private WorkspaceFilesDownloadSettings _workspaceFilesDownloadSettings = new WorkspaceFilesDownloadSettings();

        private UpAndDownArrayFilterSettings _upAndDownArrayFilterSettings = new UpAndDownArrayFilterSettings();

        private TuningWizardToolSettingsModel _tuningWizardToolSettings = new TuningWizardToolSettingsModel();

        private MaestroEventLoggerSettings _maestroEventLoggerSettings = new MaestroEventLoggerSettings();

        private ApplicationToolsToolSettingsModel _applicationToolsToolSettings = new ApplicationToolsToolSettingsModel();

        private EtherCATConfigToolSettingsModel _etherCATConfigToolSettings = new EtherCATConfigToolSettingsModel();

        private ErrorMappingToolSettingsModel _errorMappingToolSettings = new ErrorMappingToolSettingsModel();

        private ECAMTableEditorTableSettingsModel _ecamTableEditorToolSettings = new ECAMTableEditorTableSettingsModel();

        private WorkspaceFilesDownloadToolSettingsModel _workspaceFilesDownloadToolSettings =
            new WorkspaceFilesDownloadToolSettingsModel();

        private UploadArrayFilterToolSettingsModel _uploadArrayFilterToolSettingsModel =
           new UploadArrayFilterToolSettingsModel();

        private MaestroEventLoggerToolSettingsModel _maestroEventLoggerToolSettings = new MaestroEventLoggerToolSettingsModel();

        private SmartTerminalSettings _smartTerminalSettings = new SmartTerminalSettings();

        private VisualizationSettings _visualizationSettings = new VisualizationSettings();

        private FileLocationsSettings _fileLocationsSettings = new FileLocationsSettings();

        private WorkspaceTree _workspaceTree = new WorkspaceTree();

        private CommunicationSettings _communicationSettings = new CommunicationSettings();

        private GmasIECProgrammingSettings _gmasIECProgrammingSettings = new GmasIECProgrammingSettings();

        private ViewSettings _viewSettings = new ViewSettings();

        /// <summary>
        /// Keyed by tool name. AddSettingsToDictionary inserts only new, non-blank keys, and
        /// OnFirstSetting registers the tuning wizard model here.
        /// </summary>
        private SerializableDictionary<string, ToolSettingsModel> _toolSettings = new SerializableDictionary<string, ToolSettingsModel>();

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsModel()
        {
            // FileSystemUtility.Instance must be usable by the time any SettingsModel is built,
            // including the one XmlSerializer builds during a load.
            _userFilesSettings = new UserFilesModel(FileSystemUtility.Instance.DefaultUserFilesLocation);
        }

        [XmlElement]
        public string ActivityType
        {
            get { return _activityType; }
            set { _activityType = value; }
        }

        /// <summary>
        /// This data will save path of the files depend on the toolsets that choosen .
        /// each folder type in the toolset collect to this dictionary and save for the user .
        /// </summary>
        [XmlElement]
        public SerializableDictionary<string, string> CurrentToolsets
        {
            get { return _currentToolSets; }
            set { _currentToolSets = value; }
        }

        [XmlElement]
        public GeneralSettings GeneralSettings
        {
            get { return _generalSettings; }
            // The new value must not be null, because its IsSRReadingThreadEnable flag is read
            // before it is stored.
            set
            {
                // Notifies only on a real change. For example, old false and new true raise the
                // notification on the incoming object, while true and true stay silent.
                if (value.IsSRReadingThreadEnable != _generalSettings.IsSRReadingThreadEnable)
                {
                    // Raised on the incoming instance before it replaces the field, so anything
                    // watching it sees the change.
                    value.NotifySrReadingThreadPropertyChanged();
                }
                _generalSettings = value;
            }
        }

        [XmlElement]
        public LoggerSettings LoggerSettings
        {
            get { return _loggerSettings; }
            set { _loggerSettings = value; }
        }

        [XmlElement]
        public TunerSettings TunerSettings
        {
            get { return _tunerSettings; }
            set { _tunerSettings = value; }
        }

        [XmlElement]
        public ApplicationToolsSettings ApplicationToolsSettings
        {
            get { return _applicationToolsSettings; }
            set { _applicationToolsSettings = value; }
        }

        [XmlElement]
        public RecorderToolSettingsModel RecorderToolSettingsModel
        {
            get { return _recorderToolSettingsModel; }
            set { _recorderToolSettingsModel = value; }
        }

        /// <summary>
        /// Holds recorder general settings
        /// </summary>
        [XmlIgnore]
        public RecorderGeneralSettings RecorderGeneralSettings
        {
            get { return _recorderGeneralSettings; }
            set { _recorderGeneralSettings = value; }
        }

        /// <summary>
        /// This property has no XmlElement attribute, but XmlSerializer still serializes a public
        /// read/write property as an element named after the property. It round-trips the same way
        /// as the attributed properties. The other properties without the attribute below behave
        /// the same.
        /// </summary>
        public EtherCATConfigSettings EtherCATConfigSettings
        {
            get { return _etherCATConfigSettings; }
            set { _etherCATConfigSettings = value; }
        }

        public ErrorMappingSettings ErrorMappingSettings
        {
            get { return _errorMappingSettings; }
            set { _errorMappingSettings = value; }
        }

        public WorkspaceFilesDownloadSettings WorkspaceFilesDownloadSettings
        {
            get { return _workspaceFilesDownloadSettings; }
            set { _workspaceFilesDownloadSettings = value; }
        }

        public UpAndDownArrayFilterSettings UpAndDownArrayFilterSettings
        {
            get { return _upAndDownArrayFilterSettings; }
            set { _upAndDownArrayFilterSettings = value; }
        }

        [XmlElement]
        public TuningWizardToolSettingsModel TuningWizardToolSettings
        {
            get { return _tuningWizardToolSettings; }
            set { _tuningWizardToolSettings = value; }
        }

        public MaestroEventLoggerSettings MaestroEventLoggerSettings
        {
            get { return _maestroEventLoggerSettings; }
            set { _maestroEventLoggerSettings = value; }
        }

        public ApplicationToolsToolSettingsModel ApplicationToolsToolSettings
        {
            get { return _applicationToolsToolSettings; }
            set { _applicationToolsToolSettings = value; }
        }

        public EtherCATConfigToolSettingsModel EtherCATConfigToolSettings
        {
            get { return _etherCATConfigToolSettings; }
            set { _etherCATConfigToolSettings = value; }
        }

        public ErrorMappingToolSettingsModel ErrorMappingToolSettings
        {
            get { return _errorMappingToolSettings; }
            set { _errorMappingToolSettings = value; }
        }

        public ECAMTableEditorTableSettingsModel ECAMTableEditorToolSettings
        {
            get { return _ecamTableEditorToolSettings; }
            set { _ecamTableEditorToolSettings = value; }
        }

        public WorkspaceFilesDownloadToolSettingsModel WorkspaceFilesDownloadToolSettings
        {
            get { return _workspaceFilesDownloadToolSettings; }
            set { _workspaceFilesDownloadToolSettings = value; }
        }

        public UploadArrayFilterToolSettingsModel UploadArrayFilterToolSettingsModel
        {
            get { return _uploadArrayFilterToolSettingsModel; }
            set { _uploadArrayFilterToolSettingsModel = value; }
        }

        public MaestroEventLoggerToolSettingsModel MaestroEventLoggerToolSettings
        {
            get { return _maestroEventLoggerToolSettings; }
            set { _maestroEventLoggerToolSettings = value; }
        }

        [XmlElement]
        public SmartTerminalSettings SmartTerminalSettings
        {
            get { return _smartTerminalSettings; }
            set { _smartTerminalSettings = value; }
        }

        [XmlElement]
        public UserFilesModel UserFilesSettings
        {
            get { return _userFilesSettings; }
            set { _userFilesSettings = value; }
        }

        [XmlElement]
        public VisualizationSettings VisualizationSettings
        {
            get { return _visualizationSettings; }
            set { _visualizationSettings = value; }
        }

        [XmlElement]
        public FileLocationsSettings FileLocationsSettings
        {
            get { return _fileLocationsSettings; }
            set { _fileLocationsSettings = value; }
        }

        [XmlElement]
        public WorkspaceTree WorkspaceTree
        {
            get { return _workspaceTree; }
            set { _workspaceTree = value; }
        }

        [XmlElement]
        public CommunicationSettings CommunicationSettings
        {
            get { return _communicationSettings; }
            set { _communicationSettings = value; }
        }

        [XmlElement]
        public SerializableDictionary<string, Perspective> CurrentPerspectives
        {
            get { return _currentPerspectives; }
            set { _currentPerspectives = value; }
        }

        [XmlElement]
        public GmasIECProgrammingSettings GmasIECProgrammingSettings
        {
            get { return _gmasIECProgrammingSettings; }
            set { _gmasIECProgrammingSettings = value; }
        }

        /// <summary>
        /// Returns null in two cases: when no perspective has been stored yet (dictionary still
        /// null) and when the key is absent. A stored null entry also comes back as null.
        /// </summary>
        public IPerspective GetPerspective(string key)
        {
            if (_currentPerspectives == null)
            {
                return null;
            }
            // Checks the key first, so a missing key yields null instead of the dictionary
            // indexer's exception.
            if (!_currentPerspectives.ContainsKey(key))
            {
                return null;
            }
            return _currentPerspectives[key];
        }

        /// <summary>
        /// Adds a new entry or overwrites an existing one under the same key. The dictionary is
        /// created on first use.
        /// </summary>
        public void SetPerspective(string key, IPerspective perspective)
        {
            if (_currentPerspectives == null)
            {
                _currentPerspectives = new SerializableDictionary<string, Perspective>();
            }
            if (_currentPerspectives.ContainsKey(key))
            {
                // The value is downcast with "as", so an IPerspective that is not a Perspective is
                // stored as null under the key.
                _currentPerspectives[key] = perspective as Perspective;
            }
            else
            {
                _currentPerspectives.Add(key, perspective as Perspective);
            }
        }

        /// <summary>
        /// The explicit element name matches the property name, so the XML tag stays "ViewSettings"
        /// even if the property is renamed.
        /// </summary>
        [XmlElement("ViewSettings")]
        public ViewSettings ViewSettings
        {
            get { return _viewSettings; }
            set { _viewSettings = value; }
        }

        /// <summary>
        /// Any serialized tool entries are loaded into this dictionary. AddSettingsToDictionary
        /// then declines to overwrite keys that already exist.
        /// </summary>
        [XmlElement]
        public SerializableDictionary<string, ToolSettingsModel> ToolSettings
        {
            get { return _toolSettings; }
            set { _toolSettings = value; }
        }

        /// <summary>
        /// This methods is for filling the fields that are ressource for application.
        /// </summary>
        public void Initialize()
        {
            // Each section gets two lookups whose keys are its ID plus "_Name" or "_Description".
            // For an ID "Abc", the keys are "Abc_Name" and "Abc_Description".
            // ResourceManager.GetString returns null for a key that is not in the resources, which
            // leaves that text null. The texts go into whatever instances the fields hold at call
            // time, so a section replaced later through its setter does not get them.
            _workspaceFilesDownloadSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_workspaceFilesDownloadSettings.ID}_Name");

            _workspaceFilesDownloadSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_workspaceFilesDownloadSettings.ID}_Description");

            _errorMappingSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_errorMappingSettings.ID}_Name");
            _errorMappingSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_errorMappingSettings.ID}_Description");

            _generalSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_generalSettings.ID}_Name");
            _generalSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_generalSettings.ID}_Description");

            _loggerSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_loggerSettings.ID}_Name");
            _loggerSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_loggerSettings.ID}_Description");

            _fileLocationsSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_fileLocationsSettings.ID}_Name");
            _fileLocationsSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_fileLocationsSettings.ID}_Description");

            _tunerSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_tunerSettings.ID}_Name");
            _tunerSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_tunerSettings.ID}_Description");

            // The tool-settings models, view settings and recorder tool settings are not labelled
            // by this method. Only the section objects listed here receive a DisplayName and
            // Description.
            _applicationToolsSettings.DisplayName = Properties.SettingsModelResources.ResourceManager.GetString(
                                                                         $"{_applicationToolsSettings.ID}_Name");
            _applicationToolsSettings.Description = Properties.SettingsModelResources.ResourceManager.GetString(
                                                                         $"{_applicationToolsSettings.ID}_Description");

            _recorderGeneralSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_recorderGeneralSettings.ID}_Name");
            _recorderGeneralSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_recorderGeneralSettings.ID}_Description");

            _visualizationSettings.DisplayName = Properties.SettingsModelResources.ResourceManager.GetString(
                                                                     $"{_visualizationSettings.ID}_Name");
            _visualizationSettings.Description = Properties.SettingsModelResources.ResourceManager.GetString(
                                                                     $"{_visualizationSettings.ID}_Description");

            _smartTerminalSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_smartTerminalSettings.ID}_Name");

            _smartTerminalSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_smartTerminalSettings.ID}_Description");

            // _userFilesSettings comes from the constructor, not a field initializer, but it gets
            // the same ID-based labelling as the other sections.
            _userFilesSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_userFilesSettings.ID}_Name");

            _userFilesSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_userFilesSettings.ID}_Description");

            _workspaceTree.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_workspaceTree.ID}_Name");
            _workspaceTree.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_workspaceTree.ID}_Description");

            _etherCATConfigSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_etherCATConfigSettings.ID}_Name");
            _etherCATConfigSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_etherCATConfigSettings.ID}_Description");

            _upAndDownArrayFilterSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_upAndDownArrayFilterSettings.ID}_Name");
            _upAndDownArrayFilterSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_upAndDownArrayFilterSettings.ID}_Description");

            _communicationSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_communicationSettings.ID}_Name");
            _communicationSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_communicationSettings.ID}_Description");

            _gmasIECProgrammingSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_gmasIECProgrammingSettings.ID}_Name");
            _gmasIECProgrammingSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_gmasIECProgrammingSettings.ID}_Description");

            _maestroEventLoggerSettings.DisplayName =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_maestroEventLoggerSettings.ID}_Name");
            _maestroEventLoggerSettings.Description =
                Properties.SettingsModelResources.ResourceManager.GetString(
                    $"{_maestroEventLoggerSettings.ID}_Description");
        }

        /// <summary>
        /// Returns true only when the entry was added. A null, empty or whitespace key, or a key
        /// already present, returns false and leaves the dictionary unchanged. The first
        /// registration under a key wins. A null settingsModel is accepted as a value.
        /// </summary>
        public bool AddSettingsToDictionary(string key, ToolSettingsModel settingsModel)
        {
            if (key == null || string.IsNullOrWhiteSpace(key))
            {
                return false;
            }
            // Goes through the ToolSettings property, so it acts on the dictionary currently
            // assigned, including one replaced by deserialization.
            if (ToolSettings.ContainsKey(key))
            {
                return false;
            }
            ToolSettings.Add(key, settingsModel);
            return true;
        }

        /// <summary>
        /// This method constructor for buid the settings dictionary for all application.
        /// </summary>
        public void OnFirstSetting()
        {
            // The screen check runs once and its result is passed to each section, so all of them
            // agree on the same layout choice.
            Boolean isSmallScreen = IsSmallScreen();
            // This section's first-time setup takes no screen argument, unlike the two calls
            // below.
            _uploadArrayFilterToolSettingsModel.OnFirstSetting();
            _visualizationSettings.OnFirstSetting(isSmallScreen);
            _tuningWizardToolSettings.OnFirstSetting(isSmallScreen);
            // The return value is ignored. If "ExpertTuningToolModel" is already in ToolSettings,
            // for example from a loaded file, the existing entry stays and
            // _tuningWizardToolSettings is not stored under that key.
            AddSettingsToDictionary("ExpertTuningToolModel", _tuningWizardToolSettings);
            if (isSmallScreen)
            {
                // Only the perspective stored under "Motion" is adjusted. If none is stored,
                // GetPerspective returns null and ChangeMotionPerspective does nothing.
                ChangeMotionPerspective(GetPerspective("Motion"));
            }
        }

        /// <summary>
        /// Switches the given perspective to the simple tool layout with fixed splitter positions.
        /// A null perspective is ignored.
        /// </summary>
        public static void ChangeMotionPerspective(IPerspective perspective)
        {
            if (perspective == null)
            {
                return;
            }
            // The changes are written into the perspective object itself, so if it was stored
            // through SetPerspective, the stored entry carries the new layout.
            perspective.ToolLayout = Core.UI.ToolContainer.ToolLayout.Simple;
            // Vertical splitter at 70.0, right splitter at 80.0 and left splitter at 0.0. These
            // are the values a small screen receives through OnFirstSetting.
            perspective.VerticalSplitterPosition = 70.0;
            perspective.RightSplitterPosition = 80.0;
            perspective.LeftSplitterPosition = 0.0;
        }

        /// <summary>
        /// Uses the virtual screen, which spans all monitors, so several monitors are measured
        /// together rather than one at a time.
        /// </summary>
        public static Boolean IsSmallScreen()
        {
            double screenWidth = SystemParameters.VirtualScreenWidth;
            double screenHeight = SystemParameters.VirtualScreenHeight;
            // Matches exactly 1024 wide OR 768 high, within 0.1 to absorb floating-point error.
            // For example, 1024x768 and 1366x768 both return true, and so does 1024x1080. Two
            // 768-high monitors side by side (2048x768) also return true through the height. A
            // screen of 1280x1024 returns false.
            return (Math.Abs(screenWidth - 1024) < 0.1 || Math.Abs(screenHeight - 768) < 0.1);
        }
    }
}
