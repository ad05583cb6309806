using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.EtherCAT;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.Model.Errors;
using SyreLio.EtherCATConfig.Model.Topology;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Action.TargetCreation;
using SyreLio.Workspace.Model;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.ProductInfo;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using Common.Logging;
using DriveInfo = SyreLio.EtherCAT.ConfigurationFile.DriveInfo;

namespace SyreLio.EtherCATConfig.Command
{
    /// <summary>
    /// Holds the master-handle workflow and the slave-list building used by the EtherCAT
    /// configuration commands. Derived classes can use its protected members and override its
    /// virtual worker handlers. Every instance method reads EtherCATToolModel, so that property has
    /// to be assigned before the first call.
    /// </summary>
    public class EtherCATConfigCommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATConfigCommand));
        
        /// <summary>
        /// Passed unchanged as the service argument of every AddCoEObject call in this class.
        /// </summary>
        private const byte Service = 2;
        /// <summary>
        /// Serves two roles. It is the timeout passed to AddCoEObject in the object-dictionary
        /// reads, and it is the sleep interval in milliseconds while CompareAnalysis polls for the
        /// user's compare decision.
        /// </summary>
        private const int Timeout = 1000;

        /// <summary>
        /// Last error code from an EtherCATClient or EtherCAT_Utils call. Almost every method
        /// overwrites it, so read it right after the call that set it. A later helper such as
        /// SlaveODDestroyObject replaces the value.
        /// </summary>
        protected int Err;
        protected MaestroTargetModel MaestroTarget;
        /// <summary>
        /// Created on first use by StartProgressBackground and reused afterwards. Its DoWork
        /// handler blocks on WorkerLock until StopProgressBackground cancels it and pulses the
        /// lock.
        /// </summary>
        protected BackgroundWorker worker;
        /// <summary>
        /// Handle of the slave object dictionary that is currently open. ODCreateAllObject and
        /// ReadPDOMapped2 create it, GetSMData and ReadPDOMapped2 read through it, and
        /// SlaveODDestroyObject releases it. It is one field for all slaves, so only one dictionary
        /// handle is held at a time, and reads through it must follow a successful create.
        /// </summary>
        private int _phObject;
        /// <summary>
        /// Monitor object shared by WorkerDoWork, which waits on it, and StopProgressBackground,
        /// which pulses it.
        /// </summary>
        protected object WorkerLock = new object();

        public EtherCATConfigCommand()
        {
            IsAborting = false;
        }

        /// <summary>
        /// Session state that nearly every method reads and writes, including the master handle, IP
        /// address, slave configuration list, cycle times and status flags. StatusICommand on it is
        /// the success flag through which nested commands and the methods here report back.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel { get; set; }

        /// <summary>
        /// Only Abort sets this flag in this class, and nothing here resets it.
        /// </summary>
        public bool IsAborting { get; set; }

        /// <summary>
        /// Скан сети
        /// Создание новой конфигурации
        /// </summary>
        protected bool StartScanAndCreateNewConfig()
        {
            // Captured for the duration log, which is written only on the success path.
            DateTime startTime = DateTime.Now;

            // Passing true asks StartClientAndMaster to stop a master that is already running
            // instead of synchronising with it. This happens before the scan creates its own
            // master handle.
            if (!StartClientAndMaster(true))
            {
                // StatusICommand is cleared so that a caller checking the model flag also sees the
                // failure, not only one checking the return value.
                EtherCATToolModel.StatusICommand = false;
                return false;
            }
            if (!ScanAndCreateNewConfig())
            {
                EtherCATToolModel.StatusICommand = false;
                return false;
            }

            // Both events run only after a successful rebuild, so the tree and the mailbox view
            // are refreshed from the finished slave list.
            EtherCATToolModel.InvokeUpdateTreeEvent(EventArgs.Empty);
            EtherCATToolModel.InvokeCancelMailboxOldSelectSlaveEvent(EventArgs.Empty);

            #region Change logic

            // Reached only when both the start and the scan succeeded, so failed runs are not
            // timed.
            TimeHelper.LogDuration(Log, "StartScanAndCreateNewConfig", startTime);

            return true;

            #endregion
        }

        /// <summary>
        /// Скан сети
        /// Создание новой конфигурации
        /// </summary>
        protected bool ScanAndCreateNewConfig()
        {
            DateTime startTime = DateTime.Now;
            // Cleared first and set back to true only at the very end, so any early return leaves
            // the model marked as not fully configured.
            EtherCATToolModel.FullConfiguration = false;

            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.Start, Resources.Starting);

            // A fresh master handle replaces MasterHandle even though StartClientAndMaster has
            // already created one. ConnectMaster and the scan below use this new handle.
            if (!CreateMaster())
            {
                return false;
            }

            // ConnectMaster treats an already-connected master as success, so this call does not
            // fail when the link is still up.
            if (!ConnectMaster(EtherCATToolModel))
            {
                return false;
            }

            // The connect-done trace is written only when StartClientAndMaster did not find an
            // online master.
            if (!EtherCATToolModel.OnlineMaster)
            {
                EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.Connected_Master_Done, Resources.Starting);
            }

            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.Scan_Bus_Start, Resources.Starting);

            // Filled by the scan with one DriveInfo per bus position. Keys are zero-based
            // positions in bus order.
            var newScanDriverList = new Dictionary<int, DriveInfo>();
            if (!GetNewScanDriverList(EtherCATToolModel, EtherCATToolModel.MasterHandle, newScanDriverList))
            {
                return false;
            }

            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.Scan_Bus_Done, Resources.Starting);
            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.Update_tree_Start, Resources.Starting);
            // The watchdog is enabled for every configuration built from a new scan.
            EtherCATToolModel.ConfigMain.Master.WatchdogState = WatchdogStateEnum.Enable;

            // The count comes from the scan, not from the ESI matching below. It can therefore
            // differ from the final SlaveConfigList size, which InsertDeviceListNew sets again.
            EtherCATToolModel.ConfigMain.SlaveConfigListCount = newScanDriverList.Count;
            if (EtherCATToolModel.ConfigMain.SlaveConfigListCount > 0)
            {
                int countSlave = EtherCATToolModel.ConfigMain.SlaveConfigListCount;
                bool isPmas = EtherCATToolModel.GMASTarget.IsPMAS();
                uint mailboxCycleTime;
                // The default cycle time and mailbox cycle time depend on whether the target is a
                // PMAS and on how many slaves were found. InsertDeviceListNew computes the same
                // defaults again from the list it receives.
                EtherCATToolModel.CycleTime = Utility.CycleAndMailboxCycleTimeDefault(isPmas, countSlave, out mailboxCycleTime);
                EtherCATToolModel.MBCycleTime = mailboxCycleTime;
                EtherCATToolModel.ConfigMain.Master.DefaultCycleTime = true;
            }


            // Runs the ESI matching, which may loop through ESI import dialogs. A false result
            // means the user cancelled or an import failed.
            if (!InsertDeviceListAndImportEsiFile(newScanDriverList))
            {
                return false;
            }

            EtherCATToolModel.FullConfiguration = true;

            TimeHelper.LogDuration(Log, "ScanAndCreateNewConfig", startTime);

            return true;
        }

        /// <summary>
        /// Builds the slave list. While InsertDeviceListNew answers 2 (an ESI import is needed), it
        /// runs ImportEtherCATConfigFileCommand and tries again. Codes: 0 means the user cancelled,
        /// 1 means every slave was placed, and 2 means import and retry. Example: the first pass
        /// gives 2, the import succeeds and the second pass gives 1, so the method returns true.
        /// Each retry starts from an empty SlaveConfigList because InsertDeviceListNew clears it.
        /// </summary>
        public bool InsertDeviceListAndImportEsiFile(Dictionary<int, DriveInfo> newScanDriverList)
        {
            int err = InsertDeviceListNew(newScanDriverList);
            if (err == 0)
            {
                EtherCATToolModel.InvokeUpdateTreeEvent(EventArgs.Empty);
                // On cancel the tree is refreshed to show the cleared or partial list, and
                // StatusICommand is set false for the caller.
                EtherCATToolModel.StatusICommand = false;
                return false;
            }
            while (err == 2)
            {
                ICommand command = CommandRepository.Instance.GetCommand(typeof(ImportEtherCATConfigFileCommand));
                // The import command reports back only through EtherCATToolModel.StatusICommand,
                // which is checked next.
                command.Execute(EtherCATToolModel);

                if (!EtherCATToolModel.StatusICommand)
                {
                    EtherCATToolModel.InvokeUpdateTreeEvent(EventArgs.Empty);
                    return false;
                }

                err = InsertDeviceListNew(newScanDriverList);
                if (err == 0)
                {
                    EtherCATToolModel.InvokeUpdateTreeEvent(EventArgs.Empty);
                    EtherCATToolModel.StatusICommand = false;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Создание и запуск мастера
        /// </summary>
        /// <param name="onlyOffline">true - мастер остановится, если он уже запущен,false - иначе будет произведена синхронизация</param>
        /// <returns></returns>
        public bool StartClientAndMaster(bool onlyOffline = false)
        {
            if (EtherCATToolModel.OfflineMode)
            {
                return false;
            }

            // On failure no master is created. ExitConfigurator is raised because no later step
            // can run without a client.
            Err = EtherCATClient.StartClientEx(EtherCATToolModel.IpAddress, 5000);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("StartClientEx", Err, string.Empty);
                EtherCATToolModel.ConfigMain.ExitConfigurator = true;
                return false;
            }

            // Create Master
            CreateMaster();

            // 0 is stopped, 1 is started, and 2 is the marker IsMasterStarted uses when the state
            // is unknown.
            int masterState = IsMasterStarted();
            if (masterState == 2)
            {
                return true;
            }
            if (masterState == 1)
            {
                if (onlyOffline)
                {
                    // StopMaster acts only when OnlineMaster is already true at this point,
                    // because the flag is set to false only after this call.
                    StopMaster(false);
                    EtherCATToolModel.OnlineMaster = false;
                }
                else
                {
                    // With the running master kept, GetGallerexDriveParameter reads device names
                    // from the live slaves into the current configuration.
                    EtherCATToolModel.OnlineMaster = true;

                    // Синхронизация
                    GetGallerexDriveParameter();
                }

            }
            if (masterState == 0)
            {
                EtherCATToolModel.OnlineMaster = false;
            }
            return true;
        }

        /// <summary>
        /// Connects the given model's master handle to its network card. Error 0 and 0x8009
        /// (already connected) both count as success, so callers can invoke it before each
        /// operation without checking the current link. It is static and works on the passed model,
        /// which lets the static scan helpers reuse it.
        /// </summary>
        public static bool ConnectMaster(EtherCATConfigToolModel cnt)
        {
            int timeout = 0; // Infinite
            string netCardName = cnt.NetworkCard;

            int err = EtherCATClient.ConnectMaster(cnt.MasterHandle, timeout, netCardName, string.Empty);
            switch (err)
            {
                case 0:
                    break;
                case 0x8009: //32777  ALREADY_CONNECTED
                    break;
                default:
                    cnt.EtherCATErrors.ShowErrorTextMessage("ConnectMaster", err, string.Empty);
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Создание мастера
        /// </summary>
        /// <returns></returns>
        protected bool CreateMaster()
        {
            uint pMasterHandle = 0;
            Err = EtherCATClient.CreateMaster(ref pMasterHandle);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("CreateMaster", Err, string.Empty);
                if (Err == 0x8003) // NOT_INITIALIZED
                {
                    Err = EtherCATClient.StopClient();
                }
                return false;
            }
            EtherCATToolModel.MasterHandle = pMasterHandle;
            return true;
        }

        /// <summary>
        /// Запущен ли мастер
        /// </summary>
        protected int IsMasterStarted()
        {
            if (EtherCATToolModel.MasterHandle == 0)
            {
                return 2;
            }
            byte bStarted = 0;
            Err = EtherCATClient.IsMasterStarted(EtherCATToolModel.MasterHandle, ref bStarted);
            if (Err == 0x8003) // NOT_INITIALIZED
            {
                if (CreateMaster())
                {
                    Err = EtherCATClient.IsMasterStarted(EtherCATToolModel.MasterHandle, ref bStarted);
                }
                else
                {
                    return 2;
                }
            }
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("IsMasterStarted", Err, string.Empty);
                return 2;
            }

            return bStarted;
        }

        /// <summary>
        /// Stops and frees the master only if this session believes it is online. Otherwise it
        /// returns true without any client call.
        /// </summary>
        protected bool StopMaster(bool isMessage = true)
        {
            if (!EtherCATToolModel.OnlineMaster)
            {
                return true;
            }

            return StopMasterAlways(isMessage);
        }

        /// <summary>
        /// Stops the master without checking OnlineMaster, in a fixed order: connect, request
        /// master state 0x01, stop cyclic operation, disconnect, free. A failed state request is
        /// only written to output and the sequence continues. A failure in any later step returns
        /// false and skips the steps after it. isMessage controls pop-ups for those later steps
        /// only.
        /// </summary>
        protected bool StopMasterAlways(bool isMessage)
        {
            if (!ConnectMaster(EtherCATToolModel))
            {
                return false;
            }

            Err = EtherCATClient.RequestMasterState(EtherCATToolModel.MasterHandle, 0x01);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorOutput("RequestMasterState", Err);
            }

            Err = EtherCATClient.StopCyclicOperation(EtherCATToolModel.MasterHandle);
            if (Err != 0)
            {
                if (isMessage)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("StopCyclicOperation", Err, string.Empty);
                }
                return false;
            }

            Err = EtherCATClient.DisconnectMaster(EtherCATToolModel.MasterHandle);
            if (Err != 0)
            {
                if (isMessage)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("DisconnectMaster", Err, string.Empty);
                }
                return false;
            }

            Err = EtherCATClient.FreeMaster(EtherCATToolModel.MasterHandle);
            if (Err != 0)
            {
                if (isMessage)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("FreeMaster", Err, string.Empty);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the bus and fills driveList with one DriveInfo per position, keyed by zero-based
        /// position. The slave count comes from the hot-plug routine when the target personality
        /// has the PI_MANAGER2 or PI_MANAGER3 feature, and from SSGetSlaveCount otherwise. For each
        /// position a 128-byte SII image gives vendor, product, revision and device state, and the
        /// name comes from a matching ESI device when ConfigXml.ListXmlWrapper is loaded. A read
        /// failure, zero slaves or a zero vendor ID returns false, and driveList then keeps the
        /// positions already read.
        /// </summary>
        public static bool GetNewScanDriverList(EtherCATConfigToolModel cnt, uint pMasterHandle, Dictionary<int, DriveInfo> driveList)
        {
            int err;

            DateTime startTime = DateTime.Now;

            short slaveCount = 0;

            bool isMaestroPersonality = false;
            // The personality is looked up from the GMAS target's Version. A null result after the
            // cast selects the plain slave count below.
            MaestroPersonality maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.GMAS, cnt.GMASTarget.Version) as MaestroPersonality;
            if (maestroPersonality != null)
            {
                isMaestroPersonality = maestroPersonality.ContainesFeature(SyreLio.Core.Base.Strings.NotationConventions.MaestroFeatureVersion_PI_MANAGER2) ||
                                       maestroPersonality.ContainesFeature(SyreLio.Core.Base.Strings.NotationConventions.MaestroFeatureVersion_PI_MANAGER3);
            }

            if (isMaestroPersonality)
            {
                if (!GetSlaveCountHotPlug(cnt, pMasterHandle, out slaveCount))
                {
                    return false;
                }
            }
            else
            {
                err = EtherCATClient.SSGetSlaveCount(pMasterHandle, ref slaveCount);
                if (err != 0)
                {
                    cnt.EtherCATErrors.ShowErrorTextMessage("SSGetSlaveCount", err, string.Empty);
                    return false;
                }
            }

            // An empty bus is reported in a message box and treated as a failed scan.
            if (slaveCount == 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MessageBox, true, "NoSlavesBus");

                return false;
            }

            for (short position = 0; position < slaveCount; position++)
            {
                // Slaves are addressed by position. position is zero-based and is passed
                // by ref as the slave id.
                short slaveAlias = position;
                // SII image buffer; only its first 28 bytes are read below.
                var content = new byte[128];

                err = EtherCAT_Utils.SSGetSIIContentByPosIndex(pMasterHandle, 1, ref slaveAlias, ref content);

                if (err != 0)
                {
                    Log.Debug(" *************** ERROR 3 GetNewScanDriverList num slave=" + position);

                    // Up to three retries. Each one disconnects and reconnects the master before
                    // reading the same position again, and the loop stops at the first attempt
                    // where err is 0.
                    for (int i = 0; i < 3; i++)
                    {
                        err = EtherCATClient.DisconnectMaster(pMasterHandle);
                        if (EtherCATConfigCommand.ConnectMaster(cnt))
                        {
                            err = EtherCAT_Utils.SSGetSIIContentByPosIndex(pMasterHandle, 1, ref slaveAlias, ref content);
                        }
                        if (err == 0)
                        {
                            break;
                        }
                    }
                }

                if (err != 0)
                {
                    // The message shows the position as 1001 + position, so position 0 appears as
                    // 1001 and position 4 as 1005.
                    cnt.EtherCATErrors.ShowErrorTextMessage("SSGetSIIContentByPosIndex", err, Resources.Physical_Address_ + (1001 + position).ToString(CultureInfo.InvariantCulture));

                    err = EtherCATClient.DisconnectMaster(pMasterHandle);
                    if (err != 0)
                    {
                        cnt.EtherCATErrors.ShowErrorTextMessage("DisconnectMaster", err, string.Empty);
                    }

                    return false;
                }

                // Fixed byte offsets in the SII image: vendor at 16, product at 20 and revision at
                // 24, each a 32-bit value, and device state as a 16-bit value at 2. BitConverter
                // reads them in the machine's byte order.
                uint vendorId = BitConverter.ToUInt32(content, 16);
                uint product = BitConverter.ToUInt32(content, 20);
                uint revision = BitConverter.ToUInt32(content, 24);
                ushort devState = BitConverter.ToUInt16(content, 2);

                // Without loaded ESI files the name is built with no device. Otherwise the first
                // ESI file with the same vendor ID whose DeviceList has the product/revision key
                // supplies the device.
                List<EtherCATDriveXmlWrapper> esiFiles = ConfigXml.ListXmlWrapper;
                if (esiFiles == null)
                {
                    string name = EtherCATConfigToolModel.GetSlaveName(position, vendorId, null);
                    // The second argument is the negated position, so position 3 is stored as -3.
                    var driveInfo = new DriveInfo(name, -position, vendorId, product, revision, devState);
                    driveList.Add(position, driveInfo);
                }
                else
                {
                    DeviceEtherCAT device = null;
                    // A zero vendor ID stops the whole scan with a log entry and no message to the
                    // user. The positions read so far stay in driveList.
                    if (vendorId == 0)
                    {
                        Log.Error("vendorId is null");
                        return false;
                    }

                    string key = Utility.GetSlaveKey(product, revision);
                    foreach (EtherCATDriveXmlWrapper esiFile in esiFiles)
                    {
                        if (vendorId == esiFile.Vendor.Id)
                        {
                            if (esiFile.DeviceList.ContainsKey(key))
                            {
                                device = esiFile.DeviceList[key];
                                break;
                            }
                        }
                    }
                    string name2 = EtherCATConfigToolModel.GetSlaveName(position, vendorId, device);
                    var driveInfo2 = new DriveInfo(name2, -position, vendorId, product, revision, devState);
                    driveList.Add(position, driveInfo2);
                }
            }
            TimeHelper.LogDuration(Log, "GetNewScanDriverList", startTime);
            return true;
        }

        /// <summary>
        /// Fills a new SlaveConfig for the slave at AutoIncAddr in this order: sets validation
        /// timeouts, reads two bytes at 0x0140 to set PdiValidationData, then lets InitialNewDevice
        /// bind the ESI device from selectSlaveVisiting. InitSlaveConfigData runs only when that
        /// left a Device on the slave.
        /// </summary>
        public void InsertDevice(SlaveConfig slaveconf, string name, SlaveVisiting selectSlaveVisiting, bool onSelect = true)
        {
            DateTime startTime = DateTime.Now;
            int number = slaveconf.SlaveMain.AutoIncAddr;
            EtherCATToolModel.SetValidateTimeout(slaveconf);
            // Runs before InitialNewDevice and reads the live slave through the master handle. If
            // the slave cannot be read, only an error message results and the zero buffer is
            // compared.
            SetPdiValidationData(slaveconf, name, selectSlaveVisiting, number);

            slaveconf.InitialNewDevice(name, number,EtherCATToolModel.ConfigMain, selectSlaveVisiting);
            if (slaveconf.SlaveMain.Device != null)
            {

                EtherCATToolModel.InitSlaveConfigData(slaveconf);
            }

            TimeHelper.LogDuration(Log, "InsertDevice", startTime);
        }

       

        /// <summary>
        /// Reads two bytes at 0x0140 from the slave and compares their hex text with the first four
        /// characters of the ESI Eeprom ConfigData for the selected product/revision. On a match
        /// the ESI value is kept; on a mismatch a message is written and the online value is stored
        /// instead. If the key is missing from the ESI DeviceList, PdiValidationData is not set.
        /// ConfigData must have at least four characters for the Substring call.
        /// </summary>
        private void SetPdiValidationData(SlaveConfig slaveconf, string name, SlaveVisiting selectSlaveVisiting, int number)
        {
            byte[] buffer = new byte[2];
            // Negating the number turns an auto-increment address of -2 into slave ID 2.
            short pSlaveId = (short)(-number);
            Err = EtherCAT_Utils.ReadMemoryByPosIndex(EtherCATToolModel.MasterHandle, 1, new[] { pSlaveId }, (short)0x0140, (short)2, ref buffer);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("ReadMemoryByPosIndex", Err, string.Empty);
            }

            string productCodeAndRevision = Utility.GetSlaveKey((uint)selectSlaveVisiting.ProductCodeLong, (uint)selectSlaveVisiting.RevisionNumberLong);
            if (selectSlaveVisiting.DriveXmlWrapper.DeviceList.ContainsKey(productCodeAndRevision))
            {
                var c = selectSlaveVisiting.DriveXmlWrapper.DeviceList[productCodeAndRevision].Eeprom.ConfigData;
                string esiDataEcat = c.Substring(0, 4);
                // The online text is the hex of buffer[0] followed by buffer[1], the same order as
                // the four ESI characters it is compared with.
                string onlineDataFmmu = Utility.ToStringHexValueOnly(buffer[0], 2) + Utility.ToStringHexValueOnly(buffer[1], 2);
                if (!esiDataEcat.Equals(onlineDataFmmu))
                {
                    EtherCATToolModel.EtherCATErrors.ShowtextOutput(string.Format(Resources.PDI_control_online_offline_values_mismatch, name));
                    slaveconf.PdiValidationData = onlineDataFmmu;
                }
                else
                {
                    slaveconf.PdiValidationData = esiDataEcat;
                }
            }
        }

        /// <summary>
        /// Makes the first DC-capable slave in list order the reference clock (1) and sets 0 on
        /// every slave after it. Slaves before it are left as they are. Example: [A not DC, B DC, C
        /// DC] gives A unchanged, B = 1 and C = 0. Every slave checked before the reference is
        /// found needs a non-null Device. Afterwards the mailbox cycle time and the process image
        /// are recomputed for the new list.
        /// </summary>
        public void SetDefaultAfterScan()
        {
            DateTime startTime = DateTime.Now;
            bool bFirstDC = true;
            foreach (SlaveConfig sl in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                if (bFirstDC)
                {
                    if (sl.SlaveMain.Device.IsDc)
                    {
                        sl.SlaveDC.ReferenceClock = 1;
                        bFirstDC = false;
                    }
                }
                else
                {
                    sl.SlaveDC.ReferenceClock = 0;
                }
            }

            EtherCATToolModel.SetMailboxCycleTime();
            EtherCATToolModel.ConfigMain.UpdateGallerexPI();

            TimeHelper.LogDuration(Log, "SetDefaultAfterScan", startTime);
        }
     

        /// <summary>
        /// Converts the configured InitialMasterState into the byte value of EtherCATState. Any
        /// value outside the five listed states falls back to OPERATIONAL.
        /// </summary>
        public byte GetMasterState()
        {
            byte masterState;
            switch (EtherCATToolModel.ConfigMain.Master.InitialMasterState)
            {
                case (EtherCATState.INIT):
                    masterState = (byte)EtherCATState.INIT;
                    break;
                case (EtherCATState.PRE_OPERATIONAL):
                    masterState = (byte)EtherCATState.PRE_OPERATIONAL;
                    break;
                case (EtherCATState.SAFE_OPERATIONAL):
                    masterState = (byte)EtherCATState.SAFE_OPERATIONAL;
                    break;
                case (EtherCATState.OPERATIONAL):
                    masterState = (byte)EtherCATState.OPERATIONAL;
                    break;
                case (EtherCATState.BOOTSTRAP):
                    masterState = (byte)EtherCATState.BOOTSTRAP;
                    break;
                default:
                    masterState = (byte)EtherCATState.OPERATIONAL;
                    break;
            }
            return masterState;
        }

        /// <summary>
        /// Classifies a new scan against the configured slaves. CompareAuto comes first: a position
        /// with a different vendor or product, a revision change on a slave whose vendor is not
        /// Utility.GallerexVendorID, or a size change where an extra slave has one of the listed
        /// IDs. After that come EsiMissing, RevisionChange, CompareModular for other size changes,
        /// and CompareCan when nothing differs. list is filled only for EsiMissing (slave names)
        /// and RevisionChange (old and new revisions); otherwise it stays empty.
        /// </summary>
        public ScanAccept CompareDriveList(Dictionary<int, DriveInfo> newScanDriverList, Dictionary<int, DriveInfo> driveListConfig, out List<string> list)
        {
            list = new List<string>();
            var tempList = new List<string>();
            var warningList = new List<string>();
            bool isModular = false;
            // Keys are zero-based positions, so with 3 configured and 4 scanned slaves only key 3
            // is extra. If that slave has one of the listed vendor/product IDs, the result is
            // CompareAuto at once. Otherwise isModular stays true and the shared positions 0 to 2
            // are still compared below.
            if (newScanDriverList.Count != driveListConfig.Count)
            {
                isModular = true;
                if (newScanDriverList.Count > driveListConfig.Count)
                {
                    foreach (var keyValuePair in newScanDriverList)
                    {
                        if (keyValuePair.Key >= driveListConfig.Count)
                        {
                            // Extra slaves at the end of the longer list count as an ordinary
                            // (auto) change when any of them has the Gallerex vendor ID or one of
                            // the two listed vendor/product pairs. Only if none match is the size
                            // change treated as a modular device change.
                            if (keyValuePair.Value.VendorId == Utility.GallerexVendorID ||
                                (keyValuePair.Value.VendorId == 0x83 && keyValuePair.Value.Product == 7) ||
                                (keyValuePair.Value.VendorId == 0x1B9 && keyValuePair.Value.Product == 2))
                            {
                                isModular = false;
                            }
                        }
                    }
                }
                else
                {
                    // When the scan found fewer slaves, the configured entries beyond the scan
                    // count are checked the same way.
                    foreach (var keyValuePair in driveListConfig)
                    {
                        if (keyValuePair.Key >= newScanDriverList.Count)
                        {
                            if (keyValuePair.Value.VendorId == Utility.GallerexVendorID ||
                                (keyValuePair.Value.VendorId == 0x83 && keyValuePair.Value.Product == 7) ||
                                (keyValuePair.Value.VendorId == 0x1B9 && keyValuePair.Value.Product == 2))
                            {
                                isModular = false;
                            }
                        }
                    }
                }

                if (!isModular)
                {
                    return ScanAccept.CompareAuto;
                }
            }

            bool isChangeRev = false;
            bool isNewRev = false;
            // Entries are paired by equal key in a nested loop, so only positions present in both
            // lists are compared. The first vendor or product difference returns CompareAuto
            // without looking further.
            foreach (var keyValuePair in newScanDriverList)
            {
                foreach (var valuePair in driveListConfig)
                {
                    if (valuePair.Key == keyValuePair.Key)
                    {
                        if (valuePair.Value.VendorId != keyValuePair.Value.VendorId)
                        {
                            return ScanAccept.CompareAuto;
                        }
                        if (valuePair.Value.Product != keyValuePair.Value.Product)
                        {
                            return ScanAccept.CompareAuto;
                        }
                        if (valuePair.Value.Revision != keyValuePair.Value.Revision)
                        {
                            // A Gallerex slave now reporting revision 1 is listed as missing an
                            // ESI. Any other Gallerex revision change is listed with old and new
                            // hex revisions. A revision change on a device from another vendor
                            // forces CompareAuto.
                            if (valuePair.Value.VendorId == Utility.GallerexVendorID && keyValuePair.Value.Revision == 1)
                            {
                                isNewRev = true;
                                warningList.Add(EtherCATToolModel.GetSlaveNameById(keyValuePair.Key));
                            }
                            else if (valuePair.Value.VendorId == Utility.GallerexVendorID)
                            {
                                string slaveName = EtherCATToolModel.GetSlaveNameById(valuePair.Key);
                                string oldRev = slaveName + @" old revision: " + HexAndUintName(valuePair.Value.Revision);
                                string newRev = @"new revision: " + HexAndUintName(keyValuePair.Value.Revision);
                                string str = oldRev + @"  " + newRev;
                                isChangeRev = true;
                                tempList.Add(str);
                            }
                            else
                            {
                                return ScanAccept.CompareAuto;
                            }
                        }
                    }
                }
            }
            // EsiMissing wins over RevisionChange when both kinds were seen. list then holds only
            // the names of the EsiMissing slaves.
            if (isNewRev)
            {
                list = warningList;
                return ScanAccept.EsiMissing;
            }
            if (isChangeRev)
            {
                list = tempList;
                return ScanAccept.RevisionChange;
            }
            if (isModular)
            {
                return ScanAccept.CompareModular;
            }
            return ScanAccept.CompareCan;
        }

        /// <summary>
        /// Formats a revision as eight hex digits through EtherCATDriveXmlWrapper.ToStringHex for
        /// the revision-change lines.
        /// </summary>
        private string HexAndUintName(uint value)
        {
            return EtherCATDriveXmlWrapper.ToStringHex(value, 8);
        }

        /// <summary>
        /// Rebuilds SlaveConfigList from driveList. It returns 0 when the user cancels, 2 when the
        /// user asks to import an ESI file, and 1 when the list is complete. Each slave is looked
        /// up by vendor and product/revision key in the ESI files that SetEtherCATDriveList
        /// returns. When only the revision is unknown, the user can pick another revision of the
        /// same product, import an ESI file or cancel. Slaves still without a device are collected
        /// into one unknown-device message, and reference clock and mailbox defaults are applied
        /// only on the 1 path.
        /// </summary>
        public int InsertDeviceListNew(Dictionary<int, DriveInfo> driveList)
        {
            DateTime startTime;
            startTime = DateTime.Now;

            List<EtherCATDriveXmlWrapper> esiFiles = EtherCATToolModel.ConfigMain.SetEtherCATDriveList(driveList);
            TimeHelper.LogDuration(Log, "End Read need ESI files - ListXmlWrapper", startTime);

            startTime = DateTime.Now;
            if (EtherCATToolModel.ConfigMain.SlaveConfigList.Count > 0)
            {
                // The list is emptied on every call, so a retry after an ESI import starts clean.
                // A 0 or 2 return leaves behind only the slaves placed before the stop.
                EtherCATToolModel.ConfigMain.SlaveConfigList.Clear();
            }

            string strNewESIFileRequired = string.Empty;
            string strOldEsi = string.Empty;
            string oldWarnStr = string.Empty;
            DeviceEtherCAT oldSelectedDevice = null;
            if (driveList.Count > 0)
            {
                int countSlave=driveList.Count;
                bool isPmas = EtherCATToolModel.GMASTarget.IsPMAS();
                uint mailboxCycleTime;
                EtherCATToolModel.CycleTime = Utility.CycleAndMailboxCycleTimeDefault(isPmas, countSlave, out mailboxCycleTime);
                EtherCATToolModel.MBCycleTime = mailboxCycleTime;
                EtherCATToolModel.ConfigMain.Master.DefaultCycleTime = true;
            }

            foreach (KeyValuePair<int, DriveInfo> keyValuePair in driveList)
            {
                DeviceEtherCAT device = null;
                EtherCATDriveXmlWrapper esiFile = null;
                // A zero vendor ID skips all lookup, so that slave gets no device and no
                // SlaveConfig.
                if (keyValuePair.Value.VendorId != 0)
                {
                    string key = Utility.GetSlaveKey(keyValuePair.Value.Product, keyValuePair.Value.Revision);
                    foreach (EtherCATDriveXmlWrapper esiFileList in esiFiles)
                    {
                        if (keyValuePair.Value.VendorId == esiFileList.Vendor.Id)
                        {
                            if (esiFileList.DeviceList.ContainsKey(key))
                            {
                                device = esiFileList.DeviceList[key];
                                esiFile = esiFileList;
                                break;
                            }
                        }

                    }


                    // Fallback when no ESI file has the exact revision. Devices with the same
                    // vendor and product code are collected per ESI file, each one is also added
                    // to the warning list, and the first file with at least one candidate is used.
                    if (device == null)
                    {
                        DeviceEtherCAT tempDevice = null;
                        foreach (EtherCATDriveXmlWrapper esiFileList in esiFiles)
                        {
                            var list = new List<DeviceEtherCAT>();
                            foreach (DeviceEtherCAT dev in esiFileList.DeviceList.Values)
                            {
                                if (keyValuePair.Value.VendorId == esiFileList.Vendor.Id &&
                                    dev.ProductCode == keyValuePair.Value.Product)
                                {
                                    #region test

                                    string warningText = @"Type " + dev.Type + @"Revision " + string.Format(Resources.Device_with_new_revision, dev.Type,
                                                      @"0x" + Utility.ToStringHexValueOnly(dev.RevisionNo, 8), dev.RevisionNo);
                                    EtherCATToolModel.AddInWarningList(warningText);
                                    #endregion

                                    list.Add(dev);
                                }
                            }
                            if (esiFile != null)
                            {
                                break;
                            }
                            if (list.Count > 0)
                            {
                                // The first candidate only names the product in the message. The
                                // device actually used comes from the user's choice in the
                                // revision dialog.
                                tempDevice = list[0];
                                string tempName = tempDevice.Name.Replace(". ", ".");
                                if (keyValuePair.Value.VendorId == Utility.GallerexVendorID)
                                {
                                    // For Gallerex devices the name is cut before "Boot Rev:" or
                                    // "Rev:" so the warning names the product, not a revision. A
                                    // match at position 0 is not cut.
                                    int n = tempName.IndexOf("Boot Rev:", StringComparison.Ordinal);
                                    if (n == -1)
                                    {
                                        n = tempName.IndexOf("Rev:", StringComparison.Ordinal);
                                    }
                                    if (n > 0)
                                    {
                                        tempName = tempName.Substring(0, n);
                                    }
                                }
                                // Upgrade
                                string warnStr = string.Format(Resources.The_revision_device, tempName);
                                warnStr += Resources.Was_not_recognized;
                                #region test

                                EtherCATToolModel.AddInWarningList(warnStr);
                                #endregion

                                warnStr += Resources.It_is_strongly_recommended;
                                warnStr += Resources.To_continue_working;
                                warnStr += Resources.To_exit_creating;
                                // oldWarnStr holds the last key the user answered for. Later
                                // slaves with the same product/revision reuse the chosen device
                                // without a second dialog, until a slave with a different unknown
                                // key reaches this point. Example: three identical drives with an
                                // unknown revision produce one dialog, and all three use the
                                // selected revision.
                                if (!oldWarnStr.Equals(key))
                                {
                                    DialogButtonModel[] buttons = new DialogButtonModel[]
                                    {
                                         new DialogButtonModel(Resources.Import_ESI_File, DialogResult.Retry),
                                         new DialogButtonModel(Resources.Select, DialogResult.Yes),
                                         new DialogButtonModel(Resources.Cancel, DialogResult.Cancel)
                                    };
                                    DialogResult result = MessagePanel.ShowQuestionMessagePanel(Resources.EtherCAT_Configuration, warnStr, buttons);

                                    // Cancel returns 0 and Select opens the revision dialog. Any
                                    // other result, the Import button included, returns 2 so the
                                    // caller imports an ESI file and calls this method again.
                                    if (result == DialogResult.Cancel)
                                    {
                                        return 0; //false;
                                    }
                                    if (result == DialogResult.Yes)
                                    {
                                        // SelectDevice
                                        EtherCATToolModel.ListDeviceRevision = list;
                                        // The choice is read back from SelectDeviceRevision right
                                        // after the event. Null is treated like Cancel.
                                        EtherCATToolModel.InvokeShowelectDeviceRevisionDialogEvent(EventArgs.Empty);

                                        if (EtherCATToolModel.SelectDeviceRevision == null)
                                        {
                                            return 0; //false;
                                        }

                                        device = EtherCATToolModel.SelectDeviceRevision;
                                    }
                                    else
                                    {
                                        return 2; // true;
                                    }
                                    oldWarnStr = key;
                                    oldSelectedDevice = device;
                                }
                                else
                                {
                                    device = oldSelectedDevice;
                                }
                                esiFile = esiFileList;
                                break;
                            }
                        }

                        // strOldEsi holds only the previous missing key, so repeated keys are
                        // dropped only when they are adjacent. Example: keys A, A, B, A are listed
                        // as A, B, A.
                        if (device == null && !strOldEsi.Equals(key))
                        {
                            strNewESIFileRequired += string.Format(Resources.Vendor_Product_Revision_,
                                @"0x" + Utility.ToStringHexValueOnly(keyValuePair.Value.VendorId, 8),
                                @"0x" + Utility.ToStringHexValueOnly(keyValuePair.Value.Product, 8),
                                @"0x" + Utility.ToStringHexValueOnly(keyValuePair.Value.Revision, 8));
                            strOldEsi = key;
                        }

                    }


                }


                if (device != null)
                {
                    // The PDI configuration found by the scan is copied onto the ESI device before
                    // it is wrapped for InsertDevice.
                    device.PdiConfiguration = keyValuePair.Value.PdiConfiguration;
                    var slaveVisiting = new SlaveVisiting(device, esiFile);
                    string name = keyValuePair.Value.Name;
                    // CompareAnalysis fills OldSlaveNameList before a rescan, keyed by
                    // AutoIncAddr, so a slave found again at the same address keeps its user-given
                    // name.
                    if (EtherCATToolModel.ConfigMain.OldSlaveNameList.ContainsKey(keyValuePair.Value.IncAddress))
                    {
                        name = EtherCATToolModel.ConfigMain.OldSlaveNameList[keyValuePair.Value.IncAddress];
                    }
                    var slaveConfig = EtherCATToolModel.NewSlaveConfig(name, -keyValuePair.Value.IncAddress);
                    slaveConfig.SlaveMain.RevisionNumberReal = keyValuePair.Value.Revision;
                    EtherCATToolModel.ConfigMain.SlaveConfigList.Add(slaveConfig);                    InsertDevice(slaveConfig, name, slaveVisiting, false);

                }

            }

            // The count covers only slaves that got a device, which can be fewer than the entries
            // in driveList.
            EtherCATToolModel.ConfigMain.SlaveConfigListCount = EtherCATToolModel.ConfigMain.SlaveConfigList.Count;
            // Unknown devices stop the build only after all positions were tried. One message
            // lists them; Cancel returns 0 and Import returns 2. SetDefaultAfterScan and mailbox
            // setup are skipped in both cases.
            if (!strNewESIFileRequired.Equals(string.Empty))
            {
                string str = Resources.The_unkown_device + strNewESIFileRequired;
                str += Resources.Was_not_recognized;
                #region test

                EtherCATToolModel.AddInWarningList(str);
                #endregion

                str += Resources.Click_Import_ESI_file;
                str += Resources.To_exit_creating;
                DialogButtonModel[] buttons = new DialogButtonModel[]
                    {
                             new DialogButtonModel(Resources.Import_ESI_File, DialogResult.Retry, true, true, false),
                             new DialogButtonModel(Resources.Cancel, DialogResult.Cancel, true, false, false, true)
                    };

                DialogResult result = MessagePanel.ShowQuestionMessagePanel(Resources.EtherCAT_Configuration, str, buttons);
                if (result == DialogResult.Cancel)
                {
                    return 0; //false;
                }
                return 2; // true;
            }

            // Only a complete list reaches this point. The reference clock and default mailbox
            // settings are applied, and 1 tells InsertDeviceListAndImportEsiFile to stop retrying.
            SetDefaultAfterScan();
            Utility.InitialAllSlaveMailboxs(EtherCATToolModel.ConfigMain);
            TimeHelper.LogDuration(Log, "InsertDeviceList ", startTime);
            return 1; //true;
        }


        /// <summary>
        /// Plug - and - Play 
        /// </summary>
        /// <param name="slaveCount"></param>
        /// <param name="cnt"></param>
        /// <param name="pMasterHandle"></param>
        /// <returns></returns>
        public static bool GetSlaveCountHotPlug(EtherCATConfigToolModel cnt, uint pMasterHandle, out short slaveCount)
        {
            DateTime startTime = DateTime.Now;
            short actualNumberOfSlaves;
            
            if(!EtherCAT_Utils.SlaveCountHotPlug(cnt,pMasterHandle,out slaveCount, out actualNumberOfSlaves))
                return false;

            while (slaveCount > actualNumberOfSlaves)
            {
                if(!EtherCAT_Utils.SlaveCountHotPlug(cnt, pMasterHandle, out slaveCount, out actualNumberOfSlaves))
                    return false;
            }
            OpenPorts(cnt,slaveCount,pMasterHandle);
            TimeHelper.LogDuration(Log, "GetSlaveCountHotPlug ", startTime);
            return true;
        }

        /// <summary>
        /// For each of the first prevCount positions, reads two bytes at 0x0110 and two at 0x0100,
        /// then walks bits 8 to 15 in the pairs (8,9), (10,11), (12,13) and (14,15). A pair that is
        /// set in the first value clears the same pair in the second, a pair that is clear sets it,
        /// and a mixed pair is left alone. The second value is written back only when something
        /// changed, and a read or write error returns false without handling the remaining
        /// positions.
        /// </summary>
        public static bool OpenPorts(EtherCATConfigToolModel cnt, short prevCount, uint pMasterHandle)
        {
            DateTime startTime = DateTime.Now;
            byte[] currentLinkStatus = new byte[2];
            byte[] currentPortOpenStatus = new byte[2];

            for (short i = 0; i < prevCount; i++)
            {
                if (EtherCAT_Utils.ReadMemoryByPosIndex(cnt,pMasterHandle, 0x0110, i, ref currentLinkStatus) != 0)
                {
                    return false;
                }

                // BitArray numbers bits from the least significant bit of byte 0, so bits 8 to 15
                // are the second byte. Example: a second byte of 0x03 in the first value clears
                // pair (8,9) and sets the other three pairs. The second byte written back is then
                // 0xFC whatever it held before.
                BitArray link = new BitArray(currentLinkStatus);

                if (EtherCAT_Utils.ReadMemoryByPosIndex(cnt,pMasterHandle, 0x0100, i, ref currentPortOpenStatus) != 0)
                {
                    return false;
                }

                BitArray portStatus = new BitArray(currentPortOpenStatus);

                bool changed = false;


                for (int j = 8; j < 16; j += 2)
                {
                    if (link.Get(j) && link.Get(j + 1))
                    {
                        // open port
                        Log.Debug("To > open port");
                        portStatus.Set(j, false);
                        portStatus.Set(j + 1, false);

                        changed = true;
                    }
                    if (!link.Get(j) && !link.Get(j + 1))
                    {
                        // close port
                        Log.Debug("To > close port");
                        portStatus.Set(j, true);
                        portStatus.Set(j + 1, true);

                        changed = true;
                    }
                }


                if (changed)
                {
                    // save new state
                    portStatus.CopyTo(currentPortOpenStatus, 0);

                    if (EtherCAT_Utils.CWriteMemoryByPosIndex(cnt, pMasterHandle, 0x0100, i, currentPortOpenStatus) != 0)
                    {
                        return false;
                    }
                }

            }
            TimeHelper.LogDuration(Log, "OpenPorts ", startTime);

            return true;
        }

        /// <summary>
        /// Validates the configuration and, only if every check passes, saves the XML and streams
        /// it to the master. The checks run in order: mandatory fields, at least one slave, cycle
        /// time, master connection, auto-recovery timeout, at least one DC-capable device, and
        /// duplicate PDO entries, where the user may continue with OK. Then come at least one input
        /// and one output, and finally an optional confirmation question. FullConfiguration becomes
        /// true only after the file was sent.
        /// </summary>
        public bool Download(string description)
        {
            // Validation
            if (!ExitEtherCATConfigCommand.ValidMandatory(EtherCATToolModel))
            {
                return false;
            }
            #region  Check that something was configured
            if (EtherCATToolModel.ConfigMain.SlaveConfigList.Count == 0)
            {
                MessagePanel.ShowMessagePanel(
                  SyreLio.EtherCATConfig.Command.Properties.Resources.EtherCAT_Configuration,
                  Resources.Cannot_download_EtherCAT_configuration_to_GMAS__No_EtherCAT_slaves_on_bus,
                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            #endregion

            if (!EtherCATToolModel.DefineCycleTime())
            {
                return false;
            }

            if (!ConnectMaster(EtherCATToolModel))
            {
                return false;
            }

            // The auto-recovery timeout is written to the master before the file is sent; a
            // failure here stops the download.
            int err = EtherCATClient.SetAutoRecoveryTimeout(EtherCATToolModel.MasterHandle, EtherCATToolModel.AutoRecoveryTimeout);
            if (err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("SetAutoRecoveryTimeout", err, string.Empty);
                return false;
            }

            #region  Validate DC
            bool dcExists = false;
            foreach (SlaveConfig slave in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                DeviceEtherCAT dev = slave.SlaveMain.Device;
                if (dev != null && dev.IsDc)
                {
                    dcExists = true;
                    break;
                }
            }
            if (dcExists == false)
            {
                MessagePanel.ShowMessagePanel(
                 SyreLio.EtherCATConfig.Command.Properties.Resources.EtherCAT_Configuration,
                  Resources.No_devices_supporting_Distributed_Clocks,
                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            #endregion
            #region  Validation PDO Dublicated
            string strError = string.Empty;
            // Duplicates only warn: OK continues the download and Cancel stops it.
            if (ExistDuplicatePDO(ref strError))
            {
                DialogResult answer = MessagePanel.ShowMessagePanel(
                  Resources.EtherCAT_Configuration,
                  strError,
                  MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                if (answer == DialogResult.Cancel)
                {
                    return false;
                }
            }
            #endregion
            if (!ExistInOutput())
            {
                if (EtherCATToolModel.ConfigMain.SlaveConfigList.Count > 0)
                {
                    MessagePanel.ShowMessagePanel(SyreLio.EtherCATConfig.Command.Properties.Resources.EtherCAT_Configuration, SyreLio.EtherCATConfig.Command.Properties.Resources.Please_define_at_least_1_Input___Output,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
            EtherCATToolModel.ConfigMain.GallerexPIValue.UpdateTotalInOut();

            #region Question Download ?
            // A true answer from QuestionDownloadConfiguration aborts the download and is recorded
            // as ResultQuestionDownloadConfiguration = false.
            if (EtherCATToolModel.IsQuestionDownloadConfiguration)
            {
                if (EtherCATToolModel.QuestionDownloadConfiguration(description))
                {
                    EtherCATToolModel.ResultQuestionDownloadConfiguration = false;
                    return false;
                }
                EtherCATToolModel.ResultQuestionDownloadConfiguration = true;
            }
            #endregion
            // The model saves its XML right before SendConfigFile reads Config.xml from
            // PathFolderGMASResource.
            EtherCATToolModel.SaveXMLFile("Save xml");
            if (!SendConfigFile(EtherCATToolModel, EtherCATToolModel.MasterHandle, description))
            {
                return false;
            }
            EtherCATToolModel.FullConfiguration = true;
            return true;
        }

        /// <summary>
        /// Reads Config.xml line by line and sends it to the master in chunks through
        /// LoadConfigFromString. Line breaks are dropped because ReadLine strips them and the lines
        /// are appended directly; with IsSCompressConfigurationFile each line is also trimmed.
        /// bStart is 1 only for the first chunk and bDone is 1 only for the last, and plCookie is
        /// passed from one call to the next. Any exception is logged and returns false.
        /// </summary>
        public bool SendConfigFile(EtherCATConfigToolModel cnt, uint pMasterHandle, string description)
        {
            const int limitLenght = 1024 * 4; // 4 KB
            DateTime startTime = DateTime.Now;

            byte bDone = 0;
            byte bStart = 1;
            var allConfigXmlFile = new StringBuilder();
            string filePathName = Path.Combine(cnt.PathFolderGMASResource, "Config.xml");
            try
            {
                var xmlFile = new StreamReader(filePathName, Encoding.ASCII, true);
                string str;
                int plCookie = 0;
                while ((str = xmlFile.ReadLine()) != null)
                {
                    if (cnt.IsSCompressConfigurationFile)
                    {
                        str = str.Trim();
                    }
                    // A line is appended while the chunk stays under 4096 characters; otherwise
                    // the current chunk is sent and the line starts the next one. Example: with
                    // three lines of 1500 characters, the first two make 3000 and the third would
                    // reach 4500. So 3000 characters go out with bStart 1 and bDone 0, and the
                    // last 1500 follow with bStart 0 and bDone 1.
                    if (allConfigXmlFile.Length + str.Length < limitLenght)
                    {
                        allConfigXmlFile.Append(str);
                    }
                    else
                    {
                        if (!LoadConfigFromString(allConfigXmlFile.ToString(), bDone, bStart, ref plCookie, cnt, pMasterHandle))
                        {
                            xmlFile.Close();
                            return false;
                        }
                        bStart = 0;
                        allConfigXmlFile = new StringBuilder();
                        if (!string.IsNullOrEmpty(str))
                        {
                            allConfigXmlFile.Append(str);
                        }
                    }
                }
                // The final chunk carries bDone 1. An empty file makes no LoadConfigFromString
                // call at all.
                bDone = 1;
                if (allConfigXmlFile.Length > 0)
                {
                    if (!LoadConfigFromString(allConfigXmlFile.ToString(), bDone, bStart, ref plCookie, cnt, pMasterHandle))
                    {
                        xmlFile.Close();
                        return false;
                    }
                }
                xmlFile.Close();
                EtherCAT_Utils.TraceOperation(cnt, Resources.Download_Configuration_File_Done, Resources.Starting);
            }
            catch (Exception)
            {
                Log.Error("Cannot Readthe File - " + Resources.EtherCAT_Configuration);
                return false;
            }

            TimeHelper.LogDuration(Log, "SendConfigFile", startTime);
            return true;
        }

        /// <summary>
        /// Sends one chunk of XML text with schema validation turned on; pathXml holds the text,
        /// not a path. Errors are shown through EtherCATToolModel, not through cnt.
        /// </summary>
        public bool LoadConfigFromString(string pathXml, byte bDone, byte bStart, ref int plCookie, EtherCATConfigToolModel cnt, uint pMasterHandle)
        {
            byte validatexmlschema = 1;// ValidateXmlSchema;

            int lenPathXml = pathXml.Length;
            int err = EtherCATClient.LoadConfigFromString(pMasterHandle, pathXml, lenPathXml, bDone, bStart, validatexmlschema, ref plCookie);
            if (err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("LoadConfigFromString", err, string.Empty);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when, across all slaves with a device, at least one process-image entry
        /// resolves to a TxPdo (input) and at least one resolves to an RxPdo (output). Example:
        /// slaves that map only inputs give false.
        /// </summary>
        private bool ExistInOutput()
        {
            bool isInputs = false;
            bool isOutputs = false;
            foreach (SlaveConfig slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                DeviceEtherCAT device = slaveConfig.SlaveMain.Device;
                if (device != null)
                {
                    foreach (KeyValuePair<int, List<string>> dictionary in slaveConfig.SlaveMain.ProcessImageDictionary)
                    {
                        foreach (string name in dictionary.Value)
                        {
                            RxTxPdoEtherCAT input = SlaveMain.GetPDO(name, device, device.TxPdoList);
                            if (input != null)
                            {
                                isInputs = true;
                            }
                            RxTxPdoEtherCAT output = SlaveMain.GetPDO(name, device, device.RxPdoList);
                            if (output != null)
                            {
                                isOutputs = true;
                            }
                        }
                    }
                }
            }
            if (isInputs)
            {
                return isOutputs;
            }

            return false;
        }

        /// <summary>
        /// Collects one message per duplicated entry into str, for slaves with vendor ID
        /// Utility.GallerexVendorID, checking TxPdos and RxPdos separately. The list is created per
        /// slave and shared by both calls, so an entry name already handled for that slave is
        /// skipped.
        /// </summary>
        private bool ExistDuplicatePDO(ref string str)
        {
            bool isExistDublicatePDO = false;
            foreach (SlaveConfig obj in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                DeviceEtherCAT device = obj.SlaveMain.Device;

                // Duplicate checking applies only to Gallerex slaves with a device.
                if (device != null && obj.SlaveMain.VendorID == Utility.GallerexVendorID)
                {
                    var list = new List<string>();
                    foreach (KeyValuePair<int, List<string>> dictionary in obj.SlaveMain.ProcessImageDictionary)
                    {
                        foreach (string name in dictionary.Value)
                        {
                            BExistDuplicatePDO(ref list, ref str, name, obj, device, device.TxPdoList, ref isExistDublicatePDO);
                            BExistDuplicatePDO(ref list, ref str, name, obj, device, device.RxPdoList, ref isExistDublicatePDO);
                        }
                    }
                }
            }
            return isExistDublicatePDO;
        }

        /// <summary>
        /// For each entry of the PDO called name, counts entries with the same name and the same
        /// non-zero index across every PDO of pdoList that appears in the slave's process image.
        /// The entry itself is counted, so a count above 1 means another mapped PDO carries it too.
        /// Example: an entry named Position at index 0x2000 in two mapped TxPdos gives count 2 and
        /// one message. Entries with index 0 are never counted.
        /// </summary>
        private static void BExistDuplicatePDO(ref List<string> list, ref string str, string name, SlaveConfig obj, DeviceEtherCAT device, Dictionary<long, RxTxPdoEtherCAT> pdoList, ref bool bExistDublePDO)
        {
            RxTxPdoEtherCAT tempTxPdo = SlaveMain.GetPDO(name, device, pdoList);
            if (tempTxPdo != null)
            {
                foreach (KeyValuePair<string, EntryEtherCAT> entry in tempTxPdo.EntryList)
                {
                    if (!list.Contains(entry.Value.Name))
                    {
                        int count = 0;
                        foreach (KeyValuePair<int, List<string>> dictionary in obj.SlaveMain.ProcessImageDictionary)
                        {
                            foreach (string pName in dictionary.Value)
                            {
                                RxTxPdoEtherCAT outdevPdo = SlaveMain.GetPDO(pName, device, pdoList);
                                if (outdevPdo != null)
                                {
                                    foreach (KeyValuePair<string, EntryEtherCAT> outObject in outdevPdo.EntryList)
                                    {
                                        if (entry.Value.Name.Equals(outObject.Value.Name))
                                        {
                                            if (entry.Value.Index != 0 && entry.Value.Index == outObject.Value.Index)
                                            {
                                                list.Add(entry.Value.Name);
                                                count++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (count > 1)
                        {
                            str = str + string.Format(Resources.ExistDuplicatePDO, obj.SlaveMain.SlaveName, entry.Value.Name);
                            bExistDublePDO = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads live device names first, then sets EtherCATConfigChange on the GMAS target and
        /// rebuilds the workspace targets. In new-configuration mode they are rebuilt from scratch;
        /// otherwise the existing ones are edited.
        /// </summary>
        protected void SynchronizationConfig()
        {
            GetGallerexDriveParameter();
            DateTime startTime = DateTime.Now;

            EtherCATToolModel.GMASTarget.EtherCATConfigChange = true;
            if (EtherCATToolModel.NewConfigurationMode)
            {
                NewMaestroAxes();
            }
            else
            {
                EditMaestroAxes();
            }

            int ms = (int)(DateTime.Now - startTime).TotalMilliseconds;

            Log.Debug(" *************** End SynchronizationConfig, Time=" + ms + "ms");
        }

        /// <summary>
        /// Brings the GMAS target's child targets in line with SlaveConfigList. It copies cycle
        /// times, moves external and safety targets to IDs past the slave count, and removes
        /// surplus slave targets. It then renames or creates one target per slave, stores ResID and
        /// saves the workspace. If a rename pass returns true, the method leaves before ResID and
        /// the save.
        /// </summary>
        private void EditMaestroAxes()
        {
            List<SlaveConfig> listSlave = EtherCATToolModel.ConfigMain.SlaveConfigList;

            WorkspaceModel workspaceManager = MainModel.Instance.Workspace;
            if (workspaceManager == null)
            {
                Log.Error("workspaceManager == null");
                return;
            }

            IActionBaseExt<TargetModel> actionHost = ActionsRepository.Instance.GetIAction(typeof(CreateDriveMaestroGatewayTargetAction)) as IActionBaseExt<TargetModel>;
            if (actionHost == null)
            {
                Log.Error("CreateDriveMaestroGatewayTargetAction == null");
                return;
            }

            int numberSlave = listSlave.Count;

            EtherCATToolModel.GMASTarget.Parameters.CycleTime = EtherCATToolModel.CycleTime;
            EtherCATToolModel.GMASTarget.Parameters.MBCycleTime = EtherCATToolModel.MBCycleTime;
            string parentMaestroName = EtherCATToolModel.GMASTarget.Name;

             // Both passes renumber external network targets and safety targets to IDs from
             // numberSlave upward. DeleteOldSlaves also removes slave targets whose ID is
             // numberSlave or more, which leaves IDs 0 to numberSlave-1 for the scanned slaves.
             UpdateGroupSlaves(workspaceManager, parentMaestroName, numberSlave);
             DeleteOldSlaves(workspaceManager, parentMaestroName, numberSlave);


            MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget = EtherCATToolModel.GMASTarget;
            #region Change naming
            // get list new names 
            string[] arLisNewName = new string[numberSlave];
            for (int i = 0; i < numberSlave; i++)
            {
                arLisNewName[i] = listSlave[i].SlaveMain.SlaveName;
            }

            TargetType[] arTargetType = new[] { TargetType.DriveNGGMASNetwork, TargetType.DriveIOGMASNetwork };
            // When a new name is already used by a target at another position, names change in two
            // passes to avoid a clash: first to the name plus Temporary, then to the final names.
            // Example: targets 0 and 1 named A and B that must swap become BTemporary and
            // ATemporary, then B and A.
            if (IsRearrangementNames(workspaceManager, parentMaestroName, arLisNewName, arTargetType))
            {

                string[] temp = new string[numberSlave];
                for (int i = 0; i < numberSlave; i++)
                {
                    temp[i] = arLisNewName[i] + @"Temporary";
                }
                // First renaming of already available names to other names
                if (UpdateAxesName(numberSlave, temp, workspaceManager, parentMaestroName, listSlave, actionHost))
                    return;

                // Second renaming on the right names
                if (UpdateAxesName(numberSlave, arLisNewName, workspaceManager, parentMaestroName, listSlave, actionHost))
                    return;
            }
            else
            {
                // Second renaming on the right names
                if (UpdateAxesName(numberSlave, arLisNewName, workspaceManager, parentMaestroName, listSlave, actionHost))
                    return;
            }
            #endregion
            EtherCATToolModel.GMASTarget.Parameters.ResID = this.EtherCATToolModel.ResID;
            // Lets the UI process pending messages before the workspace is saved.
            Application.DoEvents();

            IActionBase action = ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));
            action.Execute();
        }

        /// <summary>
        /// Returns true if any child target of the given types has a name that appears in
        /// listNewName at an index different from its ID, meaning a direct rename would collide.
        /// The inner break stops at the first matching type for each target.
        /// </summary>
        private static bool IsRearrangementNames(WorkspaceModel workspaceManager, string parentMaestroName, string[] listNewName, TargetType[] tType)
        {
            TargetModelsCollection tModelSet = new TargetModelsCollection();
            workspaceManager.Targets.GetMaestroChildren(parentMaestroName, ref tModelSet);
            foreach (TargetModel tModel in tModelSet)
            {
                foreach (TargetType type in tType)
                {
                    if (tModel.TargetType == type)
                    {
                        for (int j = 0; j < listNewName.Count(); j++)
                        {
                            if (listNewName[j].Equals(tModel.Name) && j != tModel.ID)
                            {
                                return true;
                            }
                        }
                        break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the slaves in order. For slave i it finds the network target whose ID is the
        /// negated AutoIncAddr, creating a DS301 or DS402 target if none exists. It then sets the
        /// target's type, name and device fields and, for slaves with vendor ID
        /// Utility.GallerexVendorID, its EoE host target. It returns true to stop the caller when
        /// no target can be created or a slave has no device, leaving later slaves unchanged, and
        /// false after all slaves.
        /// </summary>
        private bool UpdateAxesName(int numberSlave, string[] listNewName, WorkspaceModel workspaceManager,
            string parentMaestroName, List<SlaveConfig> listSlave, IActionBaseExt<TargetModel> actionHost)
        {
            for (int i = 0; i < numberSlave; i++)
            {
                Application.DoEvents();
                string newName = listNewName[i];

                TargetType[] types = new TargetType[] { TargetType.DriveNGGMASNetwork, TargetType.DriveIOGMASNetwork };
                TargetModel slaveTargetNetwork = GetTarget(workspaceManager, parentMaestroName, (short)(-listSlave[i].SlaveMain.AutoIncAddr), types);
                if (slaveTargetNetwork == null)
                {
                    string vendorName = GetVendorName(listSlave, i);
                    // AddDs301Target returns null unless the slave is ds301, so the DS402 attempt
                    // runs only for other DsType values. A slave that is neither type gets no
                    // target, and the method stops.
                    slaveTargetNetwork = AddDs301Target(listSlave, i, parentMaestroName, vendorName, workspaceManager);

                    if (slaveTargetNetwork == null)
                    {
                        slaveTargetNetwork = AddDs402Target(listSlave, i, newName, parentMaestroName, vendorName, workspaceManager, actionHost);
                    }

                    if (slaveTargetNetwork == null)
                    {
                        // Не создан таргет
                        return true;
                    }
                }

                SetDeviceTypeParam(listSlave, i, slaveTargetNetwork);

                if (!slaveTargetNetwork.Name.Equals(newName))
                {
                    slaveTargetNetwork.Name = newName;
                }

                ((GMASNetworkTargetModel)slaveTargetNetwork).DeviceName = listSlave[i].SlaveMain.DeviceType;
                ((GMASNetworkTargetModel)slaveTargetNetwork).EcatDeviceType = listSlave[i].SlaveMain.DeviceName;

                if (listSlave[i].SlaveMain.Device == null)
                {
                    return true;
                }

                if (listSlave[i].SlaveMain.VendorID == Utility.GallerexVendorID) // Gallerex
                {
                    // Check gateway
                    TargetType[] typesEoe = new TargetType[] { TargetType.DriveNGGMASHost };
                    // The host target is found by the same negated AutoIncAddr and must carry the
                    // name parent + "." + slave name. It keeps an IP communication, built from the
                    // EoE data, the default gateway and port "5001", only if the master creates
                    // gateways and the slave has EoE. Otherwise it is removed.
                    TargetModel eoeTarget = GetTarget(workspaceManager, parentMaestroName, (short)(-listSlave[i].SlaveMain.AutoIncAddr), typesEoe);
                    if (eoeTarget != null)
                    {
                        if (eoeTarget.Name != parentMaestroName + "." + newName)
                        {
                            eoeTarget.Name = parentMaestroName + "." + newName;
                        }

                        if (EtherCATToolModel.ConfigMain.Master.CreateGateway &&
                            listSlave[i].SlaveMailbox.ExistsEoE)
                        {
                            string ipAddress = Utility.GetIpFromEoeData(listSlave[i].SlaveMailbox.EoEData);
                            eoeTarget.CommunicationInfo = SyreLio.Communication.Base.CommunicationInfo.CreateIPGWCommunicationInfo(ipAddress, EtherCATToolModel.DefaultGateway, "5001");
                        }
                        else // Удалить на всякий
                        {
                            workspaceManager.RemoveTarget(eoeTarget);
                        }
                    }
                    else
                    {
                        if (EtherCATToolModel.ConfigMain.Master.CreateGateway &&
                            listSlave[i].SlaveMailbox.ExistsEoE)
                        {
                            // Создать на всякий

                            TargetModel target = GetTarget(workspaceManager, parentMaestroName, (short)(-listSlave[i].SlaveMain.AutoIncAddr), types);

                            // The host is created by running CreateDriveMaestroGatewayTargetAction
                            // on the network target. The new host is then searched among the
                            // children by ID i, which matches the negated AutoIncAddr when slave i
                            // sits at position i.
                            actionHost.Execute(target);
                            var tModelSet = new TargetModelsCollection();
                            workspaceManager.Targets.GetMaestroChildren(parentMaestroName, ref tModelSet);
                            foreach (TargetModel tModel in tModelSet)
                            {
                                if (tModel.ID == i && tModel.TargetType == TargetType.DriveNGGMASHost)
                                {
                                    string ipAddress = Utility.GetIpFromEoeData(listSlave[i].SlaveMailbox.EoEData);
                                    tModel.CommunicationInfo = SyreLio.Communication.Base.CommunicationInfo.CreateIPGWCommunicationInfo(ipAddress,
                                        EtherCATToolModel.DefaultGateway, "5001");
                                    break;
                                }
                            }
                        }

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Renumbers external network targets and safety targets to IDs from numberSlave upward, in
        /// enumeration order. It removes network, host and IO targets with an ID of numberSlave or
        /// more. Example: with 2 slaves and children network 0, network 1, network 2, an external
        /// network 5 and a safety server, network 2 is removed, the external target gets 2 and the
        /// safety server gets 3.
        /// </summary>
        private static void DeleteOldSlaves(WorkspaceModel workspaceManager, string parentMaestroName, int numberSlave)
        {
            TargetModelsCollection tModelSet = new TargetModelsCollection();
            workspaceManager.Targets.GetMaestroChildren(parentMaestroName, ref tModelSet);
            int newIndex = numberSlave;
            foreach (TargetModel tModel in tModelSet)
            {
                switch (tModel.TargetType)
                {
                    case TargetType.DriveNGGMASNetwork:
                        if (tModel.Parameters.Nnc == NNC.External)
                        {
                            tModel.ID = newIndex++;
                        }
                        else if (tModel.ID >= numberSlave)
                        {
                            workspaceManager.RemoveTarget(tModel);
                        }
                        break;
                    case TargetType.DriveNGGMASHost:
                        if (tModel.ID >= numberSlave)
                        {
                            workspaceManager.RemoveTarget(tModel);
                        }
                        break;
                    case TargetType.SAFETY_SERVER:
                        tModel.ID = newIndex++;
                        break;
                    case TargetType.DriveIOGMASNetwork:
                        if (tModel.ID >= numberSlave)
                        {
                            workspaceManager.RemoveTarget(tModel);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Same renumbering as DeleteOldSlaves, without any removal. newIndex restarts at
        /// numberSlave in both methods, so DeleteOldSlaves assigns the same IDs again when the
        /// collection order does not change.
        /// </summary>
        private static void UpdateGroupSlaves(WorkspaceModel workspaceManager, string parentMaestroName, int numberSlave)
        {
            TargetModelsCollection tModelSet = new TargetModelsCollection();
            workspaceManager.Targets.GetMaestroChildren(parentMaestroName, ref tModelSet);
            int newIndex = numberSlave;
            foreach (TargetModel tModel in tModelSet)
            {
                switch (tModel.TargetType)
                {
                    case TargetType.DriveNGGMASNetwork:
                        if (tModel.Parameters.Nnc == NNC.External)
                        {
                            tModel.ID = newIndex++;
                        }
                        break;
                    case TargetType.SAFETY_SERVER:
                        tModel.ID = newIndex++;
                        break;
                }
            }
        }


        /// <summary>
        /// Sets DeviceType on the target from DsType, and ds301 also sets Functionality to
        /// "General". Any other DsType leaves the target as it is.
        /// </summary>
        private static void SetDeviceTypeParam(List<SlaveConfig> listSlave, int i, TargetModel slavetargetnetwork)
        {
            switch (listSlave[i].SlaveMain.DsType)
            {
                case DsTypeEnum.ds402:
                    // For Ds402
                    slavetargetnetwork.DeviceType = DeviceTypeEnum.ds402;
                    break;
                case DsTypeEnum.ds301:
                    // For Ds301
                    slavetargetnetwork.DeviceType = DeviceTypeEnum.ds301;
                    slavetargetnetwork.Parameters.Functionality = "General";
                    break;
            }
        }

        /// <summary>
        /// Searches the GMAS target's children for one with a listed type and the given ID. The
        /// break only leaves the type loop, so when several targets match, the last one in the
        /// collection is returned. Returns null when none match.
        /// </summary>
        private static TargetModel GetTarget(WorkspaceModel workspaceManager, string parentMaestroName, short id, TargetType[] tType)
        {
            TargetModel target = null;
            TargetModelsCollection tModelSet = new TargetModelsCollection();
            workspaceManager.Targets.GetMaestroChildren(parentMaestroName, ref tModelSet);
            foreach (TargetModel tModel in tModelSet)
            {
                foreach (TargetType type in tType)
                {
                    if (tModel.TargetType == type && tModel.ID == id)
                    {
                        target = tModel;
                        break;
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Deletes all axes of the GMAS target, creates one target per slave with an ID equal to
        /// its list index, then stores ResID and saves the workspace. Both Add calls run for each
        /// slave, but each creates a target only for its own DsType, so a slave with any other
        /// DsType gets none.
        /// </summary>
        private void NewMaestroAxes()
        {
            List<SlaveConfig> listSlave = EtherCATToolModel.ConfigMain.SlaveConfigList;

            WorkspaceModel workspaceManager = MainModel.Instance.Workspace;
            if (workspaceManager == null)
            {
                Log.Error("workspaceManager == null");
                return;
            }

            IActionBaseExt<TargetModel> actionHost = ActionsRepository.Instance.GetIAction(typeof(CreateDriveMaestroGatewayTargetAction)) as IActionBaseExt<TargetModel>;
            if (actionHost == null)
            {
                Log.Error("CreateDriveMaestroGatewayTargetAction == null");
                return;
            }

            int numberSlave = listSlave.Count;


            EtherCATToolModel.GMASTarget.Parameters.CycleTime = EtherCATToolModel.CycleTime;
            EtherCATToolModel.GMASTarget.Parameters.MBCycleTime = EtherCATToolModel.MBCycleTime;

            workspaceManager.RemoveGmasAxes(EtherCATToolModel.GMASTarget);
            string parentMaestroName = EtherCATToolModel.GMASTarget.Name;


            MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget = EtherCATToolModel.GMASTarget;

            for (int i = 0; i < numberSlave; i++)
            {
                Application.DoEvents();
                string name = listSlave[i].SlaveMain.SlaveName;

                string vendorName = GetVendorName(listSlave, i);

                AddDs402Target(listSlave, i, name, parentMaestroName, vendorName, workspaceManager, actionHost);
                AddDs301Target(listSlave, i, parentMaestroName, vendorName, workspaceManager);
            }
            EtherCATToolModel.GMASTarget.Parameters.ResID = this.EtherCATToolModel.ResID;
            Application.DoEvents();

            IActionBase action = ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));
            action.Execute();
        }

        /// <summary>
        /// Creates a DS402 network target only when DsType is ds402 and returns it; otherwise
        /// returns null. HardwareName is filled only for vendor name "GALLEREX" when DeviceType is
        /// not "Gallerex Drive", and an icon is generated only for other vendor IDs. When gateways
        /// are enabled, the slave has EoE and its vendor ID is GallerexVendorID, the gateway action
        /// creates a host target whose communication comes from the EoE IP, the default gateway and
        /// port "5001".
        /// </summary>
        private GMASNetworkTargetModel AddDs402Target(List<SlaveConfig> listSlave, int i, string name, string parentMaestroName, string vendorName, WorkspaceModel workspaceManager, IActionBaseExt<TargetModel> actionHost)
        {
            if (listSlave[i].SlaveMain.DsType == DsTypeEnum.ds402)
            {
                // The target's DeviceName takes SlaveMain.DeviceType and its EcatDeviceType takes
                // SlaveMain.DeviceName. UpdateAxesName uses the same crossing.
                var slaveTargetNetwork = new GMASNetworkTargetModel(name)
                {
                    Selected = false,
                    Active = true,
                    TargetType = TargetType.DriveNGGMASNetwork,
                    ParentGMASName = parentMaestroName,
                    ID = i,
                    Revision = (int)listSlave[i].SlaveMain.RevisionNumber,
                    Product = (int)listSlave[i].SlaveMain.ProductCode,
                    
                    SubType = vendorName,
                    DeviceName = listSlave[i].SlaveMain.DeviceType,
                    VendorName = vendorName,
                    HardwareName = vendorName == "GALLEREX" && listSlave[i].SlaveMain.DeviceType != "Gallerex Drive" ? listSlave[i].SlaveMain.DeviceType : string.Empty,
                    EcatDeviceType = listSlave[i].SlaveMain.DeviceName
                };

                if (listSlave[i].SlaveMain.VendorID != Utility.GallerexVendorID)
                {
                    slaveTargetNetwork.IconName = CreateDeviceImage(listSlave[i]);
                }

                SetDeviceTypeParam(listSlave, i, slaveTargetNetwork);

                workspaceManager.AddTargetInList(slaveTargetNetwork, false);

                // Check gateway
                if (EtherCATToolModel.ConfigMain.Master.CreateGateway &&
                    listSlave[i].SlaveMailbox.EoEProtocol
                    && listSlave[i].SlaveMain.VendorID == Utility.GallerexVendorID)
                {
                    actionHost.Execute(slaveTargetNetwork);
                    var tModelSet = new TargetModelsCollection();
                    workspaceManager.Targets.GetMaestroChildren(parentMaestroName, ref tModelSet);
                    foreach (TargetModel tModel in tModelSet)
                    {
                        if (tModel.ID == i && tModel.TargetType == TargetType.DriveNGGMASHost)
                        {
                            string ipAddress = Utility.GetIpFromEoeData(listSlave[i].SlaveMailbox.EoEData);
                            tModel.CommunicationInfo = SyreLio.Communication.Base.CommunicationInfo.CreateIPGWCommunicationInfo(ipAddress, 
                                EtherCATToolModel.DefaultGateway, "5001");
                            break;
                        }
                    }
                }
                return slaveTargetNetwork;
            }

            return null;
        }

        /// <summary>
        /// Example: vendor ID 2 with an empty VendorName gives "Vendor ID 2".
        /// </summary>
        private static string GetVendorName(List<SlaveConfig> listSlave, int i)
        {
            string vendorName = "GALLEREX";
            // Gallerex DS402 drives are always named "GALLEREX". Other vendors, and Gallerex DS301
            // devices, use the ESI vendor name, or "Vendor ID <n>" when that name is empty.
            if (listSlave[i].SlaveMain.VendorID != Utility.GallerexVendorID ||
                (listSlave[i].SlaveMain.VendorID == Utility.GallerexVendorID &&
                 listSlave[i].SlaveMain.DsType == DsTypeEnum.ds301))
            {
                if (string.IsNullOrEmpty(listSlave[i].SlaveMain.VendorName))
                {
                    vendorName = @"Vendor ID " + listSlave[i].SlaveMain.VendorID;
                }
                else
                {
                    vendorName = listSlave[i].SlaveMain.VendorName;
                }
            }
            return vendorName;
        }

        /// <summary>
        /// Creates a DS301 IO target for ds301 slaves and returns it; otherwise returns null.
        /// Unlike AddDs402Target, it builds an icon for every vendor and adds the target with
        /// AddTarget.
        /// </summary>
        private static GMASNetworkTargetModel AddDs301Target(List<SlaveConfig> listSlave, int i, string parentMaestroName, string vendorName, WorkspaceModel workspaceManager)
        {
            if (listSlave[i].SlaveMain.DsType == DsTypeEnum.ds301)
            {
                var slaveTargetNetwork = new GMASNetworkTargetModel(listSlave[i].SlaveMain.SlaveName)
                {
                    Selected = false,
                    Active = true,
                    TargetType = TargetType.DriveIOGMASNetwork,
                    ParentGMASName = parentMaestroName,
                    ID = i,
                    DeviceType = DeviceTypeEnum.ds301
                };
                slaveTargetNetwork.Parameters.Functionality = "General";
                slaveTargetNetwork.SubType = vendorName;
                slaveTargetNetwork.DeviceName = listSlave[i].SlaveMain.DeviceType;
                slaveTargetNetwork.VendorName = vendorName;
                slaveTargetNetwork.EcatDeviceType = listSlave[i].SlaveMain.DeviceName;
                slaveTargetNetwork.IconName = CreateDeviceImage(listSlave[i]);
                workspaceManager.AddTarget(slaveTargetNetwork, false);
                return slaveTargetNetwork;
            }
            return null;
        }

        /// <summary>
        /// Create device picture (if implemented)
        /// </summary>
        /// <returns>Icon file name</returns>
        public static string CreateDeviceImage(SlaveConfig slaveConfig)
        {
            string fileName = slaveConfig.SlaveMain.Device.IconName;

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var badChars = Path.GetInvalidFileNameChars();
                for (int i = 0; i < badChars.Length; ++i)
                {
                    fileName = fileName.Replace(badChars[i], '_');
                }

                fileName = fileName.Replace('.', '_');
            }

            return ImageUtils.GetIconFileName(slaveConfig.SlaveMain.Device.ImageData, fileName);
        }

        /// <summary>
        /// Starts the background worker and returns false if a run is still in progress. The worker
        /// and its handlers are created once, so handlers are attached only on the first call.
        /// </summary>
        protected bool StartProgressBackground()
        {
            Log.Debug("Start StartProgressBackground");

            if (worker != null && worker.IsBusy)
            {
                Log.Debug("StartProgressBackground worker != null && worker.IsBusy -- > return");
                return false;
            }

            if (worker == null)
            {
                worker = new BackgroundWorker
                {
                    WorkerSupportsCancellation = true,
                    WorkerReportsProgress = true
                };
                worker.DoWork += WorkerDoWork;
                worker.ProgressChanged += WorkerProgressChanged;
                worker.RunWorkerCompleted += RunWorkerCompleted;
            }
            worker.RunWorkerAsync();
            Log.Debug("End StartProgressBackground");
            return true;
        }

        /// <summary>
        /// Reports progress 50 with StartEditEtherCATConfigState.AfterConfig, then blocks on
        /// WorkerLock until cancellation is pending. The flag is tested before each wait, so a
        /// cancel requested before the first check ends the run without waiting.
        /// </summary>
        protected virtual void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            worker.ReportProgress(50, StartEditEtherCATConfigState.AfterConfig);
            lock (WorkerLock)
            {
                while (!worker.CancellationPending)
                {
                    Monitor.Wait(WorkerLock);
                }
            }
        }

        protected virtual void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Closes the waiting dialog when the worker finishes, whether it was cancelled or failed.
        /// </summary>
        protected virtual void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WaitingDialog.Stop();
        }

        /// <summary>
        /// Requests cancellation, lets the UI pump messages, then pulses WorkerLock so the waiting
        /// DoWork thread wakes, sees CancellationPending and ends. CancelAsync has to come before
        /// the pulse; a pulse alone would only send the worker back to waiting.
        /// </summary>
        protected void StopProgressBackground()
        {
            Log.Debug("Start StopProgressBackground");
            if (worker == null)
            {
                Log.Debug("worker == null StopProgressBackground ");
                return;
            }
            if (worker.IsBusy)
            {
                Log.Debug("CancelAsync StopProgressBackground HashCode" + worker.GetHashCode());
                worker.CancelAsync();
                Application.DoEvents();
            }
            Application.DoEvents();
            Log.Debug("End StopProgressBackground HashCode" + worker.GetHashCode());
            lock (WorkerLock)
            {
                Monitor.Pulse(WorkerLock);
            }
        }

        /// <summary>
        /// Connects the GMAS target and switches it into EtherCAT configuration mode. An "already
        /// in this mode" error is only logged. Active axes lead to an offer to force all motors off
        /// and one retry, and any other error is shown and returns false. NOT_PROCEED is logged and
        /// still returns true, and so does a communication object that is not IGMASCommunication.
        /// </summary>
        public bool ToEtherCATConfigMode()
        {
            EtherCATToolModel.GMASTarget.Connect();
            Application.DoEvents();

            if (!EtherCATToolModel.GMASTarget.Connected)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MessageBox, true, "Cannot_Create_Edit");
                Log.Error(string.Format("{0}: GMAS Connected error", EtherCATToolModel.GMASTarget));
                return false;
            }

            GMAS_ERROR error = new GMAS_ERROR();
            var communication = EtherCATToolModel.GMASTarget.Communication as IGMASCommunication;
            if (communication != null)
            {
                COMMAND_RESULT result = communication.EnableEthercatConfigMode(ref error);
                if (result == COMMAND_RESULT.OBJECT_RETURNED_ERROR)
                {
                    if (error.errorID == GMAS_COMMAND_ERROR.GERR_ALREADY_IN_THIS_MODE)
                    {
                        Log.Error(string.Format("{0}: Already in desired mode ", EtherCATToolModel.GMASTarget));
                    }
                    else
                    {
                        if (error.errorID == GMAS_COMMAND_ERROR.GERR_ACTIVE_AXES)
                        {
                            var messageResult = UploadsAndDownloads.Model.GMASStateVerification.TryToForceAllMotorOff(
                                EtherCATToolModel.GMASTarget,
                                Resources.Cannot_Change_To_Configuration_Mode);
                            // No declines turning the motors off, so the mode stays as it was.
                            if (messageResult == DialogResult.No)
                            {
                                return false;
                            }
                            result = communication.EnableEthercatConfigMode(ref error);
                            // The retry treats "already in this mode" as success; only other
                            // errors are shown and stop the switch.
                            if (result == COMMAND_RESULT.OBJECT_RETURNED_ERROR && error.errorID != GMAS_COMMAND_ERROR.GERR_ALREADY_IN_THIS_MODE)
                            {
                                DeviceErrorMessage retryMessage;
                                if (SyreLio.Target.Model.ErrorHandling.DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                                    error.errorID, EtherCATToolModel.GMASTarget.Version, out retryMessage))
                                {
                                    ErrorDispatchingService.Instance.ShowErrorMessage(retryMessage);
                                }
                                return false;
                            }
                        }
                        else
                        {
                            DeviceErrorMessage message;
                            if (SyreLio.Target.Model.ErrorHandling.DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                                error.errorID, EtherCATToolModel.GMASTarget.Version, out message))
                            {
                                ErrorDispatchingService.Instance.ShowErrorMessage(message);
                            }
                            return false;
                        }
                    }
                }
                else if (result == COMMAND_RESULT.NOT_PROCEED)
                {
                    Log.Error(string.Format("{0}: IGMASCommunication.EnableEthercatConfigMode returns NOT_PROCEED", EtherCATToolModel.GMASTarget));
                }
            }

            return true;
        }

        /// <summary>
        /// Обновление модульного устройства  - есть ли модули, обновление PDO
        /// </summary>
        public bool UpdateForModularDeviceInformation()
        {
            Log.Debug("UpdateForModularDeviceInformation Start");
            bool iREsult = false;

            foreach (SlaveConfig slaveConfig in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                short slaveId = (short)(-slaveConfig.SlaveMain.AutoIncAddr);
                if (slaveConfig.SlaveMain.Device.Mailbox.Exists)
                {
                    // Create Object Dictionary 
                    if (!ODCreateAllObject(slaveConfig))
                    {
                        return false;
                    }

                    int headerIndex = 0;
                    byte[] headerValue = new byte[4];
                    int headerLength = 0x0004;
                    Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, (ushort)0x1000,
                                             0, Service, Timeout, ref headerValue, headerLength, ref headerIndex);
                    if (Err != 0)
                    {
                        EtherCATToolModel.EtherCATErrors.ShowErrorOutputMessage("AddCoEObject", Err);
                        SlaveODDestroyObject(_phObject);
                        return false;
                    }
                    const ODDataType type = ODDataType.UDINT;
                    long deviceType;
                    GetODDataType(type, headerValue, out deviceType);
                    // Only the low 16 bits count. Example: 0x00020192 has a low part of 0x0192 =
                    // 402 and marks the slave ds402. Other values leave DsType as it was.
                    if ((deviceType & 0xFFFF) == 402)
                    {
                        slaveConfig.SlaveMain.DsType = DsTypeEnum.ds402;
                    }
                    slaveConfig.SlaveMain.Device.DeviceType = deviceType;

                    string strTemp = slaveConfig.SlaveMain.DeviceName + "(" + slaveConfig.SlaveMain.DeviceType;
                    string message;

                    bool isSDO = slaveConfig.SlaveMain.Device.Mailbox.SdoInfo;
                    if (isSDO)
                    {
                        // Module detection runs once per slave, because IsNeedToDetectModules is
                        // cleared after a successful detection.
                        if ((slaveConfig.SlaveMain.Device.Slots.SlotList.Count > 0) && (slaveConfig.SlaveMain.ModuleList.Count > 0) && slaveConfig.IsNeedToDetectModules)
                        {
                            iREsult = true;
                            //  Обновить таблицу Detected modules
                            message = strTemp + Resources.Start_reading_Module_info_;
                            EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);

                            bool bRes = GetDetectedModuleList(slaveConfig);
                            if (bRes)
                            {
                                //  После считывания   изменить флаг
                                slaveConfig.IsNeedToDetectModules = false;
                                //  Обновить дерево Slots внутри Slave
                                slaveConfig.ApplyDetectedModulesToSlots();

                                //  считывать PDOs   на основе Detected in-out - areas
                                message = strTemp + Resources.Reading_PDO_info_;
                                EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                                if (EtherCAT_Utils.UpdatePdoList(slaveConfig))
                                {
                                    message = strTemp + Resources.Reading_PDO_info_has_finished_succesfully_;
                                    EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                                    // continue skips the second PDO read and the SDO fallback
                                    // below for this slave.
                                    continue;
                                }
                                else
                                {
                                    message = strTemp + Resources.Did_t_reading_PDO_info_succesfully_;
                                    EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                                }
                            }
                            else
                            {
                                message = strTemp + Resources.Did_t_Module_info_;
                                EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                            }
                        }
                    }
                    else
                    {
                        // считывать PDOs   на основе DEVICE PDF
                        message = strTemp + Resources.Reading_PDO_info_;
                        EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                        if (EtherCAT_Utils.UpdatePdoList(slaveConfig))
                        {
                            message = strTemp + Resources.Reading_PDO_info_has_finished_succesfully_;
                            EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                            continue;
                        }
                        else
                        {
                            message = strTemp + Resources.Did_t_reading_PDO_info_succesfully_;
                            EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                            iREsult = true;
                        }
                    }

                    //  считывать PDOs   на основе Detected in-out - areas
                    if (EtherCAT_Utils.UpdatePdoList(slaveConfig))
                    {
                        message = strTemp + Resources.Reading_PDO_info_has_finished_succesfully_;
                        EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                    }
                    else
                    {
                        // The SDO fallback is offered only when the second PDO read failed and the
                        // ESI says the slave supports PDO upload.
                        if (slaveConfig.SlaveMain.Device.Mailbox.PdoUpload)
                        {
                            string messageBoxString = string.Format(Resources.Not_PDO_Information, slaveConfig.SlaveMain.SlaveName);
                            DialogResult dialogResult = MessagePanel.ShowMessagePanel(Resources.EtherCAT_Configuration, messageBoxString,
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                            if (dialogResult == DialogResult.Yes)
                            {
                                //  Read Object Dictionary via SDO
                                message = strTemp + Resources.Start_reading_OD_via_SDO_info_;
                                EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);

                                byte[] buffer = new byte[1];
                                int readError = EtherCAT_Utils.ReadMemoryByPosIndex(EtherCATToolModel.MasterHandle, 1, new[] { slaveId }, 0x0140, 0x0001, ref buffer);
                                if (readError != 0)
                                {
                                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("ReadMemoryByPosIndex", readError, string.Empty);
                                }

                                var dicS = new Dictionary<int, List<string>>();
                                var listOD = new List<string>();
                                var newTxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
                                // Assignment object 0x1C12 is read with list type 2, and its PDOs
                                // become RxPdoList, named Outputs. 0x1C13 is read with type 3 and
                                // becomes TxPdoList, named Inputs. The dicS keys 2 and 3 carry the
                                // same split to InitialFromFmmu.
                                GetSMData(slaveConfig, 2, 0x1C12, ref newTxPdoList, ref listOD);
                                slaveConfig.SlaveMain.Device.RxPdoList = newTxPdoList;

                                dicS.Add(2, listOD);

                                // ReadPDOMapped2 inside GetSMData destroys and replaces _phObject,
                                // so the full dictionary is opened again before the second
                                // assignment object is read.
                                if (!ODCreateAllObject(slaveConfig))
                                {
                                    return false;
                                }
                                var newRxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
                                listOD = new List<string>();
                                GetSMData(slaveConfig, 3, 0x1C13, ref newRxPdoList, ref listOD);
                                slaveConfig.SlaveMain.Device.TxPdoList = newRxPdoList;
                                dicS.Add(3, listOD);

                                if (slaveConfig.SlaveMain.Device != null)
                                {
                                    EtherCATToolModel.InitSlaveConfigData(slaveConfig);
                                }

                                EtherCATToolModel.InvokeUpdateTreeInOutEvent(new SlaveConfigEventArgs { SlaveConfig = slaveConfig });

                                // The mapping lists are turned into process-image entries, then
                                // aliases and the total input/output sizes are recomputed for this
                                // slave.
                                EtherCATToolModel.InitialFromFmmu(dicS, slaveConfig.SlaveMain, false);
                                EtherCATToolModel.ConfigMain.GallerexPIValue.UpdateAllAndAlias(slaveConfig);
                                EtherCATToolModel.ConfigMain.GallerexPIValue.UpdateTotalInOut();

                                message = strTemp + Resources.Reading_OD_via_SDO_info_has_finished_succesfully;
                                EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);

                                message = strTemp + Resources.Configuration_of_modular_device_was_succesfully_updated;
                                EtherCAT_Utils.TraceOperation(EtherCATToolModel, message, Resources.Starting);
                                EtherCATToolModel.InvokeUpdateTreeInOutEvent(new SlaveConfigEventArgs { SlaveConfig = slaveConfig });
                                EtherCATToolModel.OnSelectedSlaveEvent();
                            }
                        }
                    }
                }

            }
            return iREsult;
        }

        /// <summary>
        /// Rebuilds DetectedModuleList from object 0xF050. Subindex 0 gives the module count, and
        /// each subindex from 1 to n gives a module ident, read as 8 bytes and cut to 32 bits. Each
        /// ident must exist in ModuleList, and entries are keyed by subindex - 1; for example, a
        /// count of 2 fills keys 0 and 1. An unknown ident returns false and keeps the modules
        /// found so far. Error 0x8019 returns false without a message.
        /// </summary>
        private bool GetDetectedModuleList(SlaveConfig slaveConfig)
        {
            slaveConfig.SlaveMain.DetectedModuleList.Clear();

            short slaveId = (short)(-slaveConfig.SlaveMain.AutoIncAddr);
            byte moduleNumber; // количество модулей

            int indexOD = 0xF050;

            byte[] moduleNumberByte = new byte[128];

            byte subIndex = 0x00;
            int headerLength = 0x0001;
            int headerIndex = 0;
            Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, (ushort)indexOD,
                                subIndex, Service, Timeout, ref moduleNumberByte, headerLength, ref headerIndex);
            if (Err == 0x8019) // 32793 ОТКАЗАНО В ДОСТУПЕ
            {
                return false;
            }
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorOutput("AddCoEObject", Err);
                SlaveODDestroyObject(_phObject);
                return false;
            }

            // количество модулей
            moduleNumber = moduleNumberByte[0];

            for (subIndex = 1; subIndex <= moduleNumber; subIndex++)
            {
                headerLength = 0x0008;
                Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, (ushort)indexOD,
                                  subIndex, Service, Timeout, ref moduleNumberByte, headerLength, ref headerIndex);
                if (Err != 0)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorOutput("AddCoEObject", Err);
                    SlaveODDestroyObject(_phObject);
                    return false;
                }

                long moduleIdentValue;
                GetODDataType(ODDataType.BITARR64, moduleNumberByte, out moduleIdentValue);
                string hexModuleIdent = string.Format("#x{0:X8}", moduleIdentValue);
                Log.Debug("moduleIdent = " + hexModuleIdent);
                uint moduleIdent = (uint)moduleIdentValue;

                if (slaveConfig.SlaveMain.ModuleList.ContainsKey(moduleIdent))
                {
                    slaveConfig.SlaveMain.DetectedModuleList.Add(subIndex - 1u, slaveConfig.SlaveMain.ModuleList[moduleIdent]);
                }
                else
                {
                    Log.Warn(string.Format("ModuleList does not contain moduleIdent={0}", hexModuleIdent));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Opens the slave's full object dictionary into _phObject, trying up to three times. An
        /// attempt counts only if both the create and the index-list read succeed, and a failed
        /// index read destroys the object before the next try. Example: the create fails on the
        /// first try and both steps succeed on the second, so the result is true and _phObject
        /// stays open for the caller.
        /// </summary>
        private bool ODCreateAllObject(SlaveConfig slaveConfig)
        {
            short slaveId = (short)(-slaveConfig.SlaveMain.AutoIncAddr);
            short iBoth = 1;

            // Create Object Dictionary - 3 попытки - из-за MANAGER2
            for (int i = 0; i < 3; i++)
            {
                // iBoth is 1 here, while ReadPDOMapped2 passes listType in the same argument
                // position.
                Err = EtherCATClient.SlaveObjectDictionaryCreateObject(EtherCATToolModel.MasterHandle, slaveId, iBoth, ref _phObject);
                if (Err != 0)
                {
                    // Error of SlaveODCreateObject
                    EtherCATToolModel.EtherCATErrors.ShowErrorOutput("SlaveODCreateObject", Err);
                    if (i == 2)
                    {
                        return false;
                    }
                }
                else
                {
                    short index = 0;
                    ushort[] indexes;
                    Err = EtherCAT_Utils.SlaveODGetObjectIndexesEx(EtherCATToolModel.MasterHandle, _phObject, out indexes, ref index);
                    if (Err == 0)
                    {
                        break;
                    }
                    string ErrorMessageIndexes = SyreLio.EtherCATConfig.Model.Errors.EtherCATErrors.GetErrorMessage(Err, "SlaveODGetObjectIndexesEx");
                    Log.Error("Slave - " + slaveConfig.SlaveMain.SlaveName + " " + ErrorMessageIndexes);
                    SlaveODDestroyObject(_phObject);
                    if (i == 2)
                    {
                        return false;
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Reads an assignment object such as 0x1C12 or 0x1C13. Subindex 0 holds the PDO count, and
        /// each further subindex holds a PDO index as a 16-bit value. Each PDO becomes an
        /// RxTxPdoEtherCAT with Sm = listType and SelectInSm = index - 0x1C10, so 0x1C12 gives 2
        /// and 0x1C13 gives 3; its entries come from the mapping object, and their BitLen values
        /// are summed into BitSize. The PDO is added to rtxPdoList under its index and its 4-digit
        /// hex key to listName, and a read error destroys the object and returns false.
        /// </summary>
        private bool GetSMData(SlaveConfig slaveConfig, short listType, ushort index, ref Dictionary<long, RxTxPdoEtherCAT> rtxPdoList, ref List<string> listName)
        {
            int headerIndex = 0; byte[] headerValue = new byte[128];
            byte subIndex = 0x00; //subindex 0 cерж элемент номер модуля 
            int headerLength = 0x0001;
            short slaveId = (short)(-slaveConfig.SlaveMain.AutoIncAddr);
            //Subindex 0 contains a number of modules         
            Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index,
                                subIndex, Service, Timeout, ref headerValue, headerLength, ref headerIndex);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("AddCoEObject", Err, string.Empty);
                SlaveODDestroyObject(_phObject);
                return false;
            }

            // количество модулей
            int numberPDOList = headerValue[0];


            byte readByte1 = 0;
            byte readByte2 = 0;
            string description = EtherCAT_Utils.GetAllocatedString(0x0400);

            Err = EtherCATClient.SlaveObjectDictionaryGetDescription(EtherCATToolModel.MasterHandle, _phObject, index,
                                   ref readByte1, ref readByte2, 128, ref description);
            if (Err != 0)
            {
                string ErrorMessage = SyreLio.EtherCATConfig.Model.Errors.EtherCATErrors.GetErrorMessage(Err, "SlaveODGetDescription");
                Log.Error("Slave - " + slaveConfig.SlaveMain.SlaveName + " " + ErrorMessage);
            }


            // На каждой итерации чтение объекта 0x16ХХ

            for (subIndex = 1; subIndex <= numberPDOList; subIndex++)
            {
                headerLength = 0x0004;
                Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index,
                                      subIndex, Service, Timeout, ref headerValue, headerLength, ref headerIndex);
                if (Err != 0)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("AddCoEObject", Err, string.Empty);
                    SlaveODDestroyObject(_phObject);
                    return false;
                }
                long nameObject;
                GetODDataType(ODDataType.UINT, headerValue, out nameObject);
                string stringObject = string.Empty;
                // List type 2 names the PDO " Outputs"; any other type names it " Inputs".
                if (listType == 2)
                {
                    stringObject = " Outputs";
                }
                else
                {
                    stringObject = " Inputs";
                }

                int isMandatory = 0;
                RxTxPdoEtherCAT valuePdoEtherCAT = new RxTxPdoEtherCAT { Index = nameObject, Mandatory = isMandatory, Fixed = 1, Name = stringObject, Sm = listType };
                valuePdoEtherCAT.SelectInSm = index - 0x1C10;
                Dictionary<string, EntryEtherCAT> valueEntryList = new Dictionary<string, EntryEtherCAT>();
                // ReadSubindexElement reads the mapping entries of this PDO. ReadPDOMapped2 then
                // reopens the object dictionary with listType and names the gaps, replacing
                // _phObject for every PDO.
                ReadSubindexElement((short)(-slaveConfig.SlaveMain.AutoIncAddr), listType, (ushort)nameObject, ref valueEntryList);
                ReadPDOMapped2((short)(-slaveConfig.SlaveMain.AutoIncAddr), listType, ref valueEntryList);
                int offset = 0;
                foreach (KeyValuePair<string, EntryEtherCAT> kvp in valueEntryList)
                {
                    offset += kvp.Value.BitLen;
                }
                // Example: entries of 16, 32 and 8 bits give a BitSize of 56.
                valuePdoEtherCAT.BitSize = offset;
                valuePdoEtherCAT.EntryList = valueEntryList;


                rtxPdoList.Add(nameObject, valuePdoEtherCAT);
                {
                    string key2 = EtherCATDriveXmlWrapper.ToStringHex(valuePdoEtherCAT.Index, 4);
                    listName.Add(key2);
                }
                Application.DoEvents();
            }
            return true;
        }

        /// <summary>
        /// Destroys the open dictionary, opens a new one for listType and reads its object index
        /// list, then visits each entry. Entries with index 0 or named Gap are renamed to the
        /// description plus "_Alignment", or to the handled-entry count plus "_Alignment" when the
        /// description is empty, and their DataType becomes Unknown. Other entries whose index is
        /// in the list have their object and entry descriptions read from the slave, and entries
        /// whose index is missing are skipped. Changes are made on the entry objects of the
        /// caller's dictionary.
        /// </summary>
        private bool ReadPDOMapped2(short slaveId, short listType, ref Dictionary<string, EntryEtherCAT> entryList)
        {
            SlaveODDestroyObject(_phObject);
            Err = EtherCATClient.SlaveObjectDictionaryCreateObject(EtherCATToolModel.MasterHandle, slaveId, listType, ref _phObject);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorOutput("SlaveODCreateObject", Err);
                return false;
            }
            ushort index = 0;
            short nameIndexes = 0;
            ushort[] indexes;
            Err = EtherCAT_Utils.SlaveODGetObjectIndexesEx(EtherCATToolModel.MasterHandle, _phObject, out indexes, ref nameIndexes);
            if (Err != 0)
            {
                string ErrorMessageIndexes = SyreLio.EtherCATConfig.Model.Errors.EtherCATErrors.GetErrorMessage(Err, "SlaveODGetObjectIndexesEx");
                Log.Error("SlaveId=" + slaveId + " " + ErrorMessageIndexes);
                SlaveODDestroyObject(_phObject);
                return false;
            }

            int subIndex = 0;
            int numberPDO = 0;
            int offset = 0;

            foreach (KeyValuePair<string, EntryEtherCAT> keyValuePair in entryList)
            {
                var description = EtherCAT_Utils.GetAllocatedString(0x0400);

                Application.DoEvents();
                #region New Read PDO in case  name = "Gap"
                // After this loop, index holds the matching item, or the last item of indexes when
                // none matched. The test below decides what to do with it.
                foreach (ushort item in indexes)
                {
                    index = item;
                    if (index == keyValuePair.Value.Index)
                    {
                        break;
                    }
                }

                if (index == keyValuePair.Value.Index ||
                    (keyValuePair.Value.Index == 0) ||
                    (keyValuePair.Value.Name.Equals("Gap")))
                {
                    if ((keyValuePair.Value.Index == 0) ||
                        (keyValuePair.Value.Name.Equals("Gap")))
                    {
                        if (string.IsNullOrEmpty(description))
                        {
                            keyValuePair.Value.Name = numberPDO + "_Alignment";
                        }
                        else
                        {
                            keyValuePair.Value.Name = description + "_Alignment";
                        }
                        keyValuePair.Value.DataType = ODDataType.Unknown.ToString();
                    }
                    else
                        #endregion
                    {
                        byte readByte1 = 0;
                        byte readByte2 = 0;
                        var objectDescription = EtherCAT_Utils.GetAllocatedString(0x0400);

                        Err = EtherCATClient.SlaveObjectDictionaryGetDescription(EtherCATToolModel.MasterHandle, _phObject, index,
                             ref readByte1, ref readByte2, 128, ref objectDescription);
                        if (Err != 0)
                        {
                            EtherCATToolModel.EtherCATErrors.ShowErrorOutput("SlaveODGetDescription", Err);
                            SlaveODDestroyObject(_phObject);
                            return false;
                        }

                        #region If zero subI1ndex not found Zero otherwise DataType Sub 1 index
                        // When readByte2 is 8 or 9, subindex 0 of the object is read over CoE and
                        // its first byte replaces readByte1.
                        if (readByte2 == 9 || readByte2 == 8)
                        {
                            byte subIndex1 = 0x00;
                            int headerLength = 0x0001;
                            int headerIndex = 0;
                            byte[] headerValue = new byte[128];
                            Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index,
                                subIndex1, Service, Timeout, ref headerValue, headerLength, ref headerIndex);
                            if (Err != 0)
                            {
                                EtherCATToolModel.EtherCATErrors.ShowErrorOutput("AddCoEObject", Err);
                                SlaveODDestroyObject(_phObject);
                                return false;
                            }
                            readByte1 = headerValue[0];
                        }
                        #endregion
                        {
                            #region Description
                            short pwDataType = 0; short pwLength = 0;
                            byte pbObjectAccess = 0; short PdoMapping = 0;
                            var pstrValue = EtherCAT_Utils.GetAllocatedString(0x0400);
                            var pstrUnit = EtherCAT_Utils.GetAllocatedString(0x0400);
                            var pstrDefault = EtherCAT_Utils.GetAllocatedString(0x0400);
                            short physicalPosition = 0;
                            Err = EtherCATClient.SlaveObjectDictionaryGetEntryDescriptionEx(EtherCATToolModel.MasterHandle, _phObject, index,
                                    (byte)keyValuePair.Value.SubIndex,   ref pbObjectAccess, ref pwDataType,
                                    ref pwLength,ref physicalPosition, ref PdoMapping, ref pstrDefault, ref pstrUnit,
                                    ref pstrValue, 128, ref description);
                            if (Err != 0)
                            {
                                EtherCATToolModel.EtherCATErrors.ShowErrorOutput("SlaveODGetEntryDescriptionEx", Err);
                                SlaveODDestroyObject(_phObject);
                                return false;
                            }
                            #endregion
                        }
                    }
                    offset += keyValuePair.Value.BitLen;
                    numberPDO++;
                    subIndex = Math.Max(subIndex, keyValuePair.Value.SubIndex);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a PDO mapping object. Subindex 0 gives the entry count, and each further subindex
        /// holds a 4-byte mapping value: byte 0 is the bit length, byte 1 the subindex, and bytes 2
        /// and 3 the object index. The name and data type come from the slave's entry description.
        /// Example: bytes 10 00 00 20 give BitLen 16, SubIndex 0 and Index 0x2000.
        /// </summary>
        private bool ReadSubindexElement(short slaveId, short listType, ushort index, ref Dictionary<string, EntryEtherCAT> entryList)
        {
            int headerIndex = 0; byte[] headerValue = new byte[128];
            byte subIndex = 0x00; //subindex 0 cерж элемент номер модуля 
            int headerLength = 0x0001;
            Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index,
                                subIndex, Service, Timeout, ref headerValue, headerLength, ref headerIndex);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("AddCoEObject", Err, string.Empty);
                SlaveODDestroyObject(_phObject);
                return false;
            }
            // количество модулей
            int numberPDOList = headerValue[0];

            byte readByte1 = 0;
            byte readByte2 = 0;
            string description = EtherCAT_Utils.GetAllocatedString(0x0400);
            Err = EtherCATClient.SlaveObjectDictionaryGetDescription(EtherCATToolModel.MasterHandle, _phObject, index,
                                   ref readByte1, ref readByte2, 128, ref description);
            if (Err != 0)
            {
                Log.Error("Error - " + Err);
            }


            int offset = 0;

            // На каждой итерации чтение объекта 0x16ХХ
            for (subIndex = 1; subIndex <= numberPDOList; subIndex++)
            {
                headerLength = 0x0004;
                Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index,
                                      subIndex, Service, Timeout, ref headerValue, headerLength, ref headerIndex);
                if (Err != 0)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("AddCoEObject", Err, string.Empty);
                    SlaveODDestroyObject(_phObject);
                    return false;
                }
                long nameObject;
                GetODDataType(ODDataType.UINT, new byte[] { headerValue[2], headerValue[3] }, out nameObject);
                long nameSubindex = nameObject;
                int numberSubindex = headerValue[1];
                int lengthObject = headerValue[0];

                headerLength = 0x0080;
                short pwDataType = 0; short pwLength = 0;
                byte pbValueInfo = 0; short pwPdoMapping = 0;
                var pstrValue = EtherCAT_Utils.GetAllocatedString(0x0400);
                var pstrUnit = EtherCAT_Utils.GetAllocatedString(0x0400);
                var pstrDefault = EtherCAT_Utils.GetAllocatedString(0x0400);
                short pwObjectAccess = 0;

                Err = EtherCATClient.SlaveObjectDictionaryGetEntryDescriptionEx(EtherCATToolModel.MasterHandle, _phObject, index,
                        subIndex, ref pbValueInfo, ref pwDataType, ref pwLength, ref pwObjectAccess, ref pwPdoMapping,
                        ref pstrDefault, ref pstrUnit, ref pstrValue, headerLength, ref description);
                if (Err != 0)
                {
                    EtherCATToolModel.EtherCATErrors.ShowErrorOutput("SlaveODGetEntryDescriptionEx", Err);
                    SlaveODDestroyObject(_phObject);
                    return false;
                }

                var entry = new EntryEtherCAT
                {
                    Index = nameSubindex,
                    SubIndex = numberSubindex,
                    Name = description,
                    BitLen = lengthObject,
                    DataType = ODDataTypeToString(pwDataType, pwLength),
                    Flag = { ObjectAccess = pwObjectAccess }
                };
                 
                offset++;
                // The key joins the hex index, the subindex and a running 1-based counter, so two
                // identical mappings in one PDO still get separate keys.
                string key = EtherCATDriveXmlWrapper.ToStringHex(entry.Index, 4) + "." + entry.SubIndex + "." + offset;
                entryList.Add(key, entry);
            }
            return true;
        }

        /// <summary>
        /// Destroys the dictionary object for the given handle and shows any error. _phObject keeps
        /// its old value afterwards.
        /// </summary>
        private void SlaveODDestroyObject(int phObject)
        {
            Err = EtherCATClient.SlaveObjectDictionaryDestroyObject(EtherCATToolModel.MasterHandle, phObject);
            if (Err == 0)
            {
                return;
            }
            EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("SlaveODDestroyObject", Err, string.Empty);
        }

        /// <summary>
        /// Decodes the first bytes of valueByte, as many as the type's width, into valueLong
        /// through GetValue. Text is returned only for STRING, decoded as ASCII; for all other
        /// types the returned string is empty and the number is in valueLong. Example: on a
        /// little-endian machine, UINT with bytes 34 12 gives 0x1234.
        /// </summary>
        private static string GetODDataType(ODDataType type, byte[] valueByte, out long valueLong)
        {
            valueLong = 0;
            var valueODDataType = string.Empty;
            switch (type)
            {
                case ODDataType.BOOL:
                    valueLong = GetValue(valueByte, 1);
                    break;
                case ODDataType.SINT:
                    valueLong = GetValue(valueByte, 1);
                    break;
                case ODDataType.INT:
                    valueLong = GetValue(valueByte, 2);
                    break;
                case ODDataType.DINT:
                    valueLong = GetValue(valueByte, 4);
                    break;
                case ODDataType.LINT:
                    valueLong = GetValue(valueByte, 1);
                    break;
                case ODDataType.UINT:
                    valueLong = GetValue(valueByte, 2);
                    break;
                case ODDataType.UDINT:
                    valueLong = GetValue(valueByte, 4);
                    break;
                case ODDataType.UINT24:
                    valueLong = GetValue(valueByte, 3);
                    break;
                case ODDataType.UINT40:
                    valueLong = GetValue(valueByte, 5);
                    break;
                case ODDataType.UINT48:
                    valueLong = GetValue(valueByte, 6);
                    break;
                case ODDataType.UINT56:
                    valueLong = GetValue(valueByte, 7);
                    break;
                case ODDataType.ULINT:
                    valueLong = GetValue(valueByte, 8);
                    break;
                case ODDataType.BITARR16:
                    valueLong = GetValue(valueByte, 3);
                    break;
                case ODDataType.BITARR40:
                    valueLong = GetValue(valueByte, 5);
                    break;
                case ODDataType.BITARR48:
                    valueLong = GetValue(valueByte, 6);
                    break;
                case ODDataType.BITARR56:
                    valueLong = GetValue(valueByte, 7);
                    break;
                case ODDataType.BITARR64:
                    valueLong = GetValue(valueByte, 8);
                    break;
                case ODDataType.STRING:
                    valueODDataType = Encoding.ASCII.GetString(valueByte);
                    break;
                default:
                    break;
            }
            return valueODDataType;
        }

        /// <summary>
        /// Чтение valueByte как long value длиной length
        /// </summary>
        /// <param name="valueByte">Значение</param>
        /// <param name="length">Длина</param>
        /// <returns></returns>
        public static long GetValue(byte[] valueByte, int length)
        {
            var buffer = new byte[8];
            for (int i = 0; i < length; i++)
            {
                buffer[i] = valueByte[i];
            }
            return BitConverter.ToInt64(buffer, 0);
        }

        /// <summary>
        /// Types 0x000a and 0x000b are named by bit length. Lengths 8, 16, 32 and 64 map directly,
        /// other multiples of 8 such as 24 give BITARR8, and other lengths such as 12 give STRING.
        /// All other codes use the ODDataType name, or the number as text when the code is not a
        /// defined member.
        /// </summary>
        public static string ODDataTypeToString(short dataType, short length)
        {
            if (dataType == 0x000a || dataType == 0x000b)  //(BITARR8 or BITARR16) - значение зависит от длины 
            {
                switch (length)
                {
                    case 8:
                        return "BITARR8";
                    case 16:
                        return "BITARR16";
                    case 32:
                        return "BITARR32";
                    case 64:
                        return "BITARR64";
                    default:
                        if (length % 8 == 0)
                        {
                            return "BITARR8";
                        }
                        else
                        {
                            return "STRING";
                        }
                }
            }
            return ((ODDataType)dataType).ToString();
        }

        /// <summary>
        /// Builds a new topology from the current model, replaces TopologyModel and refreshes the
        /// tree.
        /// </summary>
        protected void MakeTopology()
        {
            var topology = new EtherCATTopologyModel();
            topology.EtherCATToolModel = EtherCATToolModel;
            topology.MakeTopology();

            EtherCATToolModel.TopologyModel = topology;
            EtherCATToolModel.InvokeUpdateTreeEvent(EventArgs.Empty);
        }

        /// <summary>
        /// Reads the device type name of each slave with vendor ID Utility.GallerexVendorID and
        /// stores it in DeviceType. Nothing is read when the configured initial master state is
        /// below SAFE_OPERATIONAL.
        /// </summary>
        public void GetGallerexDriveParameter()
        {
            if ((int)EtherCATToolModel.ConfigMain.Master.InitialMasterState < (int)EtherCATState.SAFE_OPERATIONAL)
            {
                return;
            }

            foreach (SlaveConfig item in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                short pSlaveId = (short)(-item.SlaveMain.AutoIncAddr);
                Log.Debug("Slave - " + item.SlaveMain.SlaveName);
                if (item.SlaveMain.VendorID == Utility.GallerexVendorID)
                {
                    byte bCurrentState = 0;
                    // Each Gallerex slave is polled up to 20 times, 500 ms apart (about 10 s),
                    // until it reaches at least SAFEOP. A read error retries at once without
                    // sleeping.
                    for (short i = 0; i < 20; ++i)
                    {
                        Err = EtherCATClient.GetSlaveStateByPosIndex(EtherCATToolModel.MasterHandle, 1, ref pSlaveId, ref bCurrentState);
                        if (Err != 0)
                        {
                            string errorMessage = SyreLio.EtherCATConfig.Model.Errors.EtherCATErrors.GetErrorMessage(Err, "GetSlaveStateByPosIndex");
                            Log.Error(string.Format("EtherCATClient.GetSlaveStateByPosIndex SlaveId = {0}, Error=0x{1:X4}=>'{2}'", pSlaveId, Err, errorMessage));
                            EtherCATToolModel.EtherCATErrors.ShowErrorOutput("GetSlaveStateByPosIndex", Err);
                            continue;
                        }
                        // The test is against SAFE_OPERATIONAL, not the configured
                        // InitialMasterState, so a slave already at SAFEOP passes even when
                        // OPERATIONAL is configured.
                        if (bCurrentState >= (int)EtherCATState.SAFE_OPERATIONAL)
                        {
                            break;
                        }
                        Thread.Sleep(500);
                        Log.Debug("Slave - " + item.SlaveMain.SlaveName + " not in " + EtherCATToolModel.ConfigMain.Master.InitialMasterState + " mode");
                    }

                    // The name is read only if the last state seen is SAFEOP or higher. Otherwise
                    // the slave is left unchanged after the 20 polls.
                    if (bCurrentState >= (int)EtherCATState.SAFE_OPERATIONAL)
                    {
                        //   - Чтение WS[0x1E] для определения имени устройства
                        int indextmp = 0;
                        var headerValue = new byte[128];
                        // Object 0x324E subindex 0x1E is read into a 128-byte buffer with a 5000
                        // timeout. Its first 4 bytes are decoded by
                        // GallerexProductInfo.FillProductInfoNG into the product name.
                        Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, pSlaveId, 0x324E,
                                              0x1E, Service, 5000, ref headerValue, 128, ref indextmp);
                        if (Err == 0)
                        {
                            long value = GetValue(headerValue, 4);
                            Log.Debug("WS[30] = " + string.Format("{0:X4}", value));
                            var sProductInfo = new GallerexProductInfo();
                            GallerexProductInfo.FillProductInfoNG((uint)value, ref sProductInfo);
                            Log.Debug("Name - " + sProductInfo.Name);
                            item.SlaveMain.DeviceType = sProductInfo.Name;
                        }
                        else
                        {
                            Log.Debug("WS[30], Error = " + string.Format("{0:X4}", Err));
                            EtherCATToolModel.EtherCATErrors.ShowErrorOutput("AddCoEObject", Err, item.SlaveMain.SlaveName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Variant that reads the same name through the MMC library. It connects the GMAS target,
        /// runs FetchMaestroTargetsAction for each matching slave, finds the axis by slave name and
        /// uploads three SDOs. Only the first SDO changes DeviceType; the other two are only
        /// logged. An MMCException skips that slave.
        /// </summary>
        public void GetGallerexDriveParameterTest()
        {
            EtherCATToolModel.GMASTarget.Connect();
            if (!EtherCATToolModel.GMASTarget.Connected)
            {
                return;
            }
            var communication = EtherCATToolModel.GMASTarget.Communication as IGMASCommunication;
            if (communication == null)
            {
                return;
            }

            foreach (SlaveConfig item in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                Log.Debug("Slave - " + item.SlaveMain.SlaveName);
                if (item.SlaveMain.VendorID == Utility.GallerexVendorID)
                {
                    try
                    {
                        IActionBaseExt<MaestroTargetModel> action =
                            ActionsRepository.Instance.GetIAction(typeof(FetchMaestroTargetsAction)) as IActionBaseExt<MaestroTargetModel>;
                        if (action != null)
                        {
                            action.Execute(EtherCATToolModel.GMASTarget);
                        }
                        MaestroTargetModel gmas = EtherCATToolModel.GMASTarget;

                        GMASNetworkTargetModel slaveTargetNetwork = gmas.GetAxisByName(item.SlaveMain.SlaveName);
                        if (slaveTargetNetwork == null)
                        {
                            continue;
                        }

                        uint headerValue;
                        ((MMCNode)slaveTargetNetwork.Axis).UploadSDO(0x324E, 0x01, out headerValue, 5000);
                        var value = new GallerexProductInfo();
                        GallerexProductInfo.FillProductInfoNG(headerValue, ref value);
                        Log.Debug("Name - " + value.Name);
                        item.SlaveMain.DeviceType = value.Name;

                        float readVal;
                        ((MMCNode)slaveTargetNetwork.Axis).UploadSDO(0x313A, 0x01, out readVal, 5000);
                        Log.Debug("MC = "+readVal);

                        int value1;
                        ((MMCNode)slaveTargetNetwork.Axis).UploadSDO(0x302F, 0x01, out value1, 5000);
                        Log.Debug("BV = " + value1);                        
                    }
                    catch (MMCException)
                    {
                        continue;
                    }

                }
            }
        }

        /// <summary>
        /// Scans the bus, compares the result with GetDriveList and stores the verdict in
        /// BCompareDriveList. The return value is inverted: true means the scan failed, and false
        /// means the comparison was made.
        /// </summary>
        public bool ScanAndCompare(out Dictionary<int, DriveInfo> newScanDriverList, out List<string> list)
        {
            list = new List<string>();
            newScanDriverList = new Dictionary<int, DriveInfo>();
            if (!GetNewScanDriverList(EtherCATToolModel, EtherCATToolModel.MasterHandle, newScanDriverList))
            {
                EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.Error_in_GetNewScanDriverList, Resources.Starting);
                return true;
            }
            EtherCAT_Utils.TraceOperation(EtherCATToolModel, Resources.Scan_Bus_Done, Resources.Starting);

            Dictionary<int, DriveInfo> driveListConfig = EtherCATToolModel.GetDriveList();
            EtherCATToolModel.BCompareDriveList = CompareDriveList(newScanDriverList, driveListConfig, out list);
            return false;
        }

        /// <summary>
        /// Analysis of scanned data and the previous configuration
        /// </summary>
        /// <param name="newScanDriverList"></param>
        public bool CompareAnalysis(Dictionary<int, DriveInfo> newScanDriverList)
        {
            EtherCATToolModel.StatusICommand = true;
            if (EtherCATToolModel.BCompareDriveList == ScanAccept.CompareAuto ||
                EtherCATToolModel.BCompareDriveList == ScanAccept.CompareModular ||
                EtherCATToolModel.BCompareDriveList == ScanAccept.RevisionChange ||
                EtherCATToolModel.BCompareDriveList == ScanAccept.EsiMissing)
            {
                // Only a modular change keeps edit mode. Every other verdict switches to
                // new-configuration mode, which makes SynchronizationConfig rebuild all axes.
                EtherCATToolModel.NewConfigurationMode = EtherCATToolModel.BCompareDriveList != ScanAccept.CompareModular;

                EtherCATToolModel.NewScanDriverList = newScanDriverList;
                 EtherCATToolModel.CompareAccept = Accept.None; 
                EtherCATToolModel.InvokeShowCompareDialogEvent(EventArgs.Empty);
                
                while (EtherCATToolModel.CompareAccept == Accept.None)
                    Thread.Sleep(Timeout);

                switch (EtherCATToolModel.CompareAccept)
                {

                case Accept.Existing:
                    break;

                case Accept.Scaning:
                    // Current names are kept by AutoIncAddr so InsertDeviceListNew can give
                    // re-found slaves their old names. The map is cleared again once the command
                    // finishes.
                    EtherCATToolModel.ConfigMain.OldSlaveNameList.Clear();
                    foreach(var el in EtherCATToolModel.ConfigMain.SlaveConfigList)
                    {
                        EtherCATToolModel.ConfigMain.OldSlaveNameList.Add(el.SlaveMain.AutoIncAddr, el.SlaveMain.SlaveName);
                    }
                    EtherCATToolModel.ConfigMain.SlaveConfigList.Clear();
                    // StatusICommand is reset so that only a successful
                    // InsertNewDeviceListAndSynchronization run can set it back to true.
                    EtherCATToolModel.StatusICommand = false;
                    ICommand command = CommandRepository.Instance.GetCommand(typeof(InsertNewDeviceListAndSynchronization));
                    command.Execute(EtherCATToolModel);
                    EtherCATToolModel.ConfigMain.OldSlaveNameList.Clear();
                    if (!EtherCATToolModel.StatusICommand)
                    {
                                return false;                        
                    }


                    EtherCATToolModel.InvokeCancelMailboxOldSelectSlaveEvent(EventArgs.Empty);
                    break;
                default:
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs StartMasterDownloadCommand and marks the master online only if the command set
        /// StatusICommand. The change event is raised in either case.
        /// </summary>
        public void EndMasterScan()
        {
            EtherCATToolModel.StatusICommand = false;
            ICommand command = CommandRepository.Instance.GetCommand(typeof(StartMasterDownloadCommand));
            command.Execute(EtherCATToolModel);
            if (EtherCATToolModel.StatusICommand)
            {
                EtherCATToolModel.OnlineMaster = true;
            }
            EtherCATToolModel.OnOnlineMasterChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Only sets IsAborting; nothing in this class stops running operations here.
        /// </summary>
        protected void Abort()
        {
            IsAborting = true;
        }
    }
}
