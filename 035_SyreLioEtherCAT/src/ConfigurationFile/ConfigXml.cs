/*
 * Loads an EtherCAT configuration XML into a master model, a slave list and a Gallerex PI model,
 * and writes that model back out. While loading, it matches each slave to a device description
 * from the ESI XML files in the user library folder and the install folder. When one slave key is
 * described by several files, it picks one file and warns about the others, and it asks the user
 * to import files for slaves that match no description. Matching shares state between calls: _list
 * maps keys to file names, _esiXmlByDevice and _vendorByEsiFile cache earlier loads, and the
 * static ListXmlWrapper feeds GetVendorName. Writing builds the document in a sibling .tmp file,
 * lays out slave segments and byte-aligned process-image bit offsets, and then copies the result
 * to the target. Other methods compute DC init-command data and PDO assignment lists for single
 * slaves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.Properties;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.Controller.Command;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    /// <summary>
    /// Each instance holds one configuration in memory. FromXML and ToXML both read and replace its
    /// Master, SlaveConfigList and GallerexPIValue, so one instance serves one configuration at a
    /// time.
    /// </summary>
    public class ConfigXml
    {
        #region Members

        private static readonly ILog Log = LogManager.GetLogger(typeof(ConfigXml));

        /// <summary>
        /// Folder used for "Config.xml" when FromXML or ToXML is called without an explicit file
        /// path.
        /// </summary>
        private readonly string _pathFolder;

        #region Gallerex Pi

        /// <summary>
        /// Running bit offsets into the input and output process images. ToXML resets both to 0
        /// before writing slaves, and AddSlave hands the current value to each slave before
        /// advancing it.
        /// </summary>
        private int _bitStartInput;
        private int _bitStartOutput;
        /// <summary>
        /// Set once in the constructor and copied into Master.Cyclic. Both stay fixed for the life
        /// of the instance.
        /// </summary>
        private readonly int _logAdrLrwStart;
        private readonly int _logAdrLrdStart;

        #endregion

        /// <summary>
        /// Maps a full ESI file path to the vendor id it held when last loaded. UpdateDriveInfo
        /// loads a file seen before only if some requested drive has that vendor. A file not yet in
        /// the map is always loaded.
        /// </summary>
        private Dictionary<string, UInt32> _vendorByEsiFile = new Dictionary<string, UInt32>();
        /// <summary>
        /// Maps a slave key to the user-library file name that owns it. SetEtherCATDriveList
        /// replaces it with an empty map on each call, and ValidateDriveListUser1 fills it.
        /// ValidateDriveListInstall then reads it, so a user file beats any install file with the
        /// same key.
        /// </summary>
        private Dictionary<string, string> _list;
        /// <summary>
        /// When true, FromXML reads the file but skips matching slaves to description files and
        /// skips the import prompt.
        /// </summary>
        private readonly bool _diagnostic;
        /// <summary>
        /// Taken from the target at the start of ToXML and passed to each slave's ToXml through
        /// AddSlave. Its value is only meaningful during a ToXML call.
        /// </summary>
        private MaestroPIModes _maestroPiMode;

        /// <summary>
        /// Cache of drive to description wrapper, kept across SetEtherCATDriveList calls so known
        /// drives skip file loading. It is keyed by DriveInfo objects, so a cache hit depends on
        /// how DriveInfo compares for equality.
        /// </summary>
        private Dictionary<DriveInfo, EtherCATDriveXmlWrapper> _esiXmlByDevice =
            new Dictionary<DriveInfo, EtherCATDriveXmlWrapper>();

        // List support PdoAssignMent for Edit Slave
        private static readonly List<int> _enhancedMotionMappingList = new List<int>()
            {6666, 6670, 6671, 6675, 6681, 6684, 5642, 5647, 5655, 5661};

        #endregion

        #region Properties

        /// <summary>
        /// Default init-command lists. AddMaster and AddSlave use them when the master or a slave
        /// has none, and ClearInitCmds disposes them.
        /// </summary>
        public InitCmdList InitCmds { get; private set; }
        public MasterMain Master { get; set; }
        public GallerexPI GallerexPIValue { get; set; }
        /// <summary>
        /// FromXML replaces this list with the slaves read from the file. ClearSlaveConfigList
        /// disposes the slaves and empties the list.
        /// </summary>
        public List<SlaveConfig> SlaveConfigList { get; set; }

        public string IpAddress { get; set; }
        public string StartIPAddress { get; set; }

        public string SubnetMask { get; set; }

        public string DefaultGateway { get; set; }

        public string ResID { get; set; }

        /// <summary>
        /// These three timeouts are copied onto a slave by SetValidateTimeout, which FromXML runs
        /// for every loaded slave and InitilizeSlave runs for one slave.
        /// </summary>
        public int ValidateTimeoutToPo{ get; set; }

        public int ValidateTimeoutToB { get; set; }

        public int ValidateTimeoutSoToOp { get; set; }

        /// <summary>
        /// Static, so it is shared by all instances. It holds the wrapper list from the most recent
        /// SetEtherCATDriveList call of any instance, and GetVendorName searches it.
        /// </summary>
        public static List<EtherCATDriveXmlWrapper> ListXmlWrapper { get; set; }

        /// <summary>
        /// Collects duplicate-description warnings from both validation methods. Nothing in this
        /// class clears it, so warnings from repeated loads accumulate.
        /// </summary>
        public List<string> ListWarning { get; set; }

        /// <summary>
        /// Set to true only by ShowMessage, when its panel returns Cancel. Loading continues
        /// regardless.
        /// </summary>
        public bool ExitConfigurator { get; set; }

        /// <summary>
        /// Passed as the slave count to CalculateDcParameter in DCClocksSlaveParam. Nothing in this
        /// class sets it.
        /// </summary>
        public int SlaveConfigListCount { get; set; }

        public Dictionary<int, string> OldSlaveNameList { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates empty models and fixes the two logical start addresses. Nothing is read from
        /// disk until FromXML is called.
        /// </summary>
        public ConfigXml(string path, bool diagnosticParam)
        {
            _pathFolder = path;
            _diagnostic = diagnosticParam;
            Master = new MasterMain();
            SlaveConfigList = new List<SlaveConfig>();
            InitCmds = new InitCmdList();
            ListWarning = new List<string>();
            GallerexPIValue = new GallerexPI();

            OldSlaveNameList = new Dictionary<int, string>();

            _logAdrLrwStart = 73728;
            _logAdrLrdStart = 69632;
            // The cyclic section carries these start addresses into the written file, so they must
            // be set before any ToXML.
            Master.Cyclic.LogAdrLRWStart = _logAdrLrwStart;
            Master.Cyclic.LogAdrLRDStart = _logAdrLrdStart;
        }

        #endregion

        #region Private And Public Methods

        /// <summary>
        /// Resolves slave keys described by more than one file in the user library. For the own
        /// vendor id with a revision other than 1, the file whose GallerexSubVer is higher wins and
        /// there is no warning. Any other repeated key with a different file name adds a warning. A
        /// Gallerex key with revision 1 that is already listed is left as it is. For each file, one
        /// losing file name is removed from listXmlInstall, and the first file it clashed with goes
        /// into tempListUser for the user message.
        /// </summary>
        private void ValidateDriveListUser1(string folder, List<EtherCATDriveXmlWrapper> listXmlInstall,
            List<string> tempListUser)
        {
            // repeatCount numbers the warnings within one call, so successive clashes read as 1,
            // 2, 3 and so on.
            var strStr = Resource.The_conflict_occurred;
            var repeatCount = 1;
            // File names to drop from listXmlInstall. They are collected during the scan and
            // removed afterwards, because removing from the list while foreach walks it would
            // throw.
            var listInstall = new List<string>();
            foreach (var xml in listXmlInstall)
            {
                // temp keeps only the first file a wrapper clashed with, and use/useFileName mark
                // the one file to drop for this wrapper. Each wrapper therefore adds at most one
                // name to each list.
                string temp = null;
                var use = false;
                var useFileName = string.Empty;
                foreach (var deviceEtherCAT in xml.DeviceList)
                {
                    // The key combines the vendor id with the device's own key (product and
                    // revision), so equal products from different vendors do not clash.
                    var key = Utility.GetSlaveKey(xml.Vendor.Id, deviceEtherCAT.Key);
                    if (_list.ContainsKey(key))
                    {
                        if ((xml.Vendor.Id == Utility.GallerexVendorID) && (deviceEtherCAT.Value.RevisionNo != 1))
                        {
                            // Both files are read again from disk to compare their sub-versions.
                            // For example, new 12 against listed 10 moves the key to the new file
                            // and queues the old name for removal.
                            var newVersion = GetVersion(Path.Combine(folder, xml.ESIFileName));
                            var oldVersion = GetVersion(Path.Combine(folder, _list[key]));
                            if (newVersion > oldVersion)
                            {
                                use = true;
                                useFileName = _list[key];
                                _list.Remove(key);
                                _list.Add(key, xml.ESIFileName);
                                Log.Debug(string.Format("Replace ESI for key='{0}' ,file old='{1}', new='{2}'", key,
                                    useFileName, xml.ESIFileName));
                            }
                            else
                            {
                                // Equal or lower sub-version: _list is unchanged and the incoming
                                // file is the one dropped. With equal versions, the file listed
                                // first keeps the key.
                                use = true;
                                useFileName = xml.ESIFileName;
                                Log.Debug(string.Format("Use ESI for key='{0}' ,file ='{1}'", key, useFileName));
                            }
                        }
                        else if ((xml.Vendor.Id != Utility.GallerexVendorID) || (deviceEtherCAT.Value.RevisionNo != 1))
                            if (!_list[key].Equals(xml.ESIFileName))
                            {
                                // Given the outer test, this branch is reached only for vendor ids
                                // other than the Gallerex one, and only when the listed file name
                                // differs. A key seen again under the same file name is not a
                                // conflict.
                                var warning = strStr + string.Format(Resource.Has_multiple_descriptions_, repeatCount++,
                                    deviceEtherCAT.Value.Type, xml.Vendor.Id, deviceEtherCAT.Value.ProductCode,
                                    deviceEtherCAT.Value.RevisionNo);
                                warning += Resource.Included_into_Slaves_Library_is_from_ESI_files;
                                warning += _list[key];
                                ListWarning.Add(warning);
                                use = true;
                                if (temp == null) temp = _list[key];
                                // The incoming file is the one dropped, and the file already in
                                // _list keeps the key.
                                useFileName = xml.ESIFileName;
                            }
                    }
                    else
                    {
                        // First sighting of a key: the incoming file owns it and no file is
                        // dropped.
                        _list.Add(key, xml.ESIFileName);
                    }
                }
                // Remove Item no used (Have conflict Key)
                if (use)
                    listInstall.Add(useFileName);
                // tempListUser feeds the user message built by ShowMessage.
                if (temp != null)
                    tempListUser.Add(temp);
            }

            // Remove Item 
            foreach (var s in listInstall)
            {
                foreach (var esiWrapper in listXmlInstall)
                {
                    if (esiWrapper.ESIFileName.Equals(s))
                    {
                        // Only the first wrapper with the matching name is removed. The break also
                        // ends the enumeration before it could continue over the changed list.
                        listXmlInstall.Remove(esiWrapper);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Does the same conflict pass for install-folder wrappers, and then appends the surviving
        /// ones to listXmlWrapper. A key already owned by a user-library file in _list drops the
        /// install file silently. Clashes between install files use the local listInter map with
        /// the same version and warning rules as the user pass. The whole file is dropped even when
        /// only one of its devices clashes.
        /// </summary>
        private void ValidateDriveListInstall(string folder, List<EtherCATDriveXmlWrapper> installedEsiXmlList,
            List<string> tempListInstal, List<EtherCATDriveXmlWrapper> listXmlWrapper)
        {
            var strStr = Resource.The_conflict_occurred;
            var listInstall = new List<string>();
            // Key to install file name, local to this call, so install files are compared only
            // with one another here, never re-registered in _list.
            var listInter = new Dictionary<string, string>();
            var repeatCount = 1;
            foreach (var installedEsiXml in installedEsiXmlList)
            {
                string temp = null;

                var use = false;
                var useFileName = string.Empty;
                foreach (var deviceEtherCAT in installedEsiXml.DeviceList)
                {
                    var key = Utility.GetSlaveKey(installedEsiXml.Vendor.Id, deviceEtherCAT.Key);
                    if (_list.ContainsKey(key))
                    {
                        // User-library ownership wins without a warning or a message entry. Only
                        // the file name is queued for removal.
                        use = true;
                        useFileName = installedEsiXml.ESIFileName;
                    }
                    else if (listInter.ContainsKey(key))
                    {
                        if ((installedEsiXml.Vendor.Id == Utility.GallerexVendorID) &&
                            (deviceEtherCAT.Value.RevisionNo != 1))
                        {
                            var newVersion = GetVersion(Path.Combine(folder, installedEsiXml.ESIFileName));
                            var oldVersion = GetVersion(Path.Combine(folder, listInter[key]));
                            if (installedEsiXml.DeviceList.ContainsKey(deviceEtherCAT.Key))
                            {
                                if (newVersion > oldVersion)
                                {
                                    use = true;
                                    useFileName = listInter[key];

                                    listInter.Remove(key);
                                    listInter.Add(key, installedEsiXml.ESIFileName);
                                    Log.Debug("repeatFile-" + useFileName);
                                    Log.Debug("New File-" + useFileName);
                                }
                                else
                                {
                                    use = true;
                                    useFileName = installedEsiXml.ESIFileName;
                                    Log.Debug("repeatFile-" + useFileName);
                                }
                            }
                        }
                        else if ((installedEsiXml.Vendor.Id != Utility.GallerexVendorID) ||
                                 (deviceEtherCAT.Value.RevisionNo != 1))
                        {
                            // As in the user pass, this is reached only for non-Gallerex vendor
                            // ids. Gallerex keys with revision 1 that repeat are left alone.
                            var warning = strStr + string.Format(Resource.Has_multiple_descriptions_, repeatCount++,
                                deviceEtherCAT.Value.Type, installedEsiXml.Vendor.Id, deviceEtherCAT.Value.ProductCode,
                                deviceEtherCAT.Value.RevisionNo);
                            warning += Resource.Included_into_Slaves_Library_is_from_ESI_files;
                            warning += listInter[key];
                            ListWarning.Add(warning);
                            use = true;
                            if (temp == null) temp = listInter[key];
                            useFileName = installedEsiXml.ESIFileName;
                        }
                    }
                    else
                    {
                        // The first install file to describe a key owns it within this pass.
                        listInter.Add(key, installedEsiXml.ESIFileName);
                    }
                }

                if (use)
                    listInstall.Add(useFileName);
                if (temp != null)
                    tempListInstal.Add(temp);
            }
            // Remove Item 
            foreach (var s in listInstall)
            {
                foreach (var esiWrapper in installedEsiXmlList)
                {
                    if (esiWrapper.ESIFileName.Equals(s))
                    {
                        // Same single removal with break, so the list is not changed under a
                        // running enumeration.
                        installedEsiXmlList.Remove(esiWrapper);
                        break;
                    }
                }
            }
            // Wrappers that survive are appended after the user-library ones, so in later lookups
            // that take the first match, user files come first.
            foreach (var s in installedEsiXmlList)
            {
                if (!listXmlWrapper.Contains(s))
                    listXmlWrapper.Add(s);
            }
        }

        /// <summary>
        /// Builds one message listing the user-library files first and then the install files, each
        /// indented on its own line with a blank line between the groups.
        /// </summary>
        private void ShowMessage(List<string> tempListInstal, List<string> tempListUser)
        {
            // ==> User messege - add file exist in install folder
            if (tempListInstal.Count == 0 && tempListUser.Count == 0)
            {
                return;
            }

            var stMessage = Resource.ValidateDriveList;
            stMessage += Resource.ValidateDriveList_Configurator + "\n";
            stMessage += Resource.ValidateDriveList_Click_OK + "\n";
            for (var i = 0; i < tempListUser.Count; i++)
            {
                stMessage += "      " + tempListUser[i] + "\n";
            }
            stMessage += "\n";
            for (var i = 0; i < tempListInstal.Count; i++)
            {
                stMessage += "      " + tempListInstal[i] + "\n";
            }
            stMessage += "\n";
            stMessage += Resource.You_can_change_the_ESI_files_;

            {
                var result = MessagePanel.ShowMessagePanel(Resource.EtherCAT_Configuration, stMessage,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // The panel offers OK only, so ExitConfigurator is set only if the panel still
                // reports Cancel. This method does not stop the caller either way.
                if (result == DialogResult.Cancel)
                {
                    ExitConfigurator = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the sub-version from the second line of the file: the text between "GallerexSubVer
        /// " and the next "--". For example "&lt;!-- GallerexSubVer 12 --&gt;" gives 12. It returns
        /// -1 when the file has fewer than two lines or the text is not an integer, so such a file
        /// never counts as newer than a numbered one.
        /// </summary>
        private int GetVersion(string fileName)
        {
            // The last argument asks StreamReader to detect the encoding from a byte order mark
            // and fall back to ASCII.
            var sr = new StreamReader(fileName, System.Text.Encoding.ASCII, true);
            var toLine = sr.ReadLine();
            // The first line is read and discarded, since only the second line holds the marker.
            toLine = sr.ReadLine();
            if (toLine == null) return -1;
            var indexOf = toLine.IndexOf("GallerexSubVer ", StringComparison.Ordinal);
            sr.Close();
            if (indexOf < 0) return -1;
            var indexOfEnd = toLine.IndexOf("--", indexOf + "GallerexSubVer ".Length, StringComparison.Ordinal);
            if (indexOfEnd < 0) return -1;
            // The length is indexOfEnd minus the marker's end index. For "<!-- GallerexSubVer 12
            // -->", this takes "12 " with its trailing space, which int.TryParse accepts.
            var version = toLine.Substring(indexOf + "GallerexSubVer ".Length, indexOfEnd - "GallerexSubVer ".Length - indexOf);
            int result;
            if (int.TryParse(version, out result))
                return result;
            return -1;
        }

        /// <summary>
        /// Loads Config.xml (or the given file) into Master, the slave list and GallerexPIValue. It
        /// returns false when the file cannot be opened or read, or when importing the slave
        /// description files is cancelled. When diagnosticParam is set, description files are not
        /// matched or imported.
        /// </summary>
        public bool FromXML(bool isPlatinum, string fileCofig = null)
        {
            XmlNode xmlGallerexSpecia;

            // Returns the loaded document and, through xmlGallerexSpecia, the Config node under
            // the EtherCATConfig root.
            var etherCATConfig = GetEtherCATConfigXMLWrapper(fileCofig, out xmlGallerexSpecia);
            // A missing Config node also fails here, since GetEtherCATConfigXMLWrapper returns the
            // document but a null node in that case.
            if (etherCATConfig == null || xmlGallerexSpecia == null)
                return false;
            Master.FromXml(etherCATConfig, xmlGallerexSpecia);

            // Read GALLEREX Special Resources Master
            if (xmlGallerexSpecia.ParentNode != null)
            {
                // GallerexSpecialResources is looked up as a sibling of Config under the root.
                var gallerexSpecialParent = xmlGallerexSpecia.ParentNode.SelectSingleNode("GallerexSpecialResources");
                XmlNode gallerexSpecialNode = null;

                if (gallerexSpecialParent != null)
                {
                    // Whether a CycleTime child exists chooses the path. With it, both cycle times
                    // come from the file and the PI totals are recomputed at the end. Without it,
                    // the PI model is read from the section and AddInList runs at the end.
                    gallerexSpecialNode = gallerexSpecialParent.SelectSingleNode("CycleTime");
                    if (gallerexSpecialNode != null)
                    {
                        Master.CycleTime = gallerexSpecialParent.GetNodeValueInt("CycleTime");
                        Master.MailboxCycleTime = gallerexSpecialParent.GetNodeValueInt("MBCycleTime");
                    }
                    else
                    {
                        GallerexPIValue.FromXml(etherCATConfig, gallerexSpecialParent);
                    }
                }

                // Slaves are read after Master.FromXml because the call receives Master.
                SlaveConfigList = etherCATConfig.GetSlaves(xmlGallerexSpecia, Master);
                // Runs after the slave list is loaded, because the default cycle times depend on
                // the slave count.
                SetDefaultCycleTime(isPlatinum);

                foreach (var slave in SlaveConfigList)
                {
                    SetValidateTimeout(slave);
                }

                // Matching runs before the Update calls, so those calls see slaves that already
                // carry the devices resolved by SetSlaveDevice.
                if (!_diagnostic && !InsertDeviceListAndImportEsiFile(Master.MailboxCycleTime, SlaveConfigList))
                {
                    return false;
                }

                // gallerexSpecialParent may be null here when the file has no
                // GallerexSpecialResources section. It is passed on as it is.
                etherCATConfig.UpdateDc(SlaveConfigList, gallerexSpecialParent, Master.CycleTime);
                etherCATConfig.UpdateInit(SlaveConfigList, gallerexSpecialParent);
                etherCATConfig.UpdateFmmu(SlaveConfigList, gallerexSpecialParent);
                etherCATConfig.UpdateSlots(SlaveConfigList, gallerexSpecialParent);

                Master.Cyclic.FromXml(etherCATConfig, xmlGallerexSpecia);

                // Read GALLEREX PI values
                GallerexPIValue.SlaveConfigList = SlaveConfigList;
                // With no PI list, loading still succeeds, but no PI totals are computed.
                if (GallerexPIValue.SlaveGallerexPIList == null)
                {
                    Log.Debug("GallerexPIValue.SlaveGallerexPIList == null");
                    return true;
                }
                // gallerexSpecialNode is non-null only when the CycleTime child was found above.
                if (gallerexSpecialNode != null)
                {
                    GallerexPIValue.CalculateTotalInOut();
                }
                else
                {
                    GallerexPIValue.AddInList();
                }
            }

            return true;
        }


        /// <summary>
        /// Uses the codes from SetSlaveDevice: 0 aborts, 1 is done, and 2 means unknown devices
        /// remain. Each 2 runs the import command and then matches again. For example, 2, then a
        /// successful import, then 1 gives true. A cancelled import or a later 0 gives false.
        /// </summary>
        public bool InsertDeviceListAndImportEsiFile(int mailboxCycleTime, List<SlaveConfig> slaveConfigList)
        {
            var result = SetSlaveDevice(mailboxCycleTime, slaveConfigList, this);
            if (result == 0)
            {
                return false;
            }
            else if (result == 2)
            {
                while (result == 2)
                {
                    var pathAndStatus = new PathAndStatus { Path = string.Empty };
                    var importEtherCATConfigFileCommand =
                        CommandRepository.Instance.GetCommand("ImportEtherCATConfigFileCommand");
                    importEtherCATConfigFileCommand.Execute(pathAndStatus);
                    if (!pathAndStatus.StatusICommand)
                    {
                        return false;
                    }

                    result = SetSlaveDevice(mailboxCycleTime, slaveConfigList, this);
                    if (result == 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sets DefaultCycleTime only when both the cycle time and the mailbox cycle time equal the
        /// defaults computed for this slave count and platform.
        /// </summary>
        private void SetDefaultCycleTime(bool isPlatinum)
        {
            var iCount = SlaveConfigList.Count;
            uint mailboxCycleTime;
            var cycleTime = Utility.CycleAndMailboxCycleTimeDefault(isPlatinum, iCount, out mailboxCycleTime);
            if (cycleTime == Master.CycleTime && mailboxCycleTime == Master.MailboxCycleTime)
                Master.DefaultCycleTime = true;
            else
                Master.DefaultCycleTime = false;
        }

        /// <summary>
        /// Returns null after a "corrupted" error when the file cannot be loaded or has no
        /// EtherCATConfig root. With no Config node, it shows the same error but returns the
        /// document, with xmlConfig left null.
        /// </summary>
        private EtherCATConfigXMLWrapper GetEtherCATConfigXMLWrapper(string fileCofig, out XmlNode xmlConfig)
        {
            xmlConfig = null;

            if (fileCofig == null) fileCofig = Path.Combine(_pathFolder, "Config.xml");

            EtherCATConfigXMLWrapper etherCATConfig;
            try
            {
                etherCATConfig = new EtherCATConfigXMLWrapper(fileCofig);
            }
            catch (Exception)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FatalError, true, "corrupted",
                    fileCofig);
                return null;
            }
            var xmlRootNode = etherCATConfig.SelectSingleNode("EtherCATConfig");
            if (xmlRootNode == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FatalError, true, "corrupted",
                    fileCofig);
                return null;
            }

            xmlConfig = xmlRootNode.SelectSingleNode("Config");
            if (xmlConfig == null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FatalError, true, "corrupted",
                    fileCofig);
                return etherCATConfig;
            }
            return etherCATConfig;
        }

        /// <summary>
        /// A null slave is ignored.
        /// </summary>
        public void SetValidateTimeout(SlaveConfig slaveConfig)
        {
            if (slaveConfig != null)
            {
                slaveConfig.ValidateTimeoutToPo = ValidateTimeoutToPo;
                slaveConfig.ValidateTimeoutToB = ValidateTimeoutToB;
                slaveConfig.ValidateTimeoutSoToOp = ValidateTimeoutSoToOp;
            }
        }

        /// <summary>
        /// Drops drives with the same vendor, product and revision, keeping the first one met in
        /// driveList.Values. For example, three slaves where two share a drive give two entries.
        /// </summary>
        private static List<DriveInfo> OptimizeDriveList(Dictionary<int, DriveInfo> driveList)
        {
            var newDriveList = new List<DriveInfo>();

            bool insertToList;

            foreach (var drive in driveList.Values)
            {
                //check if the new DriveInfo is already in the Output list
                insertToList = true;
                foreach (var orgDrive in newDriveList)
                {
                    if ((drive.VendorId == orgDrive.VendorId) && (drive.Product == orgDrive.Product) &&
                        (drive.Revision == orgDrive.Revision))
                    {
                        insertToList = false;
                        break;
                    }
                }

                if (insertToList)
                {
                    newDriveList.Add(drive);
                }
            }

            return newDriveList;
        }

        /// <summary>
        /// Returns every file in the folder, with no filtering. It returns null when the folder
        /// does not exist. The time taken is logged.
        /// </summary>
        private static string[] GetEsiFileList(string folderPath)
        {
            var startTime = DateTime.Now;
            string[] list = null;
            if (Directory.Exists(folderPath))
            {
                list = Directory.GetFiles(folderPath);
            }
            var deltaTimeMilli = (int)(DateTime.Now - startTime).TotalMilliseconds;
            Log.Debug(" *************** End GetEsiFileList " + deltaTimeMilli + " ms");
            return list;
        }

        /// <summary>
        /// Loads each file ending in ".xml" (in any letter case) that passes the vendor-cache test.
        /// A wrapper is kept only when its FromXml accepts the drive list.
        /// </summary>
        private List<EtherCATDriveXmlWrapper> UpdateDriveInfo(string[] list, List<DriveInfo> driveList)
        {
            var startTime = DateTime.Now;
            var listXmlWrapper = new List<EtherCATDriveXmlWrapper>();

            foreach (var esiFile in list)
            {
                var load = false;
                var extension = Path.GetExtension(esiFile);
                if (extension != null && extension.ToLower().Equals(".xml"))
                {
                    if (_vendorByEsiFile.ContainsKey(esiFile))
                    {
                        foreach (var device in driveList)
                        {
                            // A file seen before is loaded again only when some requested drive
                            // has the vendor recorded for it.
                            if (device.VendorId == _vendorByEsiFile[esiFile])
                            {
                                load = true;
                                Log.Debug(string.Format("Found a matching vendor {0} for file {1}, will not load this file", device.VendorId, Path.GetFileName(esiFile)));
                                break;
                            }
                        }
                    }
                    else
                    {
                        load = true;
                    }

                    if (load)
                    {
                        
                        Log.Debug(string.Format("Loading ESI file '{0}' ", esiFile));
                        var esiXmlWrapper = new EtherCATDriveXmlWrapper(esiFile);
                        esiXmlWrapper.ESIFileName = Path.GetFileName(esiFile);
                        var result = esiXmlWrapper.FromXml(driveList);

                        if (result)
                        {
                            listXmlWrapper.Add(esiXmlWrapper);
                        }
                        // The vendor is recorded even when FromXml rejected the file, so later
                        // calls skip the file unless a drive of that vendor is requested.
                        _vendorByEsiFile[esiFile] = esiXmlWrapper.Vendor.Id;
                    }
                }
            }
            var deltaTimeMilli = (int)(DateTime.Now - startTime).TotalMilliseconds;
            Log.Debug(" *************** End UpdateListXmlWrapper " + deltaTimeMilli + " ms");
            return listXmlWrapper;
        }

        /// <summary>
        /// Matches each slave with a non-zero vendor id to a device description and initializes the
        /// matched slaves. If any stay unknown, it asks the user to import or cancel.
        /// </summary>
        public int SetSlaveDevice(int mailboxCycleTime, List<SlaveConfig> slaveConfigList, ConfigXml configXml)
        {
            try
            {
                // return  0 - Close   1 - Normal  2 - Update file
                var driveList = new Dictionary<int, DriveInfo>();

                foreach (var slave in slaveConfigList)
                {
                    var slaveMain = slave.SlaveMain;

                    var driveInfo = slaveMain.GetDriveInfo();

                    // Keyed by AutoIncAddr, so two slaves with the same address throw. The catch
                    // below then turns that into 0.
                    driveList.Add(slaveMain.AutoIncAddr, driveInfo);
                }

                var listXmlWrapper = SetEtherCATDriveList(driveList);

                var unknownDevice = string.Empty;
                var hasSlave = string.Empty;

                foreach (var slave in slaveConfigList)
                {
                    var slaveMain = slave.SlaveMain;
                    // The device is cleared first, so a retry after an import re-matches every
                    // slave from scratch.
                    slaveMain.Device = null;

                    EtherCATDriveXmlWrapper esiXmlWrapper = null;

                    if (slaveMain.VendorID != 0)
                    {
                        // The lookup key holds only product and revision, so the first wrapper in
                        // the list holding that key is used, whatever its vendor.
                        var productAndRevision = Utility.GetSlaveKey(slave.SlaveMain.ProductCode,
                            slave.SlaveMain.RevisionNumber);


                        if (listXmlWrapper != null)
                        {
                            foreach (var xmlWrapper in listXmlWrapper)
                            {
                                if (xmlWrapper.DeviceList.ContainsKey(productAndRevision))
                                {
                                    slaveMain.Device = xmlWrapper.DeviceList[productAndRevision];

                                    slave.SlaveMain.ESIWrapper = xmlWrapper;
                                    esiXmlWrapper = xmlWrapper;


                                    // The vendor name comes from the static list that
                                    // SetEtherCATDriveList just replaced.
                                    slaveMain.VendorName = GetVendorName(slaveMain.VendorID);

                                    break;
                                }
                            }
                        }
                            

                        // hasSlave remembers only the last reported key, so only back-to-back
                        // repeats are merged. For example, unknown keys A, A, B, A are reported as
                        // A, B, A.
                        if ((slaveMain.Device == null) && !hasSlave.Equals(productAndRevision))
                        {
                            unknownDevice += string.Format(Resource.Vendor_Product_Revision_,
                                "0x" + slaveMain.VendorID.ToStringHexValueOnly(8),
                                "0x" + slaveMain.ProductCode.ToStringHexValueOnly(8),
                                "0x" + slaveMain.RevisionNumber.ToStringHexValueOnly(8));
                            hasSlave = productAndRevision;
                        }

                        // Only matched slaves get the mailbox cycle time and are initialized.
                        // Unknown slaves keep a null Device.
                        if (slaveMain.Device != null)
                        {
                            slave.MailboxCycleTime = mailboxCycleTime;
                            var visiting = new SlaveVisiting(slaveMain.Device, esiXmlWrapper);
                            slave.InitialDevice(slaveMain.SlaveName, slaveMain.AutoIncAddr, configXml, visiting);
                        }
                    }
                }

                if (!unknownDevice.Equals(string.Empty))
                {
                    var message = Resource.The_unkown_device + unknownDevice;
                    message += Resource.Was_not_recognized;
                    message += Resource.Click_Import_ESI_file;
                    message += Resource.To_exit_creating;

                    var dialogButtonModel = new[]
                    {
                        new DialogButtonModel(Resource.Import_ESI_File, DialogResult.Retry),
                        new DialogButtonModel(Resource.Cancel, DialogResult.Cancel),
                    };

                    // Any answer other than Cancel, including Retry, returns 2 and leads to the
                    // import loop.
                    var result = MessagePanel.ShowQuestionMessagePanel(Resource.EtherCAT_Configuration, message,
                        dialogButtonModel);
                    if (result == DialogResult.Cancel)
                    {
                        return 0;
                    }
                    return 2;
                }
                return 1;
            }
            catch
            {
                // Any exception in the steps above is logged and reported as 0, the same code as
                // Cancel.
                Log.Error("SetSlaveDevice raise an Exception");
            }
            return 0;
        }

        /// <summary>
        /// Collects wrappers for the distinct drives. Cached drives reuse their wrapper. For the
        /// rest, the user library is loaded first and then the install folder, with conflicts
        /// resolved and reported to the user. Each new drive is then cached against a wrapper that
        /// holds its key.
        /// </summary>
        public List<EtherCATDriveXmlWrapper> SetEtherCATDriveList(Dictionary<int, DriveInfo> driveList)
        {
            var listInstall = new List<string>();
            var listUser = new List<string>();
            // _list starts empty on every call, so only files loaded in this call take part in
            // conflict checks.
            _list = new Dictionary<string, string>();
            var listXmlWrapper = new List<EtherCATDriveXmlWrapper>();

            var userFilesSettings = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings;
            var userFolderPath = userFilesSettings.EtherCATSlaveUserLibrary;

            var newDriveList = OptimizeDriveList(driveList);
            // The loop walks this copy so drives can be removed from newDriveList without changing
            // the collection being enumerated.
            var opDriveList = new List<DriveInfo>(newDriveList);

            //First, check if any of the new drives is already in ESI XML Wrapper we found. Use that plugin for the drive.
            foreach (var device in opDriveList)
            {
                if (_esiXmlByDevice.ContainsKey(device))
                {
                    Log.Debug(string.Format("Device '{0}' already found in ESI file '{1}'", device.Name, Path.GetFileName(_esiXmlByDevice[device].Path)));
                    listXmlWrapper.Add(_esiXmlByDevice[device]);
                    // Removing a cached drive means no file is loaded for it. If every drive is
                    // cached, the folders are not read at all.
                    newDriveList.Remove(device);
                }
            }

            // check if there are new drives to import
            if (newDriveList.Count > 0)
            {
                //First we will load the user XML files, and the XML files which will override them, then we'll load the internal XML files

                //load user XML files
                if (Directory.Exists(userFolderPath))
                {
                    var listUser1 = GetEsiFileList(userFolderPath);
                    // If len List==0 not updateDriveInfo
                    if (listUser1.Length > 0)
                    {
                        var updateDriverInfoUserList = UpdateDriveInfo(listUser1, newDriveList);
                        foreach (var xmlWrapper in updateDriverInfoUserList)
                        {
                            listXmlWrapper.Add(xmlWrapper);
                        }

                        // Resolve conflicts between several files
                        ValidateDriveListUser1(userFolderPath, listXmlWrapper, listUser);
                    }
                }

                //load pre-installed slave configurations
                var installFolderPath = StringHelper.ApplicationFolder() + "EtherCATSlaveLib";
                // The folder name is joined to ApplicationFolder() by plain concatenation, not
                // Path.Combine.
                var listInstall1 = GetEsiFileList(installFolderPath);
                var updateDriverInfoInstallList = UpdateDriveInfo(listInstall1, newDriveList);

                ValidateDriveListInstall(installFolderPath, updateDriverInfoInstallList, listInstall, listXmlWrapper);
                // The message covers both passes and is shown only after the install pass has
                // finished.
                ShowMessage(listInstall, listUser);


                //Update Location of drive info for later access
                foreach (var device in newDriveList)
                {
                    var slaveKeystring = Utility.GetSlaveKey(device.Product, device.Revision);

                    foreach (var configuration in listXmlWrapper)
                    {
                        if (configuration.DeviceList.ContainsKey(slaveKeystring))
                        {
                            Log.Debug(string.Format("Adding device '{0}' to ESI file '{1}'", device.Name, Path.GetFileName(configuration.Path)));
                            // When several wrappers hold the key, the last one in listXmlWrapper
                            // overwrites the earlier ones in the cache.
                            _esiXmlByDevice[device] = configuration;
                        }
                    }
                }

            }


            ListXmlWrapper = listXmlWrapper;
            return listXmlWrapper;
        }

        /// <summary>
        /// Returns the name from the first wrapper whose vendor id matches, or an empty string when
        /// nothing matches or no list is loaded.
        /// </summary>
        public static string GetVendorName(long vendorID)
        {
            if (ListXmlWrapper != null)
            {
                foreach (var xmlWrapper in ListXmlWrapper)
                {
                    if (xmlWrapper.Vendor.Id == vendorID)
                    {
                        return xmlWrapper.Vendor.Name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the whole configuration. The document is built and saved as a sibling .tmp
        /// file, then the existing file is deleted and the temp file is copied to the target with
        /// &amp;lt; and &amp;gt; unescaped. For example "D:\p\Config.xml" is built as
        /// "D:\p\Config.tmp". Any exception is shown as a save error and gives false.
        /// </summary>
        public bool ToXML(List<SlaveConfig> slaveList, MaestroTargetModel maestroTarget, string fileCofig = null)
        {
            try
            {
                if (fileCofig == null) fileCofig = Path.Combine(_pathFolder, "Config.xml");

                // Path.Combine with a single element returns it unchanged, so folder is just the
                // directory of fileCofig.
                var folder = Path.Combine(new[] {Path.GetDirectoryName(fileCofig)});
                if (!Directory.Exists(folder))
                {
                    Log.Error("Didn't folder - " + folder);
                    return false;
                }

                var newFileTemp = string.Format("{0}.tmp", Path.Combine(Path.GetDirectoryName(fileCofig),
                    Path.GetFileNameWithoutExtension(fileCofig)));
                // A leftover temp file from an earlier run is deleted before building a new one.
                if (File.Exists(newFileTemp)) File.Delete(newFileTemp);

                var etherCATConfig = new EtherCATConfigXMLWrapper(newFileTemp);

                var xmlAllNode = etherCATConfig.SelectSingleNode("EtherCATConfig");
                // If the root node cannot be found, nothing is written, but the change event below
                // still fires and the method returns true.
                if (xmlAllNode != null)
                {
                    var resIdNode = etherCATConfig.CreateNode(XmlNodeType.Element, "ResID", "");
                    resIdNode.InnerText = ResID;
                    xmlAllNode.AppendChild(resIdNode);

                    // GALLEREX Special Resources
                    var resRootNode = etherCATConfig.CreateNode(XmlNodeType.Element,
                        "GallerexSpecialResources", "");

                    // AddGallerexPI
                    _maestroPiMode = maestroTarget.GmasPIMode;
                    // The PI section is written only when the target has the first PI manager
                    // feature. The second feature only switches the format of that section.
                    if (maestroTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER1))
                    {
                        var maestroControl2 =
                            maestroTarget.IsContainsFeature(
                                NotationConventions.MaestroFeatureVersion_PI_MANAGER2);
                        // Maestro exist 
                        GallerexPIValue.ToXml(etherCATConfig, resRootNode, maestroControl2);
                    }

                    // The DC section reads Device.Dc for every slave that has a resolved Device.
                    GallerexDcToXml(etherCATConfig, resRootNode, slaveList);
                    // The Gallerex sections are added under GallerexSpecialResources, which is
                    // appended before Config, so they come first in the file.
                    GallerexInitToXml(etherCATConfig, resRootNode, slaveList);

                    GallerexFmmuToXml(etherCATConfig, resRootNode, slaveList);
                    GallerexSlotsToXml(etherCATConfig, resRootNode, slaveList);

                    xmlAllNode.AppendChild(resRootNode);

                    var xmlConfig =
                        etherCATConfig.CreateNode(XmlNodeType.Element, "Config", "");
                    xmlAllNode.AppendChild(xmlConfig);

                    // Prepare Mailbox for each Slave
                    var mailboxCount = 0;
                    foreach (var slave in slaveList)
                    {
                        if ((slave.SlaveMain.Device != null) &&
                            (slave.SlaveMain.Device.Mailbox.Exists))
                        {
                            if ((slave.SlaveMain.Device.GroupType.Equals("AnaIn")) ||
                                (slave.SlaveMain.Device.GroupType.Equals("AnaOut")))
                                slave.SlaveMailbox.StatusBitAddr = mailboxCount++;
                        }
                    }
                    Master.MailboxStateCount = mailboxCount;

                    // Master parameters
                    AddMaster(etherCATConfig, xmlConfig);

                    // slave
                    var lastAutoIncAddr = -1;
                    var startAutoIncAddr = 0;
                    _bitStartInput = 0;
                    _bitStartOutput = 0;
                    var isSeg = true;
                    var countSlave = slaveList.Count;
                    // Pass i writes the slave whose AutoIncAddr is -i, so slaves go out in address
                    // order 0, -1, -2 and so on, whatever the list order. A slave with an address
                    // outside 0 to -(count-1) is not written.
                    for (var i = 0; i < countSlave; i++)
                    {
                        foreach (var slave in slaveList)
                        {
                            if (slave.SlaveMain.AutoIncAddr == -i)
                            {
                                if (isSeg)
                                {
                                    lastAutoIncAddr++;
                                    startAutoIncAddr = 0;
                                }
                                else
                                {
                                    startAutoIncAddr++;
                                }
                                // The flag changes below take effect on the next slave. For
                                // example, normal, junction, normal, YY, normal gives
                                // segment/sub-index pairs 0/0, 1/0, 1/1, 1/2, 2/0.
                                AddSlave(slave, etherCATConfig, xmlConfig, lastAutoIncAddr, startAutoIncAddr);

                                // A slave with no device leaves isSeg unchanged.
                                if (slave.SlaveMain.Device == null)
                                    break;
                                if (Utility.SlaveIsJunction(slave.SlaveMain.Device.Physics))
                                {
                                    isSeg = false;
                                    break;
                                }
                                if (slave.SlaveMain.Device.Physics.Equals("YY"))
                                {
                                    isSeg = true;
                                    break;
                                }
                                break;
                            }
                        }
                    }

                    // Drive things cyclic
                    Master.Cyclic.ToXml(etherCATConfig, xmlConfig);
                    AddProcessImage(etherCATConfig, xmlConfig, slaveList);

                    // ExternalDrivers
                    var externalDriversNode = etherCATConfig.CreateNode(XmlNodeType.Element,
                        "ExternalDrivers", "");
                    xmlConfig.AppendChild(externalDriversNode);

                    // The document is saved to the temp path, in ASCII.
                    etherCATConfig.Save(System.Text.Encoding.ASCII);
                    // Remove File
                    if (File.Exists(fileCofig)) File.Delete(fileCofig);
                    // The text is saved with its markup escaped, and this copy turns &lt; and &gt;
                    // back into < and > in the final file.
                    UpdateLtGt(fileCofig, newFileTemp);
                }

                // Raised whenever no exception was thrown, including when the root node was
                // missing.
                maestroTarget.OnConfigXmlFileChangedEvent();

            }
            catch (Exception exc)
            {
                // Any failure, from folder checks to the save, is logged and shown as a save error
                // with a permission hint.
                Log.Error("Exception - " + exc.Message);
                var internalErrorMessage = new InternalErrorMessage()
                {
                    ErrorMessage = Resource.Save_config_file_error,
                    DetailsMessage = exc.Message,
                    ResolutionMessage = Resource.Please_check_user_permission_
                };

                ErrorDispatchingService.Instance.ShowErrorMessage(internalErrorMessage, null, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one Slave element per slave, with ID set to the negated AutoIncAddr (so -3 gives
        /// 3). DC data is written only for slaves with a resolved device.
        /// </summary>
        public void GallerexDcToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, List<SlaveConfig> slaveList)
        {
            var gallerexDc = xmlWrapper.CreateNode(XmlNodeType.Element, "GallerexDC", "");
            foreach (var slaveConfig in slaveList)
            {
                var xmlSlave =
                    xmlWrapper.CreateNode(XmlNodeType.Element, "Slave", "");
                xmlWrapper.AppendObjectAttribute(xmlSlave, "ID", -slaveConfig.SlaveMain.AutoIncAddr);

                if (slaveConfig.SlaveMain.Device != null)
                    slaveConfig.SlaveMain.Device.Dc.ToXmlConfig(xmlWrapper, xmlSlave);
                gallerexDc.AppendChild(xmlSlave);
            }
            xmlNode.AppendChild(gallerexDc);
        }

        /// <summary>
        /// Records only inactive commands, by their Comment text. It writes three groups per slave:
        /// the slave's own init commands, the CoE mailbox commands and the user mailbox commands.
        /// An empty group is still written as an empty element.
        /// </summary>
        public void GallerexInitToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, List<SlaveConfig> slaveList)
        {
            var gallerexDc = xmlWrapper.CreateNode(XmlNodeType.Element, "GallerexInit", "");

            foreach (var slaveConfig in slaveList)
            {
                var xmlSlave =
                    xmlWrapper.CreateNode(XmlNodeType.Element, "slave", "");
                xmlWrapper.AppendObjectAttribute(xmlSlave, "ID", -slaveConfig.SlaveMain.AutoIncAddr);

                var uncheckInits = xmlWrapper.CreateNode(XmlNodeType.Element, "UncheckInits", "");
                foreach (var initCommand in slaveConfig.InitCmdsList)
                {
                    if (!initCommand.Value.Active)
                    {
                        xmlWrapper.AppendNode(uncheckInits, "UncheckInit", initCommand.Value.Comment);
                    }
                }
                xmlSlave.AppendChild(uncheckInits);

                var coEInits = xmlWrapper.CreateNode(XmlNodeType.Element, "CoEInits", "");
                foreach (var initCmdsMailbox in slaveConfig.SlaveMailbox.InitCmdsListStudioGn)
                {
                    if (!initCmdsMailbox.Value.Active)
                    {
                        xmlWrapper.AppendNode(coEInits, "UncheckInit", initCmdsMailbox.Value.Comment);
                    }
                }
                xmlSlave.AppendChild(coEInits);

                var userInits = xmlWrapper.CreateNode(XmlNodeType.Element, "UserInits", "");
                foreach (var initCmdsMailbox in slaveConfig.SlaveMailbox.InitCmdsListUser)
                {
                    if (!initCmdsMailbox.Value.Active)
                    {
                        xmlWrapper.AppendNode(userInits, "UncheckInit", initCmdsMailbox.Value.Comment);
                    }
                }
                xmlSlave.AppendChild(userInits);

                gallerexDc.AppendChild(xmlSlave);
            }

            xmlNode.AppendChild(gallerexDc);
        }

        /// <summary>
        /// For each sync manager in a slave's process-image map, writes its number, the object
        /// count and the object indexes joined into one string.
        /// </summary>
        public void GallerexFmmuToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, List<SlaveConfig> slaveList)
        {
            var gallerexDc = xmlWrapper.CreateNode(XmlNodeType.Element, "GallerexFmmu", "");

            foreach (var slaveConfig in slaveList)
            {
                var xmlSlave =
                    xmlWrapper.CreateNode(XmlNodeType.Element, "slave", "");
                xmlWrapper.AppendObjectAttribute(xmlSlave, "ID", -slaveConfig.SlaveMain.AutoIncAddr);

                foreach (var keyValue in slaveConfig.SlaveMain.ProcessImageDictionary)
                {
                    var smNode = xmlWrapper.CreateNode(XmlNodeType.Element, "SM", "");
                    xmlWrapper.AppendObjectAttribute(smNode, "SMNumber", keyValue.Key);
                    xmlWrapper.AppendObjectAttribute(smNode, "ObjectsCount", keyValue.Value.Count);

                    var strList = string.Empty;
                    foreach (var objectSm in keyValue.Value)
                    {
                        // This takes the four characters after the first two, so "0x1600" and
                        // "0x1A00" give "16001A00". Every entry must be at least six characters
                        // long.
                        strList += objectSm.Substring(2, 4);
                    }

                    xmlWrapper.AppendObjectAttribute(smNode, "ObjectsList", strList);
                    xmlSlave.AppendChild(smNode);
                }
                gallerexDc.AppendChild(xmlSlave);
            }
            xmlNode.AppendChild(gallerexDc);
        }

        /// <summary>
        /// Writes each slave's slots, when it has any, inside an ID-tagged slave element. A slave
        /// with no slots gets an empty element.
        /// </summary>
        private void GallerexSlotsToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, List<SlaveConfig> slaveList)
        {
            var gallerexDc = xmlWrapper.CreateNode(XmlNodeType.Element, "GallerexSlots", "");

            foreach (var slaveConfig in slaveList)
            {
                var xmlSlave =
                    xmlWrapper.CreateNode(XmlNodeType.Element, "slave", "");
                xmlWrapper.AppendObjectAttribute(xmlSlave, "ID", -slaveConfig.SlaveMain.AutoIncAddr);

                if ((slaveConfig.SlaveMain.Slots != null) && (slaveConfig.SlaveMain.Slots.Count > 0))
                {
                    foreach (var slot in slaveConfig.SlaveMain.Slots)
                    {
                        // The node returned by slot.ToXML is appended to xmlSlave here.
                        var slotNode = slot.ToXML(xmlWrapper, xmlSlave);
                        xmlSlave.AppendChild(slotNode);
                    }
                }

                gallerexDc.AppendChild(xmlSlave);
            }
            xmlNode.AppendChild(gallerexDc);
        }


        /// <summary>
        /// Points the PI model at the current slave list and recomputes its input and output
        /// totals, for use after slaves change.
        /// </summary>
        public void UpdateGallerexPI()
        {
            GallerexPIValue.SlaveConfigList = SlaveConfigList;
            GallerexPIValue.CalculateTotalInOut();
        }

        /// <summary>
        /// Copies the temp file line by line into the target, replacing every "&amp;lt;" and
        /// "&amp;gt;". The temp file is deleted only after both streams are closed. A failure shows
        /// a "corrupted" error here and is not thrown to ToXML.
        /// </summary>
        private static void UpdateLtGt(string fileCofig, string fileTemp)
        {
            try
            {
                var sr = new StreamReader(fileTemp);
                var sw = new StreamWriter(fileCofig, false, System.Text.Encoding.ASCII);
                string toLine;
                while ((toLine = sr.ReadLine()) != null)
                {
                    toLine = toLine.Replace("&lt;", "<");
                    toLine = toLine.Replace("&gt;", ">");

                    sw.WriteLine(toLine);
                }
                sr.Close();
                sw.Close();
                File.Delete(fileTemp);
            }
            catch (Exception)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FatalError, true, "corrupted",
                    fileCofig);
            }
        }

        #region Private methods for ToXML

        /// <summary>
        /// A master with no init commands gets the default main list before it is written.
        /// </summary>
        private void AddMaster(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode)
        {
            // Init Cmds
            if (Master.InitCmdsList.Count == 0)
            {
                Master.InitCmdsList = InitCmds.MainInitCmdsList;
            }

            var xmlMaster =
                xmlWrapper.CreateNode(XmlNodeType.Element, "Master", "");
            Master.ToXml(xmlWrapper, xmlMaster);
            xmlNode.AppendChild(xmlMaster);
        }

        /// <summary>
        /// Writes one slave with its segment and sub-index, after stamping its current input and
        /// output bit starts. It then advances each offset by the slave's length rounded up to
        /// whole bytes, so every slave starts on a byte boundary.
        /// </summary>
        private void AddSlave(SlaveConfig slave, EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, int segment,
            int segmentSubIndex)
        {
            slave.SlaveMain.BitStartInput = _bitStartInput;
            slave.SlaveMain.BitStartOutput = _bitStartOutput;

            // Init Cmds
            if (slave.InitCmdsList.Count == 0)
            {
                // A slave with no init commands gets the default slave list.
                slave.InitCmdsList = InitCmds.SlaveInitCmdsList;
            }
            var xmlSlave =
                xmlWrapper.CreateNode(XmlNodeType.Element, "Slave", "");
            slave.ToXml(xmlWrapper, xmlSlave, segment, segmentSubIndex, _maestroPiMode);
            xmlNode.AppendChild(xmlSlave);

            var bitSize = slave.SlaveMain.BitLengthInput % 8;
            if (bitSize != 0)
            {
                // Rounds up to a byte multiple. For example, 13 bits gives (1 + 1) * 8 = 16, while
                // an exact 16 bits falls to the else branch and adds 16.
                bitSize = (slave.SlaveMain.BitLengthInput/8 + 1)*8;
                _bitStartInput = _bitStartInput + bitSize;
            }
            else
            {
                _bitStartInput = _bitStartInput + slave.SlaveMain.BitLengthInput;
            }

            bitSize = slave.SlaveMain.BitLengthOutput % 8;
            if (bitSize != 0)
            {
                bitSize = (slave.SlaveMain.BitLengthOutput/8 + 1)*8;
                _bitStartOutput = _bitStartOutput + bitSize;
            }
            else
            {
                _bitStartOutput = _bitStartOutput + slave.SlaveMain.BitLengthOutput;
            }
        }

        /// <summary>
        /// Writes Inputs and then Outputs. Each gets a ByteSize followed by per-slave entries,
        /// written with a running bit offset that starts again at 0.
        /// </summary>
        private static void AddProcessImage(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode,
            List<SlaveConfig> slaveList)
        {
            var xmlProcessImage =
                xmlWrapper.CreateNode(XmlNodeType.Element, "ProcessImage", "");

            var xmlInputs = xmlWrapper.CreateNode(XmlNodeType.Element, "Inputs",
                "");

            var bitLength = 0;
            var bitLengthSum = 0;
            var isExistMailBoxState = false;
            foreach (var slaveConfig in slaveList)
            {
                var temp = bitLength;
                slaveConfig.SlaveMain.GetBitSize(InOutputType.Input, ref bitLength);
                // GetBitSize adds to bitLength, so the difference is this slave's share. Each
                // share is converted to bytes on its own before it is summed.
                bitLengthSum += EtherCATUtility.BitToByte(bitLength - temp);
                if ((slaveConfig.SlaveMain.Device != null) &&
                    (slaveConfig.SlaveMain.Device.Mailbox.Exists) &&
                    (slaveConfig.SlaveMain.Device.FmmuMBoxState))
                    isExistMailBoxState = true;
            }
            // One extra input byte is added when any slave has a mailbox with FmmuMBoxState,
            // however many such slaves there are.
            if (isExistMailBoxState)
                bitLengthSum++;

            xmlWrapper.AppendNode(xmlInputs, "ByteSize", bitLengthSum);

            bitLength = 0;
            foreach (var slaveConfig in slaveList)
            {
                slaveConfig.SlaveMain.ProcessImageToXml("Inputs", xmlWrapper, xmlInputs, ref bitLength);
            }

            var xmlOutputs = xmlWrapper.CreateNode(XmlNodeType.Element,
                "Outputs", "");

            bitLength = 0;
            bitLengthSum = 0;
            foreach (var slaveConfig in slaveList)
            {
                var temp = bitLength;
                slaveConfig.SlaveMain.GetBitSize(InOutputType.Output, ref bitLength);
                bitLengthSum += EtherCATUtility.BitToByte(bitLength - temp);
            }
            xmlWrapper.AppendNode(xmlOutputs, "ByteSize", bitLengthSum);

            bitLength = 0;
            foreach (var slaveConfig in slaveList)
            {
                slaveConfig.SlaveMain.ProcessImageToXml("Outputs", xmlWrapper, xmlOutputs, ref bitLength);
            }

            xmlProcessImage.AppendChild(xmlInputs);
            xmlProcessImage.AppendChild(xmlOutputs);

            xmlNode.AppendChild(xmlProcessImage);
        }

        #endregion

        #endregion

        #region Enhancement MDP - SDK

        /// <summary>
        /// Applies the timeouts, builds the sync manager map through EtherCATUtility, and then
        /// fills the DC init-command data. It returns the sync manager map.
        /// </summary>
        public Dictionary<int, List<string>> InitilizeSlave(SlaveConfig slaveConfig)
        {
            SetValidateTimeout(slaveConfig);
            var dictSmlist = EtherCATUtility.SetTabSyncManagerConfig(this, slaveConfig);
            // Set dc parameters to init commands
            InitilizeSlaveDCClock(slaveConfig);

            return dictSmlist;
        }

        /// <summary>
        /// For a drive in DC mode and upstream connection set initCmd for DC parameters
        /// </summary>
        /// <param name="slaveConfig"></param>
        public void InitilizeSlaveDCClock(SlaveConfig slaveConfig)
        {
            DCClocksSlaveParam(slaveConfig);
        }

        /// <summary>
        /// Runs its body once per init command. With no commands, neither the DC cycle times nor
        /// any command data are touched.
        /// </summary>
        private void DCClocksSlaveParam(SlaveConfig slaveConfig)
        {
            if (slaveConfig == null)
                return;

            var cycleTime = Master.CycleTime;
            foreach (var initMain in slaveConfig.InitCmdsList)
            {
                if ((slaveConfig.SlaveMain.Device != null) &&
                    (slaveConfig.SlaveMain.Device.Physics.Equals("YY")))
                {
                    // CycleTime0 is the master cycle time times 1000 for a "YY" device and 0
                    // otherwise. CycleTime1 is always reset to 0.
                    slaveConfig.SlaveDC.CycleTime0 = cycleTime * 1000;
                }
                else
                {
                    slaveConfig.SlaveDC.CycleTime0 = 0;
                }
                slaveConfig.SlaveDC.CycleTime1 = 0;

                var initCmd = initMain.Value;

                if ((slaveConfig.SlaveMain.Device != null) &&
                    (slaveConfig.SlaveMain.Device.IsDc))
                {
                    // Calculate DC Parameters
                    var opMode = slaveConfig.SlaveMain.Device.Dc.ActiveOpMode;
                    // Recalculated for every init command, using the slave count from
                    // SlaveConfigListCount.
                    opMode.CalculateDcParameter(cycleTime, SlaveConfigListCount);

                    // isSync0 is true when bit 0x100 of AssignActivate is set. Only then is the
                    // start-time command filled.
                    var isSync0 = (opMode.AssignActivate & 0x100) != 0;

                    // Update command gallerex DC cycle time
                    if (initCmd.Comment.Equals("set dc cycle time"))
                    {
                        initCmd.Data = SlaveConfig.GetValue(opMode.FixedCycleTimeValue);
                        // The second value is the sync1 cycle minus the fixed cycle, plus the
                        // sync1 shift. For example, a fixed cycle of 1000, a sync1 cycle of 1500
                        // and a shift of 200 give 700, appended after 1000.
                        var value = (opMode.CycleTimeSync1 - opMode.FixedCycleTimeValue) + opMode.ShiftTimeSync1;
                        initCmd.Data += SlaveConfig.GetValue(value);
                    }

                    // Update command gallerex DC start time
                    if (initCmd.Comment.Equals("set dc start time"))
                    {
                        if (isSync0)
                        {
                            if (opMode.CycleTimeSync1 == 0)
                            {
                                // With no sync1 cycle, the start time is just the total shift.
                                // Otherwise the fixed cycle is added, so a fixed cycle of 1000 and
                                // a shift of 300 give 1300. A zero value is appended in both
                                // cases.
                                initCmd.Data = SlaveConfig.GetValue(opMode.TotalShiftTime);
                            }
                            else
                            {
                                initCmd.Data = SlaveConfig.GetValue(opMode.FixedCycleTimeValue + opMode.TotalShiftTime);
                            }
                            initCmd.Data += SlaveConfig.GetValue(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a map from sync manager number to PDO index strings. Inputs managers draw from
        /// the device's Tx list and Outputs managers from its Rx list. Other manager types get no
        /// entry here. Matched PDOs are marked with their manager.
        /// </summary>
        public Dictionary<int, List<string>> GetDCSmlistDictionary(SlaveConfig slave,
            Dictionary<int, SmDc> smDcList)
        {
            var dicSmList = new Dictionary<int, List<string>>();

            foreach (var smDc in smDcList.Values)
            {
                // The device must have an "SM n" entry for each number in smDcList, or this lookup
                // throws.
                var lSm = slave.SlaveMain.Device.SmList["SM " + smDc.No];
                Dictionary<long, RxTxPdoEtherCAT> rxTxPdoEthers;
                if (lSm.NameType == SmType.Inputs)
                {
                    rxTxPdoEthers = slave.SlaveMain.Device.TxPdoList;
                }
                else if (lSm.NameType == SmType.Outputs)
                {
                    rxTxPdoEthers = slave.SlaveMain.Device.RxPdoList;
                }
                else
                {
                    continue;
                }

                var pdoList = new List<string>();

                foreach (var rxTx in rxTxPdoEthers)
                {
                    var strRxTx = EtherCATDriveXmlWrapper.ToStringHexX(rxTx.Value.Index, 4);
                    foreach (var pdoObj in smDc.PdoList)
                    {
                        // A count of 0 or -1 means the key names a single index. A larger count
                        // names a range, so "0x1A00" with count 3 matches 0x1A00, 0x1A01 and
                        // 0x1A02.
                        if ((pdoObj.Value == -1) || (pdoObj.Value == 0))
                        {
                            if (pdoObj.Key.ToUpper().Equals(strRxTx.ToUpper()))
                            {
                                rxTx.Value.SelectInSm = smDc.No;
                                // The list follows the device's PDO order, not the order in
                                // smDcList. Entries are formatted as "0x" plus the upper-case hex
                                // digits.
                                pdoList.Add("0x" + pdoObj.Key.Substring(2).ToUpper());
                            }
                        }
                        else
                        {
                            Int32 index;
                            StringHelper.TryParseHexInt32(pdoObj.Key.Substring(2), out index);
                            for (var i = 0; i < pdoObj.Value; i++)
                            {
                                var value = EtherCATDriveXmlWrapper.ToStringHexX(index + i, 4);
                                if (value.ToUpper().Equals(strRxTx.ToUpper()))
                                {
                                    rxTx.Value.SelectInSm = smDc.No;
                                    pdoList.Add("0x" + value.Substring(2).ToUpper());
                                }
                            }
                        }
                    }
                }
                dicSmList.Add(smDc.No, pdoList);
            }

            // Sync managers that smDcList did not describe keep their lists from the process-image
            // map.
            foreach (var smNo in slave.SlaveMain.ProcessImageDictionary)
            {
                if (!dicSmList.ContainsKey(smNo.Key))
                {
                    dicSmList.Add(smNo.Key, smNo.Value);
                }
            }


            // sort
            var tempDicSmList = new Dictionary<int, List<string>>();
            // The result is rebuilt by inserting the keys in ascending sync manager number.
            var keySort = new List<int>();
            foreach (var k in dicSmList.Keys)
            {
                keySort.Add(k);
            }
            keySort.Sort();

            foreach (var key in keySort)
            {
                tempDicSmList.Add(key, dicSmList[key]);
            }

            return tempDicSmList;
        }

        // Chage Value for PdoAssignment
        public static string SetPdoAssigmentString(RxTxPdoEtherCAT rtx, SlaveConfig slave, SmEtherCAT sm)
        {
            var index = EtherCATDriveXmlWrapper.ToStringHex(rtx.Index, 4);
            // For the Gallerex vendor and the two listed product codes at a revision other than 1,
            // only indexes in the mapping list are assigned. Inputs and Outputs are then moved to
            // managers 3 and 2, whatever sm is. Revision 1 falls through to the plain check below.
            if (slave.SlaveMain.VendorID == Utility.GallerexVendorID)
            {
                if ((slave.SlaveMain.ProductCode == 198948) || (slave.SlaveMain.ProductCode == 198949))
                    if (slave.SlaveMain.Device.RevisionNo != 1)
                    {
                        if (!_enhancedMotionMappingList.Contains((int)rtx.Index))
                            return string.Empty;

                        if (rtx.Name.Equals("Inputs"))
                            rtx.SelectInSm = 3;

                        if (rtx.Name.Equals("Outputs"))
                            rtx.SelectInSm = 2;
                        return index;
                    }
            }
            // The plain rule: return the index only when the PDO's own sync manager equals
            // sm.NumSm, and otherwise return an empty string.
            if (rtx.Sm == sm.NumSm)
                return index;
            return string.Empty;
        }

        /// <summary>
        /// Edit Pdo assignMen in Form Slave Config
        /// </summary>
        /// <param name="processImageList"></param>
        /// <param name="rtx"></param>
        /// <param name="slave"></param>
        /// <param name="sm"></param>
        /// <returns></returns>
        public static string SetPdoAssigmentStringEdit(List<string> processImageList, RxTxPdoEtherCAT rtx,
            SlaveConfig slave, SmEtherCAT sm)
        {
            var index = EtherCATDriveXmlWrapper.ToStringHex(rtx.Index, 4);
            // The index is returned only when the process-image list already contains it. The
            // Gallerex branch returns the same index but also moves Inputs and Outputs to managers
            // 3 and 2.
            if ((processImageList != null) && (processImageList.Count != 0) && (processImageList.Contains(index)))
            {
                if (slave.SlaveMain.VendorID == Utility.GallerexVendorID)
                {
                    // GallerexSpecial
                    if (rtx.Name.Equals("Inputs"))
                        rtx.SelectInSm = 3;

                    if (rtx.Name.Equals("Outputs"))
                        rtx.SelectInSm = 2;
                    return index;
                }

                return index;
            }
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Disposes every slave and then empties the list. The list object itself is kept.
        /// </summary>
        public void ClearSlaveConfigList()
        {
            foreach (var slave in SlaveConfigList)
            {
                slave.Dispose();
            }
            SlaveConfigList.Clear();
        }

        /// <summary>
        /// Disposes the values of both default command lists. The lists themselves are not emptied
        /// here.
        /// </summary>
        public void ClearInitCmds()
        {
            foreach (var item in InitCmds.MainInitCmdsList)
            {
                item.Value.Dispose();
            }

            foreach (var item in InitCmds.SlaveInitCmdsList)
            {
                item.Value.Dispose();
            }
        }
    }
}
