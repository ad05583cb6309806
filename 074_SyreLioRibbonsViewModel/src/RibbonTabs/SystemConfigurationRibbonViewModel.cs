/*
 * Backs a ribbon tab with WPF commands for device connection, workspace file handling, creating
 * drives and Maestro targets, and switching a Maestro between operational and pre-operational
 * mode. Init fetches shared command objects from CommandRepository and wraps each in a
 * RelayCommand whose execute and can-execute delegates pass the tree's currently selected
 * WorkspaceTreeNodeModel to that command. The WorkspaceTreeModel must be assigned for those
 * delegates to see a selection. Its selection-changed event stores the node as command parameter,
 * asks WPF to re-query every command, and moves a PropertyChanged subscription onto the newly
 * selected target. IsOpMode and IsPreOpMode are computed from the selection and announced again
 * whenever the selection changes, the selected target reports an IsOperationalMode change, a
 * communication event arrives, or one of the two mode commands runs.
 */
using System;
using System.ComponentModel;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Command;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Workspace.ViewModel;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// Each ribbon button binds to one of the *CommandBase properties. Those properties stay null
    /// until Init runs, because the constructor only wires events and does not build any commands.
    /// </summary>
    public class SystemConfigurationRibbonViewModel : RibbonViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Field initializers run before the constructor body, so this workspace reference is
        /// already set when the constructor subscribes to its ChangeStatusEvent.
        /// </summary>
        WorkspaceModel _workspace = MainModel.GetInstance().Workspace; 

        /// <summary>
        /// The tree whose selection drives every command and both mode properties. Assign it
        /// through the WorkspaceTreeModel property, not directly, so the selection-changed handler
        /// is moved along with it.
        /// </summary>
        WorkspaceTreeModel _tree;

        /// <summary>
        /// The node taken from the last selection-changed event. It is exposed with change
        /// notification so bindings can pass it as a command parameter.
        /// </summary>
        TreeNodeModel _commandParameterNode;

        /// <summary>
        /// The selected node whose target currently carries this object's PropertyChanged handler.
        /// The setter of SelectedNode keeps the two in step.
        /// </summary>
        TreeNodeModel selectedNode;

        #endregion Private Fields

        #region Public Properties
        public WorkspaceTreeModel WorkspaceTreeModel
        {
            get
            {

                return _tree;
            }
            set
            {
                // Skipping an unchanged value stops the same handler from being added twice to one
                // tree, which would make each selection change run twice.
                if (_tree != value)
                {
                    // Unsubscribe while _tree still points at the old tree. Reversing these steps
                    // would leave the old tree calling into this view model.
                    // SubscribeToTreeModelEvents ignores a null tree, so the first assignment is
                    // harmless.
                    SubscribeToTreeModelEvents(false);

                    _tree = value;

                    SubscribeToTreeModelEvents(true);


                }
            }

        }

        /// <summary>
        /// True only for a connected Maestro in operational mode. It reads the live tree selection
        /// rather than the SelectedNode field, so it works even if SelectedNode has not been
        /// updated yet.
        /// </summary>
        public bool IsOpMode
        {
            get
            {
                // With no tree or selection model there is nothing to inspect, so the ribbon shows
                // neither mode as active.
                if (_tree == null || _tree.TreeSelectionModel == null)
                {
                    return false;
                }

                WorkspaceTreeNodeModel node = _tree.TreeSelectionModel.SelectedItem as WorkspaceTreeNodeModel;
                if (node == null ||
                    node.Target == null)
                {
                    return false;
                }

                // Targets of any other type, such as drives, have no Maestro mode, so both mode
                // properties stay false for them.
                MaestroTargetModel maestro = node.Target as MaestroTargetModel;

                if (maestro == null)
                {
                    return false;
                }

                // Example: Connected true and IsOperationalMode true gives IsOpMode true and
                // IsPreOpMode false. If Connected is false, both are false whatever the mode flag
                // says.
                return maestro.Connected && maestro.IsOperationalMode;
            }
        }

        /// <summary>
        /// The mirror of IsOpMode for a connected Maestro. Both share the same guards, so at most
        /// one of the two is true at any time.
        /// </summary>
        public bool IsPreOpMode
        {
            get
            {
                if (_tree == null || _tree.TreeSelectionModel == null)
                {
                    return false;
                }

                WorkspaceTreeNodeModel node = _tree.TreeSelectionModel.SelectedItem as WorkspaceTreeNodeModel;
                if (node == null ||
                    node.Target == null)
                {
                    return false;
                }

                MaestroTargetModel maestro = node.Target as MaestroTargetModel;

                if (maestro == null)
                {
                    return false;
                }

                // Example: Connected true and IsOperationalMode false gives true here and false in
                // IsOpMode.
                return maestro.Connected && !maestro.IsOperationalMode;
            }
        }

        /// <summary>
        /// Set by RefreshCommands on every selection change. The notification lets XAML bindings
        /// that use it as CommandParameter pick up the new node.
        /// </summary>
        public TreeNodeModel CommandParameterNode
        {
            get
            {
                return _commandParameterNode;
            }
            set
            {
                _commandParameterNode = value;
                OnPropertyChanged("CommandParameterNode");
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the previously selected target to the new
        /// one, so only the current target's IsOperationalMode changes reach the ribbon.
        /// </summary>
        public TreeNodeModel SelectedNode
        {
            get
            {
                return selectedNode;
            }
            set
            {
                // The direct cast means only WorkspaceTreeNodeModel instances or null may be
                // stored here. Any other TreeNodeModel throws InvalidCastException on the next
                // assignment.
                WorkspaceTreeNodeModel node = (WorkspaceTreeNodeModel)selectedNode;
                if (node != null &&
                        node.Target != null)
                {
                    // Detach from the old target before replacing the field. Otherwise a target
                    // that is no longer selected would keep raising mode notifications.
                    node.Target.PropertyChanged -= SelectedTargetPropertyChanged;
                }

                selectedNode = value;
                
                // Announce the mode properties between the two steps. Their getters read the tree
                // selection, which already reflects the new node when this runs from the tree's
                // selection event.
                OnOperationalModeChanged();

                node = (WorkspaceTreeNodeModel)selectedNode;
                if (node != null &&
                        node.Target != null)
                {
                    node.Target.PropertyChanged += SelectedTargetPropertyChanged;
                }
            }
        }       

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Subscribes to workspace status, workspace property changes and the messenger's
        /// CommunicationEvent. Commands are not built here; Init must run before the ribbon's
        /// command bindings are usable.
        /// </summary>
        public SystemConfigurationRibbonViewModel()
        {
            _workspace.ChangeStatusEvent += OnTargetConnected;

            MainModel.Instance.Workspace.PropertyChanged += Workspace_PropertyChanged;

            // Any CommunicationEvent, whatever its payload, makes the ribbon re-read both mode
            // properties.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(SelectedNode_CommunicationEvent);

           
        }


        #endregion Constructors

        #region Private Methods
        /// <summary>
        /// Builds one RelayCommand per ribbon action. Each delegate reads its repository command
        /// property at call time rather than capturing it, so replacing a property later changes
        /// what the button runs.
        /// </summary>
        private void InitRelayCommands()
        {
            ConnectDeviceCommandBase = new RelayCommand(ConnectDeviceCommandBaseExec, ConnectDeviceCommandBaseCanExec);

            DisconnectDeviceCommandBase = new RelayCommand(DisConnectDeviceCommandBaseExec, DisConnectDeviceCommandBaseCanExec);

            RemoveDeviceWithConfirmationCommandBase = new RelayCommand(RemoveDeviceWithConfirmationCommandBaseExec, RemoveDeviceWithConfirmationCommandBaseCanExec);

            ConnectGatewaysCommandBase = new RelayCommand(ConnectGatewaysCommandBaseExec, ConnectGatewaysCommandBaseCanExec);

            DisconnectGatewaysCommandBase = new RelayCommand(DisconnectGatewaysCommandBaseExec, DisconnectGatewaysCommandBaseCanExec);

            SaveCommandBase = new RelayCommand(SaveCommandBaseExec, SaveCommandBaseCanExec);

            LoadWorkspaceCommandBase = new RelayCommand(LoadWorkspaceCommandBaseExec, LoadWorkspaceCommandBaseCanExec);
            SaveAsCommandBase = new RelayCommand(SaveAsCommandBaseExec, SaveAsCommandBaseCanExec);

            NewWorkspaceCommandBase = new RelayCommand(NewWorkspaceCommandBaseExec, NewWorkspaceCommandBaseCanExec);

            ClearWorkspaceCommandBase = new RelayCommand(ClearWorkspaceCommandBaseExec, ClearWorkspaceCommandBaseCanExec);

            CreateDriveGoldCommandBase = new RelayCommand(CreateDriveGoldCommandBaseExec, CreateDriveGoldCommandBaseCanExec);

            CreateDriveIQCommandBase = new RelayCommand(CreateDriveIQCommandBaseExec, CreateDriveIQCommandBaseCanExec);

            CreateGmasCanCommandBase = new RelayCommand(CreateGmasCanCommandBaseExec, CreateGmasCanCommandBaseCanExec);

            CreateGmasEthercatCommandBase = new RelayCommand(CreateGmasEthercatCommandBaseExec, CreateGmasEthercatCommandBaseCanExec);

            CreatePmasCanCommandBase = new RelayCommand(CreatePmasCanCommandBaseExec, CreatePmasCanCommandBaseCanExec);

            CreatePmasEthercatCommandBase = new RelayCommand(CreatePmasEthercatCommandBaseExec, CreatePmasEthercatCommandBaseCanExec);

            AddIODeviceMaestroCanCommandBase = new RelayCommand(AddIODeviceMaestroCanCommandBaseExec, AddIODeviceMaestroCanCommandBaseCanExec);

            AddDriveGatewayConnectionCommandBase = new RelayCommand(AddDriveGatewayConnectionCommandBaseExec, AddDriveGatewayConnectionCommandBaseCanExec);

            CreateTargetGroupCommandBase = new RelayCommand(CreateTargetGroupCommandBaseExec, CreateTargetGroupCommandBaseCanExec);

            AddVirtualDeviceCommandBase = new RelayCommand(AddVirtualDeviceCommandBaseExec, AddVirtualDeviceCommandBaseCanExec);

            PreOpModeCommandBase = new RelayCommand(PreOpModeCommandBaseExec, PreOpModeCommandBaseCanExec);

            OpModeCommandBase = new RelayCommand(OpModeCommandBaseExec, OpModeCommandBaseCanExec);

            ResetMaestroCommandBase = new RelayCommand(ResetMaestroCommandBaseExec, ResetMaestroCommandBaseCanExec);

            ResetMaestroCriticalErrorCommandBase = new RelayCommand(ResetMaestroCriticalErrorCommandBaseExec, ResetMaestroCriticalErrorCommandBaseCanExec);

            NewEtherCATConfigWorkspaceCommandBase = new RelayCommand(NewEtherCATConfigWorkspaceCommandBaseExec, NewEtherCATConfigWorkspaceCommandBaseCanExec);

            EditEtherCATConfigWorkspaceCommandBase = new RelayCommand(EditEtherCATConfigWorkspaceCommandBaseExec, EditEtherCATConfigWorkspaceCommandBaseCanExec);

        }

        /// <summary>
        /// Looks up each shared command by its id. The as casts leave a property null when the
        /// repository returns nothing or another type, and commandCanExecute then reports true for
        /// that button.
        /// </summary>
        private void InitCommandsFromCommandRepository()
        {
            ConnectDeviceCommand = CommandRepository.Instance.GetCommand(ConnectDeviceCommand.ConnectDeviceId) as ConnectDeviceCommand;

            DisconnectDeviceCommand = CommandRepository.Instance.GetCommand(DisconnectDeviceCommand.DisconnectDeviceId) as DisconnectDeviceCommand;

            RemoveDeviceWithConfirmationCommand = CommandRepository.Instance.GetCommand(RemoveDeviceWithConfirmationCommand.RemoveWithConfirmationId) as RemoveDeviceWithConfirmationCommand;

            ConnectGatewaysCommand = CommandRepository.Instance.GetCommand(ConnectGatewaysCommand.ConnectGatewaysId) as ConnectGatewaysCommand;

            DisconnectGatewaysCommand = CommandRepository.Instance.GetCommand(DisconnectGatewaysCommand.DisconnectGatewaysId) as DisconnectGatewaysCommand;

            SaveCommand = CommandRepository.Instance.GetCommand(SaveCommand.SaveId) as SaveCommand;
            LoadWorkspaceCommand = CommandRepository.Instance.GetCommand(LoadWorkspaceCommand.LoadWorkspaceId) as LoadWorkspaceCommand;
            SaveAsCommand = CommandRepository.Instance.GetCommand(SaveAsCommand.SaveASId) as SaveAsCommand;

            NewWorkspaceCommand = CommandRepository.Instance.GetCommand(NewWorkspaceCommand.NewWorkspaceId) as NewWorkspaceCommand;

            ClearWorkspaceCommand = CommandRepository.Instance.GetCommand(ClearWorkspaceCommand.ClearWorkspaceId) as ClearWorkspaceCommand;

            // The two drive commands share the CreateDriveCommand type and differ only by the id
            // they are fetched with. The four Maestro commands below follow the same pattern with
            // CreateMaestroCommand.
            CreateDriveGoldCommand = CommandRepository.Instance.GetCommand(CreateDriveCommand.CreateGoldDriveId) as CreateDriveCommand;

            CreateDriveIQCommand = CommandRepository.Instance.GetCommand(CreateDriveCommand.CreateSimplIQDriveId) as CreateDriveCommand;

            CreateGmasCanCommand = CommandRepository.Instance.GetCommand(CreateMaestroCommand.CreateGmasCanId) as CreateMaestroCommand;

            CreateGmasEthercatCommand = CommandRepository.Instance.GetCommand(CreateMaestroCommand.CreateGmasEthercatId) as CreateMaestroCommand;

            CreatePmasCanCommand = CommandRepository.Instance.GetCommand(CreateMaestroCommand.CreatePmasCanId) as CreateMaestroCommand;

            CreatePmasEthercatCommand = CommandRepository.Instance.GetCommand(CreateMaestroCommand.CreatePmasEthercatId) as CreateMaestroCommand;

            AddIODeviceMaestroCanCommand = CommandRepository.Instance.GetCommand(AddIODeviceMaestroCanCommand.AddIODeviceMaestroCanId) as AddIODeviceMaestroCanCommand;

            AddDriveGatewayConnectionCommand = CommandRepository.Instance.GetCommand(AddDriveGatewayConnectionCommand.AddDriveGatewayConnectionId) as AddDriveGatewayConnectionCommand;

            CreateTargetGroupCommand = CommandRepository.Instance.GetCommand(CreateTargetGroupCommand.CreateTargetGroupId) as CreateTargetGroupCommand;

            AddVirtualDeviceCommand = CommandRepository.Instance.GetCommand(AddVirtualDeviceCommand.AddVirtualDeviceId) as AddVirtualDeviceCommand;

            PreOpModeCommand = CommandRepository.Instance.GetCommand(PreOpModeCommand.PreOpModeId) as PreOpModeCommand;

            OpModeCommand = CommandRepository.Instance.GetCommand(OpModeCommand.OpModeId) as OpModeCommand;

            ResetMaestroCommand = CommandRepository.Instance.GetCommand(ResetMaestroCommand.ResetMaestroId) as ResetMaestroCommand;

            ResetMaestroCriticalErrorCommand = CommandRepository.Instance.GetCommand(ResetMaestroCriticalErrorCommand.CommandId) as ResetMaestroCriticalErrorCommand;

            // New and Edit use the same EtherCATConfigWorkspaceCommand type and are told apart by
            // their ids.
            NewEtherCATConfigWorkspaceCommand = CommandRepository.Instance.GetCommand(EtherCATConfigWorkspaceCommand.NewEtherCatCofigId) as EtherCATConfigWorkspaceCommand;

            EditEtherCATConfigWorkspaceCommand = CommandRepository.Instance.GetCommand(EtherCATConfigWorkspaceCommand.EditEtherCatCofigId) as EtherCATConfigWorkspaceCommand;

            // Called last so the wrappers are created after their targets are fetched. Init goes
            // through this method only, so every *CommandBase property is assigned in one pass.
            InitRelayCommands();
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// The repository commands below do the real work. The ribbon binds to the *CommandBase
        /// wrappers instead, which add the tree selection as argument.
        /// </summary>
        public ConnectDeviceCommand ConnectDeviceCommand { get; set; }

        public DisconnectDeviceCommand DisconnectDeviceCommand { get; set; }

        public RemoveDeviceWithConfirmationCommand RemoveDeviceWithConfirmationCommand { get; set; }

        public ConnectGatewaysCommand ConnectGatewaysCommand { get; set; }

        public DisconnectGatewaysCommand DisconnectGatewaysCommand { get; set; }

        public SaveCommand SaveCommand { get; set; }

        public LoadWorkspaceCommand LoadWorkspaceCommand { get; set; }

        public SaveAsCommand SaveAsCommand { get; set; }

        public NewWorkspaceCommand NewWorkspaceCommand { get; set; }

        public ClearWorkspaceCommand ClearWorkspaceCommand { get; set; }

        public CreateDriveCommand CreateDriveGoldCommand { get; set; }

        public CreateDriveCommand CreateDriveIQCommand { get; set; }

        public CreateMaestroCommand CreateGmasCanCommand { get; set; }

        public CreateMaestroCommand CreateGmasEthercatCommand { get; set; }

        public CreateMaestroCommand CreatePmasCanCommand { get; set; }

        public CreateMaestroCommand CreatePmasEthercatCommand { get; set; }

        public AddIODeviceMaestroCanCommand AddIODeviceMaestroCanCommand { get; set; }

        public AddDriveGatewayConnectionCommand AddDriveGatewayConnectionCommand { get; set; }

        public CreateTargetGroupCommand CreateTargetGroupCommand { get; set; }

        public AddVirtualDeviceCommand AddVirtualDeviceCommand { get; set; }

        public PreOpModeCommand PreOpModeCommand { get; set; }

        public OpModeCommand OpModeCommand { get; set; }

        public ResetMaestroCommand ResetMaestroCommand { get; set; }

        public ResetMaestroCriticalErrorCommand ResetMaestroCriticalErrorCommand { get; set; }

        public EtherCATConfigWorkspaceCommand NewEtherCATConfigWorkspaceCommand { get; set; }

        public EtherCATConfigWorkspaceCommand EditEtherCATConfigWorkspaceCommand { get; set; }


        #endregion

        #region Commands

        /// <summary>
        /// The ICommand properties the ribbon binds to. Each is a RelayCommand created in
        /// InitRelayCommands, and each stays null until Init has run.
        /// </summary>
        public System.Windows.Input.ICommand ConnectDeviceCommandBase { get; set; }

        public System.Windows.Input.ICommand DisconnectDeviceCommandBase { get; set; }

        public System.Windows.Input.ICommand RemoveDeviceWithConfirmationCommandBase { get; set; }

        public System.Windows.Input.ICommand ConnectGatewaysCommandBase { get; set; }

        public System.Windows.Input.ICommand DisconnectGatewaysCommandBase { get; set; }

        public System.Windows.Input.ICommand SaveCommandBase { get; set; }

        public System.Windows.Input.ICommand LoadWorkspaceCommandBase { get; set; }

        public System.Windows.Input.ICommand SaveAsCommandBase { get; set; }

        public System.Windows.Input.ICommand NewWorkspaceCommandBase { get; set; }

        public System.Windows.Input.ICommand ClearWorkspaceCommandBase { get; set; }

        public System.Windows.Input.ICommand CreateDriveGoldCommandBase { get; set; }

        public System.Windows.Input.ICommand CreateDriveIQCommandBase { get; set; }

        public System.Windows.Input.ICommand CreateGmasCanCommandBase { get; set; }

        public System.Windows.Input.ICommand CreateGmasEthercatCommandBase { get; set; }

        public System.Windows.Input.ICommand CreatePmasCanCommandBase { get; set; }

        public System.Windows.Input.ICommand CreatePmasEthercatCommandBase { get; set; }

        public System.Windows.Input.ICommand AddIODeviceMaestroCanCommandBase { get; set; }

        public System.Windows.Input.ICommand AddDriveGatewayConnectionCommandBase { get; set; }

        public System.Windows.Input.ICommand CreateTargetGroupCommandBase { get; set; }

        public System.Windows.Input.ICommand AddVirtualDeviceCommandBase { get; set; }

        public System.Windows.Input.ICommand PreOpModeCommandBase { get; set; }

        public System.Windows.Input.ICommand OpModeCommandBase { get; set; }

        public System.Windows.Input.ICommand ResetMaestroCommandBase { get; set; }

        public System.Windows.Input.ICommand ResetMaestroCriticalErrorCommandBase { get; set; }

        public System.Windows.Input.ICommand NewEtherCATConfigWorkspaceCommandBase { get; set; }

        public System.Windows.Input.ICommand EditEtherCATConfigWorkspaceCommandBase { get; set; }


        /// <summary>
        /// Each Exec method below forwards to commandExecute with its repository command, so the
        /// command receives the selected node and not a binding parameter.
        /// </summary>
        void ConnectDeviceCommandBaseExec()
        {
            commandExecute(ConnectDeviceCommand);
        }

        void DisConnectDeviceCommandBaseExec()
        {
            commandExecute(DisconnectDeviceCommand);
        }

        void RemoveDeviceWithConfirmationCommandBaseExec()
        {
            commandExecute(RemoveDeviceWithConfirmationCommand);
        }

        void ConnectGatewaysCommandBaseExec()
        {
            commandExecute(ConnectGatewaysCommand);
        }

        void DisconnectGatewaysCommandBaseExec()
        {
            commandExecute(DisconnectGatewaysCommand);
        }

        void SaveCommandBaseExec()
        {
            commandExecute(SaveCommand);
        }

        void LoadWorkspaceCommandBaseExec()
        {
            commandExecute(LoadWorkspaceCommand);
        }

        void SaveAsCommandBaseExec()
        {
            commandExecute(SaveAsCommand);
        }

        void NewWorkspaceCommandBaseExec()
        {
            commandExecute(NewWorkspaceCommand);
        }

        void ClearWorkspaceCommandBaseExec()
        {
            commandExecute(ClearWorkspaceCommand);
        }

        void CreateDriveGoldCommandBaseExec()
        {
            commandExecute(CreateDriveGoldCommand);
        }

        void CreateDriveIQCommandBaseExec()
        {
            commandExecute(CreateDriveIQCommand);
        }

        void CreateGmasCanCommandBaseExec()
        {
            commandExecute(CreateGmasCanCommand);
        }

        void CreateGmasEthercatCommandBaseExec()
        {
            commandExecute(CreateGmasEthercatCommand);
        }

        void CreatePmasCanCommandBaseExec()
        {
            commandExecute(CreatePmasCanCommand);
        }

        void CreatePmasEthercatCommandBaseExec()
        {
            commandExecute(CreatePmasEthercatCommand);
        }

        void AddIODeviceMaestroCanCommandBaseExec()
        {
            commandExecute(AddIODeviceMaestroCanCommand);
        }

        void AddDriveGatewayConnectionCommandBaseExec()
        {
            commandExecute(AddDriveGatewayConnectionCommand);
        }

        void CreateTargetGroupCommandBaseExec()
        {
            commandExecute(CreateTargetGroupCommand);
        }

        void AddVirtualDeviceCommandBaseExec()
        {
            commandExecute(AddVirtualDeviceCommand);
        }

        /// <summary>
        /// The mode properties are announced again right after the command returns, so the toggle
        /// state refreshes even if no target property change follows.
        /// </summary>
        void PreOpModeCommandBaseExec()
        {
            commandExecute(PreOpModeCommand);

            OnOperationalModeChanged();
        }

        /// <summary>
        /// Same refresh as the pre-operational command, for the opposite mode.
        /// </summary>
        void OpModeCommandBaseExec()
        {
            commandExecute(OpModeCommand);

            OnOperationalModeChanged();
        }

        void ResetMaestroCommandBaseExec()
        {
            commandExecute(ResetMaestroCommand);
        }

        void ResetMaestroCriticalErrorCommandBaseExec()
        {
            commandExecute(ResetMaestroCriticalErrorCommand);
        }

        void NewEtherCATConfigWorkspaceCommandBaseExec()
        {
            commandExecute(NewEtherCATConfigWorkspaceCommand);
        }

        void EditEtherCATConfigWorkspaceCommandBaseExec()
        {
            commandExecute(EditEtherCATConfigWorkspaceCommand);
        }

       

        /// <summary>
        /// Each CanExec method below asks its repository command through commandCanExecute, passing
        /// the same selected node that execution would receive.
        /// </summary>
        bool ConnectDeviceCommandBaseCanExec()
        {
            return commandCanExecute(ConnectDeviceCommand);
        }

        bool DisConnectDeviceCommandBaseCanExec()
        {
            return commandCanExecute(DisconnectDeviceCommand);
        }

        bool RemoveDeviceWithConfirmationCommandBaseCanExec()
        {
            return commandCanExecute(RemoveDeviceWithConfirmationCommand);
        }

        bool ConnectGatewaysCommandBaseCanExec()
        {
            return commandCanExecute(ConnectGatewaysCommand);
        }

        bool DisconnectGatewaysCommandBaseCanExec()
        {
            return commandCanExecute(DisconnectGatewaysCommand);
        }

        bool SaveCommandBaseCanExec()
        {
            return commandCanExecute(SaveCommand);
        }

        bool LoadWorkspaceCommandBaseCanExec()
        {
            return commandCanExecute(LoadWorkspaceCommand);
        }

        /// <summary>
        /// Save As is always enabled and does not consult its repository command.
        /// </summary>
        bool SaveAsCommandBaseCanExec()
        {
            return true;
        }

        bool NewWorkspaceCommandBaseCanExec()
        {
            return commandCanExecute(NewWorkspaceCommand);
        }

        /// <summary>
        /// Clearing the workspace is likewise always enabled and never checks the selection.
        /// </summary>
        bool ClearWorkspaceCommandBaseCanExec()
        {
            return true;
        }

        bool CreateDriveGoldCommandBaseCanExec()
        {
            return commandCanExecute(CreateDriveGoldCommand);
        }

        bool CreateDriveIQCommandBaseCanExec()
        {
            return commandCanExecute(CreateDriveIQCommand);
        }

        bool CreateGmasCanCommandBaseCanExec()
        {
            return commandCanExecute(CreateGmasCanCommand);
        }

        bool CreateGmasEthercatCommandBaseCanExec()
        {
            return commandCanExecute(CreateGmasEthercatCommand);
        }

        bool CreatePmasCanCommandBaseCanExec()
        {
            return commandCanExecute(CreatePmasCanCommand);
        }

        bool CreatePmasEthercatCommandBaseCanExec()
        {
            return commandCanExecute(CreatePmasEthercatCommand);
        }

        bool AddIODeviceMaestroCanCommandBaseCanExec()
        {
            return commandCanExecute(AddIODeviceMaestroCanCommand);
        }

        bool AddDriveGatewayConnectionCommandBaseCanExec()
        {
            return commandCanExecute(AddDriveGatewayConnectionCommand);
        }

        bool CreateTargetGroupCommandBaseCanExec()
        {
            return commandCanExecute(CreateTargetGroupCommand);
        }

        bool AddVirtualDeviceCommandBaseCanExec()
        {
            return commandCanExecute(AddVirtualDeviceCommand);
        }

        bool PreOpModeCommandBaseCanExec()
        {
            return commandCanExecute(PreOpModeCommand);
        }

        bool OpModeCommandBaseCanExec()
        {
            return commandCanExecute(OpModeCommand);
        }

        bool ResetMaestroCommandBaseCanExec()
        {
            return commandCanExecute(ResetMaestroCommand);
        }

        bool ResetMaestroCriticalErrorCommandBaseCanExec()
        {
            return commandCanExecute(ResetMaestroCriticalErrorCommand);
        }

        bool NewEtherCATConfigWorkspaceCommandBaseCanExec()
        {
            return commandCanExecute(NewEtherCATConfigWorkspaceCommand);
        }

        bool EditEtherCATConfigWorkspaceCommandBaseCanExec()
        {
            return commandCanExecute(EditEtherCATConfigWorkspaceCommand);
        }


        /// <summary>
        /// Entry point called through the base class. It fills the repository command properties
        /// and then builds the RelayCommand wrappers the ribbon binds to.
        /// </summary>
        public override void Init()
        {
            InitCommandsFromCommandRepository();
        }

        /// <summary>
        /// Notify property of change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SelectedTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsOperationalMode matters here; other property changes on the selected target
            // are ignored.
            switch (e.PropertyName)
            {
                case "IsOperationalMode":
                    OnOperationalModeChanged();
                    break;
            }
        }

        /// <summary>
        /// Raises change notification for both mode properties together, because a mode switch
        /// flips one on and the other off.
        /// </summary>
        private void OnOperationalModeChanged()
        {
            OnPropertyChanged("IsPreOpMode");
            OnPropertyChanged("IsOpMode");
        }

        void SelectedNode_CommunicationEvent(CommunicationEventData data)
        {
            OnOperationalModeChanged();
        }

        /// <summary>
        /// One method handles both directions so the setter of WorkspaceTreeModel can call it
        /// around the field assignment. It acts on whatever _tree holds at the moment of the call.
        /// </summary>
        void SubscribeToTreeModelEvents(bool subscribe)
        {
            if (_tree != null)
            {
                if (subscribe)
                {
                    _tree.TreeNodeSelectionChanged += _tree_TreeNodeSelectionChanged;
                }
                else
                {
                    _tree.TreeNodeSelectionChanged -= _tree_TreeNodeSelectionChanged;
                }
            }
        }

        /// <summary>
        /// Order: first refresh the parameter and the command states, then move the target
        /// subscription and announce the mode properties through SelectedNode.
        /// </summary>
        void _tree_TreeNodeSelectionChanged(object sender, TreeNodeModelEventArgs e)
        {
            // The node from the event is passed on unchecked. If it is not a
            // WorkspaceTreeNodeModel, the cast in the SelectedNode setter throws.
            RefreshCommands(e.NodeModel);

            SelectedNode = e.NodeModel;
        }



        /// <summary>
        /// Stores the node for bindings. CommandManager.InvalidateRequerySuggested then makes WPF
        /// re-ask every command that listens to RequerySuggested whether it can execute, so buttons
        /// enable or disable for the new selection.
        /// </summary>
        void RefreshCommands(TreeNodeModel node)
        {
            CommandParameterNode = node;
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        void OnTargetConnected(object sender, TargetModelEventArgs eventArgs)
        {
            if (_tree != null && _tree.TreeSelectionModel != null)
            {
            }
        }

        void Workspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            e.PropertyName.Equals("Changed");
        }

        /// <summary>
        /// Reads the selection at the moment the button runs. The as cast means a selected item
        /// that is not a WorkspaceTreeNodeModel reaches the command as null.
        /// </summary>
        void commandExecute(System.Windows.Input.ICommand command)
        {
            WorkspaceTreeNodeModel node = _tree.TreeSelectionModel.SelectedItem as WorkspaceTreeNodeModel;
            command.Execute(node);
        }

        /// <summary>
        /// Returns the command's own answer for the current selection. When the tree, the command
        /// or the selection model is missing, the button is reported as enabled.
        /// </summary>
        bool commandCanExecute(System.Windows.Input.ICommand command)
        {
            if (_tree != null && command != null && _tree.TreeSelectionModel != null)
            {
                // A selection of another type is passed as null, leaving the command itself to
                // decide whether null is acceptable.
                WorkspaceTreeNodeModel node = _tree.TreeSelectionModel.SelectedItem as WorkspaceTreeNodeModel;
                return command.CanExecute(node);
            }
            else
            {
                // Example: before WorkspaceTreeModel is assigned, _tree is null, so every wrapper
                // that uses this method reports true.
                return true;
            }
        }

        #endregion Commands

        /// <summary>
        /// Fixed help key for this tab, supplied to the base class in place of its own value.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                return "EASII_Infrastructure_Ribbon_SystemConfigurationTab";
            }
        }
    }
}
