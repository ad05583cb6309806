/*
 * Backs the master settings page of the EtherCAT configuration tool: it builds a list of
 * property-grid items from the master section of the loaded configuration, keeps their read-only
 * state in step with online mode and related flags, and writes user edits back. Showing the page
 * fills the grid on the first display, refreshes it on later ones, and then subscribes to each
 * item's change event. Hiding it unsubscribes. Most edits are copied into masterMain at once and
 * the configuration is marked changed. The EoE start address and cycle time are only remembered in
 * selectedItem and are validated and applied when the grid loses focus. Some edits also reach the
 * tool model or every slave configuration: the watchdog state, the gateway flag and the default
 * cycle time.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Common.Logging;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCAT;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Command;
using SyreLio.EtherCATConfig.Model;
using System.Text.RegularExpressions;
using SyreLio.Target.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System.Windows.Forms;
using SyreLio.EtherCATConfig.ViewModel.Properties;

namespace SyreLio.EtherCATConfig.ViewModel
{
    #region Master Page View Model =============================================

    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Master Page View Model.
    /// </summary>
    /// -----------------------------------------------------------------------------
    public class MasterPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        #region Fields -----------------------------------------------------------

        private static readonly ILog Log = LogManager.GetLogger(typeof(MasterPageViewModel));
        /// <summary>
        /// Tool model supplied from outside. Visible does nothing beyond storing the flag while
        /// this is null, and SetParameters and UpdateParameters read ConfigMain.Master and
        /// OnlineMaster from it.
        /// </summary>
        private EtherCATConfigToolModel etherCATToolModel;
        private bool visible;
        private bool enabledView;
        /// <summary>
        /// Grid items created once by SetParameters and reused afterwards. UpdateParameters, the
        /// event wiring and the handlers all assume they are non-null, so SetParameters must run
        /// before any of them.
        /// </summary>
        private IPropItem hostNameProperty;
        private IPropItem portNumberProperty;
        private IPropItem createGatewayProperty;
        private IPropItem setEoeIpStartAddressFuncProperty;
        private IPropItem eoEIpStartAddressProperty;
        private IPropItem initialMasterStateProperty;
        private IPropItem cycleTimeProperty;
        private IPropItem mailboxCycleTimeProperty;
        private IPropItem autoRecoveryTimeoutProperty;
        private IPropItem ethernetFrameMaxSizeProperty;
        private IPropItem watchdogEnableProperty;
        private IPropItem destinationMACProperty;
        private IPropItem sourceMACProperty;
        private IPropItem ethernetTypeProperty;
        private IPropItem defaultCycleTimeProperty;
        private string gatewayName;
        private bool createGateway;
        private TypeSetEoeIpStartAddress setEoeIpStartAddressFunc;
        /// <summary>
        /// Starts empty. Visible treats an empty list as "not built yet" and calls SetParameters,
        /// so replacing it with an empty collection causes the items to be created again.
        /// </summary>
        private ObservableCollection<IPropItem> propertyList = new ObservableCollection<IPropItem>();
        /// <summary>
        /// Master section of the configuration that edits are written into. SetParameters and
        /// UpdateParameters both take it again from ConfigMain, so it follows a configuration that
        /// has been reloaded.
        /// </summary>
        MasterMain masterMain;
        /// <summary>
        /// Item whose edit waits for validation. It is set by some change handlers and consumed and
        /// cleared by MainProprtyGridLostFocus.
        /// </summary>
        private IPropItem selectedItem;

        #endregion

        #region Properties -------------------------------------------------------

        public string Header { get { return Resources.MasterPageHeader; } }

        public EtherCATConfigPageModelID ID { get { return EtherCATConfigPageModelID.Master; } }

        public EtherCATConfigToolModel EtherCATToolModel { get { return etherCATToolModel; }
            set { etherCATToolModel = value; }
        }

        /// <summary>
        /// The setter raises a change notification, so a bound grid picks up a replaced list;
        /// additions to the same collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<IPropItem> PropertyList { get { return propertyList; } set { propertyList = value; OnPropertyChanged("PropertyList"); } }
        
        /// <summary>
        /// Showing the page drives the whole lifecycle of the grid; hiding it only detaches
        /// handlers, and the items stay in PropertyList for the next display.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;

                // Handlers are removed first so edits cannot reach the model while the page is
                // hidden. UnRegisterlEvents tolerates the case where the items were never built.
                if (!visible)
                {
                    UnRegisterlEvents();
                    return;
                }
                // Without a tool model the page is left as it is and EnabledView is not set, so
                // the view stays in its previous enabled state.
                if (etherCATToolModel == null) return;

                // First display with an empty list: create and add all items. Later displays:
                // refresh the values already shown so no duplicate items are added.
                if (PropertyList.Count == 0)
                {
                    SetParameters();
                }
                else
                {
                    UpdateParameters();
                }
                // Subscribes after the values are loaded. The values set by SetParameters or
                // UpdateParameters therefore go in before the handlers are attached and are not
                // treated as user edits.
                RegisterlEvents();

                EnabledView = true;
            }
        }

        public Boolean EnabledView { get { return enabledView; } set { enabledView = value; OnPropertyChanged("EnabledView"); } }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Exceptions thrown by subscribers are caught and logged here, so a failing binding does
        /// not abort the setter that raised the notification.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }

        public string GatewayName { get { return gatewayName; } set { gatewayName = value; OnPropertyChanged("GatewayName"); } }

        /// <summary>
        /// Setting this also writes masterMain.CreateGateway, so it must not be used before
        /// SetParameters or UpdateParameters has assigned masterMain.
        /// </summary>
        public bool CreateGateway
        {
            get
            {
                return createGateway;
            }
            set
            {
                createGateway = value;
                OnPropertyChanged("CreateGateway");
                masterMain.CreateGateway = createGateway;
            }
        }

        /// <summary>
        /// Like CreateGateway, this pushes the value straight into masterMain.EoeIpAddressFunc,
        /// which needs masterMain to be assigned already.
        /// </summary>
        public TypeSetEoeIpStartAddress SetEoeIpStartAddressFunc
        {
            get { return setEoeIpStartAddressFunc; }
            set
            {
                setEoeIpStartAddressFunc = value;
                OnPropertyChanged("SetEoeIpStartAddressFunc");
                masterMain.EoeIpAddressFunc = setEoeIpStartAddressFunc;
            }
        }
        #endregion

        #region Methods -----------------------------------------------------------

        /// <summary>
        /// Creates every grid item in display order from the current master section and adds it to
        /// PropertyList. It runs only once per list, and items added twice would appear twice in
        /// the grid.
        /// </summary>
        public void SetParameters()
        {
            masterMain = etherCATToolModel.ConfigMain.Master;
            hostNameProperty = new PropItem<string>
            {
                Category = Resources.MasterPageViewModel_Connection_settings_for_master_server,
                DisplayName =Resources.MasterPageViewModel_Host_name,
                IsReadOnly = true,
                Name = "HostName",
                Type = EPropertyType.Label,
                Value = masterMain.HostName,
            };
            PropertyList.Add(hostNameProperty);
            portNumberProperty = new PropItem<string>
            {
                Category = Resources.MasterPageViewModel_Connection_settings_for_master_server,
                DisplayName = Resources.MasterPageViewModel_Port_number,
                IsReadOnly = true,
                Name = "portNumber",
                Type = EPropertyType.Label,
                Value = masterMain.PortNumber.ToString(),
            };
            PropertyList.Add(portNumberProperty);
            // Assigned through the property, which also notifies and writes the same value back to
            // masterMain. masterMain has to be assigned on the first line of this method for that
            // to work.
            CreateGateway = masterMain.CreateGateway;
            createGatewayProperty = new PropItem<bool>
            {
                Category = Resources.MasterPageViewModel_EoE_IP_parameters,
                DisplayName = Resources.MasterPageViewModel_Create_Gateway,
                IsReadOnly = etherCATToolModel.OnlineMaster,
                Name = "CreateGateway",
                Type = EPropertyType.Bool,
                Value = masterMain.CreateGateway,
            };
            PropertyList.Add(createGatewayProperty);
            // The function selector can only be edited offline with a gateway enabled. For
            // example, OnlineMaster false and CreateGateway true leaves it editable, and turning
            // the gateway off locks it.
            setEoeIpStartAddressFuncProperty = new PropItem<TypeSetEoeIpStartAddress>
            {
                Category = Resources.MasterPageViewModel_EoE_IP_parameters,
                DisplayName = Resources.MasterPageViewModel_Set_EoE_IP_Start_Address,
                IsReadOnly = etherCATToolModel.OnlineMaster || !masterMain.CreateGateway,
                Name = "SetEoeIpStartAddressFunc",
                Type = EPropertyType.Combobox,
                Value = masterMain.EoeIpAddressFunc,
            };
            PropertyList.Add(setEoeIpStartAddressFuncProperty);
            // A third lock is added here: offline, gateway on and an EoeIpAddressFunc value of 0
            // still gives a read-only address.
            eoEIpStartAddressProperty = new PropItem<string>
             {
                 Category = Resources.MasterPageViewModel_EoE_IP_parameters,
                 DisplayName = Resources.MasterPageViewModel_EoE_IP_Start_Address,
                 IsReadOnly = etherCATToolModel.OnlineMaster || !masterMain.CreateGateway || masterMain.EoeIpAddressFunc == 0,
                 Name = "EoEIpStartAddress",
                 Type = EPropertyType.IpAddress,
                 Value = masterMain.EoEIpStartAddress,
             };
            PropertyList.Add(eoEIpStartAddressProperty);
            initialMasterStateProperty = new PropItem<EtherCATState>
            {
                Category = Resources.MasterPageViewModel_Master_parameters,
                DisplayName = Resources.MasterPageViewModel_Initial_master_state,
                IsReadOnly = etherCATToolModel.OnlineMaster,
                Name = "InitialMasterState",
                Type = EPropertyType.Combobox,
                Value = masterMain.InitialMasterState,
            };
            PropertyList.Add(initialMasterStateProperty);
            // Default Cycle Time controls the two items below it: while it is true, cycle time and
            // mailbox cycle time are read-only, because DefaultCycleTimePropertyValueChangedEvent
            // computes them.
            defaultCycleTimeProperty = new PropItem<bool>
            {
                Category = Resources.MasterPageViewModel_Master_parameters,
                DisplayName = "Default Cycle Time",
                IsReadOnly = etherCATToolModel.OnlineMaster,
                Name = "DefaultCycleTime",
                Type = EPropertyType.Bool,
                Value =masterMain.DefaultCycleTime,
            };
            PropertyList.Add(defaultCycleTimeProperty);
            cycleTimeProperty = new PropItem<int>
            {
                Category = Resources.MasterPageViewModel_Master_parameters,
                DisplayName = Resources.MasterPageViewModel_Cycle_time__µs_,
                IsReadOnly = etherCATToolModel.OnlineMaster || masterMain.DefaultCycleTime,
                Name = "CycleTime",
                Type = EPropertyType.Number,
                Value = masterMain.CycleTime,
            };
            PropertyList.Add(cycleTimeProperty);
            mailboxCycleTimeProperty = new PropItem<int>
            {
                Category = Resources.MasterPageViewModel_Master_parameters,
                DisplayName = Resources.MasterPageViewModel_Mailbox_cycle_time__µs_,
                IsReadOnly = etherCATToolModel.OnlineMaster || masterMain.DefaultCycleTime,
                Name = "MailboxCycleTime",
                Type = EPropertyType.Number,
                Value =masterMain.MailboxCycleTime,

            };
            PropertyList.Add(mailboxCycleTimeProperty);
            // Always read-only in the grid, so its range check in AutoRecoveryTimeoutValidation
            // only runs for a value entered some other way.
            autoRecoveryTimeoutProperty = new PropItem<int>
            {
                Category = Resources.MasterPageViewModel_Master_parameters,
                DisplayName = Resources.MasterPageViewModel_Auto_recovery_timeout__µs_,
                IsReadOnly = true,
                Name = "AutoRecoveryTimeout",
                Type = EPropertyType.Number,
                Value = masterMain.AutoRecoveryTimeout,
            };
            PropertyList.Add(autoRecoveryTimeoutProperty);
            // The displayed value is the literal 1486, not masterMain.EthernetFrameMaxSize.
            // CycleTimeValidation later replaces it with a value derived from the cycle time.
            ethernetFrameMaxSizeProperty = new PropItem<int>
            {
                Category = Resources.MasterPageViewModel_Master_parameters,
                DisplayName = Resources.MasterPageViewModel_Ethernet_frame_max_size__Byte_,
                IsReadOnly = true,
                Name = "EthernetFrameMaxSize",
                Type = EPropertyType.Number,
                Value = 1486
            };
            PropertyList.Add(ethernetFrameMaxSizeProperty);

            // Editable offline. A change reaches every slave configuration through
            // WatchdogEnablePropertyValueChangedEvent.
            watchdogEnableProperty = new PropItem<WatchdogStateEnum>
            {
                Category = Resources.MasterPageViewModel_Master_parameters,
                DisplayName = Resources.MasterPageViewModel_Watchdog,
                IsReadOnly = etherCATToolModel.OnlineMaster,
                Name = "WatchdogEnable",
                Type = EPropertyType.Combobox,
                Value = masterMain.WatchdogState,
            };

            PropertyList.Add(watchdogEnableProperty);



            // The three frame parameters are read-only labels copied from masterMain as strings.
            destinationMACProperty = new PropItem<string>
            {
                Category = Resources.MasterPageViewModel_Frame_parameters,
                DisplayName = Resources.MasterPageViewModel_Destination_MAC,
                IsReadOnly = true,
                Name = "DestinationMAC",
                Type = EPropertyType.Label,
                Value = masterMain.DestinationMAC
            };
            PropertyList.Add(destinationMACProperty);
            sourceMACProperty = new PropItem<string>
            {
                Category = Resources.MasterPageViewModel_Frame_parameters,
                DisplayName = Resources.MasterPageViewModel_Source_MAC,
                IsReadOnly = true,
                Name = "SourceMAC",
                Type = EPropertyType.Label,
                Value = masterMain.SourceMAC
            };
            PropertyList.Add(sourceMACProperty);
            ethernetTypeProperty = new PropItem<string>
            {
                Category = Resources.MasterPageViewModel_Frame_parameters,
                DisplayName = Resources.MasterPageViewModel_Ethernet_type,
                IsReadOnly = true,
                Name = "EthernetType",
                Type = EPropertyType.Label,
                Value = masterMain.EthernetType
            };
            PropertyList.Add(ethernetTypeProperty);
        }

        /// <summary>
        /// Refreshes values and read-only flags of the existing items from the current master
        /// section and online state. Port number, auto-recovery timeout, frame size and the three
        /// frame labels keep what SetParameters gave them.
        /// </summary>
        public void UpdateParameters()
        {
            masterMain = etherCATToolModel.ConfigMain.Master;
            hostNameProperty.SetValue(masterMain.HostName);

            // The gateway flag is taken again from masterMain so the view model follows the
            // current configuration.
            CreateGateway = masterMain.CreateGateway;
            createGatewayProperty.SetValue(CreateGateway);
            createGatewayProperty.IsReadOnly = etherCATToolModel.OnlineMaster;

            // The read-only rules here repeat those in SetParameters, so a change to one place
            // needs the same change in the other.
            setEoeIpStartAddressFuncProperty.SetValue(masterMain.EoeIpAddressFunc);
            setEoeIpStartAddressFuncProperty.IsReadOnly = etherCATToolModel.OnlineMaster || !masterMain.CreateGateway;

            eoEIpStartAddressProperty.SetValue(masterMain.EoEIpStartAddress);
            // The start address is locked while online, without a gateway, or with the function
            // at 0.
            eoEIpStartAddressProperty.IsReadOnly = etherCATToolModel.OnlineMaster || !masterMain.CreateGateway || masterMain.EoeIpAddressFunc == 0;

            initialMasterStateProperty.SetValue(masterMain.InitialMasterState);
            initialMasterStateProperty.IsReadOnly = etherCATToolModel.OnlineMaster;

            defaultCycleTimeProperty.SetValue(masterMain.DefaultCycleTime);
            defaultCycleTimeProperty.IsReadOnly = etherCATToolModel.OnlineMaster;

            cycleTimeProperty.SetValue(masterMain.CycleTime);
            cycleTimeProperty.IsReadOnly = etherCATToolModel.OnlineMaster || masterMain.DefaultCycleTime;

            mailboxCycleTimeProperty.SetValue(masterMain.MailboxCycleTime);
            mailboxCycleTimeProperty.IsReadOnly = etherCATToolModel.OnlineMaster || masterMain.DefaultCycleTime;

            watchdogEnableProperty.SetValue(masterMain.WatchdogState);
            watchdogEnableProperty.IsReadOnly = etherCATToolModel.OnlineMaster;
        }

        #region register events to the poropery grid

        /// <summary>
        /// Attaches one handler to each of the thirteen items. It is called on every show and
        /// paired with UnRegisterlEvents on hide, which keeps each handler attached once.
        /// </summary>
        public void RegisterlEvents()
        {
            createGatewayProperty.ValueChangedEvent += CreateGatewayPropertyValueChangedEvent;
            setEoeIpStartAddressFuncProperty.ValueChangedEvent += SetEoeIpStartAddressPropertyValueChangedEvent;
            eoEIpStartAddressProperty.ValueChangedEvent += EoEIpStartAddressPropertyValueChangedEvent;
            initialMasterStateProperty.ValueChangedEvent += InitialMasterStatePropertyValueChangedEvent;
            defaultCycleTimeProperty.ValueChangedEvent += DefaultCycleTimePropertyValueChangedEvent;
            cycleTimeProperty.ValueChangedEvent += CycleTimePropertyValueChangedEvent;
            mailboxCycleTimeProperty.ValueChangedEvent += MailboxCycleTimePropertyValueChangedEvent;
            autoRecoveryTimeoutProperty.ValueChangedEvent += AutoRecoveryTimeoutPropertyValueChangedEvent;
            ethernetFrameMaxSizeProperty.ValueChangedEvent += EthernetFrameMaxSizePropertyValueChangedEvent;
            ethernetTypeProperty.ValueChangedEvent += EthernetTypePropertyValueChangedEvent;
            sourceMACProperty.ValueChangedEvent += SourceMACPropertyValueChangedEvent;
            destinationMACProperty.ValueChangedEvent += DestinationMACPropertyValueChangedEvent;
            watchdogEnableProperty.ValueChangedEvent += WatchdogEnablePropertyValueChangedEvent;
        }

        /// <summary>
        /// The null check on createGatewayProperty stands for all items, since SetParameters
        /// creates them together. Hiding the page before its first build therefore returns early.
        /// </summary>
        public void UnRegisterlEvents()
        {
            if (createGatewayProperty == null)
                return;
            createGatewayProperty.ValueChangedEvent -= CreateGatewayPropertyValueChangedEvent;
            setEoeIpStartAddressFuncProperty.ValueChangedEvent -= SetEoeIpStartAddressPropertyValueChangedEvent;
            eoEIpStartAddressProperty.ValueChangedEvent -= EoEIpStartAddressPropertyValueChangedEvent;
            initialMasterStateProperty.ValueChangedEvent -= InitialMasterStatePropertyValueChangedEvent;
            defaultCycleTimeProperty.ValueChangedEvent -= DefaultCycleTimePropertyValueChangedEvent;
            cycleTimeProperty.ValueChangedEvent -= CycleTimePropertyValueChangedEvent;
            mailboxCycleTimeProperty.ValueChangedEvent -= MailboxCycleTimePropertyValueChangedEvent;
            autoRecoveryTimeoutProperty.ValueChangedEvent -= AutoRecoveryTimeoutPropertyValueChangedEvent;
            ethernetFrameMaxSizeProperty.ValueChangedEvent -= EthernetFrameMaxSizePropertyValueChangedEvent;
            ethernetTypeProperty.ValueChangedEvent -= EthernetTypePropertyValueChangedEvent;
            sourceMACProperty.ValueChangedEvent -= SourceMACPropertyValueChangedEvent;
            destinationMACProperty.ValueChangedEvent -= DestinationMACPropertyValueChangedEvent;
            watchdogEnableProperty.ValueChangedEvent -= WatchdogEnablePropertyValueChangedEvent;
        }

        #endregion

        #region Property Grid

        /// <summary>
        /// Each handler casts sender to the PropItem type it was wired to. Attaching one to an item
        /// of another value type would throw InvalidCastException.
        /// </summary>
        private void EthernetTypePropertyValueChangedEvent(object sender, EventArgs e)
        {
            masterMain.EthernetType = ((PropItem<string>)sender).Value;
            SetChangedConfigurationParameter();
        }

        private void SourceMACPropertyValueChangedEvent(object sender, EventArgs e)
        {
            masterMain.SourceMAC = ((PropItem<string>)sender).Value;
            SetChangedConfigurationParameter();
        }

        private void DestinationMACPropertyValueChangedEvent(object sender, EventArgs e)
        {
            masterMain.DestinationMAC = ((PropItem<string>)sender).Value;
            SetChangedConfigurationParameter();
        }

        /// <summary>
        /// Copies the master watchdog state to the master section and then to every slave
        /// configuration, rebuilding each slave's watchdog init commands.
        /// </summary>
        private void WatchdogEnablePropertyValueChangedEvent(object sender, EventArgs e)
        {
            WatchdogStateEnum watchDog = ((PropItem<WatchdogStateEnum>)sender).Value;
            masterMain.WatchdogState = watchDog;
            SetChangedConfigurationParameter();
            foreach (SlaveConfig slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                // Only slaves whose device reports an ESC take the chosen state. Disabling also
                // resets their multiplier to 2498 and the PDI and SM watchdog values to 0.
                if (slaveConfig.SlaveMain.Device.Esc.IsESC)
                {
                    slaveConfig.SlaveMain.WatchdogState = watchDog;
                    if (watchDog == WatchdogStateEnum.Disable)
                    {
                        slaveConfig.SlaveMain.WatchdogMultiplier = 2498;
                        slaveConfig.SlaveMain.WatchdogPDI = 0;
                        slaveConfig.SlaveMain.WatchdogSM = 0;
                    }
                }
                else
                {
                    // Slaves without an ESC are forced to Disable whatever was chosen, so their
                    // watchdog cannot be enabled from this page.
                    slaveConfig.SlaveMain.WatchdogState = WatchdogStateEnum.Disable;
                }
                // Init commands are regenerated and the tool model is notified per slave, inside
                // the loop, so each slave's listeners see that slave's updated commands.
                slaveConfig.WatchdogUpdate(EtherCATToolModel.ConfigMain.InitCmds.SlaveInitCmdsList);
                etherCATToolModel.InvokeInitialinitCommandsEvent(new SlaveConfigEventArgs { SlaveConfig = slaveConfig });
            }
        }

        /// <summary>
        /// Only records the item. The range check and the write to masterMain happen in
        /// AutoRecoveryTimeoutValidation when the grid loses focus.
        /// </summary>
        private void AutoRecoveryTimeoutPropertyValueChangedEvent(object sender, EventArgs e)
        {
            selectedItem = (PropItem<int>)sender;
        }

        private void EthernetFrameMaxSizePropertyValueChangedEvent(object sender, EventArgs e)
        {
            masterMain.EthernetFrameMaxSize = ((PropItem<int>)sender).Value;
            SetChangedConfigurationParameter();
        }

        /// <summary>
        /// Applied at once to masterMain and to the tool model's MBCycleTime as uint. No lost-focus
        /// case uses its name, so the later lost focus only marks the configuration changed and
        /// clears selectedItem.
        /// </summary>
        private void MailboxCycleTimePropertyValueChangedEvent(object sender, EventArgs e)
        {
            selectedItem = (PropItem<int>)sender;
            masterMain.MailboxCycleTime = ((PropItem<int>)sender).Value;
            EtherCATToolModel.MBCycleTime = (uint)masterMain.MailboxCycleTime;
            SetChangedConfigurationParameter();
        }

        /// <summary>
        /// Deferred like the auto-recovery timeout. CycleTimeValidation applies the value and the
        /// derived frame size on lost focus.
        /// </summary>
        private void CycleTimePropertyValueChangedEvent(object sender, EventArgs e)
        {
            selectedItem = (PropItem<int>)sender;
        }

        private void InitialMasterStatePropertyValueChangedEvent(object sender, EventArgs e)
        {
            masterMain.InitialMasterState = ((PropItem<EtherCATState>)sender).Value;
            SetChangedConfigurationParameter();
        }

        /// <summary>
        /// Stores the flag, locks or unlocks the two cycle-time items to match, and, when the flag
        /// is turned on, computes both cycle times from the slave count and target type.
        /// </summary>
        private void DefaultCycleTimePropertyValueChangedEvent(object sender, EventArgs e)
        {
            selectedItem = (PropItem<bool>)sender;
            masterMain.DefaultCycleTime = ((PropItem<bool>)sender).Value;
            cycleTimeProperty.IsReadOnly = etherCATToolModel.OnlineMaster || masterMain.DefaultCycleTime;
            mailboxCycleTimeProperty.IsReadOnly = etherCATToolModel.OnlineMaster || masterMain.DefaultCycleTime;
            // Turning the flag off keeps the current cycle times and only unlocks the items when
            // offline.
            if (masterMain.DefaultCycleTime)
            {
                int numberOfSlaves = EtherCATToolModel.ConfigMain.SlaveConfigList.Count;
                // Throws if GMASTarget is null.
                if (EtherCATToolModel.GMASTarget.IsPMAS() == false)
                {
                    // Integer division groups slaves into blocks of Utility.DefaultAxes. With
                    // DefaultAxes of 8, for example, 1 to 8 slaves give one DefCycle, 9 to 16 give
                    // two, and 17 give three. The mailbox cycle is three times the result.
                    EtherCATToolModel.CycleTime = (uint)(((numberOfSlaves - 1) / Utility.DefaultAxes + 1) * Utility.DefCycle);
                    masterMain.CycleTime = (int)EtherCATToolModel.CycleTime;
                    EtherCATToolModel.MBCycleTime = EtherCATToolModel.CycleTime * 3;
                    masterMain.MailboxCycleTime = (int)EtherCATToolModel.MBCycleTime;
                }
                else
                {
                    // Two fixed steps on these targets: up to 64 slaves gives 1000 with mailbox
                    // 3000, and 65 or more gives 2000 with mailbox 6000.
                    if (numberOfSlaves <= 64)
                    {
                        EtherCATToolModel.CycleTime = 1000;
                    }
                    else
                    {
                        EtherCATToolModel.CycleTime = 2000;
                    }
                    masterMain.CycleTime = (int)EtherCATToolModel.CycleTime;
                    //***** Mailboxcyc = cycle time *3
                    EtherCATToolModel.MBCycleTime = EtherCATToolModel.CycleTime * 3;
                    masterMain.MailboxCycleTime = (int)EtherCATToolModel.MBCycleTime;
                }
                // The computed values are pushed into the grid items found by name, so the
                // read-only cycle fields show the new numbers.
                IPropItem propertyToUpdate = PropertyList.FirstOrDefault(x => x.Name == "CycleTime");
                if (propertyToUpdate != null)
                {
                    propertyToUpdate.SetValue(masterMain.CycleTime);
                }
                propertyToUpdate =
                    PropertyList.FirstOrDefault(x => x.Name == "MailboxCycleTime");
                if (propertyToUpdate != null)
                {
                    propertyToUpdate.SetValue(masterMain.MailboxCycleTime);
                }
            }
            // Reached for both values of the flag, so even turning it off marks the configuration
            // changed.
            SetChangedConfigurationParameter();
        }

        /// <summary>
        /// Applies the gateway flag to masterMain and the slaves, then works out whether the start
        /// address can be edited. The EoE mailboxes are only reinitialised when offline with the
        /// gateway on.
        /// </summary>
        private void CreateGatewayPropertyValueChangedEvent(object sender, EventArgs e)
        {
            CreateGateway = ((PropItem<bool>)sender).Value;
            SetChangedConfigurationParameter();
            setEoeIpStartAddressFuncProperty.IsReadOnly = etherCATToolModel.OnlineMaster || !CreateGateway;
            // Runs before the early return below, so slave EoE flags follow CreateGateway even
            // when the gateway is being turned off.
            SetExistsEoE(EtherCATToolModel.ConfigMain);
            // Online, or with the gateway off, the address is simply locked and ConfigMain keeps
            // its previous start address.
            if (etherCATToolModel.OnlineMaster || !CreateGateway)
            {
                eoEIpStartAddressProperty.IsReadOnly = true;
                return;
            }
            // With function value 0 the address field is locked and shown as the tool model's
            // StartIPAddress. masterMain.EoEIpStartAddress is not changed here.
            if (masterMain.EoeIpAddressFunc == 0)
            {
                eoEIpStartAddressProperty.IsReadOnly = true;
                eoEIpStartAddressProperty.SetValue(etherCATToolModel.StartIPAddress);
            }
            else
            {
                eoEIpStartAddressProperty.IsReadOnly = false;
            }
            // Copies the master's start address, not the value just shown in the grid, into
            // ConfigMain before the mailboxes are rebuilt from it.
            EtherCATToolModel.ConfigMain.StartIPAddress = masterMain.EoEIpStartAddress;
            Utility.InitialGallerexSlaveMailboxs(EtherCATToolModel.ConfigMain);
        }

        /// <summary>
        /// Updates the EoE flag of every slave in the given configuration from CreateGateway. If
        /// the start IP, subnet mask or default gateway is null, the loop changes nothing.
        /// </summary>
        public void SetExistsEoE(ConfigXml configXml)
        {
            foreach (SlaveConfig slaveConfig in configXml.SlaveConfigList)
            {
                // Nothing changes unless the start IP, the subnet mask and the default gateway are
                // all set. Slaves from other vendors lose EoE, and Gallerex slaves follow
                // CreateGateway.
                if (configXml.StartIPAddress != null && configXml.SubnetMask != null && configXml.DefaultGateway != null)
                {
                    // Slaves whose vendor ID differs from the one held in Utility have EoE removed
                    // through NoneEoE. Matching slaves get ExistsEoE equal to CreateGateway.
                    if (slaveConfig.SlaveMain.VendorID != Utility.GallerexVendorID)
                        slaveConfig.SlaveMailbox.NoneEoE();
                    else slaveConfig.SlaveMailbox.ExistsEoE = CreateGateway;
                }
            }
        }

        /// <summary>
        /// The property setter also writes masterMain.EoeIpAddressFunc, which is why the check
        /// below reads masterMain rather than the sender.
        /// </summary>
        private void SetEoeIpStartAddressPropertyValueChangedEvent(object sender, EventArgs e)
        {
            SetEoeIpStartAddressFunc = ((PropItem<TypeSetEoeIpStartAddress>)sender).Value;
            SetChangedConfigurationParameter();
            // Same rule as in the gateway handler: 0 locks the address and shows the tool model's
            // StartIPAddress, and any other value unlocks it for editing.
            if (masterMain.EoeIpAddressFunc == 0)
            {
                eoEIpStartAddressProperty.IsReadOnly = true;
                eoEIpStartAddressProperty.SetValue(etherCATToolModel.StartIPAddress);
            }
            else
            {
                eoEIpStartAddressProperty.IsReadOnly = false;
            }
        }
        
        /// <summary>
        /// Deferred: EoEIpStartAddressValidation checks the text on lost focus before it reaches
        /// masterMain or ConfigMain.
        /// </summary>
        private void EoEIpStartAddressPropertyValueChangedEvent(object sender, EventArgs e)
        {
            selectedItem = (PropItem<string>)sender;
        }

        #endregion

        #region Validations on lostfocus

        /// <summary>
        /// Check valid Ip address
        /// </summary>
        /// <param name="ip">ip address</param>
        /// <returns>true if ip is valid</returns>
        public static bool GetValidIP(string ip)
        {
            // Shows a warning naming the rejected text before returning false, so callers only
            // need to restore the previous value.
            if (!IsValidIP(ip))
            {
                MessagePanel.ShowWarningMessagePanel(Resources.EtherCAT_Configuration, Resources.IP_address_ + ip + Resources.OnIPChanged_, MessageBoxButtons.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null or empty gives false before the regular expression is built.
        /// </summary>
        public static bool IsValidIP(string addr)
        {
            if (string.IsNullOrEmpty(addr))
                return false;
            Regex reg = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");
            return (addr != string.Empty) ? reg.IsMatch(addr) : false;
        }

        /// <summary>
        /// Single point for setting the tool model's dirty flag, used by every handler that changes
        /// the configuration.
        /// </summary>
        private void SetChangedConfigurationParameter()
        {
            etherCATToolModel.ChangedConfigurationParameter = true;
        }

        /// <summary>
        /// Applies the deferred edit recorded in selectedItem by dispatching on the item's Name.
        /// Names without a case, such as MailboxCycleTime, skip validation.
        /// </summary>
        public void MainProprtyGridLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (selectedItem == null)
                return;
            switch (selectedItem.Name)
            {
                case "EoEIpStartAddress":
                    EoEIpStartAddressValidation();
                    break;
                case "AutoRecoveryTimeout":
                    AutoRecoveryTimeoutValidation();
                    break;
                case "StatisticsDisplayPeriod":
                    StatisticsDisplayPeriodValidation();
                    break;
                case "CycleTime":
                    CycleTimeValidation();
                    break;
            }
            // Runs whether or not validation accepted the value, so a rejected edit still marks
            // the configuration changed. Clearing selectedItem makes a repeated lost focus do
            // nothing.
            SetChangedConfigurationParameter();
            selectedItem = null;
        }

        /// <summary>
        /// A valid address is written to masterMain and ConfigMain and the EoE mailboxes are
        /// rebuilt from it. An invalid one restores the grid item from masterMain, so the model
        /// keeps the last good address.
        /// </summary>
        private void EoEIpStartAddressValidation()
        {
            if (!(selectedItem is PropItem<string>))
                return;
            var value = (selectedItem as PropItem<string>).Value;
            if (GetValidIP(value))
            {
                masterMain.EoEIpStartAddress = value;
                EtherCATToolModel.ConfigMain.StartIPAddress = masterMain.EoEIpStartAddress;
                Utility.InitialGallerexSlaveMailboxs(EtherCATToolModel.ConfigMain);
            }
            else
            {
                // The item is looked up by name in PropertyList rather than through the field. If
                // no item carries that name, the grid keeps the rejected text.
                IPropItem eoEIpStartAddressPropertyProperty = PropertyList.FirstOrDefault(x => x.Name == "EoEIpStartAddress");
                if (eoEIpStartAddressPropertyProperty != null)
                {
                    eoEIpStartAddressPropertyProperty.SetValue(masterMain.EoEIpStartAddress);
                }
            }
        }

        /// <summary>
        /// Accepts 10 to 2000 inclusive. For example, 9 or 2001 shows a warning and restores
        /// masterMain's value into the item, and 2000 is stored in masterMain.
        /// </summary>
        private void AutoRecoveryTimeoutValidation()
        {
            if (!(selectedItem is PropItem<int>))
                return;
            var value = (selectedItem as PropItem<int>).Value;
            if (value < 10 || value > 2000)
            {
                MessagePanel.ShowWarningMessagePanel(Resources.EtherCAT_Configuration, Resources.Value_must_be_in_the_range + " 10...2000", MessageBoxButtons.OK);
                IPropItem autoRecoveryTimeoutProperty = PropertyList.FirstOrDefault(x => x.Name == "AutoRecoveryTimeout");
                if (autoRecoveryTimeoutProperty != null)
                {
                    autoRecoveryTimeoutProperty.SetValue(masterMain.AutoRecoveryTimeout);
                }
            }
            else masterMain.AutoRecoveryTimeout = value;
        }

        /// <summary>
        /// Same pattern with the range 100 to 10000 inclusive. The reset looks for an item named
        /// StatisticsDisplayPeriod in PropertyList and skips it if none is found.
        /// </summary>
        private void StatisticsDisplayPeriodValidation()
        {
            if (!(selectedItem is PropItem<int>))
                return;
            var value = (selectedItem as PropItem<int>).Value;
            if (value < 100 || value > 10000)
            {
                MessagePanel.ShowWarningMessagePanel(Resources.EtherCAT_Configuration, Resources.Value_must_be_in_the_range + " 100...10000", MessageBoxButtons.OK);
                IPropItem statisticsDisplayPeriodPropertyProperty = PropertyList.FirstOrDefault(x => x.Name == "StatisticsDisplayPeriod");
                if (statisticsDisplayPeriodPropertyProperty != null)
                {
                    statisticsDisplayPeriodPropertyProperty.SetValue(masterMain.StatisticsDisplayPeriod);
                }
            }
            else masterMain.StatisticsDisplayPeriod = value;
        }

        /// <summary>
        /// Applies a new cycle time with no range check, after first deriving the maximum frame
        /// size from it and showing that size in the grid.
        /// </summary>
        private void CycleTimeValidation()
        {
            if (!(selectedItem is PropItem<int>))
                return;
            var value = (selectedItem as PropItem<int>).Value;
            // The frame size is 12.5 bytes per cycle-time unit, capped at 1514 and truncated to
            // int. For example, 100 gives 1250, 101 gives 1262 and 200 gives 1514.
            double vv = (value) * 12.5;
            if (vv > 1514)
                vv = 1514;
            masterMain.EthernetFrameMaxSize = (int)vv;
            IPropItem ethernetFrameMaxSizePropertyProperty = PropertyList.FirstOrDefault(x => x.Name == "EthernetFrameMaxSize");
            if (ethernetFrameMaxSizePropertyProperty != null)
            {
                ethernetFrameMaxSizePropertyProperty.SetValue(masterMain.EthernetFrameMaxSize);
            }
            // The cycle time goes to both masterMain and the tool model, where it is cast to uint.
            masterMain.CycleTime = value;
            EtherCATToolModel.CycleTime = (uint)value;
            SetChangedConfigurationParameter();
        }


        #endregion
        #endregion

    }

    #endregion
}
