namespace SyreLio.EtherCATConfig.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Input;

    using Common.Logging;

    using SyreLio.Core.Base.Collections;
    using SyreLio.Core.Base.Utils;
    using SyreLio.Core.Messages;
    using SyreLio.Core.UI.Tree;
    using SyreLio.EtherCAT.ConfigurationFile;
    using SyreLio.EtherCAT.TreeInformation;
    using SyreLio.EtherCATConfig.Command;
    using SyreLio.EtherCATConfig.Model;
    using SyreLio.EtherCATConfig.Model.Abstracts;
    using SyreLio.EtherCATConfig.Model.Errors;
    using SyreLio.EtherCATConfig.ViewModel.EtherCATTree;
    using SyreLio.EtherCATConfig.ViewModel.Mailbox;
    using SyreLio.Main.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.View.Model;

    using GalaSoft.MvvmLight.Command;

    /// <summary>
    /// EtherCAT Config View Model, 
    /// </summary>
    public class EtherCATConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Class-wide logger; every event handler here that catches exceptions logs them through it
        /// instead of rethrowing, so a failure in one handler does not reach the code that raised
        /// the event.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATConfigViewModel));
        /// <summary>
        /// Lock object for EtherCATErrorsNewMessageEtherCAT, so that callers on different threads
        /// update the error, warning and message lists and their headers one at a time.
        /// </summary>
        private readonly object syncObj = new object();

        /// <summary>
        /// Master Page View model
        /// </summary>
        private MasterPageViewModel masterPageViewModel;

        /// <summary>
        /// FMMU Page View model
        /// </summary>
        private FmmuPageViewModel fmmuPageViewModel;
        
        /// <summary>
        /// Quick Settings Page View model
        /// </summary>
        private QuickSettingsPageViewModel quickSettingsPageViewModel;

        /// <summary>
        /// Process Image Page View model
        /// </summary>
        private ProcessImagePageViewModel processImagePageViewModel;

        /// <summary>
        /// Cyclic Page View model
        /// </summary>
        private CyclicPageViewModel cyclicPage;

        /// <summary>
        /// Distributed Clocks Page View model
        /// </summary>
        private DistributedClocksPageViewModel distributedClocksPageViewModel;

        /// <summary>
        /// Slave Page View model
        /// </summary>
        private SlavePageViewModel slavePageViewModel;

        /// <summary>
        /// Mailbox Page View model
        /// </summary>
        private MailboxPageViewModel mailboxPageViewModel;

        /// <summary>
        /// Init Commands Page View model
        /// </summary>
        private InitCommandsPageViewModel initCommandsPageViewModel;

        /// <summary>
        /// Distributed Clocks Slave Page View model
        /// </summary>
        private DistributedClocksSlavePageViewModel distributedClocksSlavePageViewModel;

        /// <summary>
        /// Memory Page View model
        /// </summary>
        private MemoryPageViewModel memoryPageViewModel;

        /// <summary>
        /// Diagnostic Page View model
        /// </summary>
        private DiagnosticPageViewModel diagnosticPageViewModel;

        /// <summary>
        /// System Information Page View model
        /// </summary>
        private SystemInformationPageViewModel systemInformationPageViewModel;

        /// <summary>
        /// State Page View model
        /// </summary>
        private StatePageViewModel statePageViewModel;

        /// <summary>
        /// Diagnostic Slave Page View model
        /// </summary>
        private DiagnosticSlavePageViewModel diagnosticSlavePageViewModel;

        /// <summary>
        /// Eeprom Page View model
        /// </summary>
        private EepromPageViewModel eepromPageViewModel;

        /// <summary>
        /// Created once in the constructor and kept for the life of this view model; it is
        /// reconfigured and started on each switch to online and flagged for cancellation on each
        /// switch to offline. Its TreeEvent feeds ConfigWorkerTreeEvent.
        /// </summary>
        private ConfigBackgroundWorker configWorker;

        /// <summary>
        /// Modular device page; it is added to the slave page list only when the selected slave is
        /// a modular device, and it is read-only while the master is online.
        /// </summary>
        private SlaveModularDevicePageViewModel _MDPPageViewModel;

        /// <summary>
        /// The same collection instance is kept for the life of the view model: messages are added
        /// and cleared in place, and the instance is assigned back to ErrorList only to raise the
        /// change notification and refresh the count in the header.
        /// </summary>
        private ObservableCollection<string> errorList = new AsyncObservableCollection<string>();

        /// <summary>
        /// Bound header of the errors tab; it holds the resource text, prefixed with "(n)" while
        /// the list holds n entries.
        /// </summary>
        private string errorsTabHeader;

        private ObservableCollection<string> warningList = new AsyncObservableCollection<string>();

        private string warningsTabHeader;

        /// <summary>
        /// Information messages; they are kept in place and reassigned to themselves in the same
        /// way as errorList.
        /// </summary>
        private ObservableCollection<string> messageList = new AsyncObservableCollection<string>();

        private string messagesTabHeader;

        /// <summary>
        /// Bound selection index of the message list box; it is only stored and announced here.
        /// </summary>
        private int lBoxMessagesSelectedIndex;

        /// <summary>
        /// The one collection bound to the main tab control; rebuilds clear and refill it rather
        /// than replacing it, so the view keeps the same instance.
        /// </summary>
        private ObservableCollection<IEtherCATConfigPageViewModel> pageList = new ObservableCollection<IEtherCATConfigPageViewModel>();

        /// <summary>
        /// Copy of the master page list as it was after the last master rebuild; the next rebuild
        /// reads the header and ID of the tab selected in it so the same page can be selected again
        /// in the new list.
        /// </summary>
        private IEtherCATConfigPageViewModel[] pageListMaster;

        /// <summary>
        /// Copy of the slave page list after the last slave rebuild; it is used in the same way as
        /// pageListMaster.
        /// </summary>
        private IEtherCATConfigPageViewModel[] pageListSlave;

        /// <summary>
        /// Starts at 2 in the constructor; the setter raises no change notification.
        /// </summary>
        private int bottomTabSelectedIndex;

        private int mainTabSelectedIndex;

        /// <summary>
        /// True while PageList holds master pages; MainTabSelectedIndex uses it to choose between
        /// SetVisibleMasterPage and SetVisibleSlavePage.
        /// </summary>
        private bool selectMaster;

        /// <summary>
        /// Set by each page list rebuild so the next MainTabSelectedIndex write applies visibility
        /// even when the index equals the remembered one; the setter clears it afterwards.
        /// </summary>
        private bool selectMasterChange;

        /// <summary>
        /// Index of the master tab last made visible; a value of -1 is skipped by the setter and
        /// read as 0 by the rebuild.
        /// </summary>
        private int oldSelectMaster;

        /// <summary>
        /// Index of the slave tab last made visible, with the same -1 handling as oldSelectMaster.
        /// </summary>
        private int oldSelectSlave;

        /// <summary>
        /// Cleared while PageList is emptied and refilled, so index writes that arrive during the
        /// refill only store the value and skip the show and hide logic.
        /// </summary>
        private bool enableMainTabSelectedIndex = true;

        /// <summary>
        /// Page the view reports as selected; its type sets the init-command and FMMU selection
        /// flags on the tool model.
        /// </summary>
        private IEtherCATConfigPageViewModel etherCATSelectionViewModel;

        private EtherCATConfigToolModel toolModel;

        /// <summary>
        /// Tree that shows the master and its slaves; it is taken from the current toolset or
        /// assigned through EtherCATTreeModel, and it must exist before a non-null ToolModel is
        /// assigned.
        /// </summary>
        private EtherCATTreeModel etherCATTreeModel;
        /// <summary>
        /// Page ID last recorded as selected; each write is copied into
        /// toolModel.SelectIndexPageID.
        /// </summary>
        private EtherCATConfigPageModelID selectIndexPageID;

        /// <summary>
        /// The dialog view models below are replaced by a new instance each time the tool model
        /// asks for their dialog; their setters notify so the view binds to the new instance.
        /// </summary>
        private EtherCATNetCompareViewModel _etherCATNetCompareVM;

        private ManageFmmuOutputViewModel _manageFmmuOutputVM;

        private ManageFmmuInputViewModel _manageFmmuInputVM;

        private ManageUserInitViewModel _manageUserInitVM;

        private SelectDeviceRevisionViewModel _selectDeviceRevisionVM;

        /// <summary>
        /// Only stored and announced here.
        /// </summary>
        private bool _isShowAddEthetCATNetDrive;
        private MailboxWaitedDialogViewModel _mailboxWaitedDialogVM;

        /// <summary>
        /// Initializes a new instance of the EtherCATConfigViewModel class.
        /// </summary>
        public EtherCATConfigViewModel()
        {
            // The worker exists before any tool model does; its TreeEvent subscription lasts as
            // long as this view model.
            this.configWorker = new ConfigBackgroundWorker();
            this.configWorker.TreeEvent += this.ConfigWorkerTreeEvent;
            // Starting in master mode with the change flag set makes the first
            // MainTabSelectedIndex write apply visibility to tab 0, even though oldSelectMaster is
            // already 0.
            this.selectMaster = true;
            this.selectMasterChange = true;
            this.oldSelectMaster = 0;
            this.oldSelectSlave = 0;
            // Goes through a setter that raises no notification; the view reads the value when it
            // first binds.
            this.BottomTabSelectedIndex = 2;
            // Headers start as the bare resource texts; SetErrorsTabHeader and its siblings add
            // the count prefix later.
            this.ErrorsTabHeader = Properties.Resources.ErrorsTabHeader;
            this.WarningsTabHeader = Properties.Resources.WarningsTabHeader;
            this.MessagesTabHeader = Properties.Resources.MessagesTabHeader;
            // The clear commands go through the tool model; the three copy commands take the
            // selected items as their parameter and all end in MessageCopyList.
            this.MessageClearCommand = new RelayCommand(this.MessageClearList);
            this.MessageCopyCommand = new RelayCommand<object>(this.MessageCopyList);
            this.WarningClearCommand = new RelayCommand(this.WarningClearList);
            this.WarningCopyCommand = new RelayCommand<object>(this.WarningCopyList);
            this.ErrorClearCommand = new RelayCommand(this.ErrorClearList);
            this.ErrorCopyCommand = new RelayCommand<object>(this.ErrorCopyList);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="name">The property name.</param>
        private void OnPropertyChanged(string name)
        {
            try
            {
                // The handler is copied to a local so that a subscriber removed between the null
                // check and the call cannot cause a null reference.
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so a setter that raised the event
                // still runs the steps that follow it, such as the header refresh in ErrorList.
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the _data tool model.
        /// </summary>
        /// <value>
        /// The _data tool model.
        /// </value>
        public EtherCATConfigToolModel ToolModel
        {
            get
            {
                return this.toolModel;
            }

            set
            {
                // The previous model's events are removed first, so that model can no longer call
                // into this view model once it is replaced.
                if (this.toolModel != null)
                {
                    this.UnregisterToolModelEvents();
                }

                this.toolModel = value;

                if (this.toolModel != null)
                {
                    // RegisterToolModelEvents may replace etherCATTreeModel with the toolset's
                    // first tree model, so the tree gets the tool model only after that step.
                    this.RegisterToolModelEvents();
                    this.etherCATTreeModel.ToolModel = this.toolModel;

                    // Every non-null assignment creates new page view models and drops the old
                    // ones. Only the master and modular device pages get the tool model here; the
                    // others get it from SetOfflineMaster, SetOnlineMaster, SetOfflineSlave or
                    // SetOnlineSlave during the next page list rebuild.
                    this.SetNewPagesViewModel();
                    this.masterPageViewModel.EtherCATToolModel = this.toolModel;
                    this._MDPPageViewModel.EtherCATToolModel = toolModel;
                }

                // A null assignment only removes the old subscriptions and raises this
                // notification; the pages and the tree are left as they are.
                this.OnPropertyChanged("ToolModel");
            }
        }

        /// <summary>
        /// Gets or sets the errors tab header.
        /// </summary>
        /// <value>
        /// The errors tab header.
        /// </value>
        public string ErrorsTabHeader
        {
            get
            {
                return this.errorsTabHeader;
            }

            set
            {
                this.errorsTabHeader = value;
                this.OnPropertyChanged("ErrorsTabHeader");
            }
        }

        /// <summary>
        /// Gets or sets the warnings tab header.
        /// </summary>
        /// <value>
        /// The warnings tab header.
        /// </value>
        public string WarningsTabHeader
        {
            get
            {
                return this.warningsTabHeader;
            }

            set
            {
                this.warningsTabHeader = value;
                this.OnPropertyChanged("WarningsTabHeader");
            }
        }

        /// <summary>
        /// Gets or sets the messages tab header.
        /// </summary>
        /// <value>
        /// The messages tab header.
        /// </value>
        public string MessagesTabHeader
        {
            get
            {
                return this.messagesTabHeader;
            }

            set
            {
                this.messagesTabHeader = value;
                this.OnPropertyChanged("MessagesTabHeader");
            }
        }

        /// <summary>
        /// Gets or sets the ERROR text box messages.
        /// </summary>
        /// <value>
        /// The l box messages.
        /// </value>
        public ObservableCollection<string> ErrorList
        {
            get
            {
                return this.errorList;
            }

            private set
            {
                // EtherCATErrorsNewMessageEtherCAT assigns the same instance back through this
                // setter, so the notification and the header refresh happen after each change.
                this.errorList = value;
                this.OnPropertyChanged("ErrorList");
                this.SetErrorsTabHeader();
            }
        }

        /// <summary>
        /// This method used to set the error number
        /// </summary>
        private void SetErrorsTabHeader()
        {
            // Example: with three errors the header becomes "(3)" followed by the resource text;
            // with none it is the resource text alone. The property setter raises the
            // notification.
            if (this.errorList.Count > 0)
            {
                ErrorsTabHeader = "(" + this.errorList.Count + ")" + SyreLio.EtherCATConfig.ViewModel.Properties.Resources.ErrorsTabHeader;
            }
            else
            {
                ErrorsTabHeader = SyreLio.EtherCATConfig.ViewModel.Properties.Resources.ErrorsTabHeader;
            }
        }

        /// <summary>
        /// Gets or sets the warning list.
        /// </summary>
        /// <value>
        /// The warning list.
        /// </value>
        public ObservableCollection<string> WarningList
        {
            get
            {
                return this.warningList;
            }

            set
            {
                // Public setter; a new collection replaces the one the message handler fills, and
                // the header is recounted from it.
                this.warningList = value;
                this.OnPropertyChanged("WarningList");
                this.SetWarningsTabHeader();
            }
        }

        /// <summary>
        /// This method used to set the warning number
        /// </summary>
        private void SetWarningsTabHeader()
        {
            // Same "(n)" prefix rule as the errors header, counted on the warning list.
            if (this.warningList.Count > 0)
            {
                WarningsTabHeader = "(" + this.warningList.Count + ")" + SyreLio.EtherCATConfig.ViewModel.Properties.Resources.WarningsTabHeader;
            }
            else
            {
                WarningsTabHeader = SyreLio.EtherCATConfig.ViewModel.Properties.Resources.WarningsTabHeader;
            }
        }

        /// <summary>
        /// Gets or sets the message list.
        /// </summary>
        /// <value>
        /// The message list.
        /// </value>
        public ObservableCollection<string> MessageList
        {
            get
            {
                return this.messageList;
            }

            set
            {
                // Public setter; replacing the collection also recounts the header from the new
                // list.
                this.messageList = value;
                this.OnPropertyChanged("MessageList");
                this.SetMessagesTabHeader();
                Log.Debug("OnPropertyChanged MessageList");
            }
        }

        /// <summary>
        /// This method used to set the message number
        /// </summary>
        private void SetMessagesTabHeader()
        {
            // Same "(n)" prefix rule as the errors header, counted on the information list.
            if (this.messageList.Count > 0)
            {
                MessagesTabHeader = "(" + this.messageList.Count + ")" + SyreLio.EtherCATConfig.ViewModel.Properties.Resources.MessagesTabHeader;
            }
            else
            {
                MessagesTabHeader = SyreLio.EtherCATConfig.ViewModel.Properties.Resources.MessagesTabHeader;
            }
        }

        /// <summary>
        /// Gets or sets the index of the l box messages selected.
        /// </summary>
        /// <value>
        /// The index of the l box messages selected.
        /// </value>
        public int LBoxMessagesSelectedIndex
        {
            get
            {
                return this.lBoxMessagesSelectedIndex;
            }

            set
            {
                this.lBoxMessagesSelectedIndex = value;
                this.OnPropertyChanged("LBoxMessagesSelectedIndex");
            }
        }

        /// <summary>
        /// Gets or sets the page list.
        /// </summary>
        /// <value>
        /// The page list.
        /// </value>
        public ObservableCollection<IEtherCATConfigPageViewModel> PageList
        {
            get
            {
                return this.pageList;
            }

            set
            {
                // Rebuilds refill the pageList field, so a collection assigned here becomes the
                // one that the next rebuild clears and refills.
                this.pageList = value;
                this.OnPropertyChanged("PageList");
            }
        }

        /// <summary>
        /// Gets or sets the index of the bottom tab selected.
        /// </summary>
        /// <value>
        /// The index of the bottom tab selected.
        /// </value>
        public int BottomTabSelectedIndex
        {
            get
            {
                return this.bottomTabSelectedIndex;
            }

            set
            {
                // No PropertyChanged is raised, so later writes are not pushed to the view.
                this.bottomTabSelectedIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the main tab selected.
        /// </summary>
        /// <value>
        /// The index of the main tab selected.
        /// </value>
        public int MainTabSelectedIndex
        {
            get
            {
                return this.mainTabSelectedIndex;
            }

            set
            {
                // While the tool model is exiting, writes are dropped completely: the value is not
                // stored and no notification is raised. The tool model must already be assigned.
                if (this.toolModel.ExitConfig)
                {
                    return;
                }

                // The value is stored and announced before the enable check, so the view sees the
                // new index even during a rebuild, when the show and hide logic is skipped.
                this.mainTabSelectedIndex = value;
                this.OnPropertyChanged("MainTabSelectedIndex");
                if (this.enableMainTabSelectedIndex == false)
                {
                    return;
                }

                if (this.selectMaster)
                {
                    // The page is switched only when the index changed or a rebuild just happened.
                    // Example offline: remembered tab 1 and new index 3 hide the quick settings
                    // page and show the cyclic page.
                    if (this.selectMasterChange || this.oldSelectMaster != this.mainTabSelectedIndex)
                    {
                        this.SetVisibleMasterPage(this.oldSelectMaster, false);
                        this.oldSelectMaster = this.mainTabSelectedIndex;
                        this.SetVisibleMasterPage(this.oldSelectMaster, true);
                    }

                    // Hides the slave page shown last, so moving from a slave node to the master
                    // leaves no slave page visible.
                    if (oldSelectSlave != -1)
                    {
                        this.SetVisibleSlavePage(this.oldSelectSlave, false);
                    }
                }
                else
                {
                    // Online, index 2 is the slave diagnostic page. Here the switch depends only
                    // on the index changing and ignores selectMasterChange, so a rebuild that
                    // lands on tab 2 again does not hide and show that page once more.
                    if (this.ToolModel.OnlineMaster && this.mainTabSelectedIndex == 2)
                    {
                        if (this.oldSelectSlave != this.mainTabSelectedIndex)
                        {
                            this.SetVisibleSlavePage(this.oldSelectSlave, false);
                            this.oldSelectSlave = this.mainTabSelectedIndex;
                            this.SetVisibleSlavePage(this.oldSelectSlave, true);
                        }
                    }
                    else if (this.selectMasterChange || this.oldSelectSlave != this.mainTabSelectedIndex)
					{
                        this.SetVisibleSlavePage(this.oldSelectSlave, false);
                        this.oldSelectSlave = this.mainTabSelectedIndex;
                        this.SetVisibleSlavePage(this.oldSelectSlave, true);
                    }

                    // Hides the master page shown last when a slave node is displayed.
                    if (this.oldSelectMaster != -1)
                    {
                        this.SetVisibleMasterPage(this.oldSelectMaster, false);
                    }
                }

                // Cleared after any switch, so a later write with the same index does nothing
                // until the next rebuild.
                this.selectMasterChange = false;
            }
        }

        /// <summary>
        /// Gets or sets the etherCAT selection view model.
        /// </summary>
        /// <value>
        /// The etherCAT selection view model.
        /// </value>
        public IEtherCATConfigPageViewModel EtherCATSelectionViewModel
        {
            get
            {
                return this.etherCATSelectionViewModel;
            }

            set
            {
                // No PropertyChanged is raised here; the tool model must be assigned.
                this.etherCATSelectionViewModel = value;

                // At most one of the two flags below ends up true, depending on the page type; any
                // other page, or null, clears both.
                if (this.etherCATSelectionViewModel is InitCommandsPageViewModel)
                {
                    this.ToolModel.IsInitCommandSelection = true;
                }
                else
                {
                    this.ToolModel.IsInitCommandSelection = false;
                }

                if (this.etherCATSelectionViewModel is FmmuPageViewModel)
                {
                    this.ToolModel.IsFmmuCommandSelection = true;
                }
                else
                {
                    this.ToolModel.IsFmmuCommandSelection = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the etherCAT Tree Model.
        /// </summary>
        public EtherCATTreeModel EtherCATTreeModel
        {
            get
            {
                return this.etherCATTreeModel;
            }

            set
            {
                this.etherCATTreeModel = value;
                // The tree gets the current tool model, which can be null when the tree is
                // assigned first; the ToolModel setter passes the tool model to the tree again
                // later.
                if (etherCATTreeModel != null)
                {
                    this.etherCATTreeModel.ToolModel = this.toolModel;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the EtherCAT Config workspace.
        /// </summary>
        public string WorkspaceName { get; set; }

        /// <summary>
        /// Gets or sets the index of the select page ID.
        /// </summary>
        /// <value>
        /// The index of the select page ID.
        /// </value>
        public EtherCATConfigPageModelID SelectIndexPageID
        {
            get
            {
                return this.selectIndexPageID;
            }

            set
            {
                // Each write is also copied into the tool model, which therefore must be assigned.
                // No PropertyChanged is raised.
                this.selectIndexPageID = value;
                this.toolModel.SelectIndexPageID = this.selectIndexPageID;
            }
        }

        /// <summary>
        /// Replaced by ShowCompareDialogEvent each time the tool model asks for the compare dialog.
        /// </summary>
        public EtherCATNetCompareViewModel EtherCATNetCompareVM
        {
            get
            {
                return _etherCATNetCompareVM;
            }

            set
            {
                _etherCATNetCompareVM = value;
                OnPropertyChanged("EtherCATNetCompareVM");
            }
        }

        /// <summary>
        /// Replaced by ShowManageTemplateFmmuOutDialogEvent each time the tool model raises that
        /// request.
        /// </summary>
        public ManageFmmuOutputViewModel ManageFmmuOutputVM
        {
            get
            {
                return _manageFmmuOutputVM;
            }

            set
            {
                _manageFmmuOutputVM = value;
                OnPropertyChanged("ManageFmmuOutputVM");
            }
        }

        /// <summary>
        /// Replaced by ShowManageTemplateFmmuInputDialogEvent each time the tool model raises that
        /// request.
        /// </summary>
        public ManageFmmuInputViewModel ManageFmmuInputVM
        {
            get
            {
                return _manageFmmuInputVM;
            }

            set
            {
                _manageFmmuInputVM = value;
                OnPropertyChanged("ManageFmmuInputVM");
            }
        }

        /// <summary>
        /// Replaced by ShowManageTemplateUserInitDialogEvent each time the tool model raises that
        /// request.
        /// </summary>
        public ManageUserInitViewModel ManageUserInitVM
        {
            get
            {
                return _manageUserInitVM;
            }

            set
            {
                _manageUserInitVM = value;
                OnPropertyChanged("ManageUserInitVM");
            }
        }

        /// <summary>
        /// Replaced by ShowSelectDeviceRevisionDialogEvent each time the tool model raises that
        /// request.
        /// </summary>
        public SelectDeviceRevisionViewModel SelectDeviceRevisionVM
        {
            get
            {
                return _selectDeviceRevisionVM;
            }

            set
            {
                _selectDeviceRevisionVM = value;
                OnPropertyChanged("SelectDeviceRevisionVM");
            }
        }

        /// <summary>
        /// Only stored and announced here.
        /// </summary>
        public bool IsShowAddEthetCATNetDrive
        {
            get
            {
                return _isShowAddEthetCATNetDrive;
            }

            set
            {
                _isShowAddEthetCATNetDrive = value;
                OnPropertyChanged("IsShowAddEthetCATNetDrive");
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// This method to register ToolModel events
        /// </summary>
        private void RegisterToolModelEvents()
        {
            // Each tool model subscription here has a matching removal in
            // UnregisterToolModelEvents; a handler added to one method also has to be added to the
            // other.
            this.toolModel.SelectionNodeChanged += this.ToolModelSelectionNodeChanged;
            this.toolModel.OfflineModeChanged += this.ToolModelOfflineModeChanged;
            this.toolModel.OnlineMasterChanged += this.ToolModelOnlineMasterChanged;
            this.toolModel.ConfigWorkerCancelation += this.ToolModelConfigWorkerCancelation;
            // Error, warning and information messages arrive through the errors object's own
            // event, not through the tool model.
            this.toolModel.EtherCATErrors.NewMessage += this.EtherCATErrorsNewMessageEtherCAT;
            this.toolModel.NewMaestroTarget += this.ToolModelNewMaestroTarget;
            this.toolModel.UpdateTreeEvent += this.ToolModelUpdateTreeEvent;
            this.toolModel.UpdateTreeInOutEvent += this.ToolModelUpdateTreeInOutEvent;
            this.toolModel.UpdateTreeStateEvent += this.ToolModelUpdateTreeStateEvent;
            this.toolModel.UpdateTreeNameSlaveEvent += this.ToolModelUpdateTreeNameSlaveEvent;
            this.toolModel.CancelMailboxOldSelectSlaveEvent += this.CancelMailboxOldSelectSlaveEvent;
            this.toolModel.ShowCompareDialogEvent += this.ShowCompareDialogEvent;
            this.toolModel.ShowManageTemplateUserInitDialogEvent += ShowManageTemplateUserInitDialogEvent;
            this.toolModel.ShowManageTemplateFmmuInputDialogEvent += ShowManageTemplateFmmuInputDialogEvent;
            this.toolModel.ShowManageTemplateFmmuOutputDialogEvent += ShowManageTemplateFmmuOutDialogEvent;
            this.toolModel.ShowSelectDeviceRevisionDialogEvent += ShowSelectDeviceRevisionDialogEvent;
            this.toolModel.MailboxWaitedDialogEvent += MailboxWaitedDialogEvent;
            // When the toolset's first tree model is an EtherCATTreeModel, it becomes the tree.
            // Going through the EtherCATTreeModel property hands the tool model to the tree before
            // the selection handler is attached.
            if (MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0] is EtherCATTreeModel)
            {
                this.EtherCATTreeModel = (EtherCATTreeModel)MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0];
                this.etherCATTreeModel.TreeNodeSelectionChanged += this.EtherCATTreeModelTreeNodeSelectionChanged;
                this.etherCATTreeModel.TypeModel = TypeTreeModel.EtherCAT;
            }
        }

        private void ShowSelectDeviceRevisionDialogEvent(object sender, EventArgs e)
        {
            // A new dialog view model is created each time, and it gets the tool model before it
            // is opened.
            SelectDeviceRevisionVM = new SelectDeviceRevisionViewModel(){ EtherCATConfigToolModel = this.toolModel };
            SelectDeviceRevisionVM.IsOpen = true;
            // When the dialog provides a wait handle, this call blocks the thread that raised the
            // event until the handle is signalled, so the caller continues only after the dialog
            // releases it.
            if (SelectDeviceRevisionVM.WaitEvent != null)
            {
                SelectDeviceRevisionVM.WaitEvent.WaitOne();
            }
        }

        private void ShowManageTemplateUserInitDialogEvent(object sender, EventArgs e)
        {
            // Opens the dialog and returns at once; unlike the compare and revision dialogs,
            // nothing waits here.
            ManageUserInitVM = new ManageUserInitViewModel() { EtherCATConfigToolModel = this.toolModel };
            ManageUserInitVM.IsOpen = true;
        }

        /// <summary>
        /// Replaced on each Start request from the mailbox progress event.
        /// </summary>
        public MailboxWaitedDialogViewModel MailboxWaitedDialogVM
        {
            get
            {
                return _mailboxWaitedDialogVM;
            }

            set
            {
                _mailboxWaitedDialogVM = value;
                OnPropertyChanged("MailboxWaitedDialogVM");
            }
        }

        private void MailboxWaitedDialogEvent(object sender, EventArgs eventArgs)
        {
            // Arguments of any other type are ignored.
            MailboxWaitedDialogEventArgs e = eventArgs as MailboxWaitedDialogEventArgs;
            if(e == null) {return;}
            switch (e.Parameter)
            {
                case ParamMailboxWaitedDialog.Start:
                    // Each Start replaces any earlier dialog view model with a new one.
                    this.MailboxWaitedDialogVM = new MailboxWaitedDialogViewModel(){ToolModel = this.toolModel};
                    // Progress values sent later with Value are measured against this
                    // maximum of 100.
                    this.MailboxWaitedDialogVM.MaxProgress = 100;
                    this.MailboxWaitedDialogVM.IsOpen = true;
                    break;
                case ParamMailboxWaitedDialog.Close:
                    // Close only raises the dialog's close signal; the instance stays in
                    // MailboxWaitedDialogVM until the next Start replaces it.
                    if (this.MailboxWaitedDialogVM != null)
                    {
                        this.MailboxWaitedDialogVM.CloseDialogSignal = true;
                    }
                    break;
                case ParamMailboxWaitedDialog.Value:
                    // Value requires an earlier Start, which creates the dialog view model;
                    // Close works without one.
                    this.MailboxWaitedDialogVM.Progress = e.Value;
                    break;
            }
        }

        private void ShowManageTemplateFmmuInputDialogEvent(object sender, EventArgs e)
        {
            // Opens the input template dialog without waiting.
            ManageFmmuInputVM = new ManageFmmuInputViewModel() { EtherCATConfigToolModel = this.toolModel };
            ManageFmmuInputVM.IsOpen = true;
        }

        private void ShowManageTemplateFmmuOutDialogEvent(object sender, EventArgs e)
        {
            // Opens the output template dialog without waiting.
            ManageFmmuOutputVM = new ManageFmmuOutputViewModel() { EtherCATConfigToolModel = this.toolModel };
            ManageFmmuOutputVM.IsOpen = true;
        }

        private void CancelMailboxOldSelectSlaveEvent(object sender, EventArgs e)
        {
            // Clears the slave configuration remembered by the mailbox page. The pages must
            // already exist, which means a non-null ToolModel was assigned.
            this.mailboxPageViewModel.OldSelectedSlaveConfig = null;
        }

        private void ShowCompareDialogEvent(object sender, EventArgs e)
        {
            // Creates and opens the compare dialog with the current tool model.
            EtherCATNetCompareVM = new EtherCATNetCompareViewModel(){ EtherCATConfigToolModel = this.toolModel };
            EtherCATNetCompareVM.IsOpen = true;
            // As with the revision dialog, a wait handle makes the raising thread block until it
            // is signalled.
            if (EtherCATNetCompareVM != null && EtherCATNetCompareVM.WaitEvent != null)
            {
                EtherCATNetCompareVM.WaitEvent.WaitOne();
            }
        }

        /// <summary>
        /// This method called when is change OnlineMaster value to true/false
        /// </summary>
        /// <param name="sender">Invoke who this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelOnlineMasterChanged(object sender, EventArgs e)
        {
            // The page list is rebuilt first, so it switches between the online and offline page
            // sets before the worker is started or cancelled.
            this.SetPageListByToolModel();
            if (this.toolModel.OnlineMaster)
            {
                // The worker gets the master handle, tool model and slave list as they are at the
                // moment the master goes online, and is then started.
                this.configWorker.MasterHandle = this.ToolModel.MasterHandle;
                this.configWorker.ECATToolModel = this.toolModel;
                this.configWorker.SlaveConfigList = this.ToolModel.ConfigMain.SlaveConfigList;
                this.configWorker.StartWorker();
                // The modular device page is read-only while online and editable again when
                // offline.
                this._MDPPageViewModel.IsReadonly = true;
            }
            else
            {
                // Going offline does not stop the worker here; it only sets the worker's
                // cancellation flag.
                this.configWorker.CancelationUsed = true;
                this._MDPPageViewModel.IsReadonly = false;
            }

            // The mailbox page's CoE commands are updated only while that page is visible.
            // Updating values follows the online state. Going offline also disables the object
            // dictionary update when the dictionary was read over SDO; going online does not turn
            // it back on here.
            if (this.mailboxPageViewModel.Visible)
            {
                this.mailboxPageViewModel.CoEModel.UpdateValueCoECommandEnabled = this.toolModel.OnlineMaster;
                if (!this.toolModel.OnlineMaster)
                {
                    if (this.mailboxPageViewModel.CoEModel.ObjectFromSDO)
                    {
                        this.mailboxPageViewModel.CoEModel.UpdateODCoECommandEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// This method called when is change ConfigWorkerCancelation value to true/false
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelConfigWorkerCancelation(object sender, EventArgs e)
        {
            // Both the worker and the process image page only have their cancellation flags set;
            // their own code acts on the flags.
            this.configWorker.CancelationUsed = true;
            this.processImagePageViewModel.CancelationUsed = true;
        }
        
        #region OfflineMode Events

        /// <summary>
        /// This method called when is change Offline Mode value to true/false
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelOfflineModeChanged(object sender, EventArgs e)
        {
            // An offline mode switch changes which page set applies, so the page list is rebuilt.
            this.SetPageListByToolModel();
        }

        #endregion

        /// <summary>
        /// This method called when is change SelectedNodeType to other value (xaml: Diagnostic)
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelDiagnosticModeNodeChanged(object sender, EventArgs e)
        {
            this.SetPageListByToolModel();
        }

        /// <summary>
        ///  This method called when is change SelectedNodeType to other value (xaml: Master/Slave)
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelSelectionNodeChanged(object sender, EventArgs e)
        {
            // A node type change, master or slave, selects the page set, so the page list is
            // rebuilt.
            this.SetPageListByToolModel();
        }

        /// <summary>
        /// This method used to unregister ToolModel events
        /// </summary>
        private void UnregisterToolModelEvents()
        {
            // Called by the ToolModel setter before the field is replaced, while toolModel still
            // refers to the old model.
            this.toolModel.SelectionNodeChanged -= this.ToolModelSelectionNodeChanged;
            this.toolModel.OfflineModeChanged -= this.ToolModelOfflineModeChanged;
            this.toolModel.OnlineMasterChanged -= this.ToolModelOnlineMasterChanged;
            this.toolModel.ConfigWorkerCancelation -= this.ToolModelConfigWorkerCancelation;
            this.toolModel.EtherCATErrors.NewMessage -= this.EtherCATErrorsNewMessageEtherCAT;
            this.toolModel.NewMaestroTarget -= this.ToolModelNewMaestroTarget;
            this.toolModel.UpdateTreeEvent -= this.ToolModelUpdateTreeEvent;
            this.toolModel.UpdateTreeInOutEvent -= this.ToolModelUpdateTreeInOutEvent;
            this.toolModel.UpdateTreeStateEvent -= this.ToolModelUpdateTreeStateEvent;
            this.toolModel.UpdateTreeNameSlaveEvent -= this.ToolModelUpdateTreeNameSlaveEvent;
            this.toolModel.CancelMailboxOldSelectSlaveEvent -= this.CancelMailboxOldSelectSlaveEvent;
            this.toolModel.ShowCompareDialogEvent -= this.ShowCompareDialogEvent;
            this.toolModel.ShowManageTemplateUserInitDialogEvent -= ShowManageTemplateUserInitDialogEvent;
            this.toolModel.ShowManageTemplateFmmuInputDialogEvent -= ShowManageTemplateFmmuInputDialogEvent;
            this.toolModel.ShowManageTemplateFmmuOutputDialogEvent -= ShowManageTemplateFmmuOutDialogEvent;
            this.toolModel.ShowSelectDeviceRevisionDialogEvent -= ShowSelectDeviceRevisionDialogEvent;
            this.toolModel.MailboxWaitedDialogEvent -= MailboxWaitedDialogEvent;
        }

        /// <summary>
        /// Holds the masked diagnostic state from the last worker report, which is either 0 or 16.
        /// </summary>
        public uint WrongConfiguration { get; set; }

        /// <summary>
        /// This method used to set tree state
        /// </summary>
        /// <param name="args">Tree information event.</param>
        private void ConfigWorkerTreeEvent(object sender, TreeInformationEventArgs args)
        {
            // Keeps only the bit with value 16 of dwDiagState. It is computed before the try
            // block, so it is updated even when the steps below throw.
            WrongConfiguration = args.MasterDiagnost.dwDiagState & 16u;
            try
            {
                // The slave list and master diagnostic must be in the tool model before the
                // update-state event is raised, because SetTreeState reads UpdateStateNetList and
                // MasterDiagnostic when it handles that event.
                this.ToolModel.UpdateStateNetList = args.List;
                this.ToolModel.MasterDiagnostic = args.MasterDiagnost;
                // A general error from the worker takes the master offline and flags the error in
                // the tool model.
                if (args.GeneralError)
                {
                    this.ToolModel.OnlineMaster = false;
                    this.ToolModel.GeneralError = true;
                }

                // The tool model raises its update-state event with a BoolEventArgs;
                // ToolModelUpdateTreeStateEvent handles it, refreshes the master state and then
                // the per-slave states.
                this.ToolModel.InvokeUpdateTreeStateEvent(new BoolEventArgs(false));
                // The diagnostic page receives the worker data only while it is visible.
                if (this.diagnosticPageViewModel.Visible)
                {
                    this.diagnosticPageViewModel.DiagnosticPageModel.SetTreeEvent(args.List, args.MasterDiagnost);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown, so they do not propagate back into the
                // worker's event.
                Log.Error("ConfigWorkerTreeEvent  Exception - ", exception);
            }
        }

        /// <summary>
        /// This method used to set new messages
        /// </summary>
        /// <param name="message">Information message.</param>
        private void EtherCATErrorsNewMessageEtherCAT(BaseMessage message)
        {
            try
            {
                // The lock serializes list updates from different threads; DoEvents processes
                // pending window messages before and after the update.
                lock (syncObj)
                {
                    Application.DoEvents();

                    switch (message.MessageType)
                    {
                        case MessageType.Error:
                            // A message with an empty Name is a clear request: the matching list
                            // is emptied and assigned back, so its header returns to the bare
                            // resource text. Any other message is appended as its ToString() text.
                            if (message.Name.Equals(string.Empty))
                            {
                                if (this.errorList.Count > 0)
                                {
                                    this.errorList.Clear();
                                    // Only the error branch also resets the stored old error
                                    // string in EtherCATErrors, and only when the list was not
                                    // empty.
                                    EtherCATErrors.ClearErrorMessageOldString();
                                }

                                this.ErrorList = this.errorList;
                            }
                            else
                            {
                                // Example: with two errors listed, a new one makes three; the
                                // header becomes "(3)" and the resource text, and the reassignment
                                // below raises ErrorList and computes the header again.
                                this.ErrorList.Add(message.ToString());
                                SetErrorsTabHeader();
                                this.ErrorList = this.errorList;
                            }

                            break;
                        case MessageType.Warning:
                            if (message.Name.Equals(string.Empty))
                            {
                                if (this.warningList.Count > 0)
                                {
                                    this.warningList.Clear();
                                }

                                this.WarningList = this.warningList;
                            }
                            else
                            {
                                // Same append, count and reassign steps as for errors, on the
                                // warning list.
                                this.WarningList.Add(message.ToString());
                                SetWarningsTabHeader();
                                this.WarningList = this.warningList;
                            }

                            break;
                        case MessageType.Information:
                            if (message.Name.Equals(string.Empty))
                            {
                                if (this.messageList.Count > 0)
                                {
                                    this.messageList.Clear();
                                }

                                this.MessageList = this.messageList;
                            }
                            else
                            {
                                // Same append, count and reassign steps as for errors, on the
                                // information list.
                                this.MessageList.Add(message.ToString());
                                SetMessagesTabHeader();
                                this.MessageList = this.messageList;
                            }

                            break;
                    }

                    Application.DoEvents();
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so the sender of the message does not
                // see them.
                Log.Error("Exception in Add Errors Message", e);
            }
        }

        /// <summary>
        /// This method used to create new pages view model
        /// </summary>
        private void SetNewPagesViewModel()
        {
            // Every page view model is replaced. Until the next rebuild, pageListMaster and
            // pageListSlave still hold the old instances, and the rebuild reads only their Header
            // and ID. At that point none of the new pages has a tool model; the ToolModel setter
            // and the SetOffline and SetOnline methods assign it.
            this.masterPageViewModel = new MasterPageViewModel();

            this.quickSettingsPageViewModel = new QuickSettingsPageViewModel();

            this.processImagePageViewModel = new ProcessImagePageViewModel();

            this.cyclicPage = new CyclicPageViewModel();

            this.distributedClocksPageViewModel = new DistributedClocksPageViewModel();

            this.fmmuPageViewModel = new FmmuPageViewModel();

            this.slavePageViewModel = new SlavePageViewModel();

            this.mailboxPageViewModel = new MailboxPageViewModel();

            this.initCommandsPageViewModel = new InitCommandsPageViewModel();

            this.distributedClocksSlavePageViewModel = new DistributedClocksSlavePageViewModel();

            this.memoryPageViewModel = new MemoryPageViewModel();

            this.diagnosticPageViewModel = new DiagnosticPageViewModel();

            this.systemInformationPageViewModel = new SystemInformationPageViewModel();

            this.statePageViewModel = new StatePageViewModel();

            this.diagnosticSlavePageViewModel = new DiagnosticSlavePageViewModel();

            this.eepromPageViewModel = new EepromPageViewModel();

            this._MDPPageViewModel= new SlaveModularDevicePageViewModel();
        }

        /// <summary>
        /// This method used to set offline(disable) master (Service)
        /// </summary>
        private void SetOfflineMaster()
        {
            // Without a loaded configuration the pages are left without a tool model.
            if (this.toolModel.ConfigMain == null)
            {
                return;
            }

            // Gives the tool model to the offline master pages after the master page: quick
            // settings, process image, cyclic and distributed clocks.
            this.quickSettingsPageViewModel.EtherCATToolModel = this.toolModel;
            this.processImagePageViewModel.EtherCATToolModel = this.toolModel;
            this.cyclicPage.EtherCATToolModel = this.toolModel;
            this.distributedClocksPageViewModel.EtherCATToolModel = this.toolModel;
        }

        /// <summary>
        /// This method used to set online(enable) master (Service)
        /// </summary>
        private void SetOnlineMaster()
        {
            // Without a loaded configuration the pages are left without a tool model.
            if (this.toolModel.ConfigMain == null)
            {
                return;
            }

            // Gives the tool model to the online master pages after the master page: diagnostic,
            // system information, process image, cyclic and distributed clocks.
            this.diagnosticPageViewModel.EtherCATToolModel = this.toolModel;
            this.systemInformationPageViewModel.EtherCATToolModel = this.toolModel;
            this.processImagePageViewModel.EtherCATToolModel = this.toolModel;
            this.cyclicPage.EtherCATToolModel = this.toolModel;
            this.distributedClocksPageViewModel.EtherCATToolModel = this.toolModel;
        }

        /// <summary>
        /// This method used to set value to visible in master page view model
        /// </summary>
        /// <param name="selectedIndex">Select page index.</param>
        /// <param name="visible">Param set IsVisible.</param>
        private void SetVisibleMasterPage(int selectedIndex, bool visible)
        {
            // Offline mode or not online
            if (this.ToolModel.OfflineMode || !this.ToolModel.OnlineMaster)
            {
                // Offline, the indexes follow the offline Add order in SetPageListByToolModel:
                // master 0, quick settings 1, process image 2, cyclic 3, distributed clocks 4. Any
                // other index does nothing. Showing a page also records its ID as
                // SelectIndexPageID.
                switch (selectedIndex)
                {
                    case 0:
                        this.masterPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.masterPageViewModel.ID;
                        }

                        break;
                    case 1:
                        // Only this case checks the current value before writing; the other cases
                        // write Visible every time.
                        if (this.quickSettingsPageViewModel.Visible != visible)
                        {
                            this.quickSettingsPageViewModel.Visible = visible;
                        }

                        if (visible)
                        {
                            this.SelectIndexPageID = this.quickSettingsPageViewModel.ID;
                        }

                        break;
                    case 2:
                        this.processImagePageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.processImagePageViewModel.ID;
                        }

                        break;
                    case 3:
                        this.cyclicPage.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.cyclicPage.ID;
                        }

                        break;
                    case 4:
                        this.distributedClocksPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.distributedClocksPageViewModel.ID;
                        }

                        break;
                }
            }
            else if (!this.ToolModel.OfflineMode && this.ToolModel.OnlineMaster)
            {
                // Online, the indexes follow the online Add order: master 0, diagnostic 1, system
                // information 2, process image 3, cyclic 4, distributed clocks 5. Any other index
                // does nothing.
                switch (selectedIndex)
                {
                    case 0:
                        this.masterPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.masterPageViewModel.ID;
                        }

                        break;
                    case 1:
                        this.diagnosticPageViewModel.Visible = visible;
                        // The diagnostic page's visibility is also passed to the worker, so the
                        // worker knows whether the diagnostics view is shown.
                        this.configWorker.DiagnosticsControlVisible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.diagnosticPageViewModel.ID;
                        }

                        break;
                    case 2:
                        this.systemInformationPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.systemInformationPageViewModel.ID;
                        }

                        break;
                    case 3:
                        this.processImagePageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.processImagePageViewModel.ID;
                        }

                        break;
                    case 4:
                        this.cyclicPage.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.cyclicPage.ID;
                        }

                        break;
                    case 5:
                        this.distributedClocksPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.distributedClocksPageViewModel.ID;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// This method used to set offline(disable) slave
        /// </summary>
        private void SetOfflineSlave()
        {
            // Without a loaded configuration the pages are left without a tool model.
            if (this.toolModel.ConfigMain == null)
            {
                return;
            }

            // Gives the tool model to the slave pages used offline, plus the memory page.
            this.slavePageViewModel.EtherCATToolModel = this.toolModel;
            this.fmmuPageViewModel.EtherCATToolModel = this.toolModel;
            this.mailboxPageViewModel.EtherCATToolModel = this.toolModel;
            this.initCommandsPageViewModel.EtherCATToolModel = this.toolModel;
            this.distributedClocksSlavePageViewModel.EtherCATToolModel = this.toolModel;
            this.memoryPageViewModel.EtherCATToolModel = this.toolModel;
        }

        /// <summary>
        /// This method used to set online(enable) slave
        /// </summary>
        private void SetOnlineSlave()
        {
            // Without a loaded configuration the pages are left without a tool model.
            if (this.toolModel.ConfigMain == null)
            {
                return;
            }

            // Gives the tool model to all nine pages of the online slave layout.
            this.slavePageViewModel.EtherCATToolModel = this.toolModel;
            this.statePageViewModel.EtherCATToolModel = this.toolModel;
            this.diagnosticSlavePageViewModel.EtherCATToolModel = this.toolModel;
            this.fmmuPageViewModel.EtherCATToolModel = this.toolModel;
            this.mailboxPageViewModel.EtherCATToolModel = this.toolModel;
            this.initCommandsPageViewModel.EtherCATToolModel = this.toolModel;
            this.distributedClocksSlavePageViewModel.EtherCATToolModel = this.toolModel;
            this.memoryPageViewModel.EtherCATToolModel = this.toolModel;
            this.eepromPageViewModel.EtherCATToolModel = this.toolModel;
        }

        /// <summary>
        /// This method used to set value to visible in slave page view model
        /// </summary>
        /// <param name="selectedIndex">Select page index.</param>
        /// <param name="visible">Param set IsVisible.</param>
        private void SetVisibleSlavePage(int selectedIndex, bool visible)
        {
            // Offline mode or not online
            if (this.ToolModel.OfflineMode || !this.ToolModel.OnlineMaster)
            {
                // Tab positions count only the pages SetPageListByToolModel actually added, but
                // the cases below are numbered as if every optional page were present. Without a
                // mailbox, every tab from position 2 on moves up by one; for example, offline tab 3
                // becomes case 4, the distributed clocks slave page. Without sync managers (no FMMU
                // page), every tab from position 1 on moves up by one first. The cases that look at
                // device features need SelectedSlaveConfig to be set.
                if (selectedIndex >= 1 && toolModel.SelectedSlaveConfig.SlaveMain.Device.SmList.Count == 0)
                {
                    // Example: a device with no sync managers but with a mailbox turns offline tab
                    // 1 into case 2, the mailbox page, and tab 2 into case 3, the init commands
                    // page.
                    selectedIndex++;
                }
                if (selectedIndex >= 2 && !toolModel.SelectedSlaveConfig.SlaveMain.Device.Mailbox.Exists)
                {
                    selectedIndex++;   
                }
                switch (selectedIndex)
                {
                    case 0:
                        this.slavePageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.slavePageViewModel.ID;
                        }

                        break;
                    case 1:
                        this.fmmuPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.fmmuPageViewModel.ID;
                        }

                        break;
                    case 2://in xml tab mailbox
					    // The mailbox page's visibility changes only for a device with a mailbox;
					    // showing this case still records the mailbox page ID.
					    if (toolModel.SelectedSlaveConfig.SlaveMain.Device.Mailbox.Exists)
					    {
						    this.mailboxPageViewModel.Visible = visible;	
					    }
                        if (visible)
                        {
                            this.SelectIndexPageID = this.mailboxPageViewModel.ID;
                        }

                        break;
                    case 3:
                        this.initCommandsPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.initCommandsPageViewModel.ID;
                        }

                        break;
                    case 4:
                        // The distributed clocks slave page's visibility changes only for a DC
                        // device; SelectIndexPageID still takes its ID when visible is true.
                        if (toolModel.SelectedSlaveConfig.SlaveMain.Device.IsDc)
                        {
                            this.distributedClocksSlavePageViewModel.Visible = visible;
                        }

                        if (visible)
                        {
                            this.SelectIndexPageID = this.distributedClocksSlavePageViewModel.ID;
                        }

                        break;
                }
            }
            else if (!this.ToolModel.OfflineMode && this.ToolModel.OnlineMaster)
            {
                // The full online layout is slave 0, state 1, diagnostic 2, FMMU 3, mailbox 4,
                // init commands 5, distributed clocks 6, memory 7, EEPROM 8. Without a mailbox,
                // every tab from position 4 on moves up by one; for example, tab 4 becomes case 5.
                // Without sync managers (no FMMU page), every tab from position 3 on moves up by
                // one first.
                if (selectedIndex >= 3 && toolModel.SelectedSlaveConfig.SlaveMain.Device.SmList.Count == 0)
                {
                    // Example: a device with no sync managers but with a mailbox and DC turns tab
                    // 3 into case 4, the mailbox page, and tab 4 into case 5, init commands.
                    selectedIndex++;
                }
                if (selectedIndex >= 4 && !toolModel.SelectedSlaveConfig.SlaveMain.Device.Mailbox.Exists)
                {
                    selectedIndex++;
                }
                // This second shift is for a device without distributed clocks and applies to the
                // index already shifted above. With a mailbox and no DC support, tab 7 becomes
                // case 8, the EEPROM page, and tab 6 becomes case 7, the memory page. Both shifts
                // must stay in this order and in step with the Add order in SetPageListByToolModel.
                if (selectedIndex >= 6 && !toolModel.SelectedSlaveConfig.SlaveMain.Device.IsDc)
                {
                    selectedIndex++;
                }
                switch (selectedIndex)
                {
                    case 0:
                        this.slavePageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.slavePageViewModel.ID;
                        }

                        break;
                    case 1:
                        this.statePageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.statePageViewModel.ID;
                        }

                        break;
                    case 2:
                        this.diagnosticSlavePageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.diagnosticSlavePageViewModel.ID;
                        }

                        break;
                    case 3:
                        // The FMMU page's visibility changes only for a device with sync managers;
                        // its ID is still recorded when visible is true.
                        if (ToolModel.SelectedSlaveConfig.SlaveMain.Device.SmList.Count > 0)
                        {
                            this.fmmuPageViewModel.Visible = visible;    
                        }
                        
                        if (visible)
                        {
                            this.SelectIndexPageID = this.fmmuPageViewModel.ID;
                        }

                        break;
                    case 4:
                    // The mailbox page's visibility changes only for a device with a mailbox; its
                    // ID is still recorded when visible is true.
                    if (toolModel.SelectedSlaveConfig.SlaveMain.Device.Mailbox.Exists)//in xml tab mailbox
                    {
                        this.mailboxPageViewModel.Visible = visible;
                    }
                        if (visible)
                        {
                            this.SelectIndexPageID = this.mailboxPageViewModel.ID;
                        }

                        break;
                    case 5:
                        this.initCommandsPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.initCommandsPageViewModel.ID;
                        }

                        break;
                    case 6:
                        // The DC slave page's visibility changes only for a DC device.
                        if (toolModel.SelectedSlaveConfig.SlaveMain.Device.IsDc)
                        {
                            this.distributedClocksSlavePageViewModel.Visible = visible;
                        }

                        if (visible)
                        {
                            this.SelectIndexPageID = this.distributedClocksSlavePageViewModel.ID;
                        }

                        break;
                    case 7:
                        // The memory page exists only in the online layout.
                        this.memoryPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.memoryPageViewModel.ID;
                        }

                        break;
                    case 8:
                        // The EEPROM page is the last tab of the online layout.
                        Log.Debug("Set Slave Page-EEPROM");
                        this.eepromPageViewModel.Visible = visible;
                        if (visible)
                        {
                            this.SelectIndexPageID = this.eepromPageViewModel.ID;
                        }

                        break;
                }
            }
        }
        
        /// <summary>
        /// This method used to set new PageList by ToolModel data
        /// </summary>
        private void SetPageListByToolModel()
        {
            // While the tool model is exiting, the page list is left unchanged.
            if (this.toolModel.ExitConfig)
            {
                return;
            }

            // Local copies of the remembered tab indexes, with -1 read as 0, are used to look up
            // the tab selected in the previous list.
            int oldMaster = this.oldSelectMaster;
            int oldSlave = this.oldSelectSlave;

            if (oldMaster == -1)
            {
                oldMaster = 0;
            }
            if (oldSlave == -1)
            {
                oldSlave = 0;
            }

            // Only master and slave nodes rebuild the page list; for any other node type PageList
            // stays as it was.
            if (this.ToolModel.SelectedNodeType == TreeNodeType.Master)
            {
                // Show and hide logic is off while the list is refilled; selectMasterChange makes
                // the final index write below apply it again.
                this.enableMainTabSelectedIndex = false;
                this.selectMaster = true;
                this.selectMasterChange = true;

                // The header and ID of the tab selected in the previous master list are taken so
                // the same page can be selected again. With no previous list, or an index beyond
                // it, the header stays empty and the ID stays None.
                string headerPageName = string.Empty;
                EtherCATConfigPageModelID pageId = EtherCATConfigPageModelID.None;
                if (pageListMaster != null && oldMaster < pageListMaster.Length)
                {
                    headerPageName = pageListMaster[oldMaster].Header;
                    pageId = pageListMaster[oldMaster].ID;
                }

                // Offline mode, or a master that is not online, gives the five-page offline set;
                // otherwise the six-page online set is used. These Add orders define the indexes
                // used by SetVisibleMasterPage.
                if (this.ToolModel.OfflineMode || !this.ToolModel.OnlineMaster)
                {
                    this.SetOfflineMaster();
                    this.pageList.Clear();
                    this.pageList.Add(this.masterPageViewModel);
                    this.pageList.Add(this.quickSettingsPageViewModel);
                    this.pageList.Add(this.processImagePageViewModel);
                    this.pageList.Add(this.cyclicPage);
                    this.pageList.Add(this.distributedClocksPageViewModel);
                }
                else if (!this.ToolModel.OfflineMode && this.ToolModel.OnlineMaster)
                {
                    this.SetOnlineMaster();
                    this.pageList.Clear();
                    this.pageList.Add(this.masterPageViewModel);
                    this.pageList.Add(this.diagnosticPageViewModel);
                    this.pageList.Add(this.systemInformationPageViewModel);
                    this.pageList.Add(this.processImagePageViewModel);
                    this.pageList.Add(this.cyclicPage);
                    this.pageList.Add(this.distributedClocksPageViewModel);
                }

                this.enableMainTabSelectedIndex = true;

                //old page selected index
                if (this.pageListMaster != null)
                {
                    oldMaster = 0;
                    for (int i = 0; i < pageList.Count; i++)
                    {
                        if (pageList[i].Header.Equals(headerPageName))
                        {
                            oldMaster = i;
                            break;
                        }
                    }
                }

                // The copy is taken after the refill and before the selection.
                this.pageListMaster = new IEtherCATConfigPageViewModel[this.pageList.Count];
                pageList.CopyTo(pageListMaster, 0);
                // With selectMasterChange set, this write hides the remembered page and shows the
                // selected one.
                this.MainTabSelectedIndex = oldMaster;    
                // Replaces the ID that SetVisibleMasterPage just recorded with the ID taken from
                // the previous list, which is None when no previous list existed.
                this.SelectIndexPageID = pageId;
            }
            else if (this.ToolModel.SelectedNodeType == TreeNodeType.Slave)
            {
                this.enableMainTabSelectedIndex = false;
                this.selectMaster = false;
                this.selectMasterChange = true;

                // For slaves the default ID is the Slave page instead of None.
                EtherCATConfigPageModelID pageId = EtherCATConfigPageModelID.Slave;
                string headerPageName = string.Empty;
                if (pageListSlave != null && oldSlave < pageListSlave.Length)
                {
                    headerPageName = pageListSlave[oldSlave].Header;
                    pageId =  pageListSlave[oldSlave].ID;
                }
				
			    // The optional slave pages are added in a fixed order, FMMU, mailbox, then DC, and
			    // SetVisibleSlavePage shifts its indexes in the same order. A null
			    // SelectedSlaveConfig leaves out every optional page.
			    if (this.ToolModel.OfflineMode || !this.ToolModel.OnlineMaster)
                {
                    this.SetOfflineSlave();
                    this.pageList.Clear();
                    this.pageList.Add(this.slavePageViewModel);
                    if (toolModel.SelectedSlaveConfig != null && toolModel.SelectedSlaveConfig.SlaveMain.Device.SmList.Count > 0)
                    {
                        this.pageList.Add(this.fmmuPageViewModel);    
                    }

                    if (toolModel.SelectedSlaveConfig != null && toolModel.SelectedSlaveConfig.SlaveMain.Device.Mailbox.Exists)
                    {
                        this.pageList.Add(this.mailboxPageViewModel);    
                    }
                    this.pageList.Add(this.initCommandsPageViewModel);
                    if (toolModel.SelectedSlaveConfig != null && toolModel.SelectedSlaveConfig.SlaveMain.Device.IsDc)
                    {
                        this.pageList.Add(this.distributedClocksSlavePageViewModel);    
                    }
                }
                else if (!this.ToolModel.OfflineMode && this.ToolModel.OnlineMaster)
                {
                    // The online layout adds state and diagnostic after the slave page, and memory
                    // and EEPROM after the optional pages.
                    this.SetOnlineSlave();
                    this.pageList.Clear();
                    this.pageList.Add(this.slavePageViewModel);
                    this.pageList.Add(this.statePageViewModel);
                    this.pageList.Add(this.diagnosticSlavePageViewModel);
                    if (toolModel.SelectedSlaveConfig != null && toolModel.SelectedSlaveConfig.SlaveMain.Device.SmList.Count > 0)
                    {
                        this.pageList.Add(this.fmmuPageViewModel);
                    }

                    if (toolModel.SelectedSlaveConfig != null && toolModel.SelectedSlaveConfig.SlaveMain.Device.Mailbox.Exists)//in xml tab mailbox
                    {
                        this.pageList.Add(this.mailboxPageViewModel);    
                    }
                    this.pageList.Add(this.initCommandsPageViewModel);
                    if (toolModel.SelectedSlaveConfig != null && toolModel.SelectedSlaveConfig.SlaveMain.Device.IsDc)
                    {
                        this.pageList.Add(this.distributedClocksSlavePageViewModel);
                    }
                    this.pageList.Add(this.memoryPageViewModel);
					this.pageList.Add(this.eepromPageViewModel);
                }
                this.enableMainTabSelectedIndex = true;

                // SelectedSlaveConfig must be set here, because it is read without a null check.
                // The modular device page is added after every other page in both layouts.
                if(toolModel.SelectedSlaveConfig.SlaveMain.IsModularDevice)
                {
                    this.pageList.Add(this._MDPPageViewModel);
                }
                //old page selected index
                if (this.pageListSlave != null)
                {
                    oldSlave = 0;
                    for (int i = 0; i < pageList.Count; i++)
                    {
                        if (pageList[i].Header.Equals(headerPageName))
                        {
                            oldSlave = i;
                            break;
                        }
                    }
                }
                // Unlike the master branch, the tab is selected before the list copy is taken; the
                // copy also includes the modular device page when it was added.
                this.MainTabSelectedIndex = oldSlave;
                this.SelectIndexPageID = pageId;
                this.pageListSlave = new IEtherCATConfigPageViewModel[this.pageList.Count];
                pageList.CopyTo(pageListSlave, 0);
            }
        }

        /// <summary>
        /// This method called when is change TreeNodeSelectionChanged value
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void EtherCATTreeModelTreeNodeSelectionChanged(object sender, TreeNodeModelEventArgs e)
        {
            try
            {
                // Only the tree itself is accepted as sender; anything else is logged and ignored.
                if (!(sender is EtherCATTreeModel))
                {
                    Log.Error("ERROR sender did not EtherCATTreeModel");
                    return;
                }

                EtherCATTreeModel etherCATTreeModel = sender as EtherCATTreeModel;
                var slaveTreeNodeModel = (TreeNodeModel)etherCATTreeModel.TreeSelectionModel.SelectedItem;
                if (slaveTreeNodeModel == null)
                {
                    return;
                }

                // A null selection, or a node that is not an EtherCAT node, changes nothing.
                if (!(slaveTreeNodeModel is EtherCATTreeNodeModel))
                {
                    return;
                }

                if (slaveTreeNodeModel.NodeType == TreeNodeType.Slave)
                {
                    // The slave is looked up by the node's Text; no match changes nothing.
                    SlaveConfig config = toolModel.GetSlaveConfigByName(slaveTreeNodeModel.Text);
                    if (config == null)
                    {
                        return;
                    }
                    
                    // The node address is the negated auto-increment address; example: AutoIncAddr
                    // -2 gives address 2. Selecting the slave that is already selected returns
                    // early, so OnSelectedSlaveEvent is not raised again.
                    if (toolModel.SelectedNodeAddress == -config.SlaveMain.AutoIncAddr)
                    {
                        return;
                    }

                    // Address and configuration are set before the event, so its handlers see
                    // both.
                    toolModel.SelectedNodeAddress = -config.SlaveMain.AutoIncAddr;
                    toolModel.SelectedSlaveConfig = config;
                    toolModel.OnSelectedSlaveEvent();
                }

                if (slaveTreeNodeModel.NodeType == TreeNodeType.Master)
                {
                    // Selecting the master only sets the address to -1; SelectedSlaveConfig keeps
                    // its last value and no selection event is raised.
                    toolModel.SelectedNodeAddress = -1;
                }
                
            }
            catch (Exception ex)
            {
                Log.Error("Exception when throwing EtherCATTreeModelTreeNodeSelectionChanged", ex);
            }
        }

        /// <summary>
        /// This method called when is change UpdateTreeNameSlaveEvent value
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelUpdateTreeNameSlaveEvent(object sender, EventArgs e)
        {
            // The string carries a slave's auto-increment address text, which SetNewNameSlave
            // matches against the configuration.
            if (e is StringEventArgs)
            {
                this.SetNewNameSlave((e as StringEventArgs).Str);
            }
        }

        /// <summary>
        /// This method called when is change UpdateTreeStateEvent value
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelUpdateTreeStateEvent(object sender, EventArgs e)
        {
            // The master state is computed here only for BoolEventArgs; SetTreeState computes it
            // again in every case.
            BoolEventArgs e2 = e as BoolEventArgs;
            if (e2 != null)
            {
                this.etherCATTreeModel.MasterState = this.GetMasterState();
            }
            this.SetTreeState();
        }

        /// <summary>
        /// This method called when is change UpdateTreeInOutEvent value
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelUpdateTreeInOutEvent(object sender, SlaveConfigEventArgs e)
        {
            // A null slave configuration is ignored.
            var slave = e.SlaveConfig;
            if (slave != null)
            {
                this.EtherCATTreeModel.UpdateInputAndOutput(slave, toolModel.GMASTarget);
            }
        }

        /// <summary>
        /// This method called when is change UpdateTreeEvent value
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelUpdateTreeEvent(object sender, EventArgs e)
        {
            
            // The master state is set before the full rebuild of the tree from ConfigMain.
            this.etherCATTreeModel.MasterState = this.GetMasterState();
            this.BuildTreeEtherCAT(toolModel.GMASTarget);
        }

        /// <summary>
        /// This method called when is change NewMaestroTarget value
        /// </summary>
        /// <param name="sender">Invoke ho this method.</param>
        /// <param name="e">The e EventArgs parameter.</param>
        private void ToolModelNewMaestroTarget(object sender, EventArgs e)
        {
            // The target must be set; a target without a name stops the load and logs an error.
            MaestroTargetModel target = this.ToolModel.GMASTarget;
            if (target.Name == null)
            {
                Log.Error("Target name is null");
                return;
            }

            // Stops when no resource directory could be worked out from the workspace path.
            if (!this.SeMaestroResourcetDirectory(target.Name))
            {
                Log.Error("ERROR: Workspace Directory");
                return;
            }

            // Copies the target's parameters into the tool model before its configuration is
            // loaded.
            this.SetTargetParameter(target);

            //init list slave config from the target resource folder
            this.ToolModel.ConfigMain = new ConfigXml(this.toolModel.PathFolderGMASResource, false);

            // Warnings produced while loading are passed to the tool model's warning list, one by
            // one.
            if (this.toolModel.ConfigMain.ListWarning.Count > 0)
            {
                foreach (var warningMsg in this.toolModel.ConfigMain.ListWarning)
                {
                    this.toolModel.AddInWarningList(warningMsg);
                }
            }

            // Runs after ConfigMain is replaced, and the tree is built with the target only.
            this.toolModel.InitializationData();

            this.BuildTreeMaestroOnly();
        }

        /// <summary>
        /// This method used to set the directory path
        /// </summary>
        /// <param name="targetName">Target name</param>
        /// <returns>True if the resource directory was set.</returns>
        private bool SeMaestroResourcetDirectory(string targetName)
        {
            // With no workspace path, nothing is set and false is returned. Example: for a
            // workspace file in folder Proj and target T, WorkspaceName becomes "Proj" and the
            // resource folder becomes Proj\Targets\T\Resources.
            string savePath = MainModel.GetInstance().Workspace.Path;
            if (!string.IsNullOrEmpty(savePath))
            {
                var dirName = System.IO.Path.GetDirectoryName(savePath);
                if (dirName == null)
                {
                    Log.Error("ERROR: Workspace Directory");
                    return false;
                }

                WorkspaceName = System.IO.Path.GetFileName(dirName);
                dirName = System.IO.Path.Combine(dirName, "Targets");
                dirName = System.IO.Path.Combine(dirName, targetName);
                dirName = System.IO.Path.Combine(dirName, "Resources");
                this.toolModel.PathFolderGMASResource = dirName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method used to set  Maestro Target parameters
        /// </summary>
        /// <param name="maestroTarget">Maestro Target device.</param>
        private void SetTargetParameter(MaestroTargetModel maestroTarget)
        {
            // The IP address is taken from the target's communication info, or is empty when there
            // is none.
            this.toolModel.ResID = maestroTarget.Parameters.ResID;
            if (maestroTarget.CommunicationInfo != null && maestroTarget.CommunicationInfo.IpInfo != null)
            {
                this.toolModel.IpAddress = maestroTarget.CommunicationInfo.IpInfo.Address.ToString();    
            }
            else
            {
                this.toolModel.IpAddress = string.Empty;
            }
            this.toolModel.CycleTime = maestroTarget.Parameters.CycleTime;
            this.toolModel.MBCycleTime = maestroTarget.Parameters.MBCycleTime;

            // Without communication info, the start address, mask and gateway keep their previous
            // values. An offline sender, or a missing or empty start address, gives fixed loopback
            // defaults instead of the target's values.
            if(maestroTarget.CommunicationInfo != null)
            {
                if (maestroTarget.CommunicationInfo.Type == Communication.Base.SenderTypes.Offline
                    || maestroTarget.StartIPAddress == null
                    || maestroTarget.StartIPAddress.Equals(string.Empty))
                {
                    this.toolModel.StartIPAddress = "127.0.0.1";
                    this.toolModel.SubnetMask = "255.255.255.0";
                    this.toolModel.DefaultGateway = "127.0.0.1";
                }
                else
                {
                    this.toolModel.StartIPAddress = maestroTarget.StartIPAddress;
                    this.toolModel.SubnetMask = maestroTarget.SubnetMask;
                    this.toolModel.DefaultGateway = maestroTarget.DefaultGateway;
                }
            }
            // Reset to false first; it becomes true only for an offline target whose personality
            // for its version has at least one feature.
            this.toolModel.GmasImageNew = false;
            if (maestroTarget.CommunicationInfo != null && maestroTarget.CommunicationInfo.Type == Communication.Base.SenderTypes.Offline)
            {
                var per = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.GMAS, maestroTarget.Version);
                var features = (per as DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality).FeaturesDictionary;
                if (features.Count > 0)
                {
                    this.toolModel.GmasImageNew = true;
                }
            }
        }

        /// <summary>
        /// This method used to get master state
        /// </summary>
        public TreeEtherCATState GetMasterState()
        {
            // Offline always gives Disable. Online gives WrongConfig when the tool model's
            // WrongConfiguration is not zero, or when the configured and reported slave counts
            // differ; otherwise it gives Enable.
            if (this.toolModel.OnlineMaster)
            {
                MasterDiagnosticInfo T500 = this.toolModel.MasterDiagnostic;
                if (this.toolModel.WrongConfiguration != 0)
                {
                    return TreeEtherCATState.WrongConfig;
                }
                else if ((byte)this.toolModel.ConfigMain.SlaveConfigList.Count != (byte)T500.wMainSlaveCount)
                {
                    return TreeEtherCATState.WrongConfig;
                }

                return TreeEtherCATState.Enable;
            }

            return TreeEtherCATState.Disable; 
        }
        
        /// <summary>
        /// This method used to set SlaveConfig Information List to EtherCATTreeModel.TreeNodeState and call update tree
        /// </summary> 
        public void SetTreeState()
        {
            // The master diagnostic is read once and used for every slave in the loop.
            MasterDiagnosticInfo T500 = this.toolModel.MasterDiagnostic;
            this.etherCATTreeModel.MasterState = this.GetMasterState();

            // Keyed by slave ID, so the negated auto-increment addresses must be unique:
            // Dictionary.Add throws on a duplicate key.
            Dictionary<int, TreeNodeState> slaveTreeNodeStates = new Dictionary<int, TreeNodeState>();

            foreach (SlaveConfig slaveConfig in this.toolModel.ConfigMain.SlaveConfigList)
            {
                int id = -slaveConfig.SlaveMain.AutoIncAddr;
                TreeNodeState treeNodeState = new TreeNodeState()
                {
                    SlaveId = id,
                    SlaveName = slaveConfig.SlaveMain.SlaveName,
                    DeviceType = slaveConfig.SlaveMain.DeviceType
                };
                
                if (this.toolModel.OnlineMaster)
                {
                    // Without a worker entry, a slave counts as Enable when its ID is below the
                    // reported slave count. Example: with 3 slaves reported, IDs 0 to 2 are Enable
                    // and ID 3 is WrongConfig. A matching worker entry then overrides this.
                    treeNodeState.SlaveState = T500.wMainSlaveCount > (id) ? TreeEtherCATState.Enable : TreeEtherCATState.WrongConfig;
                    if (ToolModel.UpdateStateNetList != null)
                    {
                        foreach (TreeInformation tmp in ToolModel.UpdateStateNetList)
                        {
                            if (tmp.SlaveId == -slaveConfig.SlaveMain.AutoIncAddr)
                            {
                                treeNodeState.SlaveState = ToTreeState(tmp.SlaveState);
                                treeNodeState.OperationString = CommonUtils.GetEtherCATStateAsString(tmp.State);
                                treeNodeState.AlStatusCodeAndDescription = tmp.AlStatusCodeAndDescription;
                            }
                        }
                    }
                }
                else
                {
                    // Offline, every slave is shown as Disconnect.
                    treeNodeState.SlaveState = TreeEtherCATState.Disconnect;
                }

                slaveTreeNodeStates.Add(treeNodeState.SlaveId, treeNodeState);
            }

            // The whole state table is handed over, then the tree is redrawn.
            this.etherCATTreeModel.SetSlaveListInformation(slaveTreeNodeStates);
            this.etherCATTreeModel.UpdateTree();
        }

        /// <summary>
        /// The worker's slave state as the tree shows it: a slave that answers without error is
        /// Enable, one in error is WrongConfig, one missing from the bus is Disable; the states
        /// both enums share keep their names.
        /// </summary>
        private static TreeEtherCATState ToTreeState(TreeEtherCATStateBg state)
        {
            // The default case converts by numeric value, so the shared members must have the same
            // underlying values in both enums.
            switch (state)
            {
                case TreeEtherCATStateBg.Init:
                    return TreeEtherCATState.Enable;
                case TreeEtherCATStateBg.SlaveInError:
                    return TreeEtherCATState.WrongConfig;
                case TreeEtherCATStateBg.ErrorSlave:
                    return TreeEtherCATState.Disable;
                default:
                    return (TreeEtherCATState)state;
            }
        }

        /// <summary>
        /// This method used to set new name in new tree
        /// </summary>
        /// <param name="autoIncAddress">Slave auto Inc address.</param>
        public void SetNewNameSlave(string autoIncAddress)
        {
            // Every slave whose AutoIncAddress text matches gets its current name pushed to the
            // tree; the tree is redrawn even when nothing matches.
            foreach (SlaveConfig slaveConfig in this.toolModel.ConfigMain.SlaveConfigList)
            {
                if (slaveConfig.SlaveMain.AutoIncAddress.Equals(autoIncAddress))
                {
                    int id = -slaveConfig.SlaveMain.AutoIncAddr;
                    TreeNodeState treeNodeState = new TreeNodeState()
                                                      {
                                                          SlaveId = id,
                                                          SlaveName = slaveConfig.SlaveMain.SlaveName,
                                                          DeviceType = slaveConfig.SlaveMain.DeviceType
                                                      };

                    this.etherCATTreeModel.SetSlaveNewSlaveName(treeNodeState);
                }
            }

            this.etherCATTreeModel.UpdateTree();
        }

        /// <summary>
        /// This method used to build the new tree view
        /// </summary>
        private void BuildTreeMaestroOnly()
        {
            // Reads the tree from the toolset again and writes the field directly, so the tree's
            // ToolModel is not reassigned here.
            etherCATTreeModel = MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0] as EtherCATTreeModel;
            if (etherCATTreeModel == null)
            {
                Log.Error("EtherCATTreeModel is null");
                return;
            }

            var target = this.toolModel.GMASTarget;
            var listTarget = new List<TargetModel>();
            listTarget.Add(target);

            // A null target gives an empty name and a list that holds one null entry. Unlike
            // BuildTreeEtherCAT, the tree's ConfigMain is not set.
            this.etherCATTreeModel.ApplyTree(this.WorkspaceName, target == null ? string.Empty : target.Name, listTarget);
            this.etherCATTreeModel.BuildTreeConfig();
        }

        /// <summary>
        /// This method used to build Tree view by ConfigMain.SlaveConfigList
        /// </summary>
        private void BuildTreeEtherCAT(TargetModel target)
        {
            // The target must not be null, because its Name is read.
            var listTarget = new List<TargetModel>();
            listTarget.Add(target);
            etherCATTreeModel.ConfigMain = toolModel.ConfigMain;
            this.etherCATTreeModel.ApplyTree(this.WorkspaceName, target.Name, listTarget);
            this.etherCATTreeModel.BuildTreeConfig();
        }

        #region Message List

        private ICommand messageClearCommand;
        private ICommand messageCopyCommand;
        private ICommand warningClearCommand;
        private ICommand warningCopyCommand;
        private ICommand errorClearCommand;
        private ICommand errorCopyCommand;

        /// <summary>
        /// Gets or sets the message clear command.
        /// </summary>
        /// <value>
        /// The message clear command.
        /// </value>
        public ICommand MessageClearCommand
        {
            get
            {
                return this.messageClearCommand;
            }

            set
            {
                this.messageClearCommand = value;
                this.OnPropertyChanged("MessageClearCommand");
            }
        }

        public void MessageClearList()
        {
            // Clearing goes through the tool model; the local list is not touched here.
            this.toolModel.ClearMessageList();
        }

        /// <summary>
        /// Gets or sets the message copy command.
        /// </summary>
        /// <value>
        /// The message copy command.
        /// </value>
        public ICommand MessageCopyCommand
        {
            get
            {
                return this.messageCopyCommand;
            }

            set
            {
                this.messageCopyCommand = value;
                this.OnPropertyChanged("MessageCopyCommand");
            }
        }

        public void MessageCopyList(object selectedItems)
        {
            // The parameter must be an IList of strings; other types throw on the casts, and null
            // copies nothing.
            IList items = (IList)selectedItems;
            if (items != null)
            {
                string value = string.Empty;
                // Each item is followed by a CRLF; example: "a" and "b" become "a\r\nb\r\n".
                foreach (string item in items)
                {
                    value = value + item + "\r\n";
                }
                try
                {
                    System.Windows.Clipboard.Clear();
                    System.Windows.Clipboard.SetText(value);
                }
                catch (Exception ex)
                {
                    Log.Error("Clipboard Exception", ex);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the message clear command.
        /// </summary>
        /// <value>
        /// The message clear command.
        /// </value>
        public ICommand WarningClearCommand
        {
            get
            {
                return this.warningClearCommand;
            }

            set
            {
                this.warningClearCommand = value;
                this.OnPropertyChanged("WarningClearCommand");
            }
        }

        /// <summary>
        /// Clearing goes through the tool model.
        /// </summary>
        public void WarningClearList()
        {
            this.toolModel.ClearWarningList();
        }

        /// <summary>
        /// Gets or sets the message copy command.
        /// </summary>
        /// <value>
        /// The message copy command.
        /// </value>
        public ICommand WarningCopyCommand
        {
            get
            {
                return this.warningCopyCommand;
            }

            set
            {
                this.warningCopyCommand = value;
                this.OnPropertyChanged("WarningCopyCommand");
            }
        }

        public void WarningCopyList(object obj)
        {
            // Warnings are copied the same way as messages.
            this.MessageCopyList(obj);
        }

        /// <summary>
        /// Gets or sets the message clear command.
        /// </summary>
        /// <value>
        /// The message clear command.
        /// </value>
        public ICommand ErrorClearCommand
        {
            get
            {
                return this.errorClearCommand;
            }

            set
            {
                this.errorClearCommand = value;
                this.OnPropertyChanged("ErrorClearCommand");
            }
        }

        public void ErrorClearList()
        {
            // Clearing goes through the tool model.
            this.toolModel.ClearErrorList();
        }

        /// <summary>
        /// Gets or sets the message copy command.
        /// </summary>
        /// <value>
        /// The message copy command.
        /// </value>
        public ICommand ErrorCopyCommand
        {
            get
            {
                return this.errorCopyCommand;
            }

            set
            {
                this.errorCopyCommand = value;
                this.OnPropertyChanged("ErrorCopyCommand");
            }
        }

        public void ErrorCopyList(object obj)
        {
            // Errors are copied the same way as messages.
            this.MessageCopyList(obj);
        }
        #endregion

        #endregion
    }
}
