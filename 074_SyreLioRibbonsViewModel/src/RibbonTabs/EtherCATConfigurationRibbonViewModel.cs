/*
 * Ribbon tab for EtherCAT configuration. It exposes bindable enable and visibility flags and one
 * relay command per ribbon button, and each command handler passes the current
 * EtherCATConfigToolModel to a command object. Some command objects are taken from
 * CommandRepository by type and others are created new on each call. The tool model arrives
 * through the ToolModel setter, which moves the event subscriptions from the old model to the new
 * one and refreshes the button states. After that, model events (online master change, init
 * command selection, user command list change, FMMU selection) recompute the flags that the ribbon
 * binds to.
 */
using System;
using System.Diagnostics;
using SyreLio.Ribbons.Core.ViewModel;
using GalaSoft.MvvmLight.Command;
using SyreLio.Tools.Model;
using SyreLio.EtherCATConfig.Model;
using System.Windows;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Command;
using SyreLio.EtherCATConfig.Command.MenuCommands;
using SyreLio.Controller.Command;
using System.IO;
using SyreLio.Core.Model;
using SyreLio.EtherCATConfig.Command.InitCommands;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.EtherCATConfig.Command.Fmmu;
namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// Implements IToolRibbonTab, so the host hands over the active tool through ToolModel. Until
    /// that happens, every flag keeps its false default.
    /// </summary>
    public class EtherCATConfigurationRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {

        #region Members
        /// <summary>
        /// UpdateButtonsEnable sets this to false in both of its branches, and it does the same for
        /// IsRemoveDriveEnabled and IsRemoveAllEnabled. No code in this class sets any of the three
        /// to true.
        /// </summary>
        public bool IsAddDriveEnabled
        {
            get { return _isAddDriveEnabled; }
            // Every flag setter raises PropertyChanged on each assignment, even when the value is
            // unchanged.
            set { _isAddDriveEnabled = value; OnPropertyChanged("IsAddDriveEnabled"); }
        }
        private bool _isAddDriveEnabled = false;

        public bool IsRemoveDriveEnabled
        {
            get { return _isRemoveDriveEnabled; }
            set { _isRemoveDriveEnabled = value; OnPropertyChanged("IsRemoveDriveEnabled"); }
        }
        private bool _isRemoveDriveEnabled = false;

        public bool IsRemoveAllEnabled
        {
            get { return _isRemoveAllEnabled; }
            set { _isRemoveAllEnabled = value; OnPropertyChanged("IsRemoveAllEnabled"); }
        }
        private bool _isRemoveAllEnabled = false;

        /// <summary>
        /// True only while the model reports an online master, as set by UpdateButtonsEnable.
        /// </summary>
        public bool IsStopEnabled
        {
            get { return _isStopEnabled; }
            set { _isStopEnabled = value; OnPropertyChanged("IsStopEnabled"); }
        }
        private bool _isStopEnabled = false;

        /// <summary>
        /// The opposite of IsStopEnabled: true only while the master is offline.
        /// </summary>
        public bool IsStartMasterDownloadEnabled
        {
            get { return _isStartMasterDownloadEnabled; }
            set { _isStartMasterDownloadEnabled = value; OnPropertyChanged("IsStartMasterDownloadEnabled"); }
        }
        private bool _isStartMasterDownloadEnabled = false;

        /// <summary>
        /// UpdateButtonsEnable sets this to true in both branches, so it is false only until a tool
        /// model has been assigned.
        /// </summary>
        public bool IsScanEnabled
        {
            get { return _isScanEnabled; }
            set { _isScanEnabled = value; OnPropertyChanged("IsScanEnabled"); }
        }
        private bool _isScanEnabled = false;

        /// <summary>
        /// Together with IsEditInitUserCommandEnabled, true only when the master is offline and the
        /// model reports an init command selection.
        /// </summary>
        public bool IsDeleteInitUserCommandEnabled
        {
            get { return _isDeleteInitUserCommandEnabled; }
            set { _isDeleteInitUserCommandEnabled = value; OnPropertyChanged("IsDeleteInitUserCommandEnabled"); }
        }
        private bool _isDeleteInitUserCommandEnabled = false;

        public bool IsEditInitUserCommandEnabled
        {
            get { return _isEditInitUserCommandEnabled; }
            set { _isEditInitUserCommandEnabled = value; OnPropertyChanged("IsEditInitUserCommandEnabled"); }
        }
        private bool _isEditInitUserCommandEnabled = false;

        /// <summary>
        /// Together with IsSaveTemplateInitUserCommandEnabled, true only when the master is offline
        /// and the selected slave's user init command list is not empty.
        /// </summary>
        public bool IsDeleteAllInitUserCommandEnabled
        {
            get { return _isDeleteAllInitUserCommandEnabled; }
            set { _isDeleteAllInitUserCommandEnabled = value; OnPropertyChanged("IsDeleteAllInitUserCommandEnabled"); }
        }
        private bool _isDeleteAllInitUserCommandEnabled = false;

        public bool IsSaveTemplateInitUserCommandEnabled
        {
            get { return _isSaveTemplateInitUserCommandEnabled; }
            set { _isSaveTemplateInitUserCommandEnabled = value; OnPropertyChanged("IsSaveTemplateInitUserCommandEnabled"); }
        }
        private bool _isSaveTemplateInitUserCommandEnabled = false;

        /// <summary>
        /// Depends only on the master being offline, not on the size of the user command list.
        /// </summary>
        public bool IsApplyTemplateInitUserCommandEnabled
        {
            get { return _isApplyTemplateInitUserCommandEnabled; }
            set { _isApplyTemplateInitUserCommandEnabled = value; OnPropertyChanged("IsApplyTemplateInitUserCommandEnabled"); }
        }
        private bool _isApplyTemplateInitUserCommandEnabled = false;

        /// <summary>
        /// The input and output FMMU flags always change together, in the FMMU selection handler.
        /// </summary>
        public bool IsFMMUInputCommandVisible
        {
            get { return _isFMMUInputCommandVisible; }
            set { _isFMMUInputCommandVisible = value; OnPropertyChanged("IsFMMUInputCommandVisible"); }
        }
        private bool _isFMMUInputCommandVisible = false;

        public bool IsFMMUOutputCommandVisible
        {
            get { return _isFMMUOutputCommandVisible; }
            set { _isFMMUOutputCommandVisible = value; OnPropertyChanged("IsFMMUOutputCommandVisible"); }
        }
        private bool _isFMMUOutputCommandVisible = false;

        /// <summary>
        /// True only when the master is offline and the model reports an init command selection.
        /// </summary>
        public bool IsInitCommandVisible
        {
            get { return _isInitCommandVisible; }
            set { _isInitCommandVisible = value; OnPropertyChanged("IsInitCommandVisible"); }
        }
        private bool _isInitCommandVisible = false;


        /// <summary>
        /// Label of the scan button. Each space is replaced by a newline, so a two-word label shows
        /// as two lines.
        /// </summary>
        public string ScanText
        {
            get { return _scanText; }
            set { _scanText = value; OnPropertyChanged("ScanText"); }
        }
        /// <summary>
        /// Starts with the same offline label that UpdateButtonsEnable restores when the master
        /// goes offline.
        /// </summary>
        private string _scanText = SyreLio.Ribbons.ViewModel.Properties.Resources.EtherCATConfigRibbon_InitializeMasterPanel_.Replace(' ', '\n');
        /// <summary>
        /// Null until ToolModel is given an EtherCATConfigToolModel. The `as` cast turns a tool
        /// model of any other type into null.
        /// </summary>
        private EtherCATConfigToolModel _etherCatToolModel;
        #endregion Members
        #region Commands
        public RelayCommand ScanCommand { get; set; }
        /// <summary>
        /// StartMasterScanCommand and StartMasterDownloadCommand both run
        /// StartMasterScanAndDownLoadCommand.
        /// </summary>
        public RelayCommand StartMasterScanCommand { get; set; }
        public RelayCommand StopCommand { get; set; }
        public RelayCommand StartMasterDownloadCommand { get; set; }
        public RelayCommand ExitCommand { get; set; }
        public RelayCommand LoadCommand { get; set; }
        public RelayCommand SaveAsCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand OpenFolderCommand { get; set; }
        public RelayCommand ImportEsiFileCommand { get; set; }

        public RelayCommand AddInitUserCmdCommand { get; set; }
        public RelayCommand EditInitUserCmdCommand { get; set; }
        public RelayCommand DeleteInitUserCmdCommand { get; set; }
        public RelayCommand DeleteAllInitUserCmdCommand { get; set; }
        public RelayCommand SaveTemplateInitUserCmdCommand { get; set; }
        public RelayCommand ApplyTemplateInitUserCmdCommand { get; set; }
        public RelayCommand ManageTemplateInitUserCmdCommand { get; set; }

        public RelayCommand SaveTmpFMMUInputCommand { get; set; }
        public RelayCommand ManageTmpFMMUInputCommand { get; set; }

        public RelayCommand SaveTmpFMMUOutputCommand { get; set; }
        public RelayCommand ManageTmpFMMUOutputCommand { get; set; }


        #endregion Commands
        #region C'Tors
        /// <summary>
        /// Only the commands are created here. The flags stay false until a tool model is assigned.
        /// </summary>
        public EtherCATConfigurationRibbonViewModel()
        {
            InitCommands();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Each RelayCommand is built without a canExecute delegate, so its CanExecute is always
        /// true. Whether a button is enabled comes only from the bound Is...Enabled flags.
        /// </summary>
        private void InitCommands()
        {
            ScanCommand = new RelayCommand(ScanExec);
            StartMasterScanCommand = new RelayCommand(StartMasterScanExec);
            StopCommand = new RelayCommand(StopExec);
            StartMasterDownloadCommand = new RelayCommand(StartMasterDownloadExec);
            ExitCommand = new RelayCommand(ExitExec);
            LoadCommand = new RelayCommand(LoadExec);
            SaveAsCommand = new RelayCommand(SaveAsExec);
            SaveCommand = new RelayCommand(SaveExec);
            OpenFolderCommand = new RelayCommand(OpenFolderExec);
            ImportEsiFileCommand = new RelayCommand(ImportEsiFileExec);
            AddInitUserCmdCommand = new RelayCommand(AddInitUserCmdExec);
            EditInitUserCmdCommand= new RelayCommand(EditInitUserCmdExec);
            DeleteInitUserCmdCommand = new RelayCommand(DeleteInitUserCmdExec);
            DeleteAllInitUserCmdCommand = new RelayCommand(DeleteAllInitUserCmdExec);
            SaveTemplateInitUserCmdCommand = new RelayCommand(SaveTemplateInitUserCmdExec);
            ApplyTemplateInitUserCmdCommand = new RelayCommand(ApplyTemplateInitUserCmdExec);
            ManageTemplateInitUserCmdCommand = new RelayCommand(ManageTemplateInitUserCmdExec);
            SaveTmpFMMUInputCommand = new RelayCommand(SaveTmpFMMUInputExec);
            ManageTmpFMMUInputCommand = new RelayCommand(ManageTmpFMMUInputExec);
            SaveTmpFMMUOutputCommand = new RelayCommand(SaveTmpFMMUOutputExec);
            ManageTmpFMMUOutputCommand = new RelayCommand(ManageTmpFMMUOutputExec);
            
        }

        /// <summary>
        /// Picks the command from OnlineMaster: ScanBusConfigCommand while online,
        /// ScanAndCreateConfigMenuCommand while offline. This matches the label switch that
        /// UpdateButtonsEnable makes in ScanText.
        /// </summary>
        private void ScanExec()
        {
            if (_etherCatToolModel == null)
            {
                return;
            }
            else if (_etherCatToolModel.OnlineMaster)
            {
                ICommand command = CommandRepository.Instance.GetCommand(typeof(ScanBusConfigCommand));
                command.Execute(_etherCatToolModel);
            }
            else
            {
                ICommand command = CommandRepository.Instance.GetCommand(typeof(ScanAndCreateConfigMenuCommand));
                command.Execute(_etherCatToolModel);
            }

        }

        private void StartMasterScanExec()
        {
            if (_etherCatToolModel == null)
            {
                return;
            }
            ICommand command = CommandRepository.Instance.GetCommand(typeof(StartMasterScanAndDownLoadCommand));
            command.Execute(_etherCatToolModel);
        }

        /// <summary>
        /// Unlike the scan and download handlers, this one has no null check. It passes the field
        /// to StopMasterConfigCommand as it stands.
        /// </summary>
        private void StopExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(StopMasterConfigCommand));
            command.Execute(_etherCatToolModel);
        }

        private void StartMasterDownloadExec()
        {
            if (_etherCatToolModel == null)
            {
                return;
            }
            ICommand command = CommandRepository.Instance.GetCommand(typeof(StartMasterScanAndDownLoadCommand));
            command.Execute(_etherCatToolModel);
        }

        /// <summary>
        /// Clears StatusICommand on the model before the exit command runs, then refreshes the
        /// buttons. UpdateButtonsEnable reads OnlineMaster, so the model must still be set at that
        /// point.
        /// </summary>
        private void ExitExec()
        {
            _etherCatToolModel.StatusICommand = false;
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ExitEtherCATConfigCommand));
            command.Execute(_etherCatToolModel);
            UpdateButtonsEnable();
        }

        /// <summary>
        /// Load, Save As and Save each call UpdateButtonsEnable after their command, so the flags
        /// follow whatever OnlineMaster is once the command has run.
        /// </summary>
        private void LoadExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(LoadEtherCATConfigFileCommand));
            command.Execute(_etherCatToolModel);
            UpdateButtonsEnable();
        }

        private void SaveAsExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(SaveAsEtherCATConfigFileCommand));
            command.Execute(_etherCatToolModel);
            UpdateButtonsEnable();
        }

        private void SaveExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(SaveEtherCATConfigFileCommand));
            command.Execute(_etherCatToolModel);
            UpdateButtonsEnable();
        }

        /// <summary>
        /// The folder path comes from the application's user file settings.
        /// </summary>
        private void OpenFolderExec()
        {
            var userFilesSettings = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings;
            var folderPath = userFilesSettings.EtherCATSlaveUserLibrary;
            // If the folder is missing, it is created first. An exception from CreateDirectory is
            // caught and ignored, and Explorer is still started with the same path.
            if (!Directory.Exists(folderPath))
            {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch (Exception)
                {
                }
            }
            Process.Start("explorer.exe", folderPath);
        }

        private void ImportEsiFileExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ImportEtherCATConfigFileCommand));
            command.Execute(_etherCatToolModel);
        }

        /// <summary>
        /// The init user command handlers create a new command object on every call instead of
        /// taking one from CommandRepository.
        /// </summary>
        private void AddInitUserCmdExec()
        {
            ICommand command = new AddInitUserCommandCommand();
            command.Execute(_etherCatToolModel);
        }
        private void EditInitUserCmdExec()
        {
            ICommand command = new EditInitUserCommand();
            command.Execute(_etherCatToolModel);
        }
        private void DeleteInitUserCmdExec()
        {
            ICommand command = new DeleteInitUserCommandCommand();
            command.Execute(_etherCatToolModel);
        }
        private void DeleteAllInitUserCmdExec()
        {
            ICommand command = new DeleteAllInitUserCommand();
            command.Execute(_etherCatToolModel);
        }
        private void SaveTemplateInitUserCmdExec()
        {
            ICommand command = new SaveTemplateUserInitCommand();
            command.Execute(_etherCatToolModel);
        }
        private void ApplyTemplateInitUserCmdExec()
        {
            // This handler and ManageTemplateInitUserCmdExec run the same
            // ManageTemplateUserInitCommand. They differ only in this flag, which is set on the
            // shared model before Execute: true here, false there.
            _etherCatToolModel.OnlyApplyManageTemplateUserInitCommand = true;
            ICommand command =new ManageTemplateUserInitCommand();
            command.Execute(_etherCatToolModel);
        }

        private void ManageTemplateInitUserCmdExec()
        {
            _etherCatToolModel.OnlyApplyManageTemplateUserInitCommand = false;
            ICommand command =new ManageTemplateUserInitCommand();
            command.Execute(_etherCatToolModel);
        }

        /// <summary>
        /// The FMMU template handlers likewise create a new input or output command on each call
        /// and pass it the model.
        /// </summary>
        private void SaveTmpFMMUInputExec()
        {
            ICommand command = new FmmuSaveInputCommand();
            command.Execute(_etherCatToolModel);
        }
        private void ManageTmpFMMUInputExec()
        {
            ICommand command = new ManageTemplateFmmuInputCommand();
            command.Execute(_etherCatToolModel);
        }

        private void SaveTmpFMMUOutputExec()
        {
            ICommand command = new FmmuSaveOutputCommand();
            command.Execute(_etherCatToolModel);
        }


        private void ManageTmpFMMUOutputExec()
        {
            ICommand command = new ManageTemplateFmmuOutputCommand();
            command.Execute(_etherCatToolModel);
        }
        #endregion Methods



        #region Events
        /// <summary>
        /// Both flags depend on the same condition: offline master and HasInitCommandSelection.
        /// Going online, or losing the selection, disables both.
        /// </summary>
        private void etherCATToolModel_HasInitCommandSelectionChangedEvent(object sender, EventArgs e)
        {
            if (_etherCatToolModel.OnlineMaster == false && _etherCatToolModel.HasInitCommandSelection)
            {
                IsDeleteInitUserCommandEnabled = true;
                IsEditInitUserCommandEnabled = true;
            }
            else
            {
                IsDeleteInitUserCommandEnabled = false;
                IsEditInitUserCommandEnabled = false;
            }

        }

        /// <summary>
        /// Shows the init command group only while offline with an init command selected.
        /// </summary>
        private void etherCATToolModel_InitCommandSelectionChangedEvent(object sender, EventArgs e)
        {
            if (_etherCatToolModel.OnlineMaster == false && _etherCatToolModel.IsInitCommandSelection)
            {
                IsInitCommandVisible = true;
            }
            else
            {
                IsInitCommandVisible = false;
            }

        }

        /// <summary>
        /// The &amp;&amp; stops evaluation after OnlineMaster when the master is online, so the
        /// selected slave's command list is read only while offline. For example, offline with 3
        /// user commands turns all three flags on. Offline with 0 leaves only Apply Template on.
        /// Online turns all three off.
        /// </summary>
        private void etherCATToolModel_UserCommandCollectionChanged(object sender, EventArgs e)
        {
            if (_etherCatToolModel.OnlineMaster == false && _etherCatToolModel.SelectedSlaveConfig.SlaveMailbox.InitCmdsListUser.Count > 0)
            {
                IsDeleteAllInitUserCommandEnabled = true;
                IsSaveTemplateInitUserCommandEnabled = true;
            }
            else
            {
                IsDeleteAllInitUserCommandEnabled = false;
                IsSaveTemplateInitUserCommandEnabled = false;
            }
            if (_etherCatToolModel.OnlineMaster == false)
            {
                IsApplyTemplateInitUserCommandEnabled = true;
            }
            else
            {
                IsApplyTemplateInitUserCommandEnabled = false;
            }
        }

        /// <summary>
        /// Shows both FMMU groups only while offline with an FMMU selection.
        /// </summary>
        private void etherCATToolModel_FMMUCommandSelectionChangedEvent(object sender, EventArgs e)
        {
            if (_etherCatToolModel.OnlineMaster == false && _etherCatToolModel.IsFmmuCommandSelection)
            {
                IsFMMUInputCommandVisible = true;
                IsFMMUOutputCommandVisible = true;
            }
            else
            {
                IsFMMUInputCommandVisible = false;
                IsFMMUOutputCommandVisible = false;
            }

        }
        /// <summary>
        /// Going online or offline only refreshes the master-level buttons. The init and FMMU flags
        /// are set by their own handlers.
        /// </summary>
        private void etherCATToolModel_OnlineMasterChanged(object sender, EventArgs e)
        {
            UpdateButtonsEnable();
        }
        #endregion Events
        /// <summary>
        /// Runs through Dispatcher.Invoke, so it can be called from a thread other than the UI
        /// thread. Invoke is synchronous, so the caller waits until the UI thread has applied the
        /// flags. Inside the lambda it reads _etherCatToolModel.OnlineMaster, so a model must be
        /// set.
        /// </summary>
        public void UpdateButtonsEnable()
        {
            Application.Current.Dispatcher.Invoke(
                new Action(
                    () =>
                    {
                        // Online: scan uses the scan-bus label, Stop is on and Start Download is
                        // off. Offline: the scan label returns to its initial text, Start Download
                        // is on and Stop is off.
                        if (_etherCatToolModel.OnlineMaster)
                        {
                            IsScanEnabled = true;
                            ScanText = SyreLio.Ribbons.ViewModel.Properties.Resources.EtherCATConfigRibbon_UpdateButtonsEnable_Scan_bus.Replace(' ', '\n');
                            IsStartMasterDownloadEnabled = false;
                            IsStopEnabled = true;
                            IsAddDriveEnabled = false;
                            IsRemoveDriveEnabled = false;
                            IsRemoveAllEnabled = false;

                        }
                        else
                        {
                            IsScanEnabled = true;
                            ScanText = SyreLio.Ribbons.ViewModel.Properties.Resources.EtherCATConfigRibbon_InitializeMasterPanel_.Replace(' ', '\n');
                            IsStartMasterDownloadEnabled = true;
                            IsStopEnabled = false;
                            IsAddDriveEnabled = false;
                            IsRemoveDriveEnabled = false;
                            IsRemoveAllEnabled = false;
                        }
                       
                        
                    }));
        }

        #region IToolRibbonTab Members

        public IToolModel ToolModel
        {
            get { return _etherCatToolModel; }
            // Unsubscribes from the old model before replacing it, so events from a model that is
            // no longer shown stop changing this tab.
            set
            {
                if (_etherCatToolModel != null)
                {
                    UnsubscribeToolModelEvents();
                }

                _etherCatToolModel = value as EtherCATConfigToolModel;

                // A null value, or a value of another tool model type, leaves no subscriptions and
                // no refresh. The flags then keep their last values.
                if (_etherCatToolModel != null)
                {
                    SubscribeToolModelEvents();
                    UpdateButtonsEnable();
                }
            }
        }

        /// <summary>
        /// Each handler must be added here and removed in UnsubscribeToolModelEvents, so the two
        /// lists must stay in step.
        /// </summary>
        private void SubscribeToolModelEvents()
        {
            _etherCatToolModel.OnlineMasterChanged += new EventHandler(etherCATToolModel_OnlineMasterChanged);
            _etherCatToolModel.HasInitCommandSelectionChangedEvent += new EventHandler(etherCATToolModel_HasInitCommandSelectionChangedEvent);
            _etherCatToolModel.InitCommandSelectionChangedEvent += new EventHandler(etherCATToolModel_InitCommandSelectionChangedEvent);
            _etherCatToolModel.UserCommandCollectionChanged += new EventHandler(etherCATToolModel_UserCommandCollectionChanged);
            _etherCatToolModel.FmmuCommandSelectionChangedEvent+=new EventHandler(etherCATToolModel_FMMUCommandSelectionChangedEvent);
        }

        private void UnsubscribeToolModelEvents()
        {
            // Removing through a new EventHandler instance still works, because delegate equality
            // compares the target and the method. This detaches the handler added in
            // SubscribeToolModelEvents.
            _etherCatToolModel.OnlineMasterChanged -= new EventHandler(etherCATToolModel_OnlineMasterChanged);
            _etherCatToolModel.HasInitCommandSelectionChangedEvent -= new EventHandler(etherCATToolModel_HasInitCommandSelectionChangedEvent);
            _etherCatToolModel.InitCommandSelectionChangedEvent -= new EventHandler(etherCATToolModel_InitCommandSelectionChangedEvent);
            _etherCatToolModel.UserCommandCollectionChanged -= new EventHandler(etherCATToolModel_UserCommandCollectionChanged);
            _etherCatToolModel.FmmuCommandSelectionChangedEvent -= new EventHandler(etherCATToolModel_FMMUCommandSelectionChangedEvent);
        }

        #endregion


        public override string HelpKey
        {
            // A fixed help key for this tab.
            get { return "EASII_Infrastructure_Ribbon_EtherCATConfigTab"; }
        }
    }

}
