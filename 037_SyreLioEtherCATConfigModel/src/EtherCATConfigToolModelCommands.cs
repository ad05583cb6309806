using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model.Properties;
using SyreLio.EtherCATConfig.Model.Topology;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The state the configuration commands share through the tool model: the controller being
    /// configured, the results of the last command, scan and compare, the cycle times, and the
    /// events that hand a step over to the pages and dialogs.
    /// </summary>
    public partial class EtherCATConfigToolModel
    {
        private MaestroTargetModel gmasTarget;
        private QueuedWorker queuedWorker;
        private EtherCATConfigToolSettingsModel settingsModel;

        #region Events

        /// <summary>Raised when the whole tree must be rebuilt from ConfigMain.</summary>
        public event EventHandler UpdateTreeEvent;

        /// <summary>Raised when the mailbox page must forget the slave it showed last.</summary>
        public event EventHandler CancelMailboxOldSelectSlaveEvent;

        /// <summary>Raised when the scan differs from the configuration; the dialog sets CompareAccept.</summary>
        public event EventHandler ShowCompareDialogEvent;

        /// <summary>Raised to let the user pick one of ListDeviceRevision; the dialog sets SelectDeviceRevision.</summary>
        public event EventHandler ShowSelectDeviceRevisionDialogEvent;

        public event EventHandler ShowManageTemplateUserInitDialogEvent;

        public event EventHandler ShowManageTemplateFmmuInputDialogEvent;

        public event EventHandler ShowManageTemplateFmmuOutputDialogEvent;

        /// <summary>Raised after another configuration has been loaded.</summary>
        public event EventHandler SelectionNodeChanged;

        /// <summary>Raised when the master was stopped and the background worker must end.</summary>
        public event EventHandler ConfigWorkerCancelation;

        /// <summary>The start-up command page adds, edits or deletes the selected slave's user commands.</summary>
        public event EventHandler AddInitUserCommandEvent;

        public event EventHandler EditInitUserCommandEvent;

        public event EventHandler DeleteInitUserCommandEvent;

        public event EventHandler DeleteAllInitUserCommandEvent;

        /// <summary>Raised after a template's start-up commands were added to the selected slave.</summary>
        public event EventHandler ApplyInitUserCommandEvent;

        /// <summary>Opens, updates and closes the wait dialog of a mailbox read (MailboxWaitedDialogEventArgs).</summary>
        public event EventHandler MailboxWaitedDialogEvent;

        /// <summary>Raised when the user cancels the mailbox read in the wait dialog.</summary>
        public event EventHandler CancelMailboxWaitedDialogEvent;

        #endregion

        #region Properties

        /// <summary>The controller whose network is configured; setting it reads the controller's configuration (NewMaestroTarget).</summary>
        public MaestroTargetModel GMASTarget
        {
            get { return gmasTarget; }
            set
            {
                gmasTarget = value;
                NotifyPropertyChanged("GMASTarget");
                OnNewMaestroTarget();
            }
        }

        /// <summary>
        /// The tool's settings, kept in the project settings under the tool's ID and created with
        /// the user folders the first time.
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (settingsModel == null)
                {
                    SettingsModel projectSettings = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (projectSettings.ToolSettings.ContainsKey(this.ID))
                    {
                        settingsModel = projectSettings.ToolSettings[this.ID] as EtherCATConfigToolSettingsModel;
                    }
                    else
                    {
                        settingsModel = new EtherCATConfigToolSettingsModel();
                        settingsModel.ResetFolders(projectSettings.UserFilesSettings);
                        projectSettings.ToolSettings[this.ID] = settingsModel;
                    }
                }
                return settingsModel;
            }
            set { settingsModel = value as EtherCATConfigToolSettingsModel; }
        }

        /// <summary>Runs the long configuration steps one after another, away from the UI thread.</summary>
        public QueuedWorker QueuedWorker
        {
            get { return queuedWorker ?? (queuedWorker = new QueuedWorker()); }
        }

        /// <summary>The result of the last command that reports through the tool model.</summary>
        public bool StatusICommand { get; set; }

        /// <summary>Whether the configuration holds every slave found on the bus.</summary>
        public bool FullConfiguration { get; set; }

        /// <summary>Set by download and scan: the controller's configuration was changed.</summary>
        public bool ChangeConfiguration { get; set; }

        /// <summary>Whether a parameter was changed since the configuration was last downloaded.</summary>
        public bool ChangedConfigurationParameter { get; set; }

        /// <summary>Non-zero while the master runs with a configuration that does not match the bus.</summary>
        public uint WrongConfiguration { get; set; }

        /// <summary>Set when the master reported an error that needs configuration mode again.</summary>
        public bool GeneralError { get; set; }

        /// <summary>Whether the configuration is made from a scan (the axes are created anew).</summary>
        public bool NewConfigurationMode { get; set; }

        public bool ExitConfig { get; set; }

        /// <summary>Whether the loaded file came from an older version and its process images must be rebuilt.</summary>
        public bool OlderVersionConfig { get; set; }

        public bool OnlineMasterOnly { get; set; }

        /// <summary>The controller's address, for the EtherCAT client.</summary>
        public string IpAddress { get; set; }

        public string StartIPAddress { get; set; }

        public string SubnetMask { get; set; }

        public string DefaultGateway { get; set; }

        /// <summary>The resource ID of the configuration file on the controller.</summary>
        public string ResID { get; set; }

        /// <summary>The controller's resource folder, where Config.xml is kept.</summary>
        public string PathFolderGMASResource { get; set; }

        /// <summary>Cycle time of the bus, in microseconds.</summary>
        public uint CycleTime { get; set; }

        /// <summary>Mailbox cycle time, in microseconds.</summary>
        public uint MBCycleTime { get; set; }

        /// <summary>The result of comparing the last scan with the configuration.</summary>
        public ScanAccept BCompareDriveList { get; set; }

        /// <summary>The user's answer in the compare dialog; None while it is open.</summary>
        public Accept CompareAccept { get; set; }

        /// <summary>The slaves found by the last scan, by position.</summary>
        public Dictionary<int, DriveInfo> NewScanDriverList { get; set; }

        /// <summary>The candidate devices for a slave whose revision has no description.</summary>
        public List<DeviceEtherCAT> ListDeviceRevision { get; set; }

        /// <summary>The device the user picked from ListDeviceRevision; null when none.</summary>
        public DeviceEtherCAT SelectDeviceRevision { get; set; }

        public bool IsQuestionDownloadConfiguration { get; set; }

        /// <summary>Whether the user agreed to download when asked.</summary>
        public bool ResultQuestionDownloadConfiguration { get; set; }

        public EtherCATTopologyModel TopologyModel { get; set; }

        /// <summary>The network card the master uses.</summary>
        public string NetworkCard
        {
            get { return ConfigMain.Master.NetworkCard; }
        }

        public int AutoRecoveryTimeout
        {
            get { return ConfigMain.Master.AutoRecoveryTimeout; }
        }

        /// <summary>Whether the lines of the file are trimmed when it is sent to the master.</summary>
        public bool IsSCompressConfigurationFile
        {
            get
            {
                var settings = SettingsModel as EtherCATConfigToolSettingsModel;
                return settings != null && settings.IsSCompressConfigurationFile;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The default name of the slave at a bus position (0 = first): a drive is "a01", "a02"
        /// ..., any other device "i01", ..., numbered by position as the controller's children
        /// are. Without a device description the own vendor's slaves count as drives.
        /// </summary>
        public static string GetSlaveName(short position, uint vendorId, DeviceEtherCAT device)
        {
            bool isDrive = device != null
                ? (device.Profile != null && device.Profile.ProfileNo == 402) || device.DeviceType == 402
                : vendorId == Utility.GallerexVendorID;
            int number = position + 1;
            return (isDrive ? "a" : "i") + (number < 10 ? "0" + number : number.ToString());
        }

        /// <summary>The name of the configured slave at a bus position; empty when there is none.</summary>
        public string GetSlaveNameById(int position)
        {
            foreach (SlaveConfig slaveConfig in ConfigMain.SlaveConfigList)
            {
                if (-slaveConfig.SlaveMain.AutoIncAddr == position)
                    return slaveConfig.SlaveMain.SlaveName;
            }
            return string.Empty;
        }

        /// <summary>The configured slaves by bus position, in the form a scan gives them.</summary>
        public Dictionary<int, DriveInfo> GetDriveList()
        {
            var driveList = new Dictionary<int, DriveInfo>();
            foreach (SlaveConfig slaveConfig in ConfigMain.SlaveConfigList)
            {
                driveList[-slaveConfig.SlaveMain.AutoIncAddr] = slaveConfig.SlaveMain.GetDriveInfo();
            }
            return driveList;
        }

        /// <summary>A slave without a device yet, at a bus position (0 = first).</summary>
        public SlaveConfig NewSlaveConfig(string name, int position)
        {
            var slaveConfig = new SlaveConfig();
            slaveConfig.SlaveMain.SlaveName = name;
            slaveConfig.SlaveMain.AutoIncAddr = -position;
            return slaveConfig;
        }

        public void SetValidateTimeout(SlaveConfig slaveConfig)
        {
            ConfigMain.SetValidateTimeout(slaveConfig);
        }

        /// <summary>Gives the master and every slave the tool's mailbox cycle time.</summary>
        public void SetMailboxCycleTime()
        {
            ConfigMain.Master.MailboxCycleTime = (int)MBCycleTime;
            foreach (SlaveConfig slaveConfig in ConfigMain.SlaveConfigList)
            {
                slaveConfig.MailboxCycleTime = (int)MBCycleTime;
            }
        }

        /// <summary>
        /// Writes the tool's cycle times into the master part of the configuration before it is
        /// downloaded; false when there is no cycle time.
        /// </summary>
        public bool DefineCycleTime()
        {
            if (CycleTime == 0)
                return false;
            ConfigMain.Master.CycleTime = (int)CycleTime;
            ConfigMain.Master.MailboxCycleTime = (int)MBCycleTime;
            return true;
        }

        /// <summary>
        /// Hands the controller's addresses and resource ID to a configuration that was just made
        /// or read, and clears the slave selection.
        /// </summary>
        public void InitializationData()
        {
            if (ConfigMain == null)
                return;
            ConfigMain.IpAddress = IpAddress;
            ConfigMain.StartIPAddress = StartIPAddress;
            ConfigMain.SubnetMask = SubnetMask;
            ConfigMain.DefaultGateway = DefaultGateway;
            ConfigMain.ResID = ResID;
            SelectedSlaveConfig = null;
        }

        /// <summary>Assigns a slave's process data to its sync managers, as read from the file.</summary>
        public void EditSlaveConfigDate(SlaveConfig slaveConfig)
        {
            Dictionary<int, List<string>> dict = ConfigMain.InitilizeSlave(slaveConfig);
            InitialFromFmmu(dict, slaveConfig.SlaveMain, false);
        }

        /// <summary>Gives the configuration the state-change timeouts from the tool's settings.</summary>
        public void UpdateSettingsModel()
        {
            var settings = SettingsModel as EtherCATConfigToolSettingsModel;
            if (settings == null || ConfigMain == null)
                return;
            ConfigMain.ValidateTimeoutToPo = (int)settings.TimeoutsToPo;
            ConfigMain.ValidateTimeoutToB = (int)settings.TimeoutsToB;
            ConfigMain.ValidateTimeoutSoToOp = (int)settings.TimeoutsFromSotoOP;
        }

        /// <summary>Writes the configuration to Config.xml in the controller's resource folder.</summary>
        public bool SaveXMLFile(string description)
        {
            EtherCATErrors.ShowtextOutput(description);
            return ConfigMain.ToXML(ConfigMain.SlaveConfigList, GMASTarget);
        }

        /// <summary>Asks before a download; true when the user declines.</summary>
        public bool QuestionDownloadConfiguration(string description)
        {
            DialogResult result = MessagePanel.ShowQuestionMessagePanel(Resource.EtherCAT_Configuration,
                description + Resource.EtherCATConfigToolModel_QuestionDownloadConfiguration__And_, MessageBoxButtons.YesNo);
            return result != DialogResult.Yes;
        }

        /// <summary>Empties the message pane (an empty text is the pane's signal to clear).</summary>
        public void ClearMessageList()
        {
            EtherCATErrors.ShowtextOutput(string.Empty);
        }

        public void AddInWarningList(string text)
        {
            EtherCATErrors.ShowWarningOutput(text);
        }

        public void AddInErrorList(string text)
        {
            EtherCATErrors.ShowErrorOutput(text);
        }

        public void AddInMessageList(string text)
        {
            EtherCATErrors.ShowtextOutput(text);
        }

        public void InvokeMailboxWaitedDialogEvent(MailboxWaitedDialogEventArgs e)
        {
            Raise(MailboxWaitedDialogEvent, e);
        }

        public void InvokeCancelMailboxWaitedDialogEvent(EventArgs e)
        {
            Raise(CancelMailboxWaitedDialogEvent, e);
        }

        public void OnOnlineMasterChanged(EventArgs e)
        {
            Raise(OnlineMasterChanged, e);
        }

        public void OnSelectionNodeChanged(EventArgs e)
        {
            Raise(SelectionNodeChanged, e);
        }

        public void OnConfigWorkerCancelation(EventArgs e)
        {
            Raise(ConfigWorkerCancelation, e);
        }

        public void InvokeUpdateTreeEvent(EventArgs e)
        {
            Raise(UpdateTreeEvent, e);
        }

        public void InvokeCancelMailboxOldSelectSlaveEvent(EventArgs e)
        {
            Raise(CancelMailboxOldSelectSlaveEvent, e);
        }

        public void InvokeShowCompareDialogEvent(EventArgs e)
        {
            Raise(ShowCompareDialogEvent, e);
        }

        public void InvokeShowelectDeviceRevisionDialogEvent(EventArgs e)
        {
            Raise(ShowSelectDeviceRevisionDialogEvent, e);
        }

        public void InvokeShowManageTemplateUserInitDialogEvent(EventArgs e)
        {
            Raise(ShowManageTemplateUserInitDialogEvent, e);
        }

        public void InvokeShowManageTemplateFmmuInputDialogEvent(EventArgs e)
        {
            Raise(ShowManageTemplateFmmuInputDialogEvent, e);
        }

        public void InvokeShowManageTemplateFmmuOutputDialogEvent(EventArgs e)
        {
            Raise(ShowManageTemplateFmmuOutputDialogEvent, e);
        }

        public void InvokeAddInitUserCommandEvent()
        {
            Raise(AddInitUserCommandEvent, EventArgs.Empty);
        }

        public void InvokeEditInitUserCommandEvent()
        {
            Raise(EditInitUserCommandEvent, EventArgs.Empty);
        }

        public void InvokeDeleteInitUserCommandEvent()
        {
            Raise(DeleteInitUserCommandEvent, EventArgs.Empty);
        }

        public void InvokeDeleteAllInitUserCommandEvent()
        {
            Raise(DeleteAllInitUserCommandEvent, EventArgs.Empty);
            OnUserCommandCollectionChanged();
        }

        public void InvokeApplyInitUserCommandEvent()
        {
            Raise(ApplyInitUserCommandEvent, EventArgs.Empty);
        }

        private void Raise(EventHandler handler, EventArgs e)
        {
            if (handler != null) handler(this, e);
        }

        #endregion
    }
}
