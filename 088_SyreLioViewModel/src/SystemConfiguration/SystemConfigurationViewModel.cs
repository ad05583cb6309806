/*
 * Backs a property grid that shows and edits the workspace item selected in a tree. When the tool
 * becomes visible it subscribes to tree selection, workspace status and connect-ended events,
 * picks an item list from the tool model keyed by an extended target type, fills each item from
 * the selected target and subscribes to its ValueChangedEvent. User edits come back through
 * TargetPropertyValueChanged into UpdatePropertyItemValueChange, which writes the target, rebuilds
 * its CommunicationInfo from cached connection fields, saves the owning Maestro's resources and
 * marks the workspace changed. While the code itself writes item values it sets isInteranlChange,
 * so those writes are not treated as edits. Drop-down handlers fill candidate lists when opened
 * and restore the cached, validated value when closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Common.Logging;
using SyreLio.Communication.Base;

using SyreLio.Communication.Base.Locator;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.Drive;
using SyreLio.ErrorProcessing;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Controls.TargetEditor;
using SyreLio.Core.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.View.Model.Properties;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.DriveCAN;
using DraleLix.Drive.EASComponents.Locator;
using SyreLio.Settings.Model;
using System.Windows.Forms;
using SyreLio.Core;

namespace SyreLio.View.Model.SystemConfiguration
{

    /// <summary>
    ///   ViewModel for the system configuration.
    /// </summary>
    public class SystemConfigurationViewModel : INotifyPropertyChanged
    {

        #region Fields

        private static readonly ILog log = LogManager.GetLogger(typeof(SystemConfigurationViewModel));
        /// <summary>
        /// Held as the concrete ItemPropertiesToolModel because its dictionaries of property lists
        /// and its workspace list are read directly; the ToolModel setter casts, so any other
        /// IToolModel implementation leaves this null.
        /// </summary>
        private ItemPropertiesToolModel _toolModel;
        private ITreeModel _workspaceTreeModel;
        /// <summary>
        /// The items currently shown. Replaced on every selection change, either from the tool
        /// model's dictionary (null when the key is missing), by the workspace list, or by null for
        /// network and root nodes.
        /// </summary>
        private ObservableCollection<IPropItem> _selectedPropertyList;
        private bool _isPropertyGridDisabled;
        #region communication properties
        /// <summary>
        /// Connection kind that CreatCommunicationInfo switches on. It is loaded from the target
        /// when the CommunicationType item is filled and replaced when the user picks another type.
        /// </summary>
        private SenderTypes commType;
        /// <summary>
        /// The comm fields below are a cache between the grid and the target: they are filled from
        /// the target, edited through the grid, and read back by CreatCommunicationInfo whenever a
        /// new CommunicationInfo is built.
        /// </summary>
        private string _commIP;
        /// <summary>
        /// Normally written through the commIPHost property, which validates; setDefaultCommInfo
        /// writes this field directly so its default host address skips validation and error
        /// messages.
        /// </summary>
        private string _commIPHost;
        private string _commUSBPort;
        private string _commRS232Port;
        /// <summary>
        /// Shared by the BaudRate and SimpliQBaudRate items; the SimpliQ value is cast into
        /// BaudRate by numeric value, so both items feed the same serial setting.
        /// </summary>
        private BaudRate baudRate;
        /// <summary>
        /// Port for IP connections, defaulting to 5001 in setDefaultCommInfo and also used as the
        /// numeric USB argument for non-DriveNG targets.
        /// </summary>
        private ushort ipPort;

        // Maestro & Gold
        private TimeDivider cycleTimeDivider;
        private DeviceTypeIO deviceTypeIO;

        //GmasNetwork Target
        private TargetModel parent;

        // CAN card
        private CANCards CANCard;
        /// <summary>
        /// The card and bus id feed the CAN communication info built for SenderTypes.CAN. The bus
        /// id is loaded from the target's drive CAN node info, or 0 when the target does not use a
        /// CAN drive connection.
        /// </summary>
        private int CANCardId;

        #endregion
        /// <summary>
        /// parameters needed for method InitializeTargetGrid
        /// </summary>
        private TargetModel currentTarget;
        /// <summary>
        /// Computed from the selected target's type, its parent's type and its Nnc; it is the key
        /// into the tool model's property-list dictionary and decides the special case in
        /// CreatCommunicationInfoFromComType.
        /// </summary>
        private ExtendedTargetType extendedTargetType;
        /// <summary>
        /// True while this class writes values into grid items. TargetPropertyValueChanged checks
        /// it so programmatic writes are not fed back into UpdatePropertyItemValueChange; every set
        /// to true is paired with a reset, including in catch and finally paths.
        /// </summary>
        private bool isInteranlChange;
        private Parity parity;
        #endregion

        #region privates

        /// <summary>
        /// Fills every item of the current list from the selected target and the cached comm
        /// fields. With refershTheSameTarget false it also subscribes each item's ValueChangedEvent
        /// and the drop-down events; the refresh path after a connection passes true so the
        /// handlers are not attached a second time. An item name that parses but has no case stops
        /// the loop, leaving later items unfilled and unsubscribed.
        /// </summary>
        private void InitializeTargetGrid(bool refershTheSameTarget = false)
        {
          
                try
                {
                    // Set before the loop so each SetValue below raises ValueChangedEvent without
                    // reaching UpdatePropertyItemValueChange.
                    isInteranlChange = true;
                    if (_selectedPropertyList != null)
                    {
                       
                        log.Debug("Initialize Property Grid ");
                        
                        foreach (IPropItem item in _selectedPropertyList)
                        {
                            // Item names must match PropItemsNames members exactly; Enum.Parse
                            // throws on any other name, and the outer catch then abandons the rest
                            // of the list.
                            PropItemsNames name = (PropItemsNames)Enum.Parse(typeof(PropItemsNames), item.Name);
                            switch (name)
                            {
                                case PropItemsNames.Name:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.Name);
                                    }
                                    break;
                                case PropItemsNames.Version:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.Version);
                                    }
                                    break;
                                case PropItemsNames.Type:
                                    if (CurrentTarget != null)
                                    {
                                        // The converter receives the target itself, and the value
                                        // is rewritten only when the displayed type differs from
                                        // the target's type.
                                        item.ValueConverterParameter = currentTarget;
                                        if ((TargetType)item.GetValue() != CurrentTarget.TargetType)
                                        {
                                            item.SetValue(CurrentTarget.TargetType);
                                        }
                                    }
                                    break;
                                case PropItemsNames.TypeIO:
                                    if (CurrentTarget != null)
                                    {
                                        if (currentTarget is GMASNetworkTargetModel)
                                        {
                                            GMASNetworkTargetModel Gmas = currentTarget as GMASNetworkTargetModel;
                                            string typeIOText;
                                            // Gallerex drives describe themselves by hardware
                                            // name, current and voltage; other network targets
                                            // show their EtherCAT device type. Either way an empty
                                            // text becomes NoneA.
                                            if ((currentTarget as GMASNetworkTargetModel).IsGallerexDrive)
                                            {
                                                typeIOText = Gmas.HardwareName;
                                                if (string.IsNullOrEmpty(typeIOText))
                                                {
                                                    item.SetValue(NotationConventions.NoneA);
                                                    // This break leaves the switch, not the loop, so the
                                                    // item is still subscribed below.
                                                    break;
                                                }
                                                // Composes the label from three parts; for example a
                                                // HardwareName of X with MC 10 and BV 48 gives "X
                                                // 10A / 48V".
                                                typeIOText = Gmas.HardwareName + ' ' + Gmas.MC + "A / " + Gmas.BV + 'V';
                                            }
                                            else
                                            {
                                                typeIOText = Gmas.EcatDeviceType;
                                            }

                                            if (string.IsNullOrEmpty(typeIOText))
                                            {
                                                item.SetValue(NotationConventions.NoneA);
                                            }
                                            else
                                            {
                                                item.SetValue(typeIOText);
                                            }
                                        }
                                        else
                                        {
                                            item.SetValue(string.Empty);
                                        }
                                    }
                                    break;
                                case PropItemsNames.DeviceName:
                                    // Gallerex drives and targets that are not
                                    // GMASNetworkTargetModel show an empty device name.
                                    if (CurrentTarget != null && CurrentTarget is GMASNetworkTargetModel && !(CurrentTarget as GMASNetworkTargetModel).IsGallerexDrive)
                                    {
                                        string deviceName = (CurrentTarget as GMASNetworkTargetModel).DeviceName;
                                        if (!string.IsNullOrEmpty(deviceName))
                                        {
                                            item.SetValue(deviceName);
                                            break;
                                        }
                                    }

                                    item.SetValue(string.Empty);
                                    break;
                                case PropItemsNames.VendorName:
                                    if (CurrentTarget != null && CurrentTarget is GMASNetworkTargetModel)
                                    {
                                        if ((currentTarget as GMASNetworkTargetModel).IsGallerexDrive)
                                        {
                                            item.SetValue(NotationConventions.SyreLio);
                                        }
                                        else
                                        {
                                            item.SetValue((CurrentTarget as GMASNetworkTargetModel).VendorName);
                                        }
                                    }
                                    else
                                    {
                                        item.SetValue(string.Empty);
                                    }
                                    break;
                                case PropItemsNames.CycleTime:
                                    if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                    {
                                        // A zero cycle time is treated as unset and replaced in
                                        // the model, not only in the grid: 1000 for an EtherCAT
                                        // Maestro and 5000 otherwise. The write happens under the
                                        // internal flag, so it neither saves resources nor marks
                                        // the workspace changed.
                                        if (CurrentTarget.Parameters.CycleTime == 0)
                                        {
                                            if (CurrentTarget.IsEthercatMaestro())
                                            {
                                                CurrentTarget.Parameters.CycleTime = 1000;
                                            }
                                            else
                                            {
                                                CurrentTarget.Parameters.CycleTime = 5000;
                                            }
                                        }
                                        item.SetValue(CurrentTarget.Parameters.CycleTime);
                                    }
                                    break;
                                case PropItemsNames.MBCycleTime:
                                    if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                    {
                                        if (CurrentTarget.Parameters.MBCycleTime == 0)
                                        {
                                            // Same unset rule as the cycle time: a zero MB cycle
                                            // time becomes 5000 in the model before it is shown.
                                            CurrentTarget.Parameters.MBCycleTime = 5000;
                                        }
                                        item.SetValue(CurrentTarget.Parameters.MBCycleTime);
                                    }
                                    break;

                                case PropItemsNames.BGCycleTime:
                                    if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                    {
                                        if (CurrentTarget.Parameters.BGCycleTime == 0)
                                        {
                                            // A zero BG cycle time becomes 100 in the model before
                                            // it is shown.
                                            CurrentTarget.Parameters.BGCycleTime = 100;
                                        }
                                        item.SetValue(CurrentTarget.Parameters.BGCycleTime);
                                    }
                                    break;
                                case PropItemsNames.SyncDelayTime:
                                    if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                    {
                                        item.SetValue(CurrentTarget.Parameters.SyncDelayTime);
                                    }
                                    break;

                                case PropItemsNames.TargetID:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.ID);
                                    }
                                    break;
                                case PropItemsNames.NumberAxis:
                                    // Only group-reference targets carry an axis count; for every
                                    // other target the item keeps its previous value.
                                    GMASGroupsReferenceTargetModel gGroupsReferenceModel =
                                        CurrentTarget as GMASGroupsReferenceTargetModel;
                                    if (CurrentTarget != null && gGroupsReferenceModel != null)
                                    {
                                        item.SetValue(gGroupsReferenceModel.NumberAxis);
                                    }
                                    break;
                                case PropItemsNames.Nnc:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.Parameters.Nnc);
                                    }
                                    break;
                                case PropItemsNames.NncWithoutVirtualOption:
                                    if (CurrentTarget != null)
                                    {
                                        // Any Nnc other than Nnc (Vdm included) shows as Nc.
                                        if (CurrentTarget.Parameters.Nnc == NNC.Nnc)
                                        {
                                            item.SetValue(NncWithoutVirtualOption.Nnc);
                                        }
                                        else
                                        {
                                            item.SetValue(NncWithoutVirtualOption.Nc);
                                        }
                                    }
                                    break;

                                case PropItemsNames.CycleTimeDivider:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.Parameters.CycleTimeDivider);
                                        // Cached so the CycleTimeModulo edit path can cap the
                                        // modulo against 2 to the power of this divider without
                                        // rereading the target.
                                        cycleTimeDivider = CurrentTarget.Parameters.CycleTimeDivider;
                                    }
                                    break;
                                case PropItemsNames.CycleTimeModulo:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.Parameters.CycleTimeModulo);
                                    }
                                    break;
                                case PropItemsNames.SerialNumber:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.SerialNumber);
                                    }
                                    break;
                                case PropItemsNames.ConnectWithGateway:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.ConnectWithGateway);
                                    }
                                    break;
                                case PropItemsNames.DisconnectWithGateway:
                                    if (CurrentTarget != null)
                                    {
                                        item.SetValue(CurrentTarget.DisconnectWithGateway);
                                    }
                                    break;

                                case PropItemsNames.CommunicationType:
                                    // Starts from the enum's zero value so a target without
                                    // communication info still gets a defined type.
                                    commType = 0;


                                    if (CurrentTarget != null && CurrentTarget.CommunicationInfo != null)
                                    {
                                        commType = CurrentTarget.CommunicationInfo.Type;
                                    }
                                    // Resets all comm fields to defaults before the target's own
                                    // values are overlaid, so any part the target lacks (IP or
                                    // serial) shows the default. It reads
                                    // CurrentTarget.TargetType, so a target must be selected here.
                                    // Items read later in the list (IP, ports, baud rate, parity,
                                    // CAN bus id) take their values from the fields set in this
                                    // case, so their order in the list matters.
                                    setDefaultCommInfo();


                                    if (CurrentTarget != null)
                                    {
                                        var commInfo = CurrentTarget.CommunicationInfo;
                                        if (commInfo != null)
                                        {
                                            if (commInfo.IpInfo != null)
                                            {
                                                // Assigned through the commIP property, which
                                                // validates the text; a missing address falls back
                                                // to the loopback address.
                                                commIP = commInfo.IpInfo.Address == null
                                                             ? "127.0.0.1"
                                                             : commInfo.IpInfo.Address.ToString();

                                                ipPort = commInfo.IpInfo.Port;

                                                commIPHost = commInfo.IpInfo.HostAddress == null
                                                    ? "127.0.0.1"
                                                    : commInfo.IpInfo.HostAddress.ToString();


                                            }

                                                // A serial info populates both the RS232 and the USB
                                                // port fields with the same COM port, and both baud
                                                // rate and parity.
                                                if (commInfo.SerialInfo != null)
                                                {
                                                    commRS232Port = commInfo.SerialInfo.ComPort;
                                                    commUSBPort = commInfo.SerialInfo.ComPort;
                                                    // An enum cast keeps the numeric value, so the
                                                    // serial info's baud rate is read directly as a
                                                    // BaudRate member.
                                                    baudRate = (BaudRate) commInfo.SerialInfo.Baudrate;
                                                    parity = commInfo.SerialInfo.Parity;
                                                    
                                                }

                                            // The CAN bus id is taken only when the target's info
                                            // is a CommunicationInfo whose drive connection is
                                            // CAN; every other case resets it to 0.
                                            if (CurrentTarget.CommunicationInfo is CommunicationInfo &&
                                                ((CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo != null &&
                                                 (CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CommType ==
                                                 CommunicationType.ComCan))
                                            {
                                                CANCardId = (int)(CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo.CANBusID;
                                            }
                                            else
                                            {
                                                CANCardId = 0;
                                            }


                                        }
                                    }
                                    // Showing the grid rebuilds the target's CommunicationInfo
                                    // from the fields just loaded; for SenderTypes.Offline that is a
                                    // fresh empty CommunicationInfo.
                                    CreatCommunicationInfo();
                                    // Set after the rebuild so the item shows the type that the
                                    // rebuilt info was built from.
                                    item.SetValue(commType);
                                    break;

                                // Skipped entirely when commIP is null, leaving the item's
                                // previous value in place. Editable items get a list model whose
                                // value and display text are both the address, matching the
                                // entries built by OnDropDownIPEvent.
                                case PropItemsNames.IP:
                                    if (commIP != null)
                                    {
                                        if (item is EditablePropItem)
                                        {
                                            ListItemModel model = new ListItemModel();
                                            model.Value = commIP;
                                            model.DisplayName = commIP;
                                            item.SetValue(model);

                                            // Drop-down handlers are attached only on a first
                                            // fill; UnregisterPrvSelectedTarget detaches them
                                            // before the list changes.
                                            if (item is EditablePropItem && !refershTheSameTarget)
                                            {
                                                (item as EditablePropItem).DropDownOpened += OnDropDownIPEvent;
                                                (item as EditablePropItem).DropDownClosed += OnDropDownCloseIPEvent;
                                            }
                                        }
                                        else
                                        {
                                            item.SetValue(commIP);
                                        }
                                    }
                                    break;

                                // Same pattern as the IP item, but without a null guard on
                                // commIPHost, which setDefaultCommInfo always sets.
                                case PropItemsNames.IPHost:
                                    if (item is EditablePropItem)
                                    {
                                        ListItemModel model = new ListItemModel();
                                        model.Value = commIPHost;
                                        model.DisplayName = commIPHost;
                                        item.SetValue(model);

                                        if (item is EditablePropItem && !refershTheSameTarget)
                                        {
                                            (item as EditablePropItem).DropDownOpened += OnDropDownHostEvent;
                                            (item as EditablePropItem).DropDownClosed += OnDropDownCloseHostEvent;


                                        }
                                        else
                                        {
                                            log.Error(
                                                "IPHost: sender is not EditablePropItem, Probably a problem in SystemConfigurationProperties.xml ");
                                        }
                                    }
                                    else
                                    {
                                        item.SetValue(commIPHost);
                                    }
                                    break;

                                // The RS232 and USB port items are always wrapped in a list model,
                                // even when the cached port is null.
                                case PropItemsNames.PortRS232:
                                    {
                                        ListItemModel model = new ListItemModel();
                                        model.Value = commRS232Port;
                                        model.DisplayName = commRS232Port;
                                        item.SetValue(model);
                                        if (item is EditablePropItem && !refershTheSameTarget)
                                        {
                                            (item as EditablePropItem).DropDownOpened += OnDropDownRS232PortEvent;
                                            (item as EditablePropItem).DropDownClosed += OnDropDownCloseRS232PortEvent;
                                        }
                                    }
                                    break;
                                case PropItemsNames.PortUSB:
                                    {
                                        ListItemModel model = new ListItemModel();
                                        model.Value = commUSBPort;
                                        model.DisplayName = commUSBPort;
                                        item.SetValue(model);
                                        if (item is EditablePropItem && !refershTheSameTarget)
                                        {
                                            (item as EditablePropItem).DropDownOpened += OnDropDownUSBPortEvent;
                                            (item as EditablePropItem).DropDownClosed += OnDropDownCloseUSBPortEvent;
                                        }
                                    }
                                    break;
                                // Both baud-rate items show the same cached value; on edit the
                                // SimpliQ variant is cast back into BaudRate.
                                case PropItemsNames.BaudRate:
                                case PropItemsNames.SimpliQBaudRate:
                                    item.SetValue(baudRate);
                                    break;


                                case PropItemsNames.IPPort:
                                    // Read-only state comes from the application's communication
                                    // settings and is refreshed by SettingsChangedEvent when those
                                    // settings change.
                                    item.IsReadOnly = !EASApplicationContext.Instance.CurrentSettingsModel.CommunicationSettings.AllowChangingDriveConnectionPort;
                                    item.SetValue(ipPort);
                                    break;
                                // Only EtherCAT and CAN Maestros produce a text here; any other
                                // target leaves the item unchanged.
                                case PropItemsNames.NetworkType:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            if (CurrentTarget.IsEthercatMaestro())
                                            {
                                                item.SetValue("ETHERCAT");
                                            }
                                            else if (CurrentTarget.IsCanMaestro())
                                            {
                                                item.SetValue("CAN");
                                            }
                                        }
                                    }
                                    break;

                                // An undefined CAN baud rate is stored as 500 kbit/s in the model
                                // before it is shown.
                                case PropItemsNames.BaudRateCAN:
                                    {
                                        if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                        {
                                            if (CurrentTarget.Parameters.BaudRateCAN == BaudRateCAN.Undefined)
                                            {
                                                CurrentTarget.Parameters.BaudRateCAN = BaudRateCAN.KbitPerSecond500;
                                            }
                                            item.SetValue(CurrentTarget.Parameters.BaudRateCAN);
                                        }
                                    }
                                    break;
                                case PropItemsNames.Functionality:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            // The stored functionality string is parsed into
                                            // DeviceFunctionality; a string with no matching
                                            // member throws and ends the fill through the outer
                                            // catch.
                                            item.SetValue((DeviceFunctionality) Enum.Parse(typeof (DeviceFunctionality),
                                                CurrentTarget.Parameters.Functionality));
                                        }
                                        
                                    }
                                    break;
                                case PropItemsNames.FunctionalityString:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            item.SetValue(CurrentTarget.Parameters.Functionality);
                                        }
                                    }
                                    break;
                                case PropItemsNames.HbtSupport:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            item.SetValue(CurrentTarget.Parameters.HbtSupport);
                                        }
                                    }
                                    break;
                                case PropItemsNames.DoutSupport:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            item.SetValue(CurrentTarget.Parameters.DoutSupport);
                                        }
                                    }
                                    break;
                                // The three device-type items are set only when the functionality
                                // string matches; a Motion target shows ds402, a General target
                                // shows ds301 in the general item and ds401 in the IO item.
                                case PropItemsNames.DeviceTypeMotion:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            if (CurrentTarget.Parameters.Functionality == "Motion")
                                                item.SetValue(DeviceTypeMotion.ds402);
                                        }
                                    }
                                    break;
                                case PropItemsNames.DeviceTypeGeneral:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            if (CurrentTarget.Parameters.Functionality == "General")
                                                item.SetValue(DeviceTypeGeneral.ds301);
                                        }
                                    }
                                    break;
                                case PropItemsNames.DeviceTypeIO:
                                    {
                                        if (CurrentTarget != null)
                                        {
                                            if (CurrentTarget.Parameters.Functionality == "General")
                                                item.SetValue(DeviceTypeIO.ds401);
                                        }
                                    }
                                    break;
                                case PropItemsNames.DeviceTypeCanIO:
                                    {
                                       // Always shows ds401, whatever the target holds.
                                       item.SetValue(DeviceTypeCanIO.ds401);
                                    }
                                    break;

                                case PropItemsNames.IOModuleType:
                                    {
                                        if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                        {
                                            // Spreads bits 0 to 3 of IOModuleType into a
                                            // four-element flag array, bit i into element i. Bits
                                            // above 3 are not shown, and the write path rebuilds
                                            // the value from these four flags only, so editing
                                            // clears any higher bits.
                                            bool[] moduleBits = new bool[4];
                                            BitHelper32 data = new BitHelper32(CurrentTarget.Parameters.IOModuleType);
                                            for (int i = 0; i < 4; ++i)
                                            {
                                                moduleBits[i] = data.IsBitSet(i);
                                            }
                                            item.SetValue(moduleBits);
                                        }
                                    }
                                    break;
                                case PropItemsNames.DiInputCount:
                                    {
                                        if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                        {
                                            item.SetValue(CurrentTarget.Parameters.DiInputCount);
                                        }
                                    }
                                    break;
                                case PropItemsNames.DiOutputCount:
                                    {
                                        if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                        {
                                            item.SetValue(CurrentTarget.Parameters.DiOutputCount);
                                        }
                                    }
                                    break;
                                case PropItemsNames.AnInputCount:
                                    {
                                        if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                        {
                                            item.SetValue(CurrentTarget.Parameters.AnInputCount);
                                        }
                                    }
                                    break;
                                case PropItemsNames.AnOutputCount:
                                    {
                                        if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                        {
                                            item.SetValue(CurrentTarget.Parameters.AnOutputCount);
                                        }
                                    }
                                    break;

                                case PropItemsNames.WorkspaceName:
                                    {
                                        if (MainModel.Instance.Workspace != null)
                                        {
                                            item.SetValue(MainModel.Instance.Workspace.Name);
                                        }
                                    }
                                    break;

                                case PropItemsNames.WorkspacePath:
                                    {
                                        if (MainModel.Instance.Workspace != null)
                                        {
                                            item.SetValue(MainModel.Instance.Workspace.Path);
                                        }
                                    }
                                    break;

                                case PropItemsNames.ExtendedTargetType:
                                    {
                                        item.SetValue(extendedTargetType);
                                    }
                                    break;

                                case PropItemsNames.HWRevision:
                                    if (CurrentTarget != null && CurrentTarget is SingleAxisTargetModel)
                                    {
                                        string HWRevision = (CurrentTarget as SingleAxisTargetModel).NGDriveType.GetDisplayName(Resources.ResourceManager)
                                        ;
                                        item.SetValue(HWRevision);
                                    }
                                    break;

                                case PropItemsNames.PalDescription:
                                    if (CurrentTarget != null && CurrentTarget is SingleAxisTargetModel)
                                    {
                                        SingleAxisTargetModel target = CurrentTarget as SingleAxisTargetModel;
                                        if (target.FirmwareMainVersion >= NotationConventions.AddAA29 && target.PalDescription != null)
                                            item.SetValue(target.PalDescription);
                                        else
                                            item.SetValue(NotationConventions.Unknown);
                                    }
                                    break;

                                case PropItemsNames.PalVersion:
                                    if (CurrentTarget != null && CurrentTarget is SingleAxisTargetModel)
                                    {
                                        SingleAxisTargetModel target = CurrentTarget as SingleAxisTargetModel;
                                       if (target.PalVersion != null)
                                            item.SetValue(target.PalVersion);
                                        else
                                            item.SetValue(NotationConventions.Unknown);
                                    }
                                    break;


                                case PropItemsNames.Parity:
                                    {
                                        item.SetValue(parity);
                                    }
                                    break;


                                case PropItemsNames.CANCardManufacture:
                                    {
                                        item.SetValue(CANCard);
                                    }
                                    break;
                                case PropItemsNames.CANCardBusId:
                                    {
                                        item.SetValue(CANCardId);
                                    }
                                    break;
                                case PropItemsNames.CANCardBaudRate:
                                    {
                                        if (CurrentTarget != null && CurrentTarget.Parameters != null)
                                        {
                                            // A live CAN bus overrides the stored rate: when the
                                            // card bus is known its rate is written into the
                                            // target first, then an undefined rate defaults to 500
                                            // kbit/s.
                                            BaudRateCAN baudrate = GetCANCardBusBaudRate();

                                            if (baudrate != BaudRateCAN.Undefined)
                                                CurrentTarget.Parameters.BaudRateCAN = baudrate;

                                            if (CurrentTarget.Parameters.BaudRateCAN == BaudRateCAN.Undefined)
                                            {
                                                CurrentTarget.Parameters.BaudRateCAN = BaudRateCAN.KbitPerSecond500;
                                            }
                                            item.SetValue(CurrentTarget.Parameters.BaudRateCAN);
                                            // Rebuilds the communication info so it carries the
                                            // rate just chosen; it uses commType, CANCard and
                                            // CANCardId, so it relies on the CommunicationType and
                                            // CAN card items having been filled earlier in the
                                            // list.
                                            CreatCommunicationInfo();
                                        }
                                    }
                                    break;
                                case PropItemsNames.CANNodeId:
                                    {
                                        // A node id of 0 is stored as 1, matching IDValidation,
                                        // which rejects ids below 1 for direct drives.
                                        if (CurrentTarget.ID == 0)
                                        {
                                            CurrentTarget.ID = 1;
                                        }
                                        item.SetValue(CurrentTarget.ID);
                                    }
                                    break;

                                // Resets the flag itself because the return skips the reset after
                                // the loop.
                                default:
                                    log.Warn("InitializeTargetGrid: Unsupported item Name : " + item.Name.ToString());
                                    isInteranlChange = false;
                                    return;
                            }
                            // Subscribing only on a first fill keeps one handler per item; a
                            // refresh that subscribed again would make each edit run twice.
                            if (!refershTheSameTarget)
                            {
                                item.ValueChangedEvent += TargetPropertyValueChanged;
                            }
                        }
                    }
                    isInteranlChange = false;
                }
                catch (Exception e)
                {
                    isInteranlChange = false;
                    log.Error("InitializeTargetGrid Exception: " + e.Message);
                }
            
        }

        /// <summary>
        /// Called after a connection ends, while the target or its parent is connected. It rewrites
        /// only values read from the device (version, type, I/O type, serial number, hardware
        /// revision and PAL data) and attaches no handlers; names without a case are silently
        /// skipped. Any exception, including an unknown item name, is logged and ends the refresh.
        /// </summary>
        private void UpdateConnectedTargetParmeters()
        {
                try
                {
                    isInteranlChange = true;
                    if (_selectedPropertyList != null && CurrentTarget != null)
                    {
                        log.Debug("Update Property Grid for Target" + _selectedPropertyList.GetType());
                        foreach (IPropItem item in _selectedPropertyList)
                        {
                            PropItemsNames name = (PropItemsNames) Enum.Parse(typeof (PropItemsNames), item.Name);
                            switch (name)
                            {
                                
                                case PropItemsNames.Version:
                                    item.SetValue(CurrentTarget.Version);
                                    break;
                                // Only single-axis targets whose hardware reads back as
                                // VanillaFresh change the shown type, to DrivePlatinum; every
                                // other target keeps the type shown at selection.
                                case PropItemsNames.Type:
                                    {
                                        var singleAxisTargetModel = CurrentTarget as SingleAxisTargetModel;
                                        if (singleAxisTargetModel != null && singleAxisTargetModel.NGDriveType == HardwareType.VanillaFresh)
                                        {
                                            item.SetValue(TargetType.DrivePlatinum);
                                        }
                                    }
                                    break;
                                case PropItemsNames.TypeIO:
                                {
                                    if (CurrentTarget != null)
                                    {
                                        GMASNetworkTargetModel target = CurrentTarget as GMASNetworkTargetModel;
                                        if (target != null) 
                                        {
                                            string typeIOText;
                                            if (target.IsGallerexDrive)
                                            {
                                                typeIOText = target.HardwareName;
                                                if (string.IsNullOrEmpty(typeIOText))
                                                {
                                                    item.SetValue(NotationConventions.NoneA);
                                                    break;
                                                }
                                                typeIOText = target.HardwareName + ' ' + target.MC + "A / " + target.BV + 'V';
                                            }
                                            else
                                            {
                                                typeIOText = target.EcatDeviceType;
                                            }

                                            if (string.IsNullOrEmpty(typeIOText))
                                            {
                                                item.SetValue(NotationConventions.NoneA);
                                            }
                                            else
                                            {
                                                item.SetValue(typeIOText);
                                            }
                                        }
                                        else
                                        {
                                            item.SetValue(string.Empty);
                                        }
                                    }
                                    break;
                                }
                                case PropItemsNames.SerialNumber:
                                    item.SetValue(CurrentTarget.SerialNumber);
                                    break;
                                case PropItemsNames.HWRevision:
                                    if (CurrentTarget is SingleAxisTargetModel)
                                    {
                                        string HWRevision = (CurrentTarget as SingleAxisTargetModel).NGDriveType.GetDisplayName(Resources.ResourceManager)
                                        ;
                                        item.SetValue(HWRevision);
                                    }
                                    break;

                                case PropItemsNames.PalDescription:
                                    if (CurrentTarget is SingleAxisTargetModel)
                                    {
                                        SingleAxisTargetModel target = CurrentTarget as SingleAxisTargetModel;
                                        // The firmware version must be present and at least
                                        // AddAA29 for the description to be shown; otherwise the
                                        // item shows Unknown.
                                        if (target.FirmwareMainVersion != null && target.FirmwareMainVersion >= NotationConventions.AddAA29)
                                        {
                                            item.SetValue(target.PalDescription);
                                        }
                                        else
                                            item.SetValue(NotationConventions.Unknown);
                                    }
                                    break;

                                case PropItemsNames.PalVersion:
                                    if (CurrentTarget is SingleAxisTargetModel)
                                    {
                                        SingleAxisTargetModel target = CurrentTarget as SingleAxisTargetModel;
                                        if (target.PalVersion != null)
                                            item.SetValue(target.PalVersion);
                                        else
                                            item.SetValue(NotationConventions.Unknown);
                                    }
                                    break;
                            }
                        }
                    }
                    isInteranlChange = false;
                }
                catch
                {
                    isInteranlChange = false;
                    log.Error("UpdateConnectedTargetParmeters Exception");
                }
            
        }

        /*
         * Update target according to changes in property grid
         */


        private void UpdatePropertyItemValueChange(IPropItem item)
        {
            // Applies one edited item to the selected target and does nothing when no target is
            // selected. Parameter edits save the owning Maestro's resources; connection edits
            // update the cached comm fields and rebuild CommunicationInfo. Every handled case,
            // including those that reject an edit and restore the old value, ends by marking the
            // workspace changed; only unknown names return early.
            if (CurrentTarget != null)
            {
                PropItemsNames name = (PropItemsNames)Enum.Parse(typeof (PropItemsNames), item.Name);

                log.Debug("UpdatePropertyItemValueChange: Item Name"+ item.Name.ToString());
                switch (name)
                {
                    #region General Section

                    case PropItemsNames.Name:
                    {
                            var itemValue = (string)item.GetValue();

                            // ChangeName applies every name rule; on rejection the item is set
                            // back to the current name under the internal flag, so the reset does
                            // not come back here.
                            if (!ChangeName(CurrentTarget,itemValue))
                            {
                                {
                                    isInteranlChange = true;
                                    item.SetValue(CurrentTarget.Name);
                                    isInteranlChange = false;
                                }
                            }

                        break;
                    }
                    case PropItemsNames.Version:

                        break;
                    case PropItemsNames.Type:


                        break;
                    case PropItemsNames.TypeIO:
                        break;
                    case PropItemsNames.DeviceName:
                        break;
                    case PropItemsNames.VendorName:
                        break;
                    case PropItemsNames.CycleTime:
                        {
                                var itemValue = (uint)item.GetValue();

                            if (CurrentTarget.Parameters.CycleTime != itemValue)
                            {
                                CurrentTarget.Parameters.CycleTime = itemValue;
                                // A changed cycle time is handed to the Maestro cycle-time check
                                // before the resources are saved.
                                MaestroTargetHelper.CheckMaestroCycleTime(CurrentTarget as MaestroTargetModel);
                                SaveResidAndResources();
                            }


                            break;
                        }

                    case PropItemsNames.SyncDelayTime:
                        {
                            var itemValue = (uint) item.GetValue();
                            if (CurrentTarget.Parameters != null  && CurrentTarget.Parameters.SyncDelayTime != itemValue)
                            {
                                CurrentTarget.Parameters.SyncDelayTime = itemValue;
                                SaveResidAndResources();
                            }
                            break;
                        }

                    case PropItemsNames.MBCycleTime:
                        {
                                var itemValue = (uint)item.GetValue();

                            // An unchanged value or missing parameters skip everything, including
                            // the range check.
                            if (CurrentTarget.Parameters == null || CurrentTarget.Parameters.MBCycleTime == itemValue)
                                break;
                            // Accepts 100 through 200000 inclusive: 99 and 200001 show the error
                            // and leave the model unchanged, while 100 and 200000 are stored.
                            if (itemValue < 100 || itemValue > 200000)
                            {
                                MessagePanel.ShowErrorMessagePanel(Resources.Gallerex_Application_Studio, Resources.Value_must_be_in_the_range + " 100...200000", MessageBoxButtons.OK);
                                break;
                            }
                            if (CurrentTarget.Parameters.MBCycleTime != itemValue)
                            {
                                CurrentTarget.Parameters.MBCycleTime = itemValue;
                                SaveResidAndResources();
                            }
                            break;
                        }
                    case PropItemsNames.BGCycleTime:
                        {
                            var itemValue = (uint)item.GetValue();

                            if (CurrentTarget.Parameters != null && CurrentTarget.Parameters.BGCycleTime != itemValue)
                            {
                                CurrentTarget.Parameters.BGCycleTime = itemValue;
                                SaveResidAndResources();
                            }


                            break;
                        }
                        
                    case PropItemsNames.TargetID:
                        {
                            int newId = (int) item.GetValue();
                            if (CurrentTarget.ID != newId)
                            {
                                // A rejected id restores the item to the current id under the
                                // internal flag; IDValidation has already shown the reason.
                                if (IDValidation(newId))
                                {
                                    CurrentTarget.ID = newId;
                                    // Network drives also copy the new id into their matching
                                    // gateway child so its CAN id follows.
                                    if (CurrentTarget.TargetType == TargetType.DriveNGGMASNetwork ||
                                        CurrentTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork)
                                    {
                                        ChangeMatchingGatewayID(newId);
                                    }
                                    SaveResidAndResources();
                                }
                                else
                                {
                                    isInteranlChange = true;
                                    item.SetValue(CurrentTarget.ID);
                                    isInteranlChange = false;
                                }
                            }
                            break;
                        }
                    
                    case PropItemsNames.NumberAxis:
                        break;
                    #endregion

                        #region General Parameters
                    case PropItemsNames.Nnc:
                    case PropItemsNames.NncWithoutVirtualOption:
                        {
                            // Both Nnc items land here; the two-member NncWithoutVirtualOption
                            // value is cast straight to NNC by its numeric value.
                            NNC newNnc = (NNC)item.GetValue();

                            if (CurrentTarget.Parameters!= null && CurrentTarget.Parameters.Nnc != newNnc)
                            {
                                CurrentTarget.Parameters.Nnc = newNnc;
                                SaveResidAndResources();
                            }

                        }
                        break;

                    // Updates the cached divider too, so a later modulo edit is capped against the
                    // new divider.
                    case PropItemsNames.CycleTimeDivider:
                        {
                            if (CurrentTarget.Parameters == null)
                                break;
                            var itemValue = (TimeDivider)item.GetValue();
                            if (CurrentTarget.Parameters.CycleTimeDivider != itemValue)
                            {
                                CurrentTarget.Parameters.CycleTimeDivider = itemValue;
                                cycleTimeDivider = itemValue;
                                SaveResidAndResources();
                            }
                            break;
                        }
                    case PropItemsNames.CycleTimeModulo:
                        {
                            if (CurrentTarget.Parameters == null)
                                break;
                            var newModulo = Convert.ToInt32(item.GetValue());
                            if (CurrentTarget.Parameters.CycleTimeModulo != newModulo)
                            {
                                CurrentTarget.Parameters.CycleTimeModulo = newModulo;
                                SaveResidAndResources();
                            }
                            // The modulo is stored first and then capped against 2 to the power of
                            // the divider's numeric value. For example a divider value of 3 gives
                            // max 8: a modulo of 10 is cut to 7, while 8 itself is not above max
                            // and stays. A negative divider value makes the power a fraction that
                            // truncates to 0, which forces the modulo to 0.
                            int max = (int)Math.Pow(2, (int)cycleTimeDivider);
                            if (CurrentTarget.Parameters.CycleTimeModulo > max)
                            {
                                if (max > 0)
                                {
                                    if (CurrentTarget.Parameters.CycleTimeModulo != max - 1)
                                    {
                                        CurrentTarget.Parameters.CycleTimeModulo = max - 1;
                                        SaveResidAndResources();
                                    }

                                }
                                else
                                {
                                    if (CurrentTarget.Parameters.CycleTimeModulo != max)
                                    {
                                        CurrentTarget.Parameters.CycleTimeModulo = max;
                                        SaveResidAndResources();
                                    }
                                }

                            }
                        }
                        break;
                    case PropItemsNames.SerialNumber:

                        break;
                    // Gateway connect and disconnect flags change only the target; no resources
                    // are saved.
                    case PropItemsNames.ConnectWithGateway:
                        {
                            var connectWithGateway = (bool)item.GetValue();
                            if (CurrentTarget.ConnectWithGateway != connectWithGateway)
                            {
                                CurrentTarget.ConnectWithGateway = connectWithGateway;
                            }
                            break;
                        }
                    #endregion

                        #region Communication related
                    // Switching the connection type goes through
                    // CreatCommunicationInfoFromComType, which may also replace or clear the
                    // target's communication info.
                    case PropItemsNames.CommunicationType:
                        {
                            var itemValue = (SenderTypes)item.GetValue();
                            commType = itemValue;
                            CreatCommunicationInfoFromComType();
                            break;
                        }
                    // The value may be a raw address or a drop-down entry of the form "name ,
                    // address"; the commIP setter keeps only the part after the comma and
                    // validates it.
                    case PropItemsNames.IP:
                        {
                            var itemValue = (string) (item.GetValue());
                            
                            commIP = itemValue;

                            if (item is EditablePropItem)
                            {
                                // Entries built by OnDropDownIPEvent carry the discovering host
                                // address in Tag; when present it replaces the cached host and is
                                // written into the IPHost item as well, so both items move
                                // together.
                                var lModel = (item as EditablePropItem).Value;
                                if (lModel != null)
                                {
                                    var tag = (string)lModel.Tag;
                                    if (!string.IsNullOrWhiteSpace(tag))
                                    {

                                        commIPHost = tag;


                                        foreach (IPropItem prop in _selectedPropertyList)
                                        {
                                            if (prop.Name == PropItemsNames.IPHost.ToString())
                                            {
                                                var model = new ListItemModel();
                                                model.Value = commIPHost;
                                                model.DisplayName = commIPHost;

                                                if (!(prop is EditablePropItem))
                                                    break;
                                                isInteranlChange = true;
                                                (prop as EditablePropItem).SetValue(model);
                                                isInteranlChange = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            {
                                // Writes the cleaned address back into the item so the grid shows
                                // the bare address instead of the "name , address" entry.
                                var model = new ListItemModel();
                                model.Value = commIP;
                                model.DisplayName = commIP;
                                isInteranlChange = true;
                                item.SetValue(model);
                                isInteranlChange = false;
                            }

                            CreatCommunicationInfo();
                            break;
                        }
                    // The setter normalizes the port text through IsValidComPort, so an input of
                    // com3 is stored and shown as COM3.
                    case PropItemsNames.PortRS232:
                        {
                            var itemValue = (string) (item.GetValue());
                            commRS232Port = itemValue;
                            var model = new ListItemModel();
                            model.Value = commRS232Port;
                            model.DisplayName = commRS232Port;
                            isInteranlChange = true;
                            item.SetValue(model);
                            isInteranlChange = false;
                            CreatCommunicationInfo();
                            break;
                        }
                    case PropItemsNames.PortUSB:
                        {
                            var itemValue = (string)(item.GetValue());
                            commUSBPort = itemValue;
                            var model = new ListItemModel();
                            model.Value = commUSBPort;
                            model.DisplayName = commUSBPort;
                            isInteranlChange = true;
                            item.SetValue(model);
                            isInteranlChange = false;
                            CreatCommunicationInfo();
                            break;
                        }
                    case PropItemsNames.BaudRate:
                        {
                            var itemValue = (BaudRate)item.GetValue();
                            baudRate = itemValue;
                            CreatCommunicationInfo();
                            break;
                        }
                    // SimpliQBaudRate values are converted into BaudRate by numeric value and
                    // share the one cached serial baud rate.
                    case PropItemsNames.SimpliQBaudRate:
                        {
                            var itemValue = (SimpliQBaudRate)item.GetValue();
                            baudRate = (BaudRate)itemValue;
                            CreatCommunicationInfo();
                            break;
                        }

                    // A changed port is used by the next rebuild for IP single-peer and gateway
                    // connections.
                    case PropItemsNames.IPPort:
                        {
                            var itemValue = (ushort) (item.GetValue());
                            ipPort = itemValue;
                            CreatCommunicationInfo();
                            break;
                        }
                    case PropItemsNames.NetworkType:
                        {
                            
                        }
                        break;

                    // A changed CAN rate is handed to the Maestro cycle-time check and then saved,
                    // like a cycle time.
                    case PropItemsNames.BaudRateCAN:
                        {
                                var itemValue = (BaudRateCAN)item.GetValue();

                            if ((CurrentTarget.Parameters != null) && (CurrentTarget.Parameters.BaudRateCAN != itemValue))
                            {
                                CurrentTarget.Parameters.BaudRateCAN = itemValue;
                                MaestroTargetHelper.CheckMaestroCycleTime(CurrentTarget as MaestroTargetModel);
                                SaveResidAndResources();
                                
                            }
                            break;
                        }
                    case PropItemsNames.IPHost:
                        {
                            var itemValue = (string)(item.GetValue());
                            commIPHost = itemValue;
                            var model = new ListItemModel();
                            model.Value = commIPHost;
                            model.DisplayName = commIPHost;
                            isInteranlChange = true;
                            item.SetValue(model);
                            isInteranlChange = false;
                            CreatCommunicationInfo();
                            break;
                        }
                    #endregion

                        #region Function Parmeters

                    // Functionality is stored as the enum's name, and the device type follows it:
                    // Motion selects ds402 and General selects ds301, both parsed by name into
                    // DeviceTypeEnum, so the member names must exist there.
                    case PropItemsNames.Functionality:
                        {
                            if (CurrentTarget.Parameters != null)
                            {
                                var tmpFunctionality = (DeviceFunctionality)item.GetValue();
                                var functionality = tmpFunctionality.ToString();
                                if(CurrentTarget.Parameters.Functionality != functionality)
                                {
                                    CurrentTarget.Parameters.Functionality = functionality;
                                    switch (tmpFunctionality)
                                    {
                                        case DeviceFunctionality.Motion: CurrentTarget.DeviceType = (DeviceTypeEnum)Enum.Parse(typeof(DeviceTypeEnum), 
                                                                                                                                DeviceTypeMotion.ds402.ToString(), false);
                                                                                                                                break;
                                        case DeviceFunctionality.General: CurrentTarget.DeviceType = (DeviceTypeEnum)Enum.Parse(typeof(DeviceTypeEnum), 
                                                                                                                                DeviceTypeGeneral.ds301.ToString(), false);
                                                                                                                                break;

                                    }
                                    SaveResidAndResources();
                                }
                            }
                        }
                        break;
                    // The string form stores the text as typed and saves nothing.
                    case PropItemsNames.FunctionalityString:
                        {
                            if (CurrentTarget.Parameters != null)
                            {
                                var tmpFunctionality = (string)item.GetValue();
                                if (CurrentTarget.Parameters.Functionality != tmpFunctionality)
                                {
                                    CurrentTarget.Parameters.Functionality = tmpFunctionality;
                                }
                            }
                        }
                        break;
                    case PropItemsNames.HbtSupport:
                        {
                            if (CurrentTarget.Parameters != null)
                            {
                                var tmpHbtSupport = (bool) item.GetValue();
                                if(CurrentTarget.Parameters.HbtSupport != tmpHbtSupport)
                                {
                                    CurrentTarget.Parameters.HbtSupport = tmpHbtSupport;
                                    SaveResidAndResources();
                                }
                            }
                        }
                        break;
                    case PropItemsNames.DoutSupport:
                        {
                            if (CurrentTarget.Parameters != null)
                            {
                                var tmpDOutSupport = (bool)item.GetValue();
                                if (CurrentTarget.Parameters.DoutSupport != tmpDOutSupport)
                                {
                                    CurrentTarget.Parameters.DoutSupport = tmpDOutSupport;
                                    SaveResidAndResources();
                                }
                            }
                        }
                        break;
                    // The device-type items map into DeviceTypeEnum by member name; they change
                    // only the target's DeviceType and save no resources.
                    case PropItemsNames.DeviceTypeMotion:
                        {
                            var tmpDevice = (DeviceTypeMotion) item.GetValue();
                            var newDevice = (DeviceTypeEnum) Enum.Parse(typeof(DeviceTypeEnum), tmpDevice.ToString());
                            if(CurrentTarget.DeviceType != newDevice)
                            {
                                CurrentTarget.DeviceType = newDevice;
                            }
                        }
                        break;
                    case PropItemsNames.DeviceTypeGeneral:
                        {
                            var tmpDevice = (DeviceTypeGeneral) item.GetValue();
                            var newDevice = (DeviceTypeEnum) Enum.Parse(typeof (DeviceTypeEnum), tmpDevice.ToString());
                            if (CurrentTarget.DeviceType != newDevice)
                            {
                                CurrentTarget.DeviceType = newDevice;
                            }
                        }
                        break;
                    case PropItemsNames.DeviceTypeIO:
                        {
                            var tmpDevice = (DeviceTypeIO) item.GetValue();
                            var newDevice = (DeviceTypeEnum) Enum.Parse(typeof (DeviceTypeEnum), tmpDevice.ToString());
                            if (CurrentTarget.DeviceType != newDevice)
                            {
                                CurrentTarget.DeviceType = newDevice;
                                // The cached IO device type is the DeviceTypeEnum value cast back
                                // by its numeric value.
                                deviceTypeIO = (DeviceTypeIO)newDevice;
                            }
                        }
                        break;
                    case PropItemsNames.IOModuleType:
                        if (CurrentTarget.Parameters != null) {
                            var itemValue = item.GetValue() as bool[];
                            // Rebuilds the module type from a zero value, setting or clearing bits
                            // 0 to 3 from the four flags, so any bits above 3 end up cleared.
                            BitHelper32 data = new BitHelper32(0);
                            for (int i = 0; i < 4; ++i)
                            {
                                if (itemValue[i])
                                {
                                    data.SetBit(i);
                                }
                                else
                                {
                                    data.ClearBit(i);
                                }
                            }

                            uint tmpIOModuleType = data.Value;
                            if (CurrentTarget.Parameters.IOModuleType != tmpIOModuleType)
                            {
                                CurrentTarget.Parameters.IOModuleType = tmpIOModuleType;
                                SaveResidAndResources();
                            }
                        }
                        break;
                    case PropItemsNames.DiInputCount:
                        if (CurrentTarget.Parameters != null)
                        {
                            var itemValue = (uint)item.GetValue();
                            if (CurrentTarget.Parameters.DiInputCount != itemValue)
                            {
                                CurrentTarget.Parameters.DiInputCount = itemValue;
                                SaveResidAndResources();
                            }
                        }
                        break;
                    case PropItemsNames.DiOutputCount:
                        if (CurrentTarget.Parameters != null)
                        {
                            var itemValue = (uint)item.GetValue();
                            if (CurrentTarget.Parameters.DiOutputCount != itemValue)
                            {
                                CurrentTarget.Parameters.DiOutputCount = itemValue;
                                SaveResidAndResources();
                            }
                        }
                        break;
                    case PropItemsNames.AnInputCount:
                        if (CurrentTarget.Parameters != null)
                        {
                            var itemValue = (uint)item.GetValue();
                            if (CurrentTarget.Parameters.AnInputCount != itemValue)
                            {
                                CurrentTarget.Parameters.AnInputCount = itemValue;
                                SaveResidAndResources();
                            }
                        }
                        break;
                    case PropItemsNames.AnOutputCount:
                        if (CurrentTarget.Parameters != null)
                        {
                            var itemValue = (uint)item.GetValue();
                            if (CurrentTarget.Parameters.AnOutputCount != itemValue)
                            {
                                CurrentTarget.Parameters.AnOutputCount = itemValue;
                                SaveResidAndResources();
                            }
                        }
                        break;

                    #endregion

                    
                    case PropItemsNames.WorkspaceName:
                       
                        break;

                    case PropItemsNames.WorkspacePath:
                        
                        break;

                    case PropItemsNames.ExtendedTargetType:
                       
                        break;
                        
                    case PropItemsNames.HWRevision:
                        
                            break;
                    case PropItemsNames.PalDescription:
                        
                        break;
                    case PropItemsNames.PalVersion:
                        
                        break;
                    // ConfigParity is converted into System.IO.Ports.Parity by numeric value.
                    case PropItemsNames.Parity:
                        {
                            var itemValue = (ConfigParity)(item.GetValue());
                            parity = (Parity)(itemValue);
                            CreatCommunicationInfo();
                            break;
                        }
                    case PropItemsNames.DeviceTypeCanIO:
                        break;

                    // CAN card and bus id edits only update the cache and rebuild the
                    // communication info.
                    case PropItemsNames.CANCardManufacture:
                        {
                            var itemValue = (CANCards)(item.GetValue());
                            CANCard = itemValue;
                            CreatCommunicationInfo();
                            break;
                        }
                    case PropItemsNames.CANCardBusId:
                        {
                            var itemValue = (int)(item.GetValue());
                            CANCardId = itemValue;
                            CreatCommunicationInfo();
                            break;
                        }
                    case PropItemsNames.CANCardBaudRate:
                        {
                            var itemValue = (BaudRateCAN)item.GetValue();

                            if ((CurrentTarget.Parameters != null) &&(CurrentTarget.Parameters.BaudRateCAN != itemValue))
                            {
                                // When the card's bus is connected the user must confirm;
                                // answering No restores the old rate in the item under the
                                // internal flag.
                                if (CANCardBaudRateChangeValidation())
                                {
                                        CurrentTarget.Parameters.BaudRateCAN = itemValue;
                                        CreatCommunicationInfo();
                                    
                                }
                                else
                                {
                                    isInteranlChange = true;
                                    item.SetValue(CurrentTarget.Parameters.BaudRateCAN);
                                    isInteranlChange = false;
                                }
                            }

                            break;
                        }
                    // The CAN node id is the target id; a valid change rebuilds the communication
                    // info, which embeds that id, but saves no resources.
                    case PropItemsNames.CANNodeId:
                        {
                            var itemValue = (int)item.GetValue();
                            if (CurrentTarget.ID != itemValue)
                            {
                                if (IDValidation(itemValue))
                                {
                                    CurrentTarget.ID = itemValue;
                                    CreatCommunicationInfo();
                                }
                                else
                                {
                                    isInteranlChange = true;
                                    item.SetValue(CurrentTarget.ID);
                                    isInteranlChange = false;
                                }
                            }
                            break;
                        }
                    case PropItemsNames.DisconnectWithGateway:
                        {
                            var disconnectWithGateway = (bool)item.GetValue();
                            if (CurrentTarget.DisconnectWithGateway != disconnectWithGateway)
                            {
                                CurrentTarget.DisconnectWithGateway = disconnectWithGateway;
                            }
                            break;
                        }
                    // Returning here skips the workspace Changed flag below.
                    default:
                        log.Warn("UpdatePropertyItemValueChange: UnHandled Name " + item.Name.ToString());
                        return;
                }

                if (MainModel.Instance.Workspace != null)
                {
                    MainModel.Instance.Workspace.Changed = true;
                }
            }
        }     


        #endregion

        #region Constractor

        /// <summary>
        /// Subscribes for the object's lifetime to settings changes and to target renames requested
        /// from elsewhere, the latter delivered on the UI thread.
        /// </summary>
        public SystemConfigurationViewModel()
        {
            isInteranlChange = false;
            SettingsChangedEventData.Subscribe(SettingsChangedEvent);
            Messenger.Instance.GetEvent<TargetNameChangingEvent>().Subscribe(TargetNameChangingEvent, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);
        }

        /// <summary>
        /// Renames coming from other parts of the application go through the same ChangeName rules,
        /// and the workspace is marked changed only when the name was applied.
        /// </summary>
        private void TargetNameChangingEvent(TargetNameChangingEventData eventData)
        {
            if(eventData.NewName != null)
            {
                if (ChangeName(eventData.TargetModel, eventData.NewName))
                {
                    if (MainModel.Instance.Workspace != null)
                    {
                        MainModel.Instance.Workspace.Changed = true;
                    }
                }
            }
        }


        /// <summary>
        /// Reapplies the port-change permission to the IPPort item and shows the cached port again;
        /// the finally clears the flag even if an item throws.
        /// </summary>
        private void SettingsChangedEvent(SettingsChangedEventData eventData)
        {
            if (_selectedPropertyList == null)
            {
                log.Error("_selectedPropertyList = null");
                return;
            }
            try
            {
                isInteranlChange = true;
                foreach (IPropItem item in _selectedPropertyList)
                {
                    if (item.Name == PropItemsNames.IPPort.ToString())
                    {
                        item.IsReadOnly = !EASApplicationContext.Instance.CurrentSettingsModel.CommunicationSettings
                                                          .AllowChangingDriveConnectionPort;
                        item.SetValue(ipPort);
                        break;
                    }
                }
            }
            finally 
            {
                isInteranlChange = false;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Unregisters from the old tool model before taking the new one, so at most one
        /// VisibleChanged handler is attached.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != null)
                {
                    UnregisterToToolModelEvents();
                }
                if (value != null)
                {
                    _toolModel = value as ItemPropertiesToolModel;
                    RegisterToToolModelEvents();
                }
                else
                {
                    _toolModel = null;
                }
            }
        }

        public ITreeModel TreeModel
        {
            get { return _workspaceTreeModel; }
            set
            {
                _workspaceTreeModel = value;
            }
        }

        /// <summary>
        /// Setting the list raises no notification; SetNodeSelectedPropList raises it after the
        /// list is filled.
        /// </summary>
        public ObservableCollection<IPropItem> SelectedPropertyList
        {
            get
            {
                return _selectedPropertyList;
            }
            set
            {
                _selectedPropertyList = value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
        public bool IsPropertyGridDisabled
        {
            get { return _isPropertyGridDisabled; }
            set
            {
                _isPropertyGridDisabled = value;
                OnPropertyChanged("IsPropertyGridDisabled");
            }
        }

        /// <summary>
        /// Changes only when the text differs. An invalid address falls back to the target's
        /// current address, or the loopback address when it has none; the setter reads
        /// CurrentTarget, so a target must be selected.
        /// </summary>
        private string commIP
        {
            get
            {
                return _commIP;
            }
            set
            {
                if (_commIP != value)
                {
                    string oldIP = "127.0.0.1";
                    if(CurrentTarget.CommunicationInfo != null && 
                        CurrentTarget.CommunicationInfo.IpInfo != null &&
                        CurrentTarget.CommunicationInfo.IpInfo.Address != null)
                        oldIP = CurrentTarget.CommunicationInfo.IpInfo.Address.ToString();
                    _commIP = GetValidIP(value, oldIP);
                }
            }
        }
        private string commIPHost
        {
            get
            {
                return _commIPHost;
            }
            set
            {
                if (_commIPHost != value)
                {
                    string oldIP = "127.0.0.1";
                    var commInfo = CurrentTarget.CommunicationInfo;
                    if (commInfo != null && 
                        commInfo.IpInfo != null && 
                        commInfo.IpInfo.HostAddress != null)
                        oldIP = commInfo.IpInfo.HostAddress.ToString();
                    _commIPHost = GetValidIP(value, oldIP);
                }
            }
        }
        /// <summary>
        /// Both port properties store the normalized form from IsValidComPort, for example COM5 for
        /// an input of 5.
        /// </summary>
        private string commUSBPort
        {
            get{ return _commUSBPort; }
            set{ if (_commUSBPort != value){ _commUSBPort = IsValidComPort(value);}}
        }
        private string commRS232Port
        {
            get { return _commRS232Port; }
            set { if (_commRS232Port != value){ _commRS232Port = IsValidComPort(value);}}
        }
    
        /// <summary>
        /// Only Maestro targets are watched for PropertyChanged; the old target is detached before
        /// the new one is stored, so a single target is watched at a time.
        /// </summary>
        private TargetModel CurrentTarget
        {
            get
            {
                return currentTarget;
            }
            set
            {
                    if (currentTarget != value)
                    {
                        if (currentTarget is MaestroTargetModel)
                        {
                            currentTarget.PropertyChanged -= SystemConfigurationViewModel_PropertyChanged;
                        }
                        currentTarget = value;
                        if (currentTarget is MaestroTargetModel)
                        {
                            currentTarget.PropertyChanged += SystemConfigurationViewModel_PropertyChanged;
                        }
                    }
            }
        }

        /// <summary>
        /// When a watched Maestro finishes establishing a connection while the tool is visible, the
        /// grid is refilled with true so values reload without attaching handlers again.
        /// </summary>
        void SystemConfigurationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((ToolModel != null && ToolModel.Visible) && e.PropertyName == "IsEstablishingConnection")
            {
                MaestroTargetModel model = sender as MaestroTargetModel;
                if (model != null && !model.IsEstablishingConnection)
                {
                    InitializeTargetGrid(true);
                }
            }
        }

        #endregion

        #region Register to Events
        /// <summary>
        /// Subscribes to VisibleChanged so the grid attaches and detaches its event sources as the
        /// tool is shown and hidden.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void RegisterToToolModelEvents()
        {
            if (ToolModel != null)
            {
                ToolModel.VisibleChanged += OnVisibleChanged;
            }
            else
            {
                log.Error("RegisterToToolModelEvents: ToolModel = Null");
            }
        }

        private void UnregisterToToolModelEvents()
        {
            if (_toolModel != null)
            {
                ToolModel.VisibleChanged -= OnVisibleChanged;
            }
            else
            {
                log.Error("UnregisterToToolModelEvents: ToolModel = Null");
            }
        }

        /// <summary>
        /// Each subscription made when the tool becomes visible has a matching removal when it is
        /// hidden; without the pairing, handlers would pile up with every show. Both branches use
        /// MainModel.Instance.Workspace, so a workspace must be loaded.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs args)
        {
            DateTime startTime = DateTime.Now;
            if (ToolModel != null)
            {
                if (ToolModel.Visible)
                {
                    log.Debug("Configuration Manger OnVisibleChanged = true");
                    if (_workspaceTreeModel != null)
                    {
                        _workspaceTreeModel.TreeNodeSelectionChanged += OnWorkspaceTreeModel_TreeNodeSelectionChanged;
                        _workspaceTreeModel.TreeSelectionModel.SelectionChanging += TreeSelectionModel_SelectionChanging;
                    }

                    MainModel.Instance.Workspace.ChangeStatusEvent += OnStatusEventChanged;

                    Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Subscribe(OnConnectActionEnded, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);

                    // Filling the grid right away covers a selection made while the tool was
                    // hidden.
                    SetNodeSelectedPropList();
                }
                else
                {
                    log.Debug("Configuration Manger OnVisibleChanged = false");
                    // Detaches handlers from the current items before the tree events are dropped.
                    UnregisterPrvSelectedTarget();
                    if (_workspaceTreeModel != null)
                    {
                        _workspaceTreeModel.TreeNodeSelectionChanged -= OnWorkspaceTreeModel_TreeNodeSelectionChanged;
                        _workspaceTreeModel.TreeSelectionModel.SelectionChanging -= TreeSelectionModel_SelectionChanging;
                    }

                    MainModel.Instance.Workspace.ChangeStatusEvent -= OnStatusEventChanged;
                    Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Unsubscribe(OnConnectActionEnded);
                    
                }
            }
            else
            {
                log.Error("OnVisibleChanged: ToolModel = Null");
            }
            TimeHelper.LogDuration(log, string.Empty, startTime);
        }        

        void TreeSelectionModel_SelectionChanging(object sender, Core.UI.Selection.SelectionChangingEventArgs e)
        {
            // The visible changed event is invoked in a lazy manner.
            // For the Focus state, we will handle the selection change event.
            _toolModel.AllFocused = true;
            _toolModel.AllFocused = false;
        }

        #endregion
        #region Callbacks

        /// <summary>
        /// Maestros, direct drives and host axes lock the grid while they themselves are connected;
        /// other targets follow their parent's connection state. With no matching target and no
        /// parent the state is left unchanged. The selection code calls this with null arguments.
        /// </summary>
        private void OnStatusEventChanged(object sender, TargetModelEventArgs args) 
        {
                if (CurrentTarget != null)
                {
                    if (CurrentTarget.IsMaestro() ||
                        CurrentTarget.TargetType == TargetType.DriveNG ||
                        CurrentTarget.TargetType == TargetType.DriveSimpleIQ ||
                        CurrentTarget.TargetType == TargetType.DriveNGGMASHost ||
                        CurrentTarget.TargetType == TargetType.DriveSimpleIQGMASHost)
                    {
                        IsPropertyGridDisabled = CurrentTarget.Connected;
                        return;
                    }
                }
                if (parent != null)
                {
                    IsPropertyGridDisabled = parent.Connected;
                }
        }

        /// <summary>
        /// Reacts only when the connection ended for the selected target or its parent, and
        /// refreshes the read-back values once the relevant target is connected.
        /// </summary>
        private void OnConnectActionEnded(ConnectActionEndedEventData data)
        {
            if (CurrentTarget != null)
            {
                if (CurrentTarget == data.Target || (parent != null && parent == data.Target))
                {
                    if (CurrentTarget.IsMaestro() ||
                        CurrentTarget.TargetType == TargetType.DriveNG ||
                        CurrentTarget.TargetType == TargetType.DriveSimpleIQ ||
                        CurrentTarget.TargetType == TargetType.DriveNGGMASHost ||
                        CurrentTarget.TargetType == TargetType.DriveSimpleIQGMASHost)
                    {
                        if (CurrentTarget.Connected)
                        {
                            UpdateConnectedTargetParmeters();
                        }
                        log.Debug("Status Event Changed: connected = " + CurrentTarget.Connected.ToString());
                    }
                    else
                    {
                        if ((parent != null) && parent.Connected)
                        {
                            UpdateConnectedTargetParmeters();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches every handler this class attached to the current items. It must run before
        /// _selectedPropertyList is replaced, because afterwards the old items can no longer be
        /// reached to detach them.
        /// </summary>
        private void UnregisterPrvSelectedTarget()
        {
            log.Debug("Unregister previous selected target ");
            if (_selectedPropertyList != null)
            {
                foreach (IPropItem item in _selectedPropertyList)
                {
                    item.ValueChangedEvent -= TargetPropertyValueChanged;
                    if (item is EditablePropItem)
                    {
                        PropItemsNames name = (PropItemsNames)Enum.Parse(typeof(PropItemsNames), item.Name);
                        switch (name)
                        {
                            case PropItemsNames.IP:
                                (item as EditablePropItem).DropDownOpened -= OnDropDownIPEvent;
                                (item as EditablePropItem).DropDownClosed -= OnDropDownCloseIPEvent;
                                break;
                            case PropItemsNames.PortRS232:
                                (item as EditablePropItem).DropDownOpened -= OnDropDownRS232PortEvent;
                                (item as EditablePropItem).DropDownClosed -= OnDropDownCloseRS232PortEvent;
                                break;
                            case PropItemsNames.PortUSB:
                                (item as EditablePropItem).DropDownOpened -= OnDropDownUSBPortEvent;
                                (item as EditablePropItem).DropDownClosed -= OnDropDownCloseUSBPortEvent;
                                break;
                            case PropItemsNames.IPHost:
                                (item as EditablePropItem).DropDownOpened -= OnDropDownHostEvent;
                                (item as EditablePropItem).DropDownClosed -= OnDropDownCloseHostEvent;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores writes made by this class and forwards user edits; a sender that is not an
        /// IPropItem is logged.
        /// </summary>
        protected virtual void TargetPropertyValueChanged(object sender, EventArgs e)
        {
            if (!isInteranlChange)
            {
                var lItem = sender as IPropItem;
                if (lItem != null)
                {
                    UpdatePropertyItemValueChange(lItem);
                }
                else
                {
                    log.Error("TargetPropertyValueChanged : item = null");
                }
            }
        }

        /// <summary>
        /// Fills the host drop-down with the local adapter addresses and reselects the cached host.
        /// No adapters shows an error and leaves the list unchanged; the finally restores the
        /// cursor on every path.
        /// </summary>
        public void OnDropDownHostEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownHostEvent");
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            try
            {
                var addressInfos = IPHostTypeEditor.GetAdaptersShort();
                if (addressInfos == null || addressInfos.Count == 0)
                {
                    MessagePanel.ShowErrorMessagePanel(Resources.System_configuration,
                        Resources.No_Host_Communications, MessageBoxButtons.OK);
                    log.Error("OnDropDownHostEvent : No Host Communications");
                    return;
                }
                var hostIPList = new BetterObservableCollection<ListItemModel>();
                
                
                
                foreach (var addressInfo in addressInfos)
                {
                    ListItemModel modelHostIP = new ListItemModel();
                    modelHostIP.Value = addressInfo;
                    modelHostIP.DisplayName = addressInfo;
                    hostIPList.Add(modelHostIP);
                }
                {
                    ListItemModel model = new ListItemModel();
                    model.Value = commIPHost;
                    model.DisplayName = commIPHost;
                    if (sender is EditablePropItem)
                    {
                        (sender as EditablePropItem).ValuesList = hostIPList;
                        isInteranlChange = true;
                        (sender as EditablePropItem).SetValue(model);
                        isInteranlChange = false;
                    }
                    else
                    {
                        MessagePanel.ShowErrorMessagePanel(Resources.System_configuration,
                            Resources.No_Host_Communications, MessageBoxButtons.OK);
                        log.Error("OnDropDownHostEvent: No Host Communications");
                    }
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// On close the item is set back to the cached host, so the grid shows the validated value
        /// rather than whatever the list showed. Like the other close handlers it does nothing when
        /// commIP is null or no target is selected.
        /// </summary>
        public void OnDropDownCloseHostEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownCloseHostEvent");

            if (commIP == null || CurrentTarget == null)
            {
                return;
            }
            ListItemModel model = new ListItemModel();
            model.Value = commIPHost;
            model.DisplayName = commIPHost;
            if (sender is EditablePropItem)
            {
                isInteranlChange = true;
                (sender as EditablePropItem).SetValue(model);
                isInteranlChange = false;
            }
            else
            {
                log.Error("OnDropDownCloseHostIPEvent: sender is not EditablePropItem, Probably a problem in SystemConfigurationProperties.xml ");
            }


        }

        /// <summary>
        /// Lists the COM ports of RS232 drives found on this machine; null entries are skipped. A
        /// missing cached port, or the literal text Empty, becomes COM1 before it is reselected.
        /// </summary>
        public void OnDropDownRS232PortEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownRS232PortEvent");
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            try
            {
                IList<IDriveCommunicationInfo> driveCommInfo = DriveLocator.GetRS232Devices();
                if (driveCommInfo == null || driveCommInfo.Count == 0)
                {
                    MessagePanel.ShowErrorMessagePanel(Resources.System_configuration,
                        Resources.No_Direct_Axis_RS232_Communications, MessageBoxButtons.OK);
                    return;
                }
                var driveRs232Port = new BetterObservableCollection<ListItemModel>();
                
                
                
                foreach (IDriveCommunicationInfo driveItem in driveCommInfo)
                    {
                        if (driveItem != null)
                        {
                            ListItemModel driveRS232PortModel = new ListItemModel();
                            driveRS232PortModel.Value = driveItem.SerialCommInfo.ComPort;
                            driveRS232PortModel.DisplayName = driveItem.SerialCommInfo.ComPort;
                            driveRs232Port.Add(driveRS232PortModel);
                        }
                    }

                    if (commRS232Port != null)
                    {
                        if (commRS232Port.Equals("Empty"))
                        {
                            commRS232Port = "COM1";
                        }
                    }
                    else
                    {
                        commRS232Port = "COM1";
                    }
                    {
                        ListItemModel model = new ListItemModel();
                    model.Value = commRS232Port;
                    model.DisplayName = commRS232Port;
                    if (sender is EditablePropItem)
                    {
                        (sender as EditablePropItem).ValuesList = driveRs232Port;
                        isInteranlChange = true;
                        (sender as EditablePropItem).SetValue(model);
                        isInteranlChange = false;
                    }
                    }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        public void OnDropDownCloseRS232PortEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownCloseRS232PortEvent");
       
            if (commIP == null || CurrentTarget == null)
            {
                return;
            }
            ListItemModel model = new ListItemModel();
            model.Value = commRS232Port;
            model.DisplayName = commRS232Port;
            if (sender is EditablePropItem)
            {
                isInteranlChange = true;
                (sender as EditablePropItem).SetValue(model);
                isInteranlChange = false;
            }
            else
            {
                log.Error("OnDropDownCloseHostIPEvent: sender is not EditablePropItem, Probably a problem in SystemConfigurationProperties.xml ");
            }

        }

        /// <summary>
        /// Same flow as the RS232 drop-down, but for drives found over USB.
        /// </summary>
        public void OnDropDownUSBPortEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownUSBPortEvent");
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            try
            {
                IList<IDriveCommunicationInfo> driveCommInfo = DriveLocator.GetUSBDevices();
                if (driveCommInfo == null || driveCommInfo.Count == 0)
                {
                    MessagePanel.ShowErrorMessagePanel(Resources.System_configuration,
                        Resources.No_Direct_Axis_USB_Communications, MessageBoxButtons.OK);
                    return;
                }

                BetterObservableCollection<ListItemModel> driveUsbPort=new BetterObservableCollection<ListItemModel>();
                
                
                
                foreach (IDriveCommunicationInfo driveItem in driveCommInfo)
                    {
                        if (driveItem != null)
                        {
                            ListItemModel driveUSBPortModel = new ListItemModel();
                            driveUSBPortModel.Value = driveItem.SerialCommInfo.ComPort;
                            driveUSBPortModel.DisplayName = driveItem.SerialCommInfo.ComPort;
                            driveUsbPort.Add(driveUSBPortModel);
                        }
                    }

                    if (commUSBPort != null)
                    {
                        if (commUSBPort.Equals("Empty"))
                        {
                            commUSBPort = "COM1";
                        }
                    }
                    else
                    {
                        commUSBPort = "COM1";
                    }

                    {
                        ListItemModel model = new ListItemModel();
                    model.Value = commUSBPort;
                    model.DisplayName = commUSBPort;
                    if (sender is EditablePropItem)
                    {
                        (sender as EditablePropItem).ValuesList = driveUsbPort;
                        isInteranlChange = true;
                        (sender as EditablePropItem).SetValue(model);
                        isInteranlChange = false;
                    }
                    else
                    {
                        log.Error("OnDropDownUSBPortEvent: sender is not EditablePropItem, Probably a problem in SystemConfigurationProperties.xml ");
                    }
                    }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Restores the cached, normalized USB port into the item after the list closes.
        /// </summary>
        public void OnDropDownCloseUSBPortEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownCloseUSBPortEvent");
          
            if (commIP == null || CurrentTarget == null)
            {
                return;
            }
            ListItemModel model = new ListItemModel();
            model.Value = commUSBPort;
            model.DisplayName = commUSBPort;
            if (sender is EditablePropItem)
            {
                isInteranlChange = true;
                (sender as EditablePropItem).SetValue(model);
                isInteranlChange = false;
            }
            else
            {
                log.Error("OnDropDownCloseHostIPEvent: sender is not EditablePropItem, Probably a problem in SystemConfigurationProperties.xml ");
            }

        }

        /// <summary>
        /// Picks the discovery method by target type: DriveNG and its GMAS host variant search for
        /// UDP drives, GMAS and GMASCAN search for Maestro devices, and everything else searches
        /// for PMAS devices.
        /// </summary>
        public void OnDropDownIPEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownIPEvent");

            if (commIP == null || CurrentTarget == null)
            {
                return;
            }
            bool isGold = CurrentTarget.TargetType == TargetType.DriveNG || CurrentTarget.TargetType == TargetType.DriveNGGMASHost;
            bool isMaestro = CurrentTarget.TargetType == TargetType.GMAS ||
                             CurrentTarget.TargetType == TargetType.GMASCAN;

            var content=new BetterObservableCollection<ListItemModel>();

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            try
            {
                Dictionary<IPAddress, LocatedDevice> targets;
                if (isGold)
                {
                    targets = IPDeviceLocator.LocateUDPDrives();
                }
                else
                {
                    targets = isMaestro ? IPDeviceLocator.LocateMaestroDevices() : IPDeviceLocator.LocatePmasDevices();
                }
                if (targets == null || targets.Count == 0)
                {
                    // The empty-result message depends on the search: the drive search has its own
                    // text, the others add a hint about network and firewall settings.
                    MessagePanel.ShowErrorMessagePanel(Resources.System_configuration, isGold ? Resources.NoGoldFound : string.Format("{0} {1}", Resources.NoGmasFound, Resources.CheckNetworkAndFirwallSettings), MessageBoxButtons.OK);
                    return;
                }
                
                foreach (var device in targets)
                {
                    ListItemModel model = new ListItemModel();
                    // Entries use the "name , address" form that GetValidIP splits, and Tag keeps
                    // the host address that the IP edit path copies into the host item.
                    model.Value = device.Value.TargetName + " , " + device.Value.TargetIP;
                    model.DisplayName = device.Value.TargetName + " , " + device.Value.TargetIP;
                    model.Tag = device.Value.HostIP;
                    content.Add(model);
                }
                {
                    ListItemModel model = new ListItemModel();
                    model.Value = commIP;
                    model.DisplayName = commIP;

                    if (sender is EditablePropItem)
                    {
                        (sender as EditablePropItem).ValuesList = content;
                        isInteranlChange = true;
                        (sender as EditablePropItem).SetValue(model);
                        isInteranlChange = false;
                    }
                    else
                    {
                        log.Error("OnDropDownIPEvent: sender is not EditablePropItem, Probably a problem in SystemConfigurationProperties.xml ");
                    }
                }
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }


        }


        /// <summary>
        /// Restores the cached, validated address after the IP list closes, replacing any "name ,
        /// address" text the list showed.
        /// </summary>
        public void OnDropDownCloseIPEvent(object sender, EventArgs e)
        {
            log.Debug("OnDropDownCloseIPEvent");
 
            if (commIP == null || CurrentTarget == null)
            {
                return;
            }
            ListItemModel model = new ListItemModel();
            model.Value = commIP;
            model.DisplayName = commIP;
            if (sender is EditablePropItem)
            {
                isInteranlChange = true;
                (sender as EditablePropItem).SetValue(model);
                isInteranlChange = false;
            }
            else
            {
                log.Error("OnDropDownIPEvent: sender is not EditablePropItem, Probably a problem in SystemConfigurationProperties.xml ");
            }

        
        }

        #endregion

        #region Event Handlers

        private void OnWorkspaceTreeModel_TreeNodeSelectionChanged(object sender, TreeNodeModelEventArgs args)
        {
            DateTime startTime = DateTime.Now;
            try
            {
                // Handlers must leave the old items before the new list is chosen and filled.
                UnregisterPrvSelectedTarget();
                DispatchService.Invoke(SetNodeSelectedPropList);
                // With no target selected the tool model's selected target is cleared.
                if (currentTarget == null)
                {
                    ToolModel.SelectedTarget = null;
                }
            }
            catch (Exception e)
            {
                log.Error(" OnWorkspaceTreeModel_TreeNodeSelectionChanged Rain an Exception : " + e.Message);
            }
            finally
            {
                TimeHelper.LogDuration(log, "OnWorkspaceTreeModel_TreeNodeSelectionChanged", startTime);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Order matters: the list and target are chosen first, then filled, and only then is the
        /// view told the list changed.
        /// </summary>
        private void SetNodeSelectedPropList()
        {
            SetTargetNodeSelectedPropList();
            InitializeTargetGrid();
            OnPropertyChanged("SelectedPropertyList");
        }

        /// <summary>
        /// Reads the selected tree node. For a target node it works out the extended type and takes
        /// the matching list; for the workspace node it takes the workspace list; network and root
        /// nodes clear the list; any other node type keeps the previous list. Exceptions are logged
        /// and swallowed.
        /// </summary>
        private void SetTargetNodeSelectedPropList()
        {
            try
            {
                if (TreeModel.TreeSelectionModel.SelectedItem is WorkspaceTreeNodeModel)
                {
                    CurrentTarget = (TreeModel.TreeSelectionModel.SelectedItem as WorkspaceTreeNodeModel).Target;
                    if (CurrentTarget != null)
                    {
                        var currentTargetType = CurrentTarget.TargetType;
                        // DriveNG is the parent type used when the target has no parent or the
                        // parent cannot be found.
                        var parentTargetType = TargetType.DriveNG;

                        if(currentTargetType == TargetType.DriveIOGMASNetwork || currentTargetType == TargetType.DriveNGGMASNetwork 
                            || currentTargetType == TargetType.DriveNGGMASHost || currentTargetType == TargetType.DriveSimpleIQGMASHost
                            || currentTargetType == TargetType.DriveSimpleIQGMASNetwork || currentTargetType == TargetType.GroupReference
                            || currentTargetType == TargetType.Group)
                        {
                            // parent is assigned only for these child types, so for other
                            // selections it keeps its earlier value; it is also read by
                            // IDValidation, OnStatusEventChanged and
                            // CreatCommunicationInfoFromComType.
                            parent = MainModel.Instance.Workspace.Targets.GetTarget(CurrentTarget.ParentGMASName);
                            if (parent != null)
                                parentTargetType = parent.TargetType;
                        }

                        // The Nnc enters the key, so the same target type can map to different
                        // item lists depending on it.
                        extendedTargetType = TargetTypeToExtendedTargetTypeConverter.Convert(currentTargetType, parentTargetType, CurrentTarget.Parameters.Nnc);

                        log.Debug("Selected target Changed to " + extendedTargetType.ToString());

                        // TryGetValue writes null into the list when the extended type has no
                        // entry, which leaves the grid empty.
                        _toolModel.TargetModelPropertiesExtandedDictionary.TryGetValue(extendedTargetType, out _selectedPropertyList);
                        // Applies the grid lock right away for the newly selected target.
                        OnStatusEventChanged(null,null);
                    }
                    else
                    {
                        var treeNodeType = ((WorkspaceTreeNodeModel)TreeModel.TreeSelectionModel.SelectedItem).NodeType;
                        switch (treeNodeType)
                        {
                            case TreeNodeType.Workspace:
                                log.Debug("OnWorkspaceTreeModel_TreeNodeSelectionChanged to Worksapce");
                                SelectedPropertyList = _toolModel.WorkspacePropertyList;
                                break;
                            case TreeNodeType.EtherCATNetwork:
                            case TreeNodeType.CANNetwork:
                            case TreeNodeType.GatewayRoot:
                            case TreeNodeType.GroupsRoot:
                                log.Debug("OnWorkspaceTreeModel_TreeNodeSelectionChanged to " + treeNodeType);
                                SelectedPropertyList = null;
                                break;
                        }
                    }
                  
                }
                else
                {
                    log.Error("SetTargetNodeSelectedPropList ileal selected node type ");
                }
            }
            catch (Exception)
            {
                log.Error(" TreeModel.TreeSelectionModel.SelectedItem ");
            }
        }

        //////////////////////////////////////////////func for communicationInfo Change/////////////////////////////////
        private void CreatCommunicationInfo()
        {
            // Builds a new CommunicationInfo from commType and the cached fields. It first
            // re-reads the target from the tree selection, so it always writes to the selected
            // node, and it fails when that node is not a WorkspaceTreeNodeModel. SenderTypes
            // values without a case, and GMASTCPCAN_NG, leave the existing info untouched.
            log.Debug("CreatCommunicationInfo for Type" + commType.ToString());
            CurrentTarget = (TreeModel.TreeSelectionModel.SelectedItem as WorkspaceTreeNodeModel).Target;
            switch (commType)
            {
                case SenderTypes.IPSinglePeer:
                    {
                        CurrentTarget.CommunicationInfo = CommunicationInfo.CreateIPCommunicationInfo(commIP, commIPHost, ipPort.ToString());
                        break;
                    }
                case SenderTypes.IPSingleGw:
                    {
                        CurrentTarget.CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo(commIP, commIPHost, ipPort.ToString());
                        break;
                    }
                case SenderTypes.USBSinglePeer:
                    {
                        // DriveNG takes the USB COM port; other targets build USB info from the
                        // numeric ipPort.
                        if (CurrentTarget.TargetType == TargetType.DriveNG)
                        {
                            CurrentTarget.CommunicationInfo = CommunicationInfo.CreateUSBCommunicationInfo(commUSBPort);
                        }
                        else
                        {

                            CurrentTarget.CommunicationInfo = CommunicationInfo.CreateUSBCommunicationInfo((int)ipPort);

                        }
                        break;
                    }
                case SenderTypes.SerialSinglePeer:
                    {
                        CurrentTarget.CommunicationInfo = CommunicationInfo.CreateSerialCommunicationInfo(commRS232Port, baudRate, parity);
                        break;
                    }
                case SenderTypes.IPMulti:
                    {
                        // For DriveNG the RS232 port text is passed where other targets pass the
                        // IP address.
                        if (CurrentTarget.TargetType == TargetType.DriveNG)
                        {
                            CurrentTarget.CommunicationInfo = CommunicationInfo.CreateIPMultiCommunicationInfo(commRS232Port, commIPHost);
                        }
                        else
                        {
                            CurrentTarget.CommunicationInfo = CommunicationInfo.CreateIPMultiCommunicationInfo(commIP, commIPHost);
                            // A Maestro's host change is pushed to its host axes. Under an
                            // EtherCAT Maestro each NG host axis keeps its own address and port
                            // but gets the new host. Other Maestros give SimpliQ host axes and NG
                            // host axes IP-to-CAN info keyed by the axis name without the Maestro
                            // prefix.
                            if (CurrentTarget.IsEthercatMaestro())
                            {
                                // ToList snapshots the matching axes before their info is
                                // replaced.
                                foreach (TargetModel axis in MainModel.Instance.Workspace.Targets.Where(x => x.TargetType == TargetType.DriveNGGMASHost && x.ParentGMASName == CurrentTarget.Name).ToList())
                                {
                                    if (axis != null && axis.CommunicationInfo != null && axis.CommunicationInfo.IpInfo != null)
                                    {
                                        var ip = axis.CommunicationInfo.IpInfo;
                                        axis.CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo(ip.Address.ToString(), commIPHost,ip.Port.ToString());
                                    }
                                }
                            }
                            else
                            {
                                foreach (TargetModel axis in
                                    MainModel.Instance.Workspace.Targets.Where(
                                        x =>
                                        (x.TargetType == TargetType.DriveNGGMASHost ||
                                         x.TargetType == TargetType.DriveSimpleIQGMASHost) &&
                                        x.ParentGMASName == CurrentTarget.Name).ToList())
                                {
                                    if (axis.TargetType == TargetType.DriveSimpleIQGMASHost)
                                    {
                                        axis.CommunicationInfo = CommunicationInfo.CreateIPtoCANCommunicationInfo(commIP, commIPHost,(axis.Name).GetAxisNameWithoutGmasPrefix(CurrentTarget.Name));
                                    }
                                    else
                                    {
                                        axis.CommunicationInfo = CommunicationInfo.CreateIPtoCAN_NG_CommunicationInfo(commIP, commIPHost, (axis.Name).GetAxisNameWithoutGmasPrefix(CurrentTarget.Name));
                                    }

                                }
                            }
                        }
                        break;
                    }
                case SenderTypes.CAN:
                    {
                        // Targets whose type is DriveSimpleIQ are labelled SIMPLIQ, all others
                        // GOLD; the CAN rate and node id come from the target, the card and bus id
                        // from the cache.
                        CurrentTarget.CommunicationInfo = CommunicationInfo.CreateDriveCANKvaserCommunication(CurrentTarget.TargetType == TargetType.DriveSimpleIQ ? "SIMPLIQ" : "GOLD",
                                                                                                                                            CANCard,
                                                                                                                                            CANCardId,
                                                                                                                                            CurrentTarget.Parameters.BaudRateCAN,
                                                                                                                                            CurrentTarget.ID);
                        break;
                    }
                case SenderTypes.Offline:
                    {
                        // Offline gets an empty info; CreatCommunicationInfoFromComType later
                        // turns an Offline info into null.
                        CurrentTarget.CommunicationInfo = new CommunicationInfo();
                        break;
                    }
                case SenderTypes.GMASTCPCAN_NG:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// Applies a new connection type. Host axes under a CAN Maestro first get CAN-over-GMAS
        /// info built from the parent's IP address, then the type-driven rebuild runs and may
        /// overwrite it. Afterwards a missing or Offline info resets the version to Unknown and
        /// drops the live connection.
        /// </summary>
        private void CreatCommunicationInfoFromComType()
        {
            log.Debug("CreatCommunicationInfoFromComType" + commType.ToString());
            // The parent.IsCanMaestro() check uses the parent stored at selection; the parent is
            // looked up again by name only inside the block.
            if ((CurrentTarget.TargetType == TargetType.DriveNGGMASHost && parent.IsCanMaestro()) ||
                CurrentTarget.TargetType == TargetType.DriveSimpleIQGMASHost)
            {
                parent = MainModel.Instance.Workspace.Targets.GetTarget(CurrentTarget.ParentGMASName);
                if ((parent != null) && (parent.CommunicationInfo != null) && (parent.CommunicationInfo.IpInfo != null))
                {
                    CurrentTarget.CommunicationInfo = CommunicationInfo.CreateDriveCANGMASCommunication(parent.CommunicationInfo.IpInfo.Address,
                                                                                                        parent.CommunicationInfo.IpInfo.Address,
                                                                                                        CurrentTarget.Name,
                                                                                                       (CurrentTarget.TargetType == TargetType.DriveSimpleIQ ? "SIMPLIQ" : "GOLD"));
                }
            }
            // This extended type is always stored as an IP gateway connection, whatever type was
            // picked, and commType is updated so later rebuilds stay consistent.
            if (extendedTargetType == ExtendedTargetType.DriveNGGMASCanHost)
            {
                commType = SenderTypes.IPSingleGw;
                CurrentTarget.CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo(commIP, commIPHost, ipPort.ToString());
            }
            else
            {
                // Making sure that when no drive (of SimpliQ in USB case) is connected, target will
                // be updated with comm info of none
                CreatCommunicationInfo();
            }
            if (CurrentTarget.CommunicationInfo == null)
            {
                CurrentTarget.Version = NotationConventions.Unknown;
                CurrentTarget.Communication = null;
            }
            else if (CurrentTarget.CommunicationInfo.Type == SenderTypes.Offline)
            {
                // Offline also clears CommunicationInfo, so the target keeps no connection
                // settings at all.
                CurrentTarget.Version = NotationConventions.Unknown;
                CurrentTarget.Communication = null;
                CurrentTarget.CommunicationInfo = null;
            }
        }

        //////////////////////////default communication values set///////////////////////////////////
        private void setDefaultCommInfo()
        {

            // Defaults: loopback address, COM1 for both serial ports, 57600 baud for DriveSimpleIQ
            // and 115200 for every other type, port 5001 and no parity. The assignments through
            // properties validate, and the COM ports become COM1 either way.
            commIP = "127.0.0.1";
            commRS232Port = "COM1";
            commUSBPort = "COM1";
            if (CurrentTarget.TargetType == TargetType.DriveSimpleIQ)
            {
                baudRate = BaudRate.BitPerSecond57600;
            }
            else
            {
                baudRate = BaudRate.BitPerSecond115200;
            }

            // The host defaults to the first local address left after GMASDataLoader.Filter, or
            // loopback when none remain. A DNS failure throws to the caller.
            string hostName = Dns.GetHostName();
            var addressInfosDefault = GMASDataLoader.Filter(Dns.GetHostAddresses(hostName));

            _commIPHost = addressInfosDefault.Length > 0 ? addressInfosDefault[0].ToString() : "127.0.0.1";
            StringHelper.TryParseUint16("5001", out ipPort);
            parity = Parity.None;
        }

        /// <summary>
        /// Only network drives, groups and direct drives accept id edits; every other type returns
        /// false without a message, which makes callers restore the old id. Direct drives and
        /// network drives under a CAN Maestro need an id of at least 1, the rest at least 0.
        /// </summary>
        private bool IDValidation(int newId)
        {
            if (CurrentTarget.TargetType == TargetType.DriveIOGMASNetwork ||
                CurrentTarget.TargetType == TargetType.DriveNGGMASNetwork ||
                CurrentTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                CurrentTarget.TargetType == TargetType.Group ||
                CurrentTarget.TargetType == TargetType.DriveNG ||
                CurrentTarget.TargetType == TargetType.DriveSimpleIQ)
            {
                // For example a DriveNG with id 0 is rejected with the minimum 1, while a Group
                // with id 0 passes this step and goes on to the duplicate check.
                if (CurrentTarget.TargetType == TargetType.DriveNG || CurrentTarget.TargetType == TargetType.DriveSimpleIQ ||
                    ((parent != null) &&
                    (CurrentTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                     CurrentTarget.TargetType == TargetType.DriveNGGMASNetwork) &&
                    parent.IsCanMaestro()))
                {


                    if (newId < 1)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "InvalidIdNumber", new[] { "1" });

                        return false;
                    }
                }
                else if (newId < 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "InvalidIdNumber", new[] { "0" });
                    return false;
                }
                // Ids must be unique inside the parent Maestro; direct drives skip this check.
                // parent.Name is read here, so these types rely on a parent being set.
                if ((CurrentTarget.TargetType != TargetType.DriveNG && CurrentTarget.TargetType != TargetType.DriveSimpleIQ) && MainModel.Instance.Workspace.Targets.ContainsIdInMaestro(CurrentTarget,
                    CurrentTarget.Name, parent.Name, newId))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "DuplicateIdNumber", new[] { newId.ToString() });
                    return false;
                }
                return true;
            }
            // Types outside the list above are rejected without a message.
            return false;
        }

        /// <summary>
        /// Keeps a network drive's gateway child in step with a new id: under a CAN Maestro it
        /// finds the first gateway CAN target whose name contains the drive's name, gives it the
        /// same id and rebuilds its single-axis info around that id.
        /// </summary>
        private void ChangeMatchingGatewayID(int newId)
        {
            if (CurrentTarget.TargetType == TargetType.DriveNGGMASNetwork || CurrentTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork)
            {
                var lParent = MainModel.Instance.Workspace.Targets.GetTarget(CurrentTarget.ParentGMASName);
                if ((lParent != null) && (lParent.IsCanMaestro()))
                {
                    var childs = new TargetModelsCollection();
                    MainModel.Instance.Workspace.Targets.GetMaestroGatewayCANTargets(
                        CurrentTarget.ParentGMASName, ref childs, false);
                    if (childs.Count > 0)
                    {
                        foreach (TargetModel child in childs)
                        {
                            if (child.Name.Contains(CurrentTarget.Name))
                            {
                                child.ID = newId;
                                SenderTypes type;
                                var item = (child.CommunicationInfo as SingleAxisCommunicationInfo);
                                if (item != null)
                                {
                                    type = item.Type;
                                }
                                else
                                {
                                    // Without existing single-axis info, SimplIQ gateways get
                                    // GMASTCPCAN and everything else gets GMASTCPCAN_NG.
                                    type = child.TargetType == TargetType.DriveSimpleIQGMASHost ? SenderTypes.GMASTCPCAN : SenderTypes.GMASTCPCAN_NG;
                                    
                                }
                                var idinfo = new IPCANBaseInfo();
                                // The CAN id is truncated to ushort, so ids above 65535 wrap; for
                                // example 70000 becomes 4464.
                                idinfo._canid = (ushort)child.ID;
                                child.CommunicationInfo = new SingleAxisCommunicationInfo(type, idinfo, string.Empty);
                                // Stops after the first matching child.
                                break;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Saves resources and sets the resource id for the Maestro that owns the edit: the target
        /// itself when it is a Maestro, otherwise the parent found by ParentGMASName. Nothing is
        /// saved when no such parent exists.
        /// </summary>
        private void SaveResidAndResources()
        {
            TargetModel tmpTarget;
            if (CurrentTarget.IsMaestro())
            {
                tmpTarget = CurrentTarget;
            }
            else
            {
                tmpTarget = MainModel.Instance.Workspace.Targets.GetTarget(CurrentTarget.ParentGMASName);
                if (tmpTarget == null)
                    return;
            }
            // The Maestro is looked up again by name, so the instance stored in the workspace
            // collection is the one saved.
            MainModel.Instance.Workspace.SaveSpecificMaestroResources(MainModel.Instance.Workspace.Targets.GetTarget(tmpTarget.Name));
            MainModel.Instance.Workspace.SetResID(tmpTarget);
        }
        ///////////////////////////// validations /////////////////////////////
        private string GetValidIP(string ip, string defValue)
        {
            try
            {
                if (ip != null)
                {
                    const char width = ',';
                    var ips = ip.Contains(width) ? ip.Split(width) : null;
                    if (ips != null)
                    {
                        var newIp = ips[1].Trim();
                        if (IsValidIP(newIp))
                        {
                            return newIp;
                        }
                    }
                    else if (IsValidIP(ip))
                    {
                        return ip;
                    }
                }
                log.Warn("Ip address is not valid. CommunicationInfo.IpInfo.Address or NotationConventions.DefaultIP will be set");
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "TargetIP", new[] { ip });
                ip = defValue;
                return ip;
            }
            catch
            {
                return "127.0.0.1";
            }
        }

        private static bool IsValidIP(string addr)
        {
            //create our match pattern
            string pattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            //create our Regular Expression object
            var check = new Regex(pattern);

            //check to make sure an ip address was provided
            bool valid = addr != string.Empty && check.IsMatch(addr, 0);
            //return the results
            return valid;
        }
        /// <summary>
        /// Accepts a COM port with or without the case-insensitive com prefix and returns COM
        /// followed by the digits as typed, so com3 gives COM3 and com03 gives COM03. A number that
        /// is not positive shows an error and returns the target's current serial port, or COM1
        /// when it has none; any exception returns COM1.
        /// </summary>
        private string IsValidComPort(string Port)
        {
            try
            {
                var currentPort = Port.ToLower();
                if (currentPort.StartsWith("com"))
                {
                    currentPort = currentPort.Substring(3, (currentPort.Length - 3));
                }

                int iPort;
                if (StringHelper.TryParseInt32(currentPort, out iPort) && iPort > 0)
                {
                    return "COM" + currentPort;
                }
                log.Warn("Port Number is not valid. CurrentTarget.CommunicationInfo.SerialInfo.ComPort will be set");
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "TargetPort", new[] { Port });
                currentPort = CurrentTarget.CommunicationInfo.SerialInfo.ComPort;
                return currentPort ?? "COM1";
            }
            catch
            {
                return "COM1";
            }
        }

        /// <summary>
        /// Applies a name after checks in this order: no change, empty or whitespace, invalid
        /// file-name characters, leading or trailing spaces, duplicate. Spaces only warn and are
        /// trimmed, and a trimmed name equal to the current one is treated as no change. Returns
        /// true only when the name was set.
        /// </summary>
        private bool ChangeName(TargetModel target, string nameCandidate)
        {
            if (target.Name != nameCandidate)
            {
                // Check if empty
                string name = nameCandidate;
                if (string.IsNullOrWhiteSpace(name))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "EmptyName", new[] { target.Name });
                    return false;
                }
                    
                // Check if the name is a valid file name or not
                var invalids = System.IO.Path.GetInvalidFileNameChars();
                var index = name.IndexOfAny(invalids);
                if (index != -1)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "InvalidTargetName", new[] { name });
                    return false;
                }
                if(name.StartsWith(" ") || name.EndsWith(" "))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, false, "LeadingOrTrailingWhiteSpacesTargetName", new[] { name });
                    name = name.Trim();
                    if(name == target.Name)
                    {
                        return false;
                    }
                }

                // Check if dup name
                bool exist;
                // Maestro names must be unique across the workspace; any other target's name only
                // within its Maestro.
                if (target is MaestroTargetModel)
                {
                    exist = MainModel.Instance.Workspace.Targets.Contains(target, name,false);
                }
                else
                {
                    exist = MainModel.Instance.Workspace.Targets.ContainsUnderMaestro(target, name);
                }
                if (exist)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.WorkspaceModification, true, "dupName", new[] { name });
                    return false;
                }

                target.Name = name;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Allows a CAN baud-rate change unless the target's drive CAN bus is connected and the
        /// user declines. After a Yes the bus is disconnected before the new rate is stored.
        /// Non-CAN connections and unknown buses are allowed without asking.
        /// </summary>
        private bool CANCardBaudRateChangeValidation()
        {
            if (CurrentTarget != null && 
                CurrentTarget.CommunicationInfo is CommunicationInfo 
                && (CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo != null
                && (CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CommType == CommunicationType.ComCan)
            {
                var cardBus = CANBoardsDictionary.GetCANBus((CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo);
                if (cardBus == null)
                    return true;
                if (cardBus.Connected)
                {
                    var result = MessagePanel.ShowWarningMessagePanel(Resources.Warning_changing_Baud_Rate, Resources.Warning_changing_Baud_Rate_Message, MessageBoxButtons.YesNo);
                    if (result != DialogResult.Yes)
                        return false;

                    cardBus.Disconnect();
                }
            }
            return true;
        }

        /// <summary>
        /// BaudRateCAN.Undefined means there is no CAN drive connection or no known bus. The cast relies
        /// on the bus rate sharing values with BaudRateCAN.
        /// </summary>
        private BaudRateCAN GetCANCardBusBaudRate()
        {
            if (CurrentTarget != null &&
                CurrentTarget.CommunicationInfo is CommunicationInfo
                && (CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo != null
                && (CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CommType == CommunicationType.ComCan)
            {
                var cardBus = CANBoardsDictionary.GetCANBus((CurrentTarget.CommunicationInfo as CommunicationInfo).DriveCommunicationInfo.CANNodeInfo);
                if (cardBus == null)
                    return BaudRateCAN.Undefined;
                return (BaudRateCAN) cardBus.BaudRate;
            }
            return BaudRateCAN.Undefined;
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Starting with an empty delegate lets OnPropertyChanged raise the event without a null
        /// check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        public void OnPropertyChanged(string name)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }

}
