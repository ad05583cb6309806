/*
 * Backs the settings dialog by owning one view model per settings page and exposing them both as
 * named properties and, in a fixed order, as TreeList for the dialog to bind to. Every page view
 * model is created by a field initializer, so all of them exist before the constructor runs
 * InitList and wires the SaveData command. SelectedItem holds whichever page is selected and
 * drives HelpKey, which maps that page's runtime type to a help key string. Executing SaveData
 * checks the user-file page, then asks each page to save and publishes a settings-changed
 * notification. IsPageValid reports whether that last attempt passed the check.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.Model;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Settings.Model;
using GalaSoft.MvvmLight.Command;



namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// Raises PropertyChanged only for SelectedItem, IsPageValid and TreeList; the page properties
    /// never raise it when assigned.
    /// </summary>
    public class SettingDialogViewModel : INotifyPropertyChanged, IHelpService
    {
        /// <summary>
        /// Fifteen page view models are held here, each constructed together with this object. The
        /// tuner page, for one, copies the current settings in its own constructor, so its edits
        /// start from the settings as they were at that moment.
        /// </summary>
        private GeneralSettingViewModel _generalSetting = new GeneralSettingViewModel();
        private LoggerSettingViewModel _loggerSetting = new LoggerSettingViewModel();
        private ErrorMappingSettingViewModel _errorMappingSetting = new ErrorMappingSettingViewModel();
        private TerminalSettingsViewModel _terminalSettings = new TerminalSettingsViewModel();
        private RecorderSettingsViewModel _recorderSettings = new RecorderSettingsViewModel();

        private UserFileSettingsViewModel _userFileSettings = new UserFileSettingsViewModel();
        private VisualizationSettingsViewModel _visualizationSettings = new VisualizationSettingsViewModel();
        private WorkspaceSettingsViewModel _workspaceSettings = new WorkspaceSettingsViewModel();
        private EtherCATConfigControlViewModel _etherCATConfigControl = new EtherCATConfigControlViewModel();
        private TunerSettingsControlViewModel _tunerSettingsControl = new TunerSettingsControlViewModel();
        private ApplicationToolsSettingsControlViewModel _applicationToolsSettingsControl = new ApplicationToolsSettingsControlViewModel();
        private UploadArrayFilterPanelViewModel _uploadArrayFilterPanelViewModel = new UploadArrayFilterPanelViewModel();
        private CommunicationSettingsViewModel _communicationSettings = new CommunicationSettingsViewModel();
        private GmasIECProgrammingSettingsViewModel _gmasIECProgrammingSettings = new GmasIECProgrammingSettingsViewModel();
        private MaestroEventLoggerSettingsViewModel _maestroEventLoggerControl=new MaestroEventLoggerSettingsViewModel();


        /// <summary>
        /// Stays null until something is assigned; a null selection makes HelpKey fall back to
        /// "Settings".
        /// </summary>
        private object selectedItem;
        private ObservableCollection<object> _treeList;
        /// <summary>
        /// Typed as object, but this class only ever assigns boolean values to it; it starts true
        /// so a freshly opened dialog counts as valid.
        /// </summary>
        private object isPageValid = true;

        #region Public Properties
        /// <summary>
        /// The page setters only replace the field. TreeList keeps the instance that InitList
        /// added, while SaveDataExecute reads the property, so a page assigned after construction
        /// is saved but is not the one held in the tree.
        /// </summary>
        public GeneralSettingViewModel GeneralSetting
        {
            get { return _generalSetting; }
            set { _generalSetting = value; }
        }

        public LoggerSettingViewModel LoggerSetting
        {
            get { return _loggerSetting; }
            set { _loggerSetting = value; }
        }

        public ErrorMappingSettingViewModel ErrorMappingSetting
        {
            get { return _errorMappingSetting; }
            set { _errorMappingSetting = value; }
        }

        public TerminalSettingsViewModel TerminalSettings
        {
            get { return _terminalSettings; }
            set { _terminalSettings = value; }
        }

        /// <summary>
        /// Gets or sets the recorder settings.
        /// </summary>
        /// <value>
        /// The recorder settings.
        /// </value>
        public RecorderSettingsViewModel RecorderSettings
        {
            get { return _recorderSettings; }
            set { _recorderSettings = value; }
        }

        public UserFileSettingsViewModel UserFileSettings
        {
            get
            {
                return _userFileSettings;
            }
            set
            {
                _userFileSettings = value;
            }
        }

        public VisualizationSettingsViewModel VisualizationSettings
        {
            get
            {
                return _visualizationSettings;
            }

            set
            {
                _visualizationSettings = value;
            }
        }

        public WorkspaceSettingsViewModel WorkspaceSettings
        {
            get
            {
                return _workspaceSettings;
            }

            set
            {
                _workspaceSettings = value;
            }
        }

        public EtherCATConfigControlViewModel EtherCATConfigControl
        {
            get
            {
                return _etherCATConfigControl;
            }
            set
            {
                _etherCATConfigControl = value;
            }
        }

        public TunerSettingsControlViewModel TunerSettingsControl
        {
            get
            {
                return _tunerSettingsControl;
            }
            set
            {
               _tunerSettingsControl = value;
            }
        }

        public ApplicationToolsSettingsControlViewModel ApplicationToolsSettingsControl
        {
            get
            {
                return _applicationToolsSettingsControl;
            }
            set
            {
                _applicationToolsSettingsControl = value;
            }
        }

        /// <summary>
        /// Gets or sets the upload array filter panel view model.
        /// </summary>
        /// <value>
        /// The upload array filter panel view model.
        /// </value>                
        public UploadArrayFilterPanelViewModel UploadArrayFilterPanelViewModel
        {
            get
            {
                return _uploadArrayFilterPanelViewModel;
            }
            set
            {
                _uploadArrayFilterPanelViewModel = value;
            }
        }

        public CommunicationSettingsViewModel CommunicationSettings
        {
            get
            {
                return _communicationSettings;
            }
            set
            {
                _communicationSettings = value;
            }
        }

        public GmasIECProgrammingSettingsViewModel GmasIECProgrammingSettings
        {
            get { return _gmasIECProgrammingSettings; }
            set { _gmasIECProgrammingSettings = value; }
        }


        public MaestroEventLoggerSettingsViewModel MaestroEventLoggerControl
        {
            get
            {
                return _maestroEventLoggerControl;
            }
            set
            {
                _maestroEventLoggerControl = value;
            }
        }


        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the same page is set again;
        /// HelpKey is recomputed from this value each time it is read.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public object IsPageValid
        {
            get { return isPageValid; }
            set
            {
                isPageValid = value;
                OnPropertyChanged("IsPageValid");
            }
        }

        /// <summary>
        /// Assigning a new collection raises PropertyChanged so a bound view swaps lists; adds to
        /// the existing collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<object> TreeList
        {
            get { return _treeList; }
            set
            {
                _treeList = value;
                OnPropertyChanged("TreeList");
            }
        }
        #endregion

        /// <summary>
        /// Field initializers run before this body, so every page already exists when InitList adds
        /// it to the tree.
        /// </summary>
        public SettingDialogViewModel()
        {
            InitList();
            SaveData = new RelayCommand(SaveDataExecute);
        }

        /// <summary>
        /// Adds all fifteen pages in an order that differs from the save order in SaveDataExecute;
        /// for example, TunerSettingsControl is third here but ninth when saving.
        /// </summary>
        private void InitList()
        {
            // Assigning through the property rather than the field raises the TreeList
            // notification before any page is added.
            TreeList = new ObservableCollection<object>();
            TreeList.Add(GeneralSetting);
            TreeList.Add(LoggerSetting);
            TreeList.Add(TunerSettingsControl);
            TreeList.Add(ApplicationToolsSettingsControl);
            TreeList.Add(VisualizationSettings);
            TreeList.Add(WorkspaceSettings);
            TreeList.Add(TerminalSettings);
            TreeList.Add(UserFileSettings);
            TreeList.Add(EtherCATConfigControl);
            TreeList.Add(UploadArrayFilterPanelViewModel);
            TreeList.Add(ErrorMappingSetting);
            TreeList.Add(RecorderSettings);
            TreeList.Add(CommunicationSettings);
            TreeList.Add(GmasIECProgrammingSettings);
            TreeList.Add(MaestroEventLoggerControl);
        }


        #region SaveData
        /// <summary>
        /// Created in the constructor with no CanExecute delegate, so the command can always
        /// execute.
        /// </summary>
        public RelayCommand SaveData { get; set; }

        /// <summary>
        /// Acts as an all-or-nothing gate on the user-file page. Only UserFileSettings is
        /// validated, and if it fails, no page saves and nothing is published.
        /// </summary>
        private void SaveDataExecute()
        {
            // Reset first so that a failure from an earlier attempt does not linger once the data
            // passes.
            IsPageValid = true;
            string message;
            // IsValid supplies the text for the error panel, which is shown with an OK button;
            // IsPageValid then turns false and the method returns before any SaveData call.
            if (!UserFileSettings.IsValid(out message))
            {
                SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowErrorMessagePanel(SettingsDialogResources.InvalidSettingsDataTitle, message, System.Windows.Forms.MessageBoxButtons.OK);
                IsPageValid = false;
                return;
            }

            // Each page commits its own edits in this fixed order, which is independent of the
            // TreeList order.
            ErrorMappingSetting.SaveData();
            GeneralSetting.SaveData();
            LoggerSetting.SaveData();
            TerminalSettings.SaveData();
            UserFileSettings.SaveData();
            VisualizationSettings.SaveData();
            WorkspaceSettings.SaveData();
            EtherCATConfigControl.SaveData();
            TunerSettingsControl.SaveData();
            ApplicationToolsSettingsControl.SaveData();
            UploadArrayFilterPanelViewModel.SaveData();
            RecorderSettings.SaveData();
            CommunicationSettings.SaveData();
            GmasIECProgrammingSettings.SaveData();
            MaestroEventLoggerControl.SaveData();
            // Reached only after all fifteen saves return; an exception thrown by any save skips
            // the publish.
            SettingsChangedEventData.Publish();
        }
        #endregion

        #region Cencel
        public RelayCommand Cencel { get; set; }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so other code can raise change events for this object; the null check covers the
        /// case where nothing is subscribed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }       
        #endregion

        #region IHelpService Members

        /// <summary>
        /// Tests SelectedItem's runtime type against each page type in turn and returns the first
        /// match. For example, selecting TreeList[2], the tuner page, yields "TunerSettingsPanel".
        /// A null selection, or any object not of these fifteen types, reaches the last branch and
        /// yields "Settings".
        /// </summary>
        public string HelpKey
        {
            get
            {
                if (SelectedItem is GeneralSettingViewModel)
                {
                    return "GeneralSettingsPanel";
                }
                else if (SelectedItem is LoggerSettingViewModel)
                {
                    return "LoggerSettingsPanel";
                }
                else if (SelectedItem is ErrorMappingSettingViewModel)
                {
                    return "ErrorMappingSettingsPanel";
                }
                else if (SelectedItem is TerminalSettingsViewModel)
                {
                    return "TerminalSettingsPanel";
                }
                else if (SelectedItem is UserFileSettingsViewModel)
                {
                    return "UserFilesSettingsPanel";
                }
                else if (SelectedItem is VisualizationSettingsViewModel)
                {
                     return "VisualizationSettingsPanel";
                }
                else if (SelectedItem is WorkspaceSettingsViewModel)
                {
                     return "WorkspaceSettingsPanel";
                }
                else if (SelectedItem is EtherCATConfigControlViewModel)
                {
                     // The EtherCAT and upload-filter pages return element-host names rather than
                     // panel names; each string is returned verbatim, so changing one changes the
                     // key callers receive.
                     return "EtherCATConfigElementHost";
                }
                else if (SelectedItem is TunerSettingsControlViewModel)
                {
                     return "TunerSettingsPanel";
                }
                else if (SelectedItem is ApplicationToolsSettingsControlViewModel)
                {
                     return "ApplicationToolsSettingsPanel";
                }
                else if (SelectedItem is UploadArrayFilterPanelViewModel)
                {
                     return "UploadArrayFilterElementHost";
                }
                else if (SelectedItem is RecorderSettingsViewModel)
                {
                     return "RecorderSettingsPanel";
                }
                else if (SelectedItem is CommunicationSettingsViewModel)
                {
                     return "CommunicationSettingsPanel";
                }
                else if (SelectedItem is GmasIECProgrammingSettingsViewModel)
                {
                    return "GmasIECProgrammingSettingsPanel";
                }
                else if (SelectedItem is MaestroEventLoggerSettingsViewModel)
                {
                    return "MaestroEventLoggerSettingsPanel";
                }
                else 
                {
                     return "Settings";
                }
            }
        }

        #endregion
    }
}
