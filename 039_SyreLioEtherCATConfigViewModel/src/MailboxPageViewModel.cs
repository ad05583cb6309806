/*
 * Backs a mailbox settings page for the selected EtherCAT slave. It copies that slave's mailbox
 * cycle time, protocol flags and EoE network settings into bindable properties, and several
 * setters write changes straight back into the slave's mailbox configuration. Showing the page for
 * a different slave runs Initialization, which fills the EoE fields either from the stored hex
 * data (SetData) or from defaults derived from the slave's auto-increment address, then calls
 * SetParameter and gives the CoE model a fresh tree. GetData and SetData convert between those
 * fields and a fixed-length hex string. Whenever tab index 0 becomes active for a newly
 * initialized slave, a one-second timer runs the OD update command once on the CoE model.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Command.Mailbox;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;


using Common.Logging;
using System.Collections.ObjectModel;
using System.Windows.Forms;


namespace SyreLio.EtherCATConfig.ViewModel
{

    public class MailboxPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {

        /// <summary>
        /// One logger shared by all instances; it records visibility changes, timer guard hits and
        /// exceptions thrown by property-changed handlers.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MailboxPageViewModel));
        #region ctor

        public MailboxPageViewModel(){
            // Assigning through the property setter raises the change notification and calls
            // SetObiectType on the new model; the tree starts with an empty child collection so
            // bindings have something to show before a slave is loaded.
            CoEModel = new MailboxCoEModel { Model = new TreeModelMailboxCoE {Children= new ObservableCollection<ObjectEtherCAT>() } };

            // Both commands are looked up by type in the shared command repository rather than
            // created here.
            UpdateValueCoECommand = CommandRepository.Instance.GetCommand(typeof (UpdateMailboxCoECommand));
            UpdateODCoECommand = CommandRepository.Instance.GetCommand(typeof (UpdateODMailboxCoECommand));
            // These are only starting values: Initialization later sets the value command's
            // enablement to the master's online flag.
            CoEModel.UpdateODCoECommandEnabled = false;
            CoEModel.UpdateValueCoECommandEnabled = true;
        }

        #endregion
        #region Inrerface Members

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set
            {
                _etherCATToolModel = value;
                // Assigning a tool model sets the enable flag to true. While no slave has been
                // loaded the flag changes only on the view, but once _slaveConfig is set the
                // CheckBoxEnableCb setter also writes EnableCheck = true into that slave's
                // mailbox.
                CheckBoxEnableCb = true;
            }
        }

        public string Header { get { return Resources.MailboxPageHeader; } }


        public EtherCATConfigPageModelID ID { get { return EtherCATConfigPageModelID.Mailbox; } }
        #endregion

        private EtherCATConfigToolModel _etherCATToolModel;

        public MailboxCoEModel CoEModel
        {
            get { return _coEModel; }
            // Private, so after construction the CoE model instance is fixed; Initialization swaps
            // only its inner tree.
            private set
            {
                _coEModel = value;
                OnPropertyChanged("CoEModel");
                _coEModel.SetObiectType();
            }
        }

        private bool _visible;
                

        /// <summary>
        /// Setting true reloads the page only if a tool model is set and the selected slave's
        /// auto-increment address differs from the last slave loaded. Showing the page again for
        /// the same slave keeps whatever the user edited; setting false only stores the flag.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                Log.Debug("Visible OLD=" + _visible + " Visible NEW=" + value);
                _visible = value;
                if (!_visible)
                {
                    return;
                }

                if (_etherCATToolModel == null)
                {
                    Log.Debug("Visible _etherCATToolModel == null");
                    return;
                }
                // Slaves are matched by AutoIncAddr, not by reference, so a different SlaveConfig
                // object at the same address still counts as already loaded.
                if (OldSelectedSlaveConfig!=null && OldSelectedSlaveConfig.SlaveMain.AutoIncAddr== _etherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr)
                {
                    return;
                }
                _coEModel.EtherCATToolModel = _etherCATToolModel;
                EnabledView = true;
                // The CoE model is switched to ESI objects before Initialization calls
                // SetObjectList, so the object list is built from the device description rather
                // than from SDO reads.
                _coEModel.ObjectFromSDO = false;
                _coEModel.ObjectFromESI = true;
                Initialization();
                // Recorded only after Initialization has run, so the skip check above compares
                // against the slave that was actually loaded.
                OldSelectedSlaveConfig = _etherCATToolModel.SelectedSlaveConfig;
            }
        }

        private bool _enabledView;
        public bool EnabledView
        {
            get { return _enabledView; }

            set
            {
                _enabledView = value;
                OnPropertyChanged("EnabledView");
            }
        }

        private bool _checkBoxEnableCb;
        /// <summary>
        /// Writes through to the slave's mailbox EnableCheck only when the value actually changes
        /// and a slave with a mailbox has been loaded.
        /// </summary>
        public bool CheckBoxEnableCb
        {
            get
            {
                return _checkBoxEnableCb;
            }
            set
            {
                if (_checkBoxEnableCb != value)
                {
                    _checkBoxEnableCb = value;
                    OnPropertyChanged("CheckBoxEnableCb");

                    if (_slaveConfig != null && _slaveConfig.SlaveMailbox != null)
                        _slaveConfig.SlaveMailbox.EnableCheck = _checkBoxEnableCb;
                }
            }
        }


        private bool _cyclicRbtn;
        public bool CyclicRbtn
        {
            get
            {
                return _cyclicRbtn;
            }
            set
            {
                if (_cyclicRbtn != value)
                {
                    _cyclicRbtn = value;
                    OnPropertyChanged("CyclicRbtn");
                }
            }
        }

        private int _cycleTime;
        /// <summary>
        /// Accepts only values that are exact multiples of the slave's MailboxCycleTime; anything
        /// else is dropped with no notification, so the control falls back to the previous value.
        /// Example: with a base of 4, 12 is stored and copied to SlaveMailbox.CycleTime, while 10
        /// is ignored. This setter needs _slaveConfig to be loaded.
        /// </summary>
        public int CycleTime
        {
            get
            {
                return _cycleTime;
            }
            set
            {
                if (_cycleTime != value)
                {
                    if (value % _slaveConfig.MailboxCycleTime == 0)
                    {
                        _cycleTime = value;
                        OnPropertyChanged("CycleTime");
                        _slaveConfig.SlaveMailbox.CycleTime = _cycleTime;
                    }
                }
            }
        }


        private int _cycleTimeIncrement;
        public int CycleTimeIncrement
        {
            get
            {
                return _cycleTimeIncrement;
            }
            set
            {
                if (_cycleTimeIncrement != value)
                {
                    _cycleTimeIncrement = value;
                    OnPropertyChanged("CycleTimeIncrement");
                }
            }
        }

        private int _cycleTimeMax;
        public int CycleTimeMax
        {
            get
            {
                return _cycleTimeMax;
            }
            set
            {
                if (_cycleTimeMax != value)
                {
                    _cycleTimeMax = value;
                    OnPropertyChanged("CycleTimeMax");
                }
            }
        }

        private int _cycleTimeMin;
        public int CycleTimeMin
        {
            get
            {
                return _cycleTimeMin;
            }
            set
            {
                if (_cycleTimeMin != value)
                {
                    _cycleTimeMin = value;
                    OnPropertyChanged("CycleTimeMin");
                }
            }
        }


        private bool _checkBoxUseBoot;
        public bool CheckBoxUseBoot
        {
            get
            {
                return _checkBoxUseBoot;
            }
            set
            {
                if (_checkBoxUseBoot != value)
                {
                    _checkBoxUseBoot = value;
                    OnPropertyChanged("CheckBoxUseBoot");
                }
            }
        }

        private bool _stateChangeRbtn;
        public bool StateChangeRbtn
        {
            get
            {
                return _stateChangeRbtn;
            }
            set
            {
                if (_stateChangeRbtn != value)
                {
                    _stateChangeRbtn = value;
                    OnPropertyChanged("StateChangeRbtn");
                }
            }
        }


        private bool _checkBoxCoE;
        /// <summary>
        /// Needs a loaded _slaveConfig. The slave's CoEProtocol is written only on a change, while
        /// the EoE and FoE setters below write on every assignment.
        /// </summary>
        public bool CheckBoxCoE
        {
            get
            {
                return _checkBoxCoE;
            }
            set
            {
                if (_checkBoxCoE != value)
                {
                    _checkBoxCoE = value;
                    OnPropertyChanged("CheckBoxCoE");
                    _slaveConfig.SlaveMailbox.CoEProtocol=_checkBoxCoE;
                }
            }
        }

        private bool _checkBoxEoE;
        public bool CheckBoxEoE
        {
            get
            {
                return _checkBoxEoE;
            }
            set
            {
                _checkBoxEoE = value;
                OnPropertyChanged("CheckBoxEoE");
                _slaveConfig.SlaveMailbox.EoEProtocol = _checkBoxEoE;
               
            }
        }

        private bool _checkBoxFoE;
        public bool CheckBoxFoE
        {
            get
            {
                return _checkBoxFoE;
            }
            set
            {
                _checkBoxFoE = value;
                OnPropertyChanged("CheckBoxFoE");
                _slaveConfig.SlaveMailbox.FoEProtocol = _checkBoxFoE;
            }
        }

        private ObservableCollection<IEtherCATConfigPageViewModel> _pageList = new ObservableCollection<IEtherCATConfigPageViewModel>();

                     
                     
        public ObservableCollection<IEtherCATConfigPageViewModel> PageList {
            get { return _pageList; }
            set
            {
                _pageList = value;
                OnPropertyChanged("PageList");
            }
        }


        private int _mainTabSelectedIndex;
        /// <summary>
        /// Choosing tab index 0 starts the OD update timer once. _isUpdateCoE stays true until
        /// Initialization resets it, so switching back and forth between tabs does not queue more
        /// updates.
        /// </summary>
        public int MainTabSelectedIndex
        {
            get { return _mainTabSelectedIndex; }
            set
            {
                _mainTabSelectedIndex = value;
                OnPropertyChanged("MainTabSelectedIndex");

                if (!_isUpdateCoE && _mainTabSelectedIndex == 0)
                {
                    StartTimer();
                    _isUpdateCoE = true;
                }
            }
        }

               private bool _isEnabledMailboxPoling;

        /// <summary>
        /// The getter returns the negation of the master's online flag, so it never reads the
        /// stored field. The setter only raises the notification, which makes bindings re-read the
        /// getter.
        /// </summary>
        public bool IsEnabledMailboxPoling
        {
            get
            {
                return !EtherCATToolModel.OnlineMaster;
            }
            set
            {
                if (_isEnabledMailboxPoling != value)
                {
                    _isEnabledMailboxPoling = value;
                    OnPropertyChanged("IsEnabledMailboxPoling");
                }
            }
        }


        #region SwitchPort And IPPort

        private bool _iPPortRbtnChecked;
        public bool IPPortRbtnChecked
        {
            get
            {
                return _iPPortRbtnChecked;
            }
            set
            {
                _iPPortRbtnChecked = value;
                OnPropertyChanged("IPPortRbtnChecked");
            }
        }


        private bool _iPPortRbtnEnable;
        public bool IPPortRbtnEnable
        {
            get
            {
                return _iPPortRbtnEnable;
            }
            set
            {
                _iPPortRbtnEnable = value;
                OnPropertyChanged("IPPortRbtnEnable");
            }
        }

        private bool _switchPortRbtnChecked;
        public bool SwitchPortRbtnChecked
        {
            get
            {
                return _switchPortRbtnChecked;
            }
            set
            {
                _switchPortRbtnChecked = value;
                OnPropertyChanged("SwitchPortRbtnChecked");

            }
        }


        private bool _switchPortRbtnEnable;
        public bool SwitchPortRbtnEnable
        {
            get
            {
                return _switchPortRbtnEnable;
            }
            set
            {
                _switchPortRbtnEnable = value;
                OnPropertyChanged("SwitchPortRbtnEnable");
            }
        }

        private string _macId;
        public string MacId
        {
            get
            {
                return _macId;
            }
            set
            {
                if (_macId != value)
                {
                    _macId = value;
                    OnPropertyChanged("MacId");

                }
            }
        }

        private string _ipAddress;
        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    OnPropertyChanged("IpAddress");

                }
            }
        }


        private string _subNetMask;
        public string SubNetMask
        {
            get
            {
                return _subNetMask;
            }
            set
            {
                if (_subNetMask != value)
                {
                    _subNetMask = value;
                    OnPropertyChanged("SubNetMask");
                }
            }
        }


        private string _defGateway;
        public string DefGateway
        {
            get
            {
                return _defGateway;
            }
            set
            {
                if (_defGateway != value)
                {
                    _defGateway = value;
                    OnPropertyChanged("DefGateway");
                }
            }
        }


        private string _dnsServer;
        public string DnsServer
        {
            get
            {
                return _dnsServer;
            }
            set
            {
                if (_dnsServer != value)
                {
                    _dnsServer = value;
                    OnPropertyChanged("DnsServer");
                }
            }
        }

        private string _dnsName;
        public string DnsName
        {
            get
            {
                return _dnsName;
            }
            set
            {
                if (_dnsName != value)
                {
                    _dnsName = value;
                    OnPropertyChanged("DnsName");
                }
            }
        }

        #endregion SwitchPort And IPPort

        #region Commands
        /// <summary>
        /// Gets or sets the Fetch Value CoE command
        /// </summary>
        public ICommand UpdateValueCoECommand { get; set; }

        /// <summary>
        /// Gets or sets the Update OD CoE command
        /// </summary>
        public ICommand UpdateODCoECommand { get; set; }
        #endregion Commands

        /// <summary>
        /// Length of the EoE data string in hex characters (58 bytes); GetData pads or cuts its
        /// result to exactly this length.
        /// </summary>
        public const int SizeData = 116;

        #region fields
        /// <summary>
        /// True once an OD update timer has been started for the current slave; set by
        /// MainTabSelectedIndex and by Initialization, and cleared by Initialization when another
        /// tab is active.
        /// </summary>
        private bool _isUpdateCoE;

        #endregion fields


        private MailboxCoEModel _coEModel;
        /// <summary>
        /// Requires _etherCATToolModel to be set (Visible checks this). Stored EoE data wins over
        /// defaults: only when it is empty are the fields derived from the auto-increment address,
        /// with the radio buttons locked. After that it refreshes the cycle and protocol settings,
        /// rebuilds the CoE object list from the device description and starts the OD timer if tab
        /// 0 is showing.
        /// </summary>
        private void Initialization()
        {
            CyclicRbtn = true;

            _slaveConfig = _etherCATToolModel.SelectedSlaveConfig;
            if (_slaveConfig == null)
            {
                return;
            }

            // No stored EoE data, so defaults are generated. A device flagged EoEIp gets IP
            // defaults; any other device gets switch-port defaults, with the MAC zeroed unless the
            // mailbox has EoEMac set. Both radio buttons are disabled in either case.
            if (_slaveConfig.SlaveMailbox.EoEData.Equals(string.Empty))
            {
                if (_slaveConfig.SlaveMain.Device.Mailbox.EoEIp)
                {
                    SwitchPortRbtnChecked = false;
                    SwitchPortRbtnEnable = false;
                    IPPortRbtnChecked = true;
                    IPPortRbtnEnable = false;
                    // SetAutoIncAddr also builds the MAC, so the IP branch gets both a MAC and
                    // 192.168.1.x settings.
                    SetAutoIncAddr(_slaveConfig.SlaveMain.AutoIncAddr);
                }
                else
                {
                    SwitchPortRbtnChecked = true;
                    SwitchPortRbtnEnable = false;
                    IPPortRbtnChecked = false;
                    IPPortRbtnEnable = false;
                    SetMacAddr(_slaveConfig.SlaveMain.AutoIncAddr);
                    if (!_slaveConfig.SlaveMailbox.EoEMac)
                    {
                        MacId = "00-00-00-00-00-00";
                    }
                }
            }
            else
            {
                // Stored data is decoded into the MAC, IP and DNS fields. The IP radio is checked
                // and enabled, and the switch-port radio can be chosen only for devices whose
                // VendorID differs from the one held in Utility.
                SetData(_slaveConfig.SlaveMailbox.EoEData);

                if (_slaveConfig.SlaveMain.Device != null &&
                    _slaveConfig.SlaveMain.VendorID == Utility.GallerexVendorID)
                {
                    SwitchPortRbtnChecked = false;
                    SwitchPortRbtnEnable = false;
                    IPPortRbtnChecked = true;
                    IPPortRbtnEnable = true;
                }
                else //Non gallerex EoE
                {
                    SwitchPortRbtnChecked = false;
                    SwitchPortRbtnEnable = true;
                    IPPortRbtnChecked = true;
                    IPPortRbtnEnable = true;
                }
            }
            
            // When the master is online, value updates are enabled and mailbox polling is
            // disabled; when it is offline, the reverse.
            CoEModel.UpdateValueCoECommandEnabled = EtherCATToolModel.OnlineMaster;            
            IsEnabledMailboxPoling = !EtherCATToolModel.OnlineMaster;
            SetParameter(_slaveConfig);
            CoEModel.SetObjectList(_slaveConfig.SlaveMain.Device);
            // The fresh tree drops nodes left over from the previous slave before the timer-driven
            // OD update fills it again.
            CoEModel.Model = new TreeModelMailboxCoE();

            if (_mainTabSelectedIndex == 0)
            {
                StartTimer();
                _isUpdateCoE = true;
            }
            else
            {
                _isUpdateCoE = false;
            }

        }



       /// <summary>
       /// Sets the cycle-time range from the slave's base MailboxCycleTime: the minimum and step
       /// equal the base and the maximum is 200 times it. Example: a base of 4 gives min 4, step 4,
       /// max 800. It then loads the protocol flags, whose setters write them straight back into
       /// the slave config.
       /// </summary>
       public void SetParameter(SlaveConfig slave)
        {
           
            CycleTimeIncrement = slave.MailboxCycleTime;
            CycleTimeMin = slave.MailboxCycleTime;
            CycleTimeMax = slave.MailboxCycleTime * 200;
            // A stored cycle time that is zero, below the base or not a multiple of it is reset to
            // the base in the slave config. Example: base 4 with a stored 10 becomes 4. This must
            // come before assigning CycleTime, because that setter rejects non-multiples.
            if (slave.SlaveMailbox.CycleTime == 0 ||
                slave.SlaveMailbox.CycleTime < slave.MailboxCycleTime ||
                slave.SlaveMailbox.CycleTime % slave.MailboxCycleTime != 0)
            {
                slave.SlaveMailbox.CycleTime = slave.MailboxCycleTime;
            }

            CycleTime = slave.SlaveMailbox.CycleTime;
            CheckBoxEnableCb = slave.SlaveMailbox.EnableCheck;

            CheckBoxCoE = slave.SlaveMailbox.CoEProtocol;
            CheckBoxEoE = slave.SlaveMailbox.EoEProtocol;
            CheckBoxFoE = slave.SlaveMailbox.FoEProtocol;

            // A device without EoE support always ends with EoE off. If tab index 1 is showing,
            // the page moves to tab 0, and that setter can start the OD timer.
            if (!slave.SlaveMain.Device.Mailbox.ExistsEoE)
            {
                CheckBoxEoE = false;
                if (MainTabSelectedIndex == 1)
                {
                    MainTabSelectedIndex = 0;
                }
                
            }

          
        }

        private void SetChangedConfigurationParameter()
        {
            _etherCATToolModel.ChangedConfigurationParameter = true;
        }

        private void SetAutoIncAddr(int autoIncAddr)
        {
            int autoIncAddr10 = 10 - autoIncAddr;
            string autoIncAddrStr = StringHelper.ToString(autoIncAddr10);
            SetMacAddr(autoIncAddr);
            IpAddress = "192.168.1." + autoIncAddrStr;
            SubNetMask = "255.255.255.0";
            DefGateway = "192.168.1.1";
            DnsServer = "0.0.0.0";
        }

        /// <summary>
        /// The last two MAC bytes are filled with the decimal digits of 10 minus the auto-increment
        /// address, not with hex. Address 0 gives 10, so "00-10". Address 5 gives 5, so "00-05".
        /// Address -95 gives 105, so "01-05". A result of four or more digits, such as 1010, falls
        /// back to "00-00". All IP fields are cleared to 0.0.0.0.
        /// </summary>
        private void SetMacAddr(int autoIncAddr)
        {
            int autoIncAddr10 = 10 - autoIncAddr;
            string autoIncAddrStr = StringHelper.ToString(autoIncAddr10);
            string temp;
            switch (autoIncAddrStr.Length)
            {
                case 1:
                    {
                        temp = "00-0" + autoIncAddrStr;
                    }
                    break;
                case 2:
                    {
                        temp = "00-" + autoIncAddrStr;
                    }
                    break;
                case 3:
                    {
                        temp = "0" + autoIncAddrStr.Substring(0, 1) + "-" + autoIncAddrStr.Substring(1, 2);
                    }
                    break;
                default:
                    {
                        temp = "00-00";
                    }
                    break;
            }

            MacId = "10-18-9E-FF-" + temp;
            IpAddress = "0.0.0.0";
            SubNetMask = "0.0.0.0";
            DefGateway = "0.0.0.0";
            DnsServer = "0.0.0.0";
        }

        /// <summary>
        /// Reads the IP address, which starts at character 20 after the 8-character header and
        /// 12-character MAC, and decodes it the same way as IpFromData. It uses TryParseHexInt32
        /// and does not check the length first.
        /// </summary>
        public static string GetIpFromEoeData(string eoeData)
        {
            string temp = string.Empty;
            string ipData = eoeData.Substring(20, 8);

            for (int i = 6; i >= 0; i -= 2)
            {
                int resu;
                string str = ipData.Substring(i, 2);
                StringHelper.TryParseHexInt32(str, out resu);
                temp += StringHelper.ToString(resu);
                if (i != 0)
                {
                    temp += ".";
                }
            }
            return temp;
        }

        /// <summary>
        /// Layout: the "3F000000" header (8 chars), the MAC without dashes (12), then IP, mask,
        /// gateway and DNS server (8 hex each), then DnsName as hex bytes. The result is padded with
        /// '0' (zero bytes) or cut to exactly SizeData, which leaves 32 bytes for the name.
        /// </summary>
        public string GetData()
        {
            string temp = "3F000000";

            char[] separators = { '-' };
            // The dashes are removed and the MAC is upper-cased, so "10-aa-..." is stored as 12
            // hex characters "10AA...".
            string[] macAddr = MacId.ToUpper().Split(separators);
            temp += string.Join(string.Empty, macAddr);

            temp += IpToData(IpAddress);
            temp += IpToData(SubNetMask);
            temp += IpToData(DefGateway);
            temp += IpToData(DnsServer);
            foreach (char c in DnsName ?? string.Empty)
            {
                // Each name character becomes two hex digits through ToStringHex2, so any
                // character above 255 is written as FF.
                temp += ToStringHex2(c);
            }
            var length = temp.Length;
            if (length == SizeData)
            {
                return temp;
            }
            if (length > SizeData)
            {
                return temp.Substring(0, SizeData);
            }
            var j = SizeData - length;
            for (var i = 0; i < j; i++)
            {
                temp += "0";
            }
            return temp;
        }

        public static string IpToData(string ip)
        {
            string temp = "00000000";
            char[] separators = { '.' };
            string[] strArr = ip.Split(separators);
            if (strArr.Length >= 4)
            {
                temp = string.Empty;
                int val;
                for (int i = 3; i >= 0; i--)
                {
                    StringHelper.TryParseInt32(strArr[i], out val);
                    temp += ToStringHex2(val);
                }
            }
            return temp;

        }

        /// <summary>
        /// Formats a value as two upper-case hex digits and clamps anything above 255 to "FF".
        /// Example: 10 gives "0A" and 300 gives "FF".
        /// </summary>
        public static string ToStringHex2(int value)
        {
            if (value > 255)
            {
                return "FF";
            }
            return string.Format("{0:X2}", value);
        }

        /// <summary>
        /// The reverse of GetData. It reads six MAC bytes from character 8 and joins them with
        /// dashes, then four 8-character addresses at offsets 20, 28, 36 and 44, then the name from
        /// 52. Input shorter than 52 characters makes Substring throw.
        /// </summary>
        public void SetData(string eoEData)
        {
            int startIndex = 8;
            string mac = string.Empty;

            for (int i = 0; i < 6; i++)
            {
                mac += eoEData.Substring(startIndex, 2);
                startIndex += 2;
                if (i != 5)
                {
                    mac += "-";
                }
            }
            MacId = mac;

            IpAddress = IpFromData(eoEData.Substring(startIndex, 8));
            startIndex += 8;

            SubNetMask = IpFromData(eoEData.Substring(startIndex, 8));
            startIndex += 8;

            DefGateway = IpFromData(eoEData.Substring(startIndex, 8));
            startIndex += 8;

            DnsServer = IpFromData(eoEData.Substring(startIndex, 8));
            startIndex += 8;

            // The name's hex bytes end at the first zero byte, the padding added by GetData.
            string dnsName = string.Empty;
            // Steps through whole byte pairs only, so an odd trailing character is ignored.
            for (int i = startIndex; i + 1 < eoEData.Length; i += 2)
            {
                int c = StringHelper.ParseHexInt32(eoEData.Substring(i, 2));
                if (c == 0)
                {
                    break;
                }
                dnsName += (char)c;
            }
            DnsName = dnsName;

        }

        /// <summary>
        /// Decodes 8 hex characters into dotted decimal, reading the bytes from last to first.
        /// Example: "0A01A8C0" gives 192.168.1.10. Any other length gives an empty string.
        /// </summary>
        private static string IpFromData(string ipData)
        {
            string temp = string.Empty;
            if (ipData.Length != 8)
            {
                return temp;
            }
            for (var i = 6; i >= 0; i -= 2)
            {
                int resu = StringHelper.ParseHexInt32(ipData.Substring(i, 2));
                temp += StringHelper.ToString(resu);
                if (i != 0)
                {
                    temp += ".";
                }
            }
            return temp;
        }

        /// <summary>
        /// The slave loaded by Initialization. The cycle-time and protocol setters dereference it,
        /// so they must not run before a slave is loaded.
        /// </summary>
        private SlaveConfig _slaveConfig;
        public SlaveConfig OldSelectedSlaveConfig;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions from handlers are logged and swallowed, so the write-back into the slave
        /// config that follows a notification in several setters still runs.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), exception);
            }
        }

        #region Timer

        private Timer _timer;
        /// <summary>
        /// Starts a one-shot, one-second Windows Forms timer unless a running timer already exists,
        /// so only one OD update is pending at a time.
        /// </summary>
        public void StartTimer()
        {
            if (_timer != null && _timer.Enabled)
            {
                Log.Debug("Error (_timer != null && _timer.Enabled)");
                return;
            }
            _timer = new Timer {Interval = 1000, Enabled = true};

            _timer.Tick += OnTimerTick;
            _timer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped and disposed before the command runs, so each start leads to
            // exactly one execution of UpdateODCoECommand with the CoE model.
            _timer.Stop();
            _timer.Dispose();
            UpdateODCoECommand.Execute(_coEModel);
        }
        #endregion//Timer
    }
}
