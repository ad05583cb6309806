/*
 * Represents one workspace tree node bound to a TargetModel. It turns the target's type,
 * connection and device state into a tooltip, a short AdditionalData label and an AllowEdit flag.
 * From construction on, each node listens to two messenger-wide events on the UI thread and
 * filters them by its own target. Assigning Target swaps the NameChanged and PropertyChanged
 * subscriptions from the old target to the new one and recomputes the derived values; these target
 * events then raise OnStateChanged. Rename requests go out as a published message and are not
 * applied to the target here. TreeNodeModelComparer treats nodes as equal when they have the same
 * node type and target.
 */
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Model;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model.Properties;
using Microsoft.Practices.Prism.Events;
using System;
using Common.Logging;
using System.Collections.Generic;
using System.ComponentModel;


namespace SyreLio.Workspace.Model.WorkspaceTree
{
    /// <summary>
    /// Workspace tree node model.
    /// </summary>
    public class WorkspaceTreeNodeModel : TreeNodeModel
    {
        #region Fields

        /// <summary>
        /// Backing field for Target; assign through the Target setter so event subscriptions stay
        /// attached to the current target only.
        /// </summary>
        protected TargetModel _target;
        /// <summary>
        /// Gates editing: while this is false, UpdateAllowEdit always sets AllowEdit to false.
        /// </summary>
        private bool _isSystemConfiguration;
        protected bool _opMode = true;
        private bool _showToggleButton = true;

        private static readonly ILog log = LogManager.GetLogger(typeof(WorkspaceTreeNodeModel));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the WorkspaceTreeNodeModel class.
        /// </summary>
        public WorkspaceTreeNodeModel()
        {
            // Both handlers are registered with ThreadOption.UIThread, so they run on the UI
            // thread; every node receives every event and checks whether it concerns its own
            // target.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(_target_CommunicationEvent, ThreadOption.UIThread);
            Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Subscribe(OnConnectActionEnded, ThreadOption.UIThread);
        } 
        #endregion

        #region Properties

        /// <summary>
        /// Built as base.ToolTip, then a device part, then a bracketed status part; with no target
        /// only base.ToolTip is returned.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                if (Target == null)
                {
                    return base.ToolTip;
                }
                string connectionStatus = string.Empty;
                string deviceHardwareName = string.Empty;
                GMASNetworkTargetModel target = Target as GMASNetworkTargetModel;
                // The bracketed device details for network targets and single-axis targets appear
                // only when ShowAdditionalDeviceData is on in the current settings.
                if (target != null && EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.ShowAdditionalDeviceData)
                {
                    if (target.IsGallerexDrive)
                    {
                        if (target.IsVirtualDrive)
                        {
                            deviceHardwareName = Resource.OpenBrackets + Resource.VirtualToolTip + Resource.CloseBrackets;
                        }
                        else if (!string.IsNullOrEmpty(target.HardwareName))
                        {
                            deviceHardwareName = Resource.OpenBrackets + String.Format(Resource.TooltipAdditionalDataHardware, target.HardwareName, target.MC, target.BV) + Resource.CloseBrackets;
                        }
                    }
                    else if (!string.IsNullOrEmpty(target.EcatDeviceType))
                    {
                        deviceHardwareName = Resource.OpenBrackets + target.EcatDeviceType + Resource.CloseBrackets;
                    }
                }
                MaestroTargetModel maestroTarget = Target as MaestroTargetModel;
                if (maestroTarget != null)
                {
                    if (Target.CommunicationInfo != null && Target.CommunicationInfo.IpInfo != null)
                    {
                        // For Maestro targets this replaces any device part set above with ":" and
                        // the IP address, without brackets, whatever ShowAdditionalDeviceData
                        // says.
                        deviceHardwareName = ":" + Target.CommunicationInfo.IpInfo.Address.ToString();
                    }
                }

                SingleAxisTargetModel singleTarget = Target as SingleAxisTargetModel;
                if (singleTarget != null && EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.ShowAdditionalDeviceData)
                {
                    if (!string.IsNullOrEmpty(singleTarget.HardwareName))
                    {
                        deviceHardwareName = Resource.OpenBrackets + String.Format(Resource.TooltipAdditionalDataHardware, singleTarget.HardwareName, singleTarget.MC, singleTarget.BV) + Resource.CloseBrackets;
                    }
                }

                // A disconnected target always shows as disconnected. A connected network target
                // also shows as disconnected while BusError is set, and adds the PLC status only
                // for non-virtual ds402 devices.
                if (!Target.Connected)
                {
                    connectionStatus += Resource.ToolTipDisconnected;
                }
                else if (target != null)
                {
                    if (target.BusError)
                    {
                        connectionStatus += Resource.ToolTipDisconnected;
                    }
                    else
                    {
                        connectionStatus += Resource.TooltipConnected;
                    }
                    if (!target.IsVirtualDrive)
                    {
                        if (target.DeviceType == DeviceTypeEnum.ds402)
                        {
                            connectionStatus += ", " + PersonalityUtils.GetPLCStatusString(target.AxisStatus);
                        }
                    }
                }
                else
                {
                    // Connected targets that are not network targets start with the connected
                    // text, then add Maestro mode and fatal-error details, or single-axis motor
                    // and fieldbus state.
                    connectionStatus += Resource.TooltipConnected;
                    if (maestroTarget != null)
                    {
                        if (maestroTarget.IsOperationalMode)
                        {
                            connectionStatus += Resource.ToolTipOPMode;
                        }
                        else
                        {
                            connectionStatus += Resource.ToolTipPreOPMode;
                        }
                        if (maestroTarget.IsFatalError)
                        {
                            if (maestroTarget.LastErrorMessage == null)
                            {
                                connectionStatus += Resource.ToolTipCriticalError;
                            }
                            else
                            {
                                // When a fatal error has a last error message, its CodeID is
                                // formatted into the text; without one, a generic critical-error
                                // text is used.
                                connectionStatus += String.Format(Resource.ToolTipCriticalErrorWithLastErrorMsg, maestroTarget.LastErrorMessage.CodeID);
                            }
                        }
                    }
                    if (singleTarget != null)
                    {
                        // The 0x10 mask on StatusRegister chooses between the motor-on and
                        // motor-off texts.
                        connectionStatus += ((singleTarget.StatusRegister & 0x10) == 0x10) ? Resource.ToolTipMotorOn : Resource.ToolTipMotorOff;
                        // Only the four listed FieldbusState values add text; any other value adds
                        // nothing.
                        switch (singleTarget.FieldbusState)
                        {
                            case 0x01: connectionStatus += Resource.ToolTipFieldbusInitMode; break;
                            case 0x02: connectionStatus += Resource.ToolTipFieldbusPreOPMode; break;
                            case 0x08: connectionStatus += Resource.ToolTipFieldbusOPMode; break;
                            case 0x04: connectionStatus += Resource.ToolTipFieldbusSafeOPMode; break;
                        }
                    }
                }
                // The status part, when present, is wrapped in the resource bracket strings after
                // the device part.
                if (string.IsNullOrEmpty(connectionStatus))
                {
                    return base.ToolTip + deviceHardwareName;
                }
                else
                {
                    return base.ToolTip + deviceHardwareName + Resource.OpenBrackets + connectionStatus + Resource.CloseBrackets;
                }
            }
        }

        /// <summary>
        ///  Gets or sets a value indicating whether the toggle button is shown.
        /// </summary>
        public bool ShowToggleButton
        {
            get { return _showToggleButton; }
            set
            {
                _showToggleButton = value;
                // Raises PropertyChanged so bound views update the toggle button visibility.
                OnPropertyChanged("ShowToggleButton");
            }
        }

        /// <summary>
        /// Gets value identifying if item is group.
        /// </summary>
        public bool IsGroup
        {
            // A node counts as a group only when its NodeType is GroupRoot, whatever its target
            // is.
            get { return NodeType == TreeNodeType.GroupRoot; }
        }

        #endregion

        #region Methods

        public override void updatecontextMenuList(List<MenuItemModel> menuItems)
        {
            // The context menu entries are built by ContextMenuHelper from this node.
            ContextMenuHelper.SetupContextMenuStrip(menuItems, this);
        }

        /// <summary>
        /// Gets or sets a value indicating whether item is root and read only.
        /// </summary>
        public bool IsSystemconfiguration
        {
            get { return _isSystemConfiguration; }
            // Changing this flag recomputes AllowEdit at once, because editing is only allowed on
            // system-configuration nodes.
            set
            {
                _isSystemConfiguration = value;
                UpdateAllowEdit();
            }
        }

        /// <summary>
        /// The node never renames its target itself. It publishes the requested name, then resets
        /// Text to Target.Name, so the shown name changes only after a subscriber renames the
        /// target. The name comparison also stops the reset from publishing again if it re-enters
        /// this method.
        /// </summary>
        public override void OnTextChanged()
        {
            if (AllowEdit && Target != null)
            {
                // Only publish the message if name has changed
                if (Target.Name != Text)
                {
                    TargetNameChangingEventData eventData = new TargetNameChangingEventData(Target, Text);
                    Messenger.Instance.GetEvent<TargetNameChangingEvent>().Publish(eventData);
                    Text = Target.Name;
                }
            }
        }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        public TargetModel Target
        {
            get { return _target; }
            // Detaches from the old target first so it stops calling this node, then recomputes
            // AllowEdit and AdditionalData for the new value, including null, before subscribing
            // to the new target.
            set
            {
                if (_target != null)
                {
                    UnsubscribeToTargetEvents(_target);
                }
                _target = value;
                UpdateAllowEdit();
                UpdateAdditionalData();
                if (_target != null)
                {
                    SubscribeToTargetEvents(_target);
                }
            }
        }

        private void SubscribeToTargetEvents(TargetModel target)
        {
            target.NameChanged += target_NameChanged;

            INotifyPropertyChanged propertyChanged = target;
            if (propertyChanged != null)
            {
                propertyChanged.PropertyChanged += target_PropertyChanged;
            }
        }

        /// <summary>
        /// Public and null-tolerant so owners can detach a target explicitly; Dispose and the
        /// Target setter use it too.
        /// </summary>
        public void UnsubscribeToTargetEvents(TargetModel target)
        {
            if (target == null)
            {
                return;
            }
            target.NameChanged -= target_NameChanged;

            INotifyPropertyChanged propertyChanged = target;
            if (propertyChanged != null)
            {
                propertyChanged.PropertyChanged -= target_PropertyChanged;
            }
        }

        /// <summary>
        /// Every target property change ends in OnStateChanged. For group reference targets, any
        /// change rebuilds Text as a two-digit NumberAxis plus ":" plus Name (NumberAxis 3 and Name
        /// "G" give "03:G").
        /// </summary>
        void target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is GMASGroupsReferenceTargetModel) // Updates the text when changes a number axis of group.
            {
                GMASGroupsReferenceTargetModel gmasGroup = (GMASGroupsReferenceTargetModel)sender;
                Text = gmasGroup.NumberAxis.ToString("00") + ":" + gmasGroup.Name;
                // The parent is captured before RemoveChild so the node can be added back to the
                // same parent after it is detached.
                TreeNodeModel tempNode = ParentNode;
                ParentNode.RemoveChild(this, false);
                tempNode.AddChild(this);
            }
            else if (sender is GMASNetworkTargetModel)
            {
                // For network targets, only HardwareName and DeviceName changes refresh
                // AdditionalData, since those are the values it reads.
                if (e.PropertyName == "HardwareName")
                {
                    UpdateAdditionalData();
                }
                if (e.PropertyName == "DeviceName")
                {
                    UpdateAdditionalData();
                }
            }

            OnStateChanged(EventArgs.Empty);
        }

        /// <summary>
        /// OnStateChanged fires only for this node's target. UpdateAllowEdit runs for every
        /// communication event, since connection state decides whether editing is allowed.
        /// </summary>
        void _target_CommunicationEvent(CommunicationEventData data)
        {
            if (data.TargetModel != null && Target == data.TargetModel)
            {
                OnStateChanged(EventArgs.Empty);
            }
            UpdateAllowEdit();
        }

        void OnConnectActionEnded(ConnectActionEndedEventData data)
        {
            // Because && binds tighter than ||, single-axis targets refresh on every ended connect
            // action. Network targets refresh only when their Parent is the event's target.
            if (Target is GMASNetworkTargetModel && ((GMASNetworkTargetModel)Target).Parent == data.Target || Target is SingleAxisTargetModel)
            {
                UpdateAdditionalData();
            }
        }

        #region Target Properties

        void target_NameChanged(object sender, SyreLio.Core.Base.Elements.NamedElementEventArgs e)
        {
            OnStateChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Gets if target is open.
        /// </summary>
        public bool Connected
        {
            // A node without a target reports false.
            get
            {
                if (_target != null)
                {
                    return _target.Connected;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets if single target motor is on.
        /// </summary>
        public bool MotorOn
        {
            // True only for a single-axis target whose CurrentStatus exists and reports the motor
            // enabled; every other case gives false.
            get
            {
                if (_target != null)
                {
                    SingleAxisTargetModel singleTarget = _target as SingleAxisTargetModel;
                    if (singleTarget != null)
                    {
                        if (singleTarget.CurrentStatus != null)
                        {
                            return singleTarget.CurrentStatus.MotorIsEnabled;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets user data.
        /// </summary>
        public Object Tag { get; set; }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Detaches the target event handlers; the _target reference itself is kept.
        /// </summary>
        public override void Dispose()
        {
            if (_target != null)
            {
                UnsubscribeToTargetEvents(_target);
            }
        }

        #endregion

        #region IEditable
        public override void OnIsEditChanged()
        {
            base.OnIsEditChanged();
            if (Target != null)
            {
                // After base handling, the node's edit state is mirrored onto the target so the
                // target knows it is being edited.
                Target.IsOnEdit = IsOnEdit;
            }
        }

        #endregion

        /// <summary>
        /// Connected targets are never editable. Disconnected targets of the listed network,
        /// controller and group types are editable. A disconnected DriveNGGMASNetwork target
        /// becomes editable only when it is a virtual drive or its parent is a Maestro for which
        /// IsCanMaestro returns true.
        /// </summary>
        public void UpdateAllowEdit()
        {
            if (!IsSystemconfiguration)
            {
                AllowEdit = false;
            }
            else if (Target != null)
            {
                if (Target.Connected)
                {
                    AllowEdit = false;
                }
                else
                {
                    switch (Target.TargetType)
                    {
                        case TargetType.GMAS:
                        case TargetType.Pdmm:
                        case TargetType.PiccoloNetwork:
                        case TargetType.Piccolo:
                        case TargetType.DriveSimpleIQGMASNetwork:
                        case TargetType.Group:
                        case TargetType.CanOpenNetworkDevice:
                        case TargetType.ModbusNetworkDevice:
                            AllowEdit = true;
                            break;
                        case TargetType.DriveNGGMASNetwork:
                            GMASNetworkTargetModel gmasAxisNetworkTarget = Target as GMASNetworkTargetModel;
                            if (gmasAxisNetworkTarget != null)
                            {
                                if (gmasAxisNetworkTarget.IsVirtualDrive)
                                {
                                    AllowEdit = true;
                                }
                                else
                                {
                                    if (gmasAxisNetworkTarget.Parent != null)
                                    {
                                        MaestroTargetModel maestroTarget = gmasAxisNetworkTarget.Parent as MaestroTargetModel;
                                        if (maestroTarget != null && maestroTarget.IsCanMaestro())
                                        {
                                            AllowEdit = true;
                                        }
                                    }
                                }
                            }
                            break;
                        default:
                            AllowEdit = false;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Updates additional data for current tree item node based on target: the hardware name
        /// (or virtual mark) for drives, the device name for other network devices.
        /// </summary>
        private void UpdateAdditionalData()
        {
            // Gallerex drives show "Virtual" or their HardwareName, and other network targets show
            // DeviceName. A non-empty value is wrapped in literal parentheses, so a hardware name
            // "X" gives "(X)", while an empty one clears the label.
            GMASNetworkTargetModel target = Target as GMASNetworkTargetModel;
            if(target != null)
            {
                string hardwareName = string.Empty;

                if(target.IsGallerexDrive)
                {
                    hardwareName = target.IsVirtualDrive ? Resource.Virtual : target.HardwareName;
                }
                else
                {
                    hardwareName = target.DeviceName;
                }

                if (string.IsNullOrEmpty(hardwareName))
                {
                    this.AdditionalData = string.Empty;
                }
                else
                {
                    this.AdditionalData = "(" + hardwareName + ")";
                }
            }
            else
            {
                // Targets that are not network targets show the single-axis HardwareName in
                // parentheses when one exists; otherwise the label is cleared.
                var singleTarget = this.Target as SingleAxisTargetModel;
                if(singleTarget != null && !string.IsNullOrEmpty(singleTarget.HardwareName))
                {
                    this.AdditionalData = "(" + singleTarget.HardwareName + ")";
                }
                else
                {
                    this.AdditionalData = string.Empty;
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Comparer for tree nodes
    /// </summary>
    class TreeNodeModelComparer : IEqualityComparer<WorkspaceTreeNodeModel>
    {

        /// <summary>
        /// Two nulls or the same instance are equal, one null is unequal, and otherwise nodes match
        /// when NodeType is equal and the targets compare equal with ==.
        /// </summary>
        public bool Equals(WorkspaceTreeNodeModel x, WorkspaceTreeNodeModel y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            if ((x == null) != (y == null))
            {
                return false;
            }

            if (x == null)
            {
                return true;
            }
            return x.NodeType == y.NodeType && x.Target == y.Target;
        }

        /// <summary>
        /// Adds the NodeType hash and the Target hash, counting a null target as 0, so it depends
        /// on the same two fields that Equals compares.
        /// </summary>
        public int GetHashCode(WorkspaceTreeNodeModel model)
        {
            if (model == null)
            {
                return 0;
            }
            int nodeTypeHashCode = model.NodeType.GetHashCode();
            int targetHashCode = model.Target == null ? 0 : model.Target.GetHashCode();
            return nodeTypeHashCode + targetHashCode;
        }
    }
}
