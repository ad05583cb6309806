/*
 * Builds and maintains the configuration of one EtherCAT slave: its main device data, mailbox,
 * distributed-clock settings, FMMU list and an integer-keyed set of init commands that is written
 * to the configuration XML. A slave is set up either from a device description (InitialDevice or
 * InitialNewDevice) or from saved XML (FromXml). Setting up from a description derives the FMMU
 * list, then clones the master's template init commands and tailors each one to this slave's
 * addresses, watchdogs, sync managers and DC mode. After the process-image lengths are known,
 * GetDataLength, UpdateFmmuList and NewProcessImageList rewrite the FMMU and sync-manager commands
 * with logical addresses and sizes. Register data is kept as hex strings in little-endian byte
 * order, built by formatting a number and swapping two-character pairs.
 */
namespace SyreLio.EtherCAT.ConfigurationFile
{
    using Core.Base.Prism;
    using Common.Logging;
    using Core.Base.Strings;
    using Core.Base.Utils;
    using Slave_XML;
    using StaticUtility;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Xml;
    using Target.Model.TargetDevices;

    /// <summary>
    /// Target (slave) device
    /// </summary>
    public class SlaveConfig : ISlaveConfig
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SlaveConfig));

        /// <summary>
        /// Backing field for MailboxCycleTime. Its setter also seeds the mailbox object's own cycle
        /// time.
        /// </summary>
        private int _mailboxCycleTime;

        /// <summary>
        /// Init commands not including mailbox command.
        /// </summary>
        public Dictionary<int, InitCmd> InitCmdsList;

        /// <summary>
        /// End bit of the last output byte, written into output FMMU data by SetFmmuOutput.
        /// GetDataLength sets it to 7 when the bit count is a whole number of bytes, otherwise to
        /// remainder minus one.
        /// </summary>
        private int _lengthOutputsBit;

        /// <summary>
        /// Input counterpart of _lengthOutputsBit, set by GetDataLength and written by
        /// SetFmmuInput.
        /// </summary>
        private int _lengthInputsBit;

        /// <summary>
        /// Watchdog timeout of mailbox (ms)
        /// </summary>
        public int MailboxTimeout { get; set; }

        /// <summary>
        /// Validate timeout given to the "check device state for INIT" and "check device state for
        /// PREOP" commands in CreateInitCommands.
        /// </summary>
        public int ValidateTimeoutToPo { get; set; }

        /// <summary>
        /// Validate timeout given to the "check device state for BOOT" command in
        /// CreateInitCommands.
        /// </summary>
        public int ValidateTimeoutToB { get; set; }

        /// <summary>
        /// Validate timeout given to the "check device state for SAFEOP" and "check device state
        /// for OP" commands in CreateInitCommands.
        /// </summary>
        public int ValidateTimeoutSoToOp { get; set; }

        /// <summary>
        /// Mailbox cycle time (microsecond)
        /// </summary>
        public int MailboxCycleTime
        {
            get 
            { 
                return this._mailboxCycleTime; 
            }
            set 
            { 
                this._mailboxCycleTime = value;
                // The mailbox keeps its own cycle time if one is already set. Only a zero value is
                // replaced, so assigning 10 when the mailbox holds 0 makes both 10, while a
                // mailbox holding 5 stays at 5.
                if (this.SlaveMailbox.CycleTime == 0)
                {
                    this.SlaveMailbox.CycleTime = this._mailboxCycleTime;
                }
            }
        }

        /// <summary>
        /// Holds the device description, the addresses, the watchdog settings and the process
        /// image. Nearly every method here dereferences it and its Device.
        /// </summary>
        public SlaveMain SlaveMain { get; set; }

        public SlaveMailbox SlaveMailbox { get; set; }

        public SlaveDC SlaveDC { get; set; }

        public SlavePreviousPort SlavePreviousPort { get; set; }
        
        /// <summary>
        /// Data inputs start address (process image) 
        /// </summary>
        public int DataStartInputs { get; set; }

        /// <summary>
        /// Data outputs start address (process image) 
        /// </summary>
        public int DataStartOutputs { get; set; }

        /// <summary>
        /// Data inputs length
        /// </summary>
        public int DataLengthInputs { get; set; }

        /// <summary>
        /// Data outputs length
        /// </summary>
        public int DataLengthOutputs { get; set; }

        /// <summary>
        /// Data inputs length array per SM
        /// </summary>
        public int[] DataLengthInputsAr { get; set; }

        /// <summary>
        /// Data outputs length array per SM
        /// </summary>
        public int[] DataLengthOutputsAr { get; set; }

        /// <summary>
        /// Filled by SetFmmuList, with NumFmmu numbered from 0 in creation order. It is read by
        /// InitialFmmu, GetFmmuNumMailboxState, NewProcessImageList and UpdateFmmuList, and stays
        /// null until SetFmmuList has run.
        /// </summary>
        public List<SlaveFmmu> SlaveFmmuList { get; set; }

        /// <summary>
        /// Comments of init commands that must be emitted inactive. Matching uses the exact comment
        /// text, so entries must be spelled like generated comments such as "set fmmu 2 (input)".
        /// ToXml skips inactive commands.
        /// </summary>
        public List<string> SlaveUncheckInitList { get; set; }

        /// <summary>
        /// Logical base address added to every output FMMU start in SetFmmuOutput and
        /// UpdateFmmuList.
        /// </summary>
        public int LogAdrLRWStart { get; set; }

        /// <summary>
        /// Logical base address added to every input FMMU start in SetFmmuInput and UpdateFmmuList.
        /// </summary>
        public int LogAdrLRDStart { get; set; }

        /// <summary>
        /// PDI validation data restored by FromXml from a "check PDI" command. When it is
        /// non-empty, CreateInitCommands uses it in place of the first four characters of the
        /// EEPROM config data.
        /// </summary>
        public string PdiValidationData { get; set; }

        /// <summary>
        /// when add device need detect model
        /// </summary>
        public bool IsNeedToDetectModules { get; set; }

        /// <summary>
        /// Set to true by ApplyDetectedModulesToSlots once at least one detected module has been
        /// applied.
        /// </summary>
        public bool IsNeedToApplyModules { get; set; }

        public SlaveConfig()
        {
            // Every sub-object is created up front, so methods such as MailboxCycleTime's setter
            // and FromXml can use them without null checks.
            SlaveMain = new SlaveMain();
            SlaveMailbox = new SlaveMailbox();
            InitCmdsList = new Dictionary<int, InitCmd>();
            SlaveDC = new SlaveDC();

            SlavePreviousPort = new SlavePreviousPort();

            SlaveUncheckInitList = new List<string>();
            // Sixteen entries, one per sync-manager index, holding byte lengths per SM.
            // SetFmmuInput, SetFmmuOutput, UpdateFmmuList and NewProcessImageList index them by
            // SlaveFmmu.Sm.
            DataLengthInputsAr = new int[16];
            DataLengthOutputsAr = new int[16];

            // New devices start out expecting module detection and with no pending module
            // application.
            IsNeedToDetectModules = true;
            IsNeedToApplyModules = false;
        }

        /// <summary>
        /// Sets up a slave from a device description without building slots or modules; it uses
        /// SlaveMain.InitialShort instead of Initial. The order matters: the FMMU list must exist
        /// before init commands are created, and the watchdog commands can be removed only after
        /// they have been created.
        /// </summary>
        public void InitialDevice(string name, int number, ConfigXml configMain, SlaveVisiting selectSlaveVisiting)
        {
            SlaveMain.Device = selectSlaveVisiting.Device;
            SlaveMain.ESIWrapper = selectSlaveVisiting.DriveXmlWrapper;
            SlaveMain.InitialShort(number, name, selectSlaveVisiting.DriveXmlWrapper);
            // SetFmmuList also assigns NumFmmu on the sync managers. InitialFmmu and the
            // mailbox-state handling in CreateInitCommands depend on that assignment.
            SetFmmuList(this.SlaveMain.Device);
            // The auto-increment address is turned into the slave number. For example, address -2
            // becomes slave 3.
            this.CreateInitCommands(configMain, (-number) + 1, selectSlaveVisiting.DriveXmlWrapper);
            // The template always contains the watchdog commands. With the watchdog disabled they
            // are removed afterwards, not skipped during creation.
            if (this.SlaveMain.WatchdogState == WatchdogStateEnum.Disable)
            {
                this.DeleteWatchdogInit();
            }
            // Copies the mailbox sync-manager addresses and sizes into SlaveMailbox from the
            // device's SM list.
            this.SetMailboxSendRecvParameters();
        }

        internal void InitSlots()
        {
            // Runs only when no slots exist yet, so repeated calls do not duplicate slots. It also
            // requires the device to declare slots.
            if (this.SlaveMain != null && this.SlaveMain.Slots.Count == 0 && this.SlaveMain.Device.Slots != null)
            {
                // Positions run consecutively across all slot definitions. For example,
                // definitions with MaxInstances 2 and 3 give slots at positions 0, 1, 2, 3 and 4.
                int position = 0;
                foreach (SlotEtherCAT item in this.SlaveMain.Device.Slots.SlotList)
                {
                    if (item != null)
                    {
                        for (int i = 0; i < item.MaxInstances; i++)
                        {
                            // Each slot starts without a module, created with false and a
                            // back-reference to this configuration. Modules are assigned later by
                            // the Update… methods or by detection.
                            SlaveSlot slaveSlot = new SlaveSlot(item, false, this) {Position = (UInt32) position++};
                            this.SlaveMain.Slots.Add(slaveSlot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full set-up for a newly added device. It fills the main data, builds slots, assigns
        /// default, selected and then detected modules, derives the FMMU list and creates the init
        /// commands. Nothing happens except the duration log when selectSlaveVisiting is null.
        /// </summary>
        public void InitialNewDevice(string name, int number, ConfigXml configMain, SlaveVisiting selectSlaveVisiting)
        {
            DateTime dt = DateTime.Now;
            if (selectSlaveVisiting != null)
            {
                // The slave key built from vendor, product code and revision is used here only for
                // the log line.
                string key = Utility.GetSlaveKey((UInt32)selectSlaveVisiting.Vendor, selectSlaveVisiting.Device.ProductCode, selectSlaveVisiting.Device.RevisionNo);
                Log.Info(string.Format("Device '{0}', key='{1}', ESI file='{2}'", name, key, selectSlaveVisiting.DriveXmlWrapper.Path));
                this.SlaveMain.Device = selectSlaveVisiting.Device;
                this.SlaveMain.ESIWrapper = selectSlaveVisiting.DriveXmlWrapper;
                // The watchdog values are taken from the ESC description before Initial runs, so
                // the init commands created below see them.
                this.SlaveMain.SetWatchdogFromESC();
                this.SlaveMain.Initial(number, name, selectSlaveVisiting.DriveXmlWrapper);
                 // Slots must exist before either slot-filling branch, because both look up slots
                 // by position.
                 InitSlots();

                // A device with slot selections gets the modules of its first selection. Otherwise
                // each slot receives its own default module.
                if (this.SlaveMain.Device.Slots.SlotSelectionsList != null && this.SlaveMain.Device.Slots.SlotSelectionsList.Count > 0)
                {
                    this.UpdateSlotSelections(configMain);
                }
                else
                {
                    this.UpdateDefaultSlotsData(configMain);
                }

                // Assign detected modules to slots
                this.ApplyDetectedModulesToSlots();

                // This comes after module assignment because AssignModuleToSlot can switch the
                // active DC op mode, which CreateInitCommands reads for the DC commands.
                this.SetFmmuList(this.SlaveMain.Device);
                this.CreateInitCommands(configMain, (-number) + 1, selectSlaveVisiting.DriveXmlWrapper);
                // Unlike InitialDevice, this path drops the watchdog commands based on the
                // device's ESC flag rather than on WatchdogState.
                if (selectSlaveVisiting.Device != null && !selectSlaveVisiting.Device.Esc.IsESC)
                {
                    this.DeleteWatchdogInit();
                }
                this.SetMailboxSendRecvParameters();
            }
            // Logs how long the whole set-up took, measured from dt.
            TimeHelper.LogDuration(Log, "InitialNewDevice", dt);
        }

        private void UpdateDefaultSlotsData(ConfigXml configMain)
        {
            // Only slots backed by a slot definition are filled. A definition without a default
            // module leaves its slot as it is.
            if (this.SlaveMain != null && this.SlaveMain.Device.Slots.SlotList.Count > 0)
            {
                foreach (SlaveSlot slaveSlot in this.SlaveMain.Slots)
                {
                    if (slaveSlot != null && slaveSlot.SlotEtherCAT != null)
                    {
                        ModuleIdentEtherCAT moduleIdentEtherCAT = slaveSlot.SlotEtherCAT.GetDefaultModule();
                        if (moduleIdentEtherCAT != null)
                        {
                            // ModuleList is keyed by module ident. The default module's ident
                            // selects the Module object that is assigned.
                            Module module = this.SlaveMain.ModuleList[moduleIdentEtherCAT.Ident];
                            this.AssignModuleToSlot(slaveSlot, module);
                        }
                    }
                }
            }
        }

        private void UpdateSlotSelections(ConfigXml configMain)
        {
            if (this.SlaveMain != null && this.SlaveMain.Device.Slots.SlotSelectionsList != null && this.SlaveMain.Device.Slots.SlotSelectionsList.Count > 0)
            {
                // Only the first slot selection is used. Its nth module ident goes to the slot at
                // position n, and null idents or missing slots are skipped.
                SlotSelectionsEtherCAT selection = this.SlaveMain.Device.Slots.SlotSelectionsList[0];
                for (int slotPos = 0; slotPos < selection.ModuleIdentList.Count; slotPos++)
                {
                    ModuleIdentEtherCAT ident = selection.ModuleIdentList[slotPos];
                    if (ident != null)
                    {
                        SlaveSlot slotAssignTo = this.SlaveMain.GetSlotByPos(slotPos);
                        if (slotAssignTo != null)
                        {
                            Module module = this.SlaveMain.ModuleList[ident.Ident];
                            this.AssignModuleToSlot(slotAssignTo, module);
                        }
                    }
                }
            }   
        }

        public void ApplyDetectedModulesToSlots()
        {
            // Detected modules are applied after defaults and selections, so they replace whatever
            // those put in the same slot.
            if (this.SlaveMain.DetectedModuleList.Count > 0)
            {
                foreach (KeyValuePair<uint, Module> kvp in this.SlaveMain.DetectedModuleList)
                {
                    // The dictionary key is the slot position where the module was detected.
                    int position = (int) kvp.Key;
                    Module detectedModule = kvp.Value;
                    SlaveSlot slotAssignTo = this.SlaveMain.GetSlotByPos(position);
                    if (slotAssignTo != null)
                    {
                        AssignModuleToSlot(slotAssignTo, detectedModule);
                    }
                    else
                    {
                        // A detected position with no matching slot is logged with the module
                        // ident in hex and otherwise ignored.
                        Log.Error(string.Format("Slot for module ident '#x{0:X}' not found", detectedModule.ModuleIdent.Ident));
                    }
                }
                // Set only when something was detected. An empty detection list leaves the flag
                // unchanged.
                this.IsNeedToApplyModules = true;
            }
        }

        private void SetMailboxSendRecvParameters()
        {
            // A device without a description or an SM list leaves the mailbox parameters
            // unchanged.
            if (this.SlaveMain.Device == null || this.SlaveMain.Device.SmList == null)
            {
                return;
            }
            foreach (KeyValuePair<string, SmEtherCAT> pair in this.SlaveMain.Device.SmList)
            {
                switch (pair.Value.NameType)
                {
                    // The mailbox-out SM supplies the send area and the mailbox-in SM the receive
                    // area. If several SMs share a type, the last one enumerated wins.
                    case SmType.MBoxOut:
                        this.SlaveMailbox.StartSend = (int)pair.Value.StartAddress;
                        this.SlaveMailbox.SendLength = (int)pair.Value.DefaultSize;
                        break;
                    case SmType.MBoxIn:
                        this.SlaveMailbox.StartRecv = (int)pair.Value.StartAddress;
                        this.SlaveMailbox.RecvLength = (int)pair.Value.DefaultSize;
                        break;
                }
            }
        }

        /// <summary>
        /// Create init commands
        /// </summary>
        public void CreateInitCommands(ConfigXml configMain, int numSlave, EtherCATDriveXmlWrapper driveXmlWrapper)
        {
            // Rebuilds InitCmdsList for this slave from the master's template commands, cloning
            // each template and adapting it. Generated sync-manager and FMMU commands are spliced
            // in at shifted keys. First, the active DC op mode's cycle and shift times are copied
            // into SlaveDC.
            if (this.SlaveMain.Device != null && this.SlaveMain.Device.Dc != null && this.SlaveMain.Device.Dc.ActiveOpMode != null)
            {
                OpModeEtherCAT opMode = this.SlaveMain.Device.Dc.ActiveOpMode;
                this.SlaveDC.CycleTime0 = opMode.CycleTimeSync0;
                this.SlaveDC.CycleTime1 = opMode.CycleTimeSync1;
                this.SlaveDC.ShiftTime0 = opMode.ShiftTimeSync0;
            }

            // Template commands shared by all slaves. Each one is cloned before changes, so the
            // template stays untouched.
            Dictionary<int, InitCmd> initCmdsList = configMain.InitCmds.SlaveInitCmdsList;
            // With both product code and revision at zero, no device entry can be found. The
            // method returns here, leaving the existing commands in place; only the DC times above
            // have been updated.
            if (this.SlaveMain.ProductCode == 0 && this.SlaveMain.RevisionNumber == 0)
            {
                return;
            }
            String key = StaticUtility.Utility.GetSlaveKey(this.SlaveMain.ProductCode, this.SlaveMain.RevisionNumber);
            // configData is the EEPROM config data of this device as a hex string. The "check PDI"
            // validation and the PDI-control flag below are taken from it.
            String configData = driveXmlWrapper.DeviceList[key].Eeprom.ConfigData;
            DeviceEtherCAT moduleIdent = driveXmlWrapper.DeviceList[key];

            if(this.SlaveMain.Device != null)
            {
            Dictionary<string, SmEtherCAT> sMList = this.SlaveMain.Device.SmList;

            //--- Pdi control
            String stmp = configData.Substring(2, 2) + configData.Substring(0, 2);
            StringHelper.TryParseHexInt16(stmp, out Int16 pdiCtrl);
            bool bPDIControl = (pdiCtrl & 0x100) > 0;

            // The old commands are disposed before the list is cleared, because every command is
            // rebuilt below.
            foreach (KeyValuePair<int, InitCmd> initCmd in this.InitCmdsList)
            {
                initCmd.Value.Dispose();
            }

            this.InitCmdsList.Clear();
            // sIndent is how far template keys are shifted because generated commands were spliced
            // in. numCmd is the first key available for the generated FMMU commands.
            int sIndent = 0;
            int numCmd = 0;
            //----
            foreach (KeyValuePair<int, InitCmd> kvp1 in initCmdsList)
            {
                InitCmd initCmdConfigMain = kvp1.Value.Clone();
                // "clear dc activation" is dropped for the device type and profile number tested
                // here. For all other devices it is forced to auto-increment addressing.
                if(initCmdConfigMain.Comment.Equals("clear dc activation"))
                {
                    if (this.SlaveMain.Device.DeviceType == 5001L ||
                        this.SlaveMain.Device.Profile.ProfileNo == 0x1389)
                    {
                        initCmdConfigMain.Dispose();
                        continue;
                    }
                    initCmdConfigMain.AdpType = AdpType.AutoInc;
                }
                // Resolves Adp from the command's addressing type, so it must run after AdpType
                // has been chosen above.
                this.SetAdp(initCmdConfigMain);

                if (initCmdConfigMain.Comment.Contains("set watchdog divider"))
                {
                    // The divider value is written as four hex digits with the bytes swapped. For
                    // example, 2498 gives "09C2", which becomes "C209". It is written whatever the
                    // watchdog state; disabled watchdogs lose these commands later.
                    string tmpStr = string.Format("{0:X4}", this.SlaveMain.WatchdogMultiplier);
                    initCmdConfigMain.Data = tmpStr.Substring(2, 2) + tmpStr.Substring(0, 2);
                }

                // The PDI and SM watchdog values replace the template data only while the watchdog
                // is enabled.
                if (initCmdConfigMain.Comment.Contains("set PDI watchdog") && this.SlaveMain.WatchdogState == WatchdogStateEnum.Enable)
                {
                    string tmpStr = string.Format("{0:X4}", this.SlaveMain.WatchdogPDI);
                    initCmdConfigMain.Data = tmpStr.Substring(2, 2) + tmpStr.Substring(0, 2);
                }

                if (initCmdConfigMain.Comment.Contains(
                    "set SM watchdog") && this.SlaveMain.WatchdogState == WatchdogStateEnum.Enable)
                {
                    string tmpStr = string.Format("{0:X4}", this.SlaveMain.WatchdogSM);
                    initCmdConfigMain.Data = tmpStr.Substring(2, 2) + tmpStr.Substring(0, 2);
                }

                if (initCmdConfigMain.Comment.Equals("set physical address"))
                {
                    // The template holds a base physical address in little-endian order.
                    // Subtracting the (non-positive) auto-increment address yields a per-slave
                    // address. For example, "E903" is read as 0x03E9, which is 1001; with
                    // AutoIncAddr -2 it becomes 1003, "03EB", stored as "EB03".
                    String sTmplt = initCmdConfigMain.Data.Substring(2, 2) + initCmdConfigMain.Data.Substring(0, 2);
                    StringHelper.TryParseHexInt32(sTmplt, out int adrConf);
                    adrConf += -this.SlaveMain.AutoIncAddr;
                    sTmplt = string.Format("{0:X4}", adrConf);
                    initCmdConfigMain.Data = sTmplt.Substring(2, 2) + sTmplt.Substring(0, 2);
                }

                // CreateInitDcCommand returns true only when the device has no DC support. It has
                // then disposed the command, so the command is skipped; DC commands for DC devices
                // continue through the rest of the loop.
                if (initCmdConfigMain.Comment.Contains("set dc") && this.CreateInitDcCommand(driveXmlWrapper, key, initCmdConfigMain, moduleIdent))
                    continue;
                // FMMU commands for the mailbox state are dropped for devices whose description
                // does not use an FMMU for the mailbox state.
                if ((initCmdConfigMain.Comment.Contains("set fmmu") || initCmdConfigMain.Comment.Contains("clear fmmu")) && initCmdConfigMain.Comment.Contains("mailbox state") && !driveXmlWrapper.DeviceList[key].FmmuMBoxState)
                {
                    initCmdConfigMain.Dispose();
                    continue;
                }
                // sQuery starts as the template comment. Only the mailbox-state cases rename it,
                // to the FMMU number this slave actually uses.
                String sQuery = initCmdConfigMain.Comment;
                switch (initCmdConfigMain.Comment)
                {
                    // The comment strings are matched exactly, so template comments must keep this
                    // spelling for the timeouts and data below to be applied.
                    case "check device state for INIT":
                    case "check device state for PREOP":
                        initCmdConfigMain.ValidateTimeout = this.ValidateTimeoutToPo;
                        break;

                    case "check device state for BOOT":
                        initCmdConfigMain.ValidateTimeout = this.ValidateTimeoutToB;
                        break;

                    case "check device state for OP":
                    case "check device state for SAFEOP":
                        initCmdConfigMain.ValidateTimeout = this.ValidateTimeoutSoToOp;
                            break;
                    case "check PDI":
                    {
                            // Without PDI data loaded from XML, the first two bytes of the EEPROM
                            // config data, as four hex characters, are expected.
                            if(string.IsNullOrEmpty(this.PdiValidationData))
                            {
                                initCmdConfigMain.ValidateData = configData.Substring(0, 4);
                            }
                            else
                            {
                                initCmdConfigMain.ValidateData = this.PdiValidationData;
                            }
                            break;
                    }
                    case "check vendor id":
                    {
                            // The vendor id is written as eight hex digits in reversed byte order.
                            // For example, 0x12345678 gives "12345678", which becomes "78563412".
                            string valTmp = string.Format("{0:X8}" ,driveXmlWrapper.Vendor.Id);
                            initCmdConfigMain.ValidateData = valTmp.Substring(6, 2) + valTmp.Substring(4, 2) + valTmp.Substring(2, 2) + valTmp.Substring(0, 2);
                        break;
                    }
                    // The label includes a trailing space, so it matches only a template comment
                    // spelled exactly that way.
                    case "check product code ":
                    {
                        string valTmp = string.Format("{0:X8}", driveXmlWrapper.DeviceList[key].ProductCode);
                        initCmdConfigMain.ValidateData = valTmp.Substring(6, 2) + valTmp.Substring(4, 2) + valTmp.Substring(2, 2) + valTmp.Substring(0, 2);
                        break;
                    }
                    case "clear sm 0 (mailbox out)":
                    {
                        // The template "clear sm 0 (mailbox out)" is replaced by the whole
                        // generated SM block. For example, at template key 10 InitialSm fills keys
                        // 10 to 17 and returns 18, so sIndent is 8 and the FMMU block starts at
                        // 19.
                        numCmd = kvp1.Key;
                        int numCmdEnd = this.InitialSm(numCmd, sMList, moduleIdent);
                        sIndent = numCmdEnd - kvp1.Key;
                        numCmd = kvp1.Key + sIndent + 1;
                        initCmdConfigMain.Dispose();
                        continue;
                    }
                    case "clear fmmu 0 (output)":
                    {
                        // The generated FMMU block starts at numCmd. The shift grows by the
                        // block's end key minus this template key, so the templates that follow
                        // land after the block.
                        int fmmuIndent = this.InitialFmmu(numCmd, this.InitCmdsList, driveXmlWrapper.DeviceList[key].FmmuOutputs, driveXmlWrapper.DeviceList[key].FmmuInputs);
                        sIndent += fmmuIndent - kvp1.Key;
                        initCmdConfigMain.Dispose();
                        continue;
                    }
                    case "clear fmmu 1 (mailbox state)":
                    {
                            // The FMMU number used for the mailbox state comes from SlaveFmmuList.
                            // The register address is 0x600 plus 0x10 per FMMU, so FMMU 2 gives
                            // 0x620.
                            int fmmu0MboxState = this.GetFmmuNumMailboxState();
                        sQuery = "clear fmmu " + fmmu0MboxState + " (mailbox state)";
                        initCmdConfigMain.Ado = 0x600 + (fmmu0MboxState * 0x10);
                        break;
                    }
                    case "set fmmu 1 (mailbox state)":
                    {
                        int fmmu0MboxState = this.GetFmmuNumMailboxState();
                        if (driveXmlWrapper.DeviceList[key].FmmuMBoxState)
                        {
                            // For the Physics and GroupType pair tested here, the template data is
                            // replaced by a fixed 16-byte value.
                            if(this.SlaveMain.Device.Physics.Equals("KK") && this.SlaveMain.Device.GroupType.Equals("AnaIn"))
                            {
                                initCmdConfigMain.Data = "00004000010001010D08000101000000";
                            }
                        }
                        sQuery = "set fmmu " + fmmu0MboxState + " (mailbox state)";
                        initCmdConfigMain.Ado = 0x600 + (fmmu0MboxState * 0x10);
                    }
                        break;
                    case "set device state to INIT":
                    {
                        // The first hex character of the state data is set to "1" when the
                        // PDI-control bit is clear and to "0" when it is set.
                        if (!bPDIControl)
                        {
                            initCmdConfigMain.Data = "1" + initCmdConfigMain.Data.Substring(1, initCmdConfigMain.Data.Length - 1);
                        }
                        else
                        {
                            initCmdConfigMain.Data = "0" + initCmdConfigMain.Data.Substring(1, initCmdConfigMain.Data.Length - 1);
                        }
                    }
                        break;
                    case "set device state to PREOP":
                    {
                            // The choice of the first data character for PREOP is made in
                            // SetDeviceStateToPreop, based on device kind and transitions.
                            this.SetDeviceStateToPreop(initCmdConfigMain, bPDIControl);
                    }   
                    break;
                }
                // For most commands this writes back the same text. Only the mailbox-state cases
                // get the renamed comment.
                initCmdConfigMain.Comment = sQuery;

                try
                {
                    // The command is stored at its template key plus the current shift. If a
                    // generated command already holds that key, the clone is not added and the
                    // collision is logged.
                    if (!this.InitCmdsList.ContainsKey(kvp1.Key + sIndent))
                     {
                        Log.Debug("Add key-" + kvp1.Key + "  -  " + initCmdConfigMain.Comment);
                        this.InitCmdsList.Add(kvp1.Key + sIndent, initCmdConfigMain);
                     }
                     else
                     {
                        Log.Error("Duplicate key-" + kvp1.Key);
                    }
                }
                catch (Exception ex)
                {
                        Log.Error("Exception-", ex);
                }    
            } //foreach (KeyValuePair<int, InitCmd> kvp1 in initCmdsList)
        }
        }

        private void SetDeviceStateToPreop(InitCmd value, bool bPDIControl)
        {
            // For the Physics and GroupType values tested here, the first data character depends
            // on the transitions and PDI control. Every other device gets "0".
            if (this.SlaveMain.Device.Physics.Equals("YY") || this.SlaveMain.Device.Physics.Equals("KK") && this.SlaveMain.Device.GroupType.Equals("AnaOut") || this.SlaveMain.Device.Physics.Equals("KK") && this.SlaveMain.Device.GroupType.Equals("AnaIn"))
            {
                // The result is "0" when exactly one of these holds: the command contains the "IP"
                // transition, or PDI control is set. For example, IP present with PDI control set
                // gives "1".
                if ((value.Transitions.Contains("IP") && !bPDIControl) || (!value.Transitions.Contains("IP") && bPDIControl))
                {
                    value.Data = "0" + value.Data.Substring(1, value.Data.Length - 1);
                }
                else
                {
                    value.Data = "1" + value.Data.Substring(1, value.Data.Length - 1);
                }
            }
            else
            {
                value.Data = "0" + value.Data.Substring(1, value.Data.Length - 1);

            }
        }

        private Boolean CreateInitDcCommand(EtherCATDriveXmlWrapper driveXmlWrapper, String key, InitCmd value, DeviceEtherCAT device)
        {
            // Devices without DC support get no DC commands. The command is disposed and true
            // tells the caller to skip it.
            if (!driveXmlWrapper.DeviceList[key].IsDc)
            {
                value.Dispose();
                return true;
            }
            OpModeEtherCAT activeOperationMode = this.SlaveMain.Device.Dc.ActiveOpMode;
            // Bit 0x100 of AssignActivate enables SYNC0 and bit 0x200 enables SYNC1. Both flags
            // decide which DC commands are emitted.
            Boolean isTime0 = !((activeOperationMode.AssignActivate & 0x100) == 0);
            Boolean isTime1 = !((activeOperationMode.AssignActivate & 0x200) == 0);

            if (value.Comment.Equals("set dc cycle time"))
            {
                if (isTime0)
                {
                    // The data is the fixed cycle time followed by the SYNC1 offset (SYNC1 cycle
                    // minus fixed cycle plus SYNC1 shift). Each part is scaled by 1000 and stored
                    // as four little-endian bytes by GetValue.
                    value.Data = GetValue(activeOperationMode.FixedCycleTimeValue);
                    int val = activeOperationMode.CycleTimeSync1 - activeOperationMode.FixedCycleTimeValue + activeOperationMode.ShiftTimeSync1;
                    value.Data = value.Data + GetValue(val);
                }
                else
                {
                    value.Enable = false;
                }
            }
            if (value.Comment.Equals("set dc start time"))
            {
                if (isTime0)
                {
                    // The command is force-enabled when only SYNC0 is active. With both SYNC0 and
                    // SYNC1 active, its existing Enable value is kept.
                    if (!isTime1)
                    {
                        value.Enable = true;
                    }
                    // The start time is the total shift, plus the fixed cycle when SYNC1 has a
                    // cycle. It is followed by four zero bytes from GetValue(0).
                    value.Data = activeOperationMode.CycleTimeSync1 == 0
                        ? GetValue(activeOperationMode.TotalShiftTime)
                        : GetValue(activeOperationMode.FixedCycleTimeValue + activeOperationMode.TotalShiftTime);
                    value.Data = value.Data + GetValue(0);
                }
                else
                {
                    value.Enable = false;
                }
            }

            if (value.Comment.Equals("set dc activation"))
            {
                // The AssignActivate word is written with its two bytes swapped. For example,
                // 0x0300 gives "0300", which becomes "0003".
                String stmp = string.Format("{0:X4}", activeOperationMode.AssignActivate);
                value.Data = stmp.Substring(2, 2) + stmp.Substring(0, 2);
            }

            //dc // pdo latch Control
            if (value.Comment.Equals("set dc latch1 cfg"))
            {
                // SetDcLatch may rewrite the command's register and data. Its boolean result only
                // marks the command active or inactive, so an inactive latch command is left out
                // of ToXml.
                Boolean result = this.SetDcLatch(value, this.SlaveMain.Device.Dc.ActiveOpMode);
                value.Active = result;
            }
            return false;
        }

        /// <summary>
        /// Init SM
        /// </summary>
        private int InitialSm(int key, Dictionary<string, SmEtherCAT> smList, DeviceEtherCAT device)
        {
            // numSm counts every SM of the four handled types, including virtual process SMs that
            // get no commands, so SM register addresses stay aligned with the SM list order. SM n
            // lives at 0x800 + 8n; for example, SM 2 is at 0x810.
            int numSm = 0;
            foreach (KeyValuePair<string, SmEtherCAT> pair in smList)
            {
                String stmp;
                InitCmd initCmd;
                switch (pair.Value.NameType)
                {
                    case SmType.MBoxOut:
                        // Mailbox SMs get a clear command covering the INIT, PREOP and BOOT
                        // related transitions, then a set command that is always enabled.
                        initCmd = this.CreateInitCmdClear(false);
                        initCmd.Ado = 0x800 + (8 * numSm);
                        initCmd.Comment = "clear sm " + numSm + " (mailbox out)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        // The key is incremented after each command, so the final key returned is
                        // one past the last command written.
                        this.AddInInitCmdsList(key++, initCmd);

                        initCmd = this.CreateInitCmdSet();
                        initCmd.Data = FormSmData(pair.Value, true);
                        initCmd.Ado = 0x800 + (8 * numSm);
                        initCmd.Comment = "set sm " + numSm + " (mailbox out)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        this.AddInInitCmdsList(key++, initCmd);
                        numSm++;
                        break;

                    case SmType.MBoxIn:
                        initCmd = this.CreateInitCmdClear(false);
                        initCmd.Ado = 0x800 + (8 * numSm);
                        initCmd.Comment = "clear sm " + numSm + " (mailbox in)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        this.AddInInitCmdsList(key++, initCmd);

                        initCmd = this.CreateInitCmdSet();
                        initCmd.Data = FormSmData(pair.Value, true);
                        initCmd.Ado = 0x800 + (8 * numSm);
                        initCmd.Comment = "set sm " + numSm + " (mailbox in)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        this.AddInInitCmdsList(key++, initCmd);

                        // bootStrap
                        if (!string.IsNullOrEmpty(this.SlaveMain.Device.Eeprom.BootStrap))
                        {
                            stmp = FormSmDataBootStrap(smList, device, true);

                            // FormSmDataBootStrap returns an empty string when no SM of the
                            // matching mailbox type exists, and then no command is added.
                            if (!stmp.Equals(string.Empty))
                            {
                                initCmd = this.CreateInitCmdSet("IB");
                                initCmd.Ado = 0x800;
                                initCmd.Data = stmp;
                                initCmd.Comment = "set sm 0 (bootstrap out)";
                                initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                                this.AddInInitCmdsList(key++, initCmd);
                            }

                            stmp = FormSmDataBootStrap(smList, device, false);
                            if (!stmp.Equals(string.Empty))
                            {
                                initCmd = this.CreateInitCmdSet("IB");
                                initCmd.Ado = 0x808;
                                initCmd.Data = stmp;
                                initCmd.Comment = "set sm 1 (bootstrap in)";
                                initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                                this.AddInInitCmdsList(key++, initCmd);
                            }
                        }
                        numSm++;
                        break;

                    case SmType.Outputs:
                        // Virtual process SMs produce no commands, but they still take up an SM
                        // number.
                        if (!pair.Value.Virtual)
                        {
                            initCmd = this.CreateInitCmdClear(true);
                            initCmd.Ado = 0x800 + (8 * numSm);
                            initCmd.Comment = "clear sm " + numSm + " (output)";
                            initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                            this.AddInInitCmdsList(key++, initCmd);

                            initCmd = this.CreateInitCmdSet("PS");
                            // The enable flag in the SM data depends on whether any output PDO is
                            // mapped into the process image. NewProcessImageList later rewrites
                            // the data with real lengths.
                            initCmd.Data = FormSmData(pair.Value, this.IsOutputInProcessImageList());
                            initCmd.Ado = 0x800 + (8 * numSm);
                            initCmd.Comment = "set sm " + numSm + " (output)";
                            initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                            this.AddInInitCmdsList(key++, initCmd);
                        }
                        numSm++;
                        break;

                    case SmType.Inputs:
                        if (!pair.Value.Virtual)
                        {
                            initCmd = this.CreateInitCmdClear(true);
                            initCmd.Ado = 0x800 + (8 * numSm);
                            initCmd.Comment = "clear sm " + numSm + " (input)";
                            initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                            this.AddInInitCmdsList(key++, initCmd);

                            initCmd = this.CreateInitCmdSet("PS");
                            // The enable flag depends on whether any input PDO is in the process
                            // image.
                            initCmd.Data = FormSmData(pair.Value, this.IsInputInProcessImageList());
                            initCmd.Ado = 0x800 + (8 * numSm);
                            initCmd.Comment = "set sm " + numSm + " (input)";
                            initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                            this.AddInInitCmdsList(key++, initCmd);
                        }
                        numSm++;
                        break;
                }
            }
            // Returned so the caller can compute how far the following template keys must shift.
            return key;
        }

        private int GetFmmuNumMailboxState()
        {
            // Returns the number of the first mailbox-state FMMU, or -1 when there is none.
            foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
            {
                if (slaveFmmu.InOutType == FmmuType.MBoxState)
                {
                    return slaveFmmu.NumFmmu;
                }
            }
            return -1;
        }

        private int InitialFmmu(int key, Dictionary<int, InitCmd> initCmdsListTarget, Boolean fmmuOutputs, Boolean fmmuInputs)
        {
            foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
            {
                // FMMUs not tied to a sync manager get no commands.
                if (slaveFmmu.Sm == -1)
                {
                    continue;
                }
                // The SM list is keyed by names of the form "SM n". A FMMU naming a missing SM
                // makes the dictionary lookup throw.
                SmEtherCAT smEtherCAT = this.SlaveMain.Device.SmList["SM " + slaveFmmu.Sm];
                switch (smEtherCAT.NameType)
                {
                    case SmType.Outputs:
                        // Output FMMU commands are created only when the device description
                        // enables output FMMUs. The continue statements inside the switch move to
                        // the next FMMU.
                        if (!fmmuOutputs)
                        {
                            continue;
                        }
                        InitCmd initCmd = this.CreateInitFmmuClear();
                        // The FMMU register block is at 0x600 + 0x10 per FMMU, numbered from the
                        // SM's NumFmmu that SetFmmuList assigned. For example, FMMU 1 is at 0x610.
                        initCmd.Ado = 0x600 + (smEtherCAT.NumFmmu * 0x10);
                        initCmd.Comment = "clear fmmu " + smEtherCAT.NumFmmu + " (output)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        this.AddInInitCmdsList(key++, initCmd);

                        // The set command carries no data yet. NewProcessImageList fills in the
                        // logical address, length and physical start.
                        initCmd = this.CreateInitCmdSet("PS");
                        initCmd.Ado = 0x600 + (smEtherCAT.NumFmmu * 0x10);
                        initCmd.Comment = "set fmmu " + smEtherCAT.NumFmmu + " (output)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        this.AddInInitCmdsList(key++, initCmd);
                        continue;

                    case SmType.Inputs:
                        if (!fmmuInputs)
                        {
                            continue;
                        }
                        initCmd = this.CreateInitFmmuClear();
                        initCmd.Ado = 0x600 + (smEtherCAT.NumFmmu * 0x10);
                        initCmd.Comment = "clear fmmu " + smEtherCAT.NumFmmu + " (input)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        this.AddInInitCmdsList(key++, initCmd);

                        // Input FMMUs use the dedicated set factory, whose only transition is
                        // "PS".
                        initCmd = this.CreateInitFmmuSet();
                        initCmd.Ado = 0x600 + (smEtherCAT.NumFmmu * 0x10);
                        initCmd.Comment = "set fmmu " + smEtherCAT.NumFmmu + " (input)";
                        initCmd.Active = !this.SlaveUncheckInitList.Contains(initCmd.Comment);
                        this.AddInInitCmdsList(key++, initCmd);
                        continue;
                }
            }
            return key;
        }

        public void AddInInitCmdsList(int key, InitCmd value)
        {
            // Unlike the Add calls in CreateInitCommands, an existing key is overwritten here
            // rather than rejected.
            if (!this.InitCmdsList.ContainsKey(key))
            {
                Log.Debug(string.Format("Add key-'{0}'  -  '{1}'", key, value.Comment));
                this.InitCmdsList.Add(key, value);
            }
            else
            {
                Log.Debug(string.Format("Set key-'{0}'  -  '{1}'", key, value.Comment));
                this.InitCmdsList[key] = value;
            }
        }

        /// <summary>
        /// Creates the init command with default settings.
        /// </summary>
        /// <param name="transitions">P_Preop, SInit I_Init, O_Op, BBoot</param>
        private InitCmd CreateInitCmdSet(string transitions = "IP")
        {
            // Setting Transitions with a collection initializer and no new keyword adds to the
            // collection the InitCmd constructor created. The given transition therefore joins
            // whatever that collection already holds.
            InitCmd initCmd = new InitCmd
            {
                Transitions = { transitions },
                Requires = "cycle",
                Cmd = 5,
                Adp = this.SlaveMain.PhysicalAddress,
                DataExists = true,
            };
            return initCmd;
        }

        private InitCmd CreateInitFmmuSet()
        {
            // Same defaults as CreateInitCmdSet, but with the transition fixed to "PS" for FMMU
            // set commands.
            InitCmd initCmd = new InitCmd
            {
                Transitions = { "PS" },
                Requires = "cycle",
                Cmd = 5,
                Adp = this.SlaveMain.PhysicalAddress,
                DataExists = true,

            };
            return initCmd;
        }

        /// <summary>
        /// Creates the init command with default settings.
        /// </summary>
        /// <param name="inOut">true - output/input</param>
        private InitCmd CreateInitCmdClear(bool inOut)
        {
            InitCmd initCmd = new InitCmd();
            initCmd.Transitions.Add("IP");
            // Process-data SMs are cleared on the SAFEOP and OP related transitions. Mailbox SMs
            // are cleared on BOOT and INIT related ones, and carry BeforeSlave set to 0.
            if (inOut)
            {
                initCmd.Transitions.Add("SP");
                initCmd.Transitions.Add("SI");
                initCmd.Transitions.Add("OP");
            }
            else
            {
                initCmd.Transitions.Add("IB");
                initCmd.Transitions.Add("PI");
                initCmd.Transitions.Add("SI");
                initCmd.BeforeSlave =0;
                initCmd.BeforeSlaveExists = true;
            }
            initCmd.Transitions.Add("OI");
            initCmd.Requires = "frame";
            initCmd.Cmd = 5;
            // Eight zero bytes clear one SM register block; 0x800 + 8n matches this size.
            initCmd.Data = "0000000000000000";
            initCmd.DataExists = true;
            initCmd.Adp = this.SlaveMain.PhysicalAddress;
            return initCmd;
        }
        
        /// <summary>
        /// Creates the init command with default settings.
        /// </summary>
        private InitCmd CreateInitFmmuClear()
        {
            InitCmd initCmd = new InitCmd
            {
                Transitions = {"SI", "OI", "SP", "OP"},
                Requires = "frame",
                Cmd = 5,
                Data = "00000000000000000000000000000000",
                DataExists = true,
                Adp = this.SlaveMain.PhysicalAddress,
            };
            return initCmd;
        }

        public static String GetValue(int val)
        {
            // The value is multiplied by 1000 and written as four bytes, least significant first.
            // For example, 1 gives 1000, which is "000003E8", returned as "E8030000". Negative
            // values come out in two's complement, such as -1 giving "18FCFFFF".
            String sVal = (val*1000).ToString("X8");
            return sVal.Substring(6, 2) + sVal.Substring(4, 2) + sVal.Substring(2, 2) + sVal.Substring(0, 2);
        }

        /// <summary>
        /// Set Dc latch (DcPdoControl/PdoControl/IsPos and IsNeg)
        /// </summary>
        /// <param name="initCmd">Init command</param>
        /// <param name="opMode">Active operation mode</param>
        public Boolean SetDcLatch(InitCmd initCmd, OpModeEtherCAT opMode)
        {
            // Each flag is true when its PdiConfiguration bit is clear. Only when both bits are
            // set is the latch command forced inactive at the end.
            bool bDCPDOControl = (this.SlaveMain.Device.PdiConfiguration & 0x400) == 0;
            bool bPDOControl = (this.SlaveMain.Device.PdiConfiguration & 0x4000) == 0;

            // The two nibble groups of AssignActivate are recombined with the PDI part high and
            // the latch part low. For example, 0x0300 gives assignPDI 0 and assignLatch 3, so
            // assign is 0x03 and the pds-control case is chosen.
            int assignPDI = (int)(opMode.AssignActivate & 0x77);
            int assignLatch = (int)((opMode.AssignActivate & 0x7700) / 0x100);

            int assign = (assignPDI * 0x100) + assignLatch;
            bool result = true;

            switch (assign)
            {
                // Each case only sets the register offset and data width. The comment stays "set
                // dc latch1 cfg" so later lookups still find the command.
                case 0x00:
                case 0x01:
                    //--- 1. latch1 (latch0) pos and neg edge
                    initCmd.Comment = "set dc latch1 cfg";
                    initCmd.Ado = 0x9A8;
                    initCmd.Data = "0000";
                    break;

                case 0x03:
                case 0x1001:
                case 0x1003:
                    //--- 2. latch1 (latch0) pds control
                    initCmd.Comment = "set dc latch1 cfg";
                    initCmd.Ado = 0x9A9;
                    initCmd.Data = "00";
                    break;

                case 0x05:
                case 0x2001:
                case 0x2005:
                    //--- 3. latch0 pos and neg edge
                    initCmd.Comment = "set dc latch1 cfg";
                    initCmd.Ado = 0x9A8;
                    initCmd.Data = "00";
                    break;

                // These combinations deactivate the latch command; it is still returned and kept
                // in the list.
                case 0x07:
                case 0x1005:
                case 0x1007:
                case 0x2003:
                case 0x2007:
                case 0x3001:
                case 0x3003:
                case 0x3005:
                case 0x3007:
                    //--- disable all
                    result = false;
                    break;

                default:
                    // For combinations not listed above, only the PDI part decides. For example,
                    // AssignActivate 0x0011 gives 0x1100, the pds-control case; any other value
                    // leaves the command unchanged with result true.
                    switch (assignPDI * 0x100)
                    {
                        case 0x0100:
                            //--- 1. latch1 (latch0) pos and neg edge
                            initCmd.Comment = "set dc latch1 cfg";
                            initCmd.Ado = 0x9A8;
                            initCmd.Data = "0000";
                            break;

                        case 0x1100:
                            //--- 2. latch1 (latch0) pds control
                            initCmd.Comment = "set dc latch1 cfg";
                            initCmd.Ado = 0x9A9;
                            initCmd.Data = "00";
                            break;

                        case 0x2100:
                            //--- 3. latch0 pos and neg edge
                            initCmd.Comment = "set dc latch1 cfg";
                            initCmd.Ado = 0x9A8;
                            initCmd.Data = "00";
                            break;

                        case 0x3100:
                            //--- disable all
                            result = false;
                            break;
                    }
                    break;
            }

            // This check overrides every case above, including the ones that set data.
            if (!bDCPDOControl && !bPDOControl)
            {
                result = false;
            }
            return result;
        }

        private void SetAdp(InitCmd value)
        {
            // Maps the addressing type to the value used: the slave's auto-increment address,
            // zero, or its physical address. Other types leave Adp unchanged.
            switch (value.AdpType)
            {
                case AdpType.AutoInc:
                    value.Adp = this.SlaveMain.AutoIncAddr;
                    break;
                case AdpType.Null:
                    value.Adp = 0;
                    break;
                case AdpType.Physical:
                    value.Adp = this.SlaveMain.PhysicalAddress;
                    break;
            }
        }

        private static String FormSmData(SmEtherCAT smEtherCAT, bool enable)
        {
            // The SM register block is built as start address (two bytes, little endian), length
            // (two bytes), control byte with a zero byte, then the enable word. For example, start
            // 0x1000, size 128 and control 0x26 with enable give "0010800026000100".
            String stmp = string.Format("{0:X4}", smEtherCAT.StartAddress);
            String str = stmp.Substring(2, 2) + stmp.Substring(0, 2);

            stmp = string.Format("{0:X4}", smEtherCAT.DefaultSize);
            str = str + stmp.Substring(2, 2) + stmp.Substring(0, 2);

            stmp = string.Format("{0:X2}", smEtherCAT.ControlByte);
            str = str + stmp + "00";

            if (enable)
            {
                str = str + "0100";
            }
            else
            {
                str = str + "0000";
            }
            return str;
        }

        private static String FormSmDataBootStrap(Dictionary<string, SmEtherCAT> smList, DeviceEtherCAT device, bool isOut)
        {
            // The bootstrap string holds the out SM's start and length in its first eight
            // characters and the in SM's in the next eight.
            int sStart = isOut ? 0 : 8;

            string str = string.Empty;

            foreach (KeyValuePair<string, SmEtherCAT> pair in smList)
            {
                if ((isOut && pair.Value.NameType == SmType.MBoxOut) || (!isOut && pair.Value.NameType == SmType.MBoxIn))
                {
                    // With at least 16 characters of bootstrap data, start and length come
                    // straight from the EEPROM string. Otherwise the SM's own start address and
                    // MaxSize are used. If several SMs match the type, the last one determines the
                    // result.
                    if (device.Eeprom.BootStrap != null && device.Eeprom.BootStrap.Length >= 16)
                    {
                        str = device.Eeprom.BootStrap.Substring(sStart, 8);

                        string stmp = string.Format("{0:X2}", pair.Value.ControlByte);
                        str = str + stmp + "00";

                        if (pair.Value.Enable)
                        {
                            str = str + "0100";
                        }
                        else
                        {
                            str = str + "0000";
                        }
                    }
                    else
                    {
                        string stmp = string.Format("{0:X4}", pair.Value.StartAddress);
                        str = stmp.Substring(2, 2) + stmp.Substring(0, 2);

                        stmp = string.Format("{0:X4}", pair.Value.MaxSize);
                        str = str + stmp.Substring(2, 2) + stmp.Substring(0, 2);

                        stmp = string.Format("{0:X2}", pair.Value.ControlByte);
                        str = str + stmp + "00";

                        if (pair.Value.Enable)
                        {
                            str = str + "0100";
                        }
                        else
                        {
                            str = str + "0000";
                        }
                    }
                }
            }
            return str;
        }

        private void SetFmmuList(DeviceEtherCAT device)
        {
            DateTime dt = DateTime.Now;
            int numFmmu = 0;
            Dictionary<string, SmEtherCAT> smList = this.SlaveMain.Device.SmList;
            this.SlaveFmmuList = new List<SlaveFmmu>();
            // If any FMMU lacks Su or Sm (value -1), the list is built by matching FMMU types to
            // SM names rather than copied one to one.
            Boolean isSmEntering = true;
            Boolean isFmmuEntering = true;
            foreach (FmmuEtherCAT x in device.FmmuList)
            {
                if (x.Su == -1)
                {
                    isSmEntering = false;
                }
                if (x.Sm == -1)
                {
                    isFmmuEntering = false;//all fmmu without sm
                }
            }
            if (isSmEntering && isFmmuEntering)
            {
                // Every FMMU has both Su and Sm, so each one maps to one SlaveFmmu with
                // consecutive numbers. SM NumFmmu values are not assigned in this branch.
                foreach (FmmuEtherCAT fmmuEtherCat in device.FmmuList)
                {
                    SlaveFmmu slaveFmmu = new SlaveFmmu
                    {
                        Su = fmmuEtherCat.Su,
                        Sm = fmmuEtherCat.Sm,
                        InOutType = fmmuEtherCat.Type,
                        NumFmmu = numFmmu++,
                    };
                    this.SetSlaveUncheckInitList(slaveFmmu, fmmuEtherCat);
                    this.SlaveFmmuList.Add(slaveFmmu);
                }
            }
            else
            {
                foreach (FmmuEtherCAT fmmuEtherCat in device.FmmuList)
                {
                    if (fmmuEtherCat.Type != FmmuType.MBoxState)
                    {
                        foreach (KeyValuePair<string, SmEtherCAT> kvp in smList)
                        {
                            // A process FMMU is paired with every SM whose name equals the FMMU
                            // type's enum name. Each match gets the next FMMU number, which is
                            // also stored on the SM for later address calculation.
                            if (kvp.Value.Name.Equals(fmmuEtherCat.Type.ToString()))
                            {
                                kvp.Value.NumFmmu = numFmmu;
                                SlaveFmmu slaveFmmu = new SlaveFmmu
                                {
                                    Su = fmmuEtherCat.Su,
                                    Sm = kvp.Value.NumSm,
                                    InOutType = fmmuEtherCat.Type,
                                    NumFmmu = numFmmu++,
                                };
                                this.SetSlaveUncheckInitList(slaveFmmu, fmmuEtherCat);
                                this.SlaveFmmuList.Add(slaveFmmu);
                            }
                        }
                    }
                    else
                    {
                        // The mailbox-state FMMU keeps the SM given in the description and shares
                        // the running number with the others.
                        SlaveFmmu slaveFmmu = new SlaveFmmu
                        {
                            Su = fmmuEtherCat.Su,
                            Sm = fmmuEtherCat.Sm,
                            InOutType = fmmuEtherCat.Type,
                            NumFmmu = numFmmu++,
                        };
                        this.SetSlaveUncheckInitList(slaveFmmu, fmmuEtherCat);
                        this.SlaveFmmuList.Add(slaveFmmu);
                    }
                }
            }
            //--- For debug only
            Log.Debug("  ");
            Log.Debug(device.Name);
            Log.Debug("  ");
            // Writes one debug line per derived FMMU so the mapping can be checked in the log.
            foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
            {
                Log.Debug(string.Format("NumFmmu-{0} Type-{1} Sm = {2} Su = {3} MappedSm-{4}", slaveFmmu.NumFmmu, slaveFmmu.InOutType, slaveFmmu.Sm, slaveFmmu.Su, slaveFmmu.MappedSM));
            }
            TimeHelper.LogDuration(Log, "SetFmmuList", dt);
        }

        /// <summary>
        /// Does not initialize slaves that have inactive slave module object.
        /// </summary>
        private void SetSlaveUncheckInitList(SlaveFmmu slaveFmmu, FmmuEtherCAT fmmuEtherCAT)
        {
            // FMMUs without a sync manager have nothing to suppress.
            if (slaveFmmu.Sm == -1)
            {
                return;
            }
            SmEtherCAT sm = this.SlaveMain.Device.SmList["SM " + slaveFmmu.Sm];
            // FMMUs of virtual SMs get their set command listed as unchecked, so it is created
            // inactive and left out of ToXml.
            if (sm.Virtual)
            {
                if ((int)fmmuEtherCAT.Type == (int)FmmuType.Outputs)
                {
                    this.SlaveUncheckInitList.Add("set fmmu " + sm.NumFmmu + " (output)");
                }
                else if (fmmuEtherCAT.Type == FmmuType.Inputs)
                {
                    this.SlaveUncheckInitList.Add("set fmmu " + sm.NumFmmu + " (input)");
                }
            }
        }

        public void ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeSlave, int segment, int segmentSubIndex, MaestroPIModes piModes)
        {
            // The main slave data is written first, then the mailbox (only for devices with one),
            // and then the enabled, active init commands.
            this.SlaveMain.ToXml(xmlWrapper, xmlNodeSlave, segment, segmentSubIndex, piModes);

            if (this.SlaveMain.Device != null && this.SlaveMain.Device.Mailbox.Exists)
            {
                this.SlaveMailbox.ToXml(xmlWrapper, xmlNodeSlave, this.SlaveMain);
            }

            XmlNode xmlNodeInitCmds = xmlWrapper.CreateNode(XmlNodeType.Element, "InitCmds", null);
            foreach (InitCmd value in this.InitCmdsList.Values)
            {
                // Disabled commands (for example, FMMUs with no mapped PDOs) and commands listed
                // in SlaveUncheckInitList are not written.
                if ( value.Enable && value.Active)
                {
                    value.ToXml(xmlWrapper, xmlNodeInitCmds);
                }
            }
            xmlNodeSlave.AppendChild(xmlNodeInitCmds);
            // Previous-port data is written only in the two process-image modes tested here, and
            // only for slaves whose auto-increment address is not zero.
            if (piModes == MaestroPIModes.ClassicPI || piModes == MaestroPIModes.ReducedIPAddressSpace)
            {
                if (this.SlaveMain.AutoIncAddr != 0)
                {
                    this.SlavePreviousPort.ToXml(xmlWrapper, xmlNodeSlave);
                }
            }
            if (this.SlaveMain.Device != null && this.SlaveMain.Device.IsDc)
            {
                this.SlaveDC.ToXml(xmlWrapper, xmlNodeSlave);
            }
        }

        public void FromXml(XmlNode xmlNodeSlave)
        {
            this.SlaveMain.FromXml(xmlNodeSlave);
            // The watchdog starts disabled and is re-enabled only if the loaded commands show it
            // was configured.
            this.SlaveMain.WatchdogState = WatchdogStateEnum.Disable;

            this.SlaveMailbox.FromXml(xmlNodeSlave);

            // A non-empty EoE data string also yields the gateway number.
            if (!this.SlaveMailbox.EoEData.Equals(string.Empty))
            {
                this.SlaveMailbox.GatewayNumber = Utility.GetIpnumberFromEoeData(this.SlaveMailbox.EoEData);
            }

            XmlNode xmlNodeInitCmds = xmlNodeSlave.SelectSingleNode("InitCmds");
            if (xmlNodeInitCmds != null)
            {
                XmlNodeList xmlNodeList = xmlNodeInitCmds.SelectNodes("InitCmd");
                // Loaded commands are keyed 1, 2, 3 and so on in document order, unlike the
                // shifted template keys used by CreateInitCommands.
                int numInitCmd = 1;
                if (xmlNodeList != null)
                {
                    foreach (XmlNode xmlNode in xmlNodeList)
                    {
                        if (xmlNode != null)
                        {
                            InitCmd item = new InitCmd();
                            item.FromXml(xmlNode);
                            // Active is recomputed from the current unchecked list instead of
                            // being taken from the file.
                            item.Active = !this.SlaveUncheckInitList.Contains(item.Comment);
                            this.InitCmdsList.Add(numInitCmd, item);
                            numInitCmd++;

                            // The watchdog values are recovered from the loaded command data. A
                            // divider command alone is enough to enable the watchdog.
                            if (item.Comment.Contains("set watchdog divider"))
                            {
                                this.SlaveMain.WatchdogMultiplier = this.GetHexInt(item.Data);
                                this.SlaveMain.WatchdogState = WatchdogStateEnum.Enable;
                            }
                            if (item.Comment.Contains("set PDI watchdog"))
                            {
                                this.SlaveMain.WatchdogPDI = this.GetHexInt(item.Data);
                            }
                            if (item.Comment.Contains("set SM watchdog"))
                            {
                                this.SlaveMain.WatchdogSM = this.GetHexInt(item.Data);
                            }
                            if (item.Comment.Contains("check PDI"))
                            {
                                this.PdiValidationData = item.ValidateData;
                            }
                        }
                    }
                }
                // Both PDI and SM watchdog values being positive also enables the watchdog, even
                // without a divider command.
                if ((this.SlaveMain.WatchdogPDI > 0) && (this.SlaveMain.WatchdogSM > 0))
                {
                    this.SlaveMain.WatchdogState = WatchdogStateEnum.Enable;
                }
            }
            // Previous-port data is read under the same non-zero auto-increment address condition
            // that ToXml uses to write it.
            if (this.SlaveMain.AutoIncAddr != 0)
            {
                XmlNode xmlPreviousPort = xmlNodeSlave.SelectSingleNode("PreviousPort");
                if (xmlPreviousPort != null)
                {
                    this.SlavePreviousPort.FromXml(xmlPreviousPort);
                }
            }
            XmlNode xmlNodeDc = xmlNodeSlave.SelectSingleNode("DC");
            if (xmlNodeDc != null)
            {
                this.SlaveDC.FromXml(xmlNodeDc);
            }
        }

        public int GetHexInt(string str)
        {
            int value;
            // A four-character value is treated as two little-endian hex bytes. For example,
            // "E803" becomes "0x03E8", which is 1000. Any other length is parsed as a decimal
            // number. A failed parse returns whatever TryParse left in value.
            if (str.Length == 4)
            {
                StringHelper.TryParseHexInt32("0x" + str.Substring(2, 2) + str.Substring(0, 2), out value);
                return value;
            }

            StringHelper.TryParseInt32(str, out value);
            return value;
        }

        /// <summary>
        /// Watchdog update
        /// </summary>
        public void WatchdogUpdate(Dictionary<int, InitCmd> slaveInitCmdsList)
        {
            // Nothing changes for slaves without a device or ESC description.
            if (this.SlaveMain.Device == null || this.SlaveMain.Device.Esc == null)
            {
                return;
            }
            // The current watchdog commands are removed first, so the clones below can be added at
            // their template keys. Dictionary.Add throws if such a key is taken.
            this.DeleteWatchdogInit();
            if (this.SlaveMain.WatchdogState == WatchdogStateEnum.Enable)
            {
                foreach (KeyValuePair<int, InitCmd> pair in slaveInitCmdsList)
                {
                    // A clone is made for every template command, but only watchdog commands are
                    // given this slave's address and values and added.
                    InitCmd initCmd = pair.Value.Clone();
                    if (initCmd.Comment.Contains("set watchdog divider"))
                    {
                        initCmd.Adp = this.SlaveMain.PhysicalAddress;
                        string tmpStr = string.Format("{0:X4}", this.SlaveMain.WatchdogMultiplier);
                        initCmd.Data = tmpStr.Substring(2, 2) + tmpStr.Substring(0, 2);
                        this.InitCmdsList.Add(pair.Key, initCmd);
                    }
                    if (initCmd.Comment.Contains("set PDI watchdog"))
                    {
                        initCmd.Adp = this.SlaveMain.PhysicalAddress;
                        string tmpStr = string.Format("{0:X4}", this.SlaveMain.WatchdogPDI);
                        initCmd.Data = tmpStr.Substring(2, 2) + tmpStr.Substring(0, 2);
                        this.InitCmdsList.Add(pair.Key, initCmd);
                    }
                    if (initCmd.Comment.Contains("set SM watchdog"))
                    {
                        initCmd.Adp = this.SlaveMain.PhysicalAddress;
                        string tmpStr = string.Format("{0:X4}", this.SlaveMain.WatchdogSM);
                        initCmd.Data = tmpStr.Substring(2, 2) + tmpStr.Substring(0, 2);
                        this.InitCmdsList.Add(pair.Key, initCmd);
                    }
                }
            }
        }

        private void DeleteWatchdogInit()
        {
            // Holds the key of the last match for the divider, the PDI watchdog and the SM
            // watchdog; -1 means not found. Removal happens after the loop because a Dictionary
            // cannot be changed while it is being enumerated.
            int[] numInitDelete = new int[] { -1, -1, -1 };

            foreach (KeyValuePair<int, InitCmd> pair in this.InitCmdsList)
            {
                InitCmd initCmd = pair.Value;
                if (initCmd.Comment.Contains("set watchdog divider"))
                {
                    numInitDelete[0] = pair.Key;
                }
                if (initCmd.Comment.Contains("set PDI watchdog"))
                {
                    numInitDelete[1] = pair.Key;
                }
                if (initCmd.Comment.Contains("set SM watchdog"))
                {
                    numInitDelete[2] = pair.Key;
                }
            }
            for (int index = 0; index < 3; index++)
            {
                if (numInitDelete[index] != -1)
                {
                    this.InitCmdsList.Remove(numInitDelete[index]);
                }
            }
        }

        /// <summary>
        /// Rewrites FMMU and SM commands after the process image has changed. The first pass
        /// enables or disables FMMU set commands; the second fills enabled FMMU commands and all
        /// process SM commands with addresses and lengths. It needs SlaveFmmuList and the length
        /// arrays to be current.
        /// </summary>
        public void NewProcessImageList()
        {
            if (this.SlaveMain.Device == null)
            {
                return;
            }
            DateTime dt = DateTime.Now;
            foreach (KeyValuePair<int, InitCmd> pair in this.InitCmdsList)
            {
                InitCmd initCmd = pair.Value;
                // Output FMMU set commands are enabled exactly when some output PDO is mapped into
                // the process image, and input ones likewise for input PDOs.
                if ((initCmd.Comment.Contains("set fmmu") && initCmd.Comment.Contains("(output)")) && this.IsOutputInProcessImageList())
                {
                    initCmd.Enable = true;
                }
                else if (initCmd.Comment.Contains("set fmmu") && initCmd.Comment.Contains("(output)"))
                {
                    initCmd.Enable = false;
                }
                if (initCmd.Comment.Contains("set fmmu") && initCmd.Comment.Contains("(input)") && this.IsInputInProcessImageList())
                {
                    initCmd.Enable = true;
                }
                else if (initCmd.Comment.Contains("set fmmu") && initCmd.Comment.Contains("(input)"))
                {
                    initCmd.Enable = false;
                }
            }
            TimeHelper.LogDuration(Log, "NewProcessImageList after InitCmdsList loop #1", dt);
            Dictionary<string, SmEtherCAT> sMList = this.SlaveMain.Device.SmList;
            foreach (KeyValuePair<int, InitCmd> pair in this.InitCmdsList)
            {
                InitCmd initCmd = pair.Value;
                if (initCmd.Enable && initCmd.Comment.Contains("set fmmu"))
                {
                    if (initCmd.Comment.Contains("(output)"))
                    {
                        Log.Debug(initCmd.Comment);
                        // The FMMU number is read from characters 9 and 10 of the comment. For
                        // example, "set fmmu 2 (output)" gives "2 ", which parses to 2 because
                        // trailing whitespace is accepted; "set fmmu 12 (output)" gives 12.
                        string tmpStr = initCmd.Comment.Substring(9, 2);
                        int numFmmu;
                        int.TryParse(tmpStr, out numFmmu);
                        foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
                        {
                            if (slaveFmmu.InOutType == FmmuType.Outputs && slaveFmmu.NumFmmu == numFmmu)
                            {
                                Log.Debug("slaveFmmu.NumFmmu=" + slaveFmmu.NumFmmu + " slaveFmmu.Sm=" + slaveFmmu.Sm);
                                String sm = "SM " + slaveFmmu.Sm;
                                SmEtherCAT smEtherCAT = sMList[sm];
                                Log.Debug("sm.NumFmmu=" + smEtherCAT.NumFmmu + " sm.NumSm=" + smEtherCAT.NumSm);
                                // SetFmmuOutput rewrites the comment, register address and data of
                                // this command from the matched FMMU and its SM.
                                this.SetFmmuOutput(initCmd, sMList, slaveFmmu);
                            }
                        }
                    }
                    else if (initCmd.Comment.Contains("(input)"))
                    {
                        Log.Debug(initCmd.Comment);
                        string tmpStr = initCmd.Comment.Substring(9, 2);
                        int numFmmu;
                        int.TryParse(tmpStr, out numFmmu);
                        foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
                        {
                            if (slaveFmmu.InOutType == FmmuType.Inputs && slaveFmmu.NumFmmu == numFmmu)
                            {
                                Log.Debug("slaveFmmu.NumFmmu=" + slaveFmmu.NumFmmu + " slaveFmmu.Sm=" + slaveFmmu.Sm);
                                String sm = "SM " + slaveFmmu.Sm;
                                SmEtherCAT smEtherCAT = sMList[sm];
                                Log.Debug("sm.NumFmmu=" + smEtherCAT.NumFmmu + " sm.NumSm=" + smEtherCAT.NumSm);
                                this.SetFmmuInput(initCmd, sMList, slaveFmmu);
                            }
                        }
                    }
                }
                if (initCmd.Comment.Contains("set sm"))
                {
                    if (initCmd.Comment.Contains("(output)"))
                    {
                        // The SM number is read from characters 7 and 8 of the comment. For
                        // example, "set sm 3 (output)" gives "3 ", which is 3.
                        string tmpStr = initCmd.Comment.Substring(7, 2);
                        int numSm;
                        int.TryParse(tmpStr, out numSm);
                        foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
                        {
                            if (slaveFmmu.InOutType == FmmuType.Outputs && slaveFmmu.Sm == numSm)
                            {
                                string sm = "SM " + slaveFmmu.Sm;
                                SmEtherCAT smEtherCat = sMList[sm];
                                // The SM length is replaced by the mapped byte length for that SM,
                                // and the enable word follows whether any output PDO is mapped.
                                initCmd.Data = FormSmData23(smEtherCat, this.DataLengthOutputsAr[slaveFmmu.Sm], this.IsOutputInProcessImageList());
                            }
                        }
                    }
                    else if (initCmd.Comment.Contains("(input)"))
                    {
                        string tmpStr = initCmd.Comment.Substring(7, 2);
                        int numSm;
                        int.TryParse(tmpStr, out numSm);
                        foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
                        {
                            if (slaveFmmu.InOutType == FmmuType.Inputs && slaveFmmu.Sm == numSm)
                            {
                                string sm = "SM " + slaveFmmu.Sm;
                                SmEtherCAT smEtherCat = sMList[sm];
                                initCmd.Data = FormSmData23(smEtherCat, this.DataLengthInputsAr[slaveFmmu.Sm], this.IsInputInProcessImageList());
                            }
                        }
                    }
                }
            }
            TimeHelper.LogDuration(Log, "NewProcessImageList", dt);
        }

        private void SetFmmuInput(InitCmd value, Dictionary<string, SmEtherCAT> smList, SlaveFmmu slaveFmmu)
        {
            string sm = "SM " + slaveFmmu.Sm;
            SmEtherCAT smEtherCat = smList[sm];
            // The comment and register address are rebuilt from the SM's FMMU number, so they stay
            // consistent with the FMMU the data describes.
            value.Comment = "set fmmu " + smEtherCat.NumFmmu.ToString(CultureInfo.InvariantCulture) + " (input)";
            value.Ado = 0x600 + (smEtherCat.NumFmmu * 0x10);
            value.Adp = this.SlaveMain.PhysicalAddress;
            int sumLength = 0;
            // The logical start is the base plus the data start plus the input lengths of all
            // lower-numbered SMs. For example, with base 0x1000, start 0, SM 3 and a length of 2
            // at index 2, it is 0x1002, written "02100000".
            for (int index = 0; index < slaveFmmu.Sm; index++)
            {
                sumLength += this.DataLengthInputsAr[index];
            }
            string sLogAdr = string.Format("{0:X8}", this.LogAdrLRDStart + this.DataStartInputs + sumLength);
            String valTmp = sLogAdr.Substring(6, 2) + sLogAdr.Substring(4, 2) + sLogAdr.Substring(2, 2) + sLogAdr.Substring(0, 2);

            // Length in bytes for this SM, two bytes little endian. For example, 4 gives "0400".
            sLogAdr = string.Format("{0:X4}", this.DataLengthInputsAr[slaveFmmu.Sm]);
            valTmp = valTmp + sLogAdr.Substring(2, 2) + sLogAdr.Substring(0, 2);

            valTmp = valTmp + "00"; //0x000

            // The end bit is written in decimal, which matches hex only for values 0 to 9, and the
            // shared field holds the value from the last SM that GetDataLength processed.
            valTmp += string.Format("{0:D2}", this._lengthInputsBit);//D2 - 2 десятичных разряда, без максимума
            if (smEtherCat != null)
            {
                sLogAdr = string.Format("{0:X4}", smEtherCat.StartAddress);
                valTmp = valTmp + sLogAdr.Substring(2, 2) + sLogAdr.Substring(0, 2);
            }
            valTmp = valTmp + "00"; //0x000
            // Direction byte "01" for inputs. SetFmmuOutput writes "02" here.
            valTmp = valTmp + "01"; 
            valTmp = valTmp + "01"; //0x008
            valTmp = valTmp + "000000";
            value.Data = valTmp;
        }

        private void SetFmmuOutput(InitCmd value, Dictionary<string, SmEtherCAT> smList, SlaveFmmu slaveFmmu)
        {
            string sm = "SM " + slaveFmmu.Sm;
            SmEtherCAT smEtherCat = smList[sm];
            value.Comment = "set fmmu " + smEtherCat.NumFmmu + " (output)";
            value.Ado = 0x600 + (smEtherCat.NumFmmu * 0x10);
            value.Adp = this.SlaveMain.PhysicalAddress;
            int sumLength = 0;
            for (int index = 0; index < slaveFmmu.Sm; index++)
            {
                sumLength += this.DataLengthOutputsAr[index];
            }
            // Output logical addresses are built the same way, but from the output base and the
            // output length array.
            string sLogAdr = string.Format("{0:X8}", this.LogAdrLRWStart + this.DataStartOutputs + sumLength);
            String valTmp = sLogAdr.Substring(6, 2) + sLogAdr.Substring(4, 2) + sLogAdr.Substring(2, 2) + sLogAdr.Substring(0, 2);

            sLogAdr = string.Format("{0:X4}", this.DataLengthOutputsAr[slaveFmmu.Sm]);
            valTmp = valTmp + sLogAdr.Substring(2, 2) + sLogAdr.Substring(0, 2);

            valTmp = valTmp + "00";//0x000

            valTmp += string.Format("{0:D2}", this._lengthOutputsBit);//D2 - 2 десятичных разряда, без максимума
            if (smEtherCat != null)
            {
                sLogAdr = string.Format("{0:X4}", smEtherCat.StartAddress);
                valTmp = valTmp + sLogAdr.Substring(2, 2) + sLogAdr.Substring(0, 2);
            }
            valTmp = valTmp + "00"; //0x000
            valTmp = valTmp + "02";
            valTmp = valTmp + "01"; //0x008
            valTmp = valTmp + "000000";
            value.Data = valTmp;
        }

        /// <summary>
        /// Walks the SMs in list order and returns the index of the output SM whose 0-based rank
        /// among output SMs equals fmmuNumOutput, or -1. fmmuNum counts the process SMs of either
        /// direction passed before it. For example, with SMs MBoxOut, MBoxIn, Outputs, Inputs,
        /// Outputs, rank 1 returns 4 with fmmuNum 2.
        /// </summary>
        public int GetSmByOutputsNumber(int fmmuNumOutput, out int fmmuNum)
        {
            int fmmuNumEnd = 0;
            int numSm = 0;
            fmmuNum = 0;
            foreach (KeyValuePair<string, SmEtherCAT> pair in this.SlaveMain.Device.SmList)
            {
                switch (pair.Value.NameType)
                {
                    case SmType.Outputs:
                        if (fmmuNumEnd == fmmuNumOutput)
                        {
                            return numSm;
                        }
                        else
                        {
                            fmmuNumEnd++;
                            fmmuNum++;
                        }
                        break;

                    case SmType.Inputs:
                        fmmuNum++;
                        break;
                }
                numSm++;
            }
            return -1;
        }

        /// <summary>
        /// Mirror of GetSmByOutputsNumber for input SMs. For example, with SMs MBoxOut, MBoxIn,
        /// Outputs, Inputs, rank 0 returns 3 with fmmuNum 1.
        /// </summary>
        public int GetSmByInputsNumber(int fmmuNumINput, out int fmmuNum)
        {
            int fmmuNumEnd = 0;
            int numSm = 0;
            fmmuNum = 0;
            foreach (KeyValuePair<string, SmEtherCAT> pair in this.SlaveMain.Device.SmList)
            {
                switch (pair.Value.NameType)
                {
                    case SmType.Inputs:
                        if (fmmuNumEnd == fmmuNumINput)
                        {
                            return numSm;
                        }
                        else
                        {
                            fmmuNumEnd++;
                            fmmuNum++;
                        }
                        break;

                    case SmType.Outputs:
                        fmmuNum++;
                        break;
                }
                numSm++;
            }
            return -1;
        }

        /// <summary>
        /// Same register layout as FormSmData, but the length comes from the mapped process data
        /// rather than the SM's default size.
        /// </summary>
        private static String FormSmData23(SmEtherCAT smEtherCAT, int dataLengt, bool enable)
        {
            String stmp = string.Format("{0:X4}", smEtherCAT.StartAddress);
            String str = stmp.Substring(2, 2) + stmp.Substring(0, 2);

            stmp = string.Format("{0:X4}", dataLengt);
            str = str + stmp.Substring(2, 2) + stmp.Substring(0, 2);

            stmp = string.Format("{0:X2}", smEtherCAT.ControlByte);
            str = str + stmp + "00";

            if (enable)
            {
                str = str + "0100";
            }
            else
            {
                str = str + "0000";
            }
            return str;
        }

        public void UpdateFmmuList()
        {
            if (this.SlaveFmmuList == null)
            {
                return;
            }
            DateTime dt = DateTime.Now;
            // Fills each FMMU's logical start, length, bit range, flags and physical start from
            // the current length arrays. Output FMMUs are write-enabled ("WE") and input FMMUs
            // read-enabled ("RE").
            foreach (SlaveFmmu slaveFmmu in this.SlaveFmmuList)
            {
                int sumLength;
                switch (slaveFmmu.InOutType)
                {
                    case FmmuType.Outputs:
                        sumLength = 0;
                        // The logical start skips the output bytes of all lower-numbered SMs,
                        // matching the address SetFmmuOutput writes into the init command.
                        for (int sm = 0; sm < slaveFmmu.Sm; sm++)
                        {
                            sumLength += this.DataLengthOutputsAr[sm];
                        }
                        slaveFmmu.LStart = this.LogAdrLRWStart + this.DataStartOutputs + sumLength;
                        slaveFmmu.Length = this.DataLengthOutputsAr[slaveFmmu.Sm];
                        slaveFmmu.LStartBit = 0;
                        slaveFmmu.LEndBit = 7;
                        slaveFmmu.Flags = "WE";
                        foreach (SmEtherCAT smEtherCAT in this.SlaveMain.Device.SmList.Values)
                        {
                            // The physical start is the start address of the SM whose NumSm
                            // matches, as a four-digit hex string.
                            if (smEtherCAT.NumSm == slaveFmmu.Sm)
                            {
                                slaveFmmu.PStart = EtherCATDriveXmlWrapper.ToStringHex(smEtherCAT.StartAddress, 4);
                            }
                        }
                        break;

                    case FmmuType.Inputs:
                        sumLength = 0;
                        for (int sm = 0; sm < slaveFmmu.Sm; sm++)
                        {
                            sumLength += this.DataLengthInputsAr[sm];
                        }
                        slaveFmmu.LStart = this.LogAdrLRDStart + this.DataStartInputs + sumLength;
                        slaveFmmu.Length = this.DataLengthInputsAr[slaveFmmu.Sm];
                        slaveFmmu.LStartBit = 0;
                        slaveFmmu.LEndBit = 7;
                        slaveFmmu.Flags = "RE";
                        foreach (SmEtherCAT smEtherCAT in this.SlaveMain.Device.SmList.Values)
                        {
                            if (smEtherCAT.NumSm == slaveFmmu.Sm)
                            {
                                slaveFmmu.PStart = EtherCATDriveXmlWrapper.ToStringHex(smEtherCAT.StartAddress, 4);
                            }
                        }
                        break;

                    case FmmuType.MBoxState:
                        // The mailbox-state FMMU gets fixed logical and physical start constants
                        // and a one-byte length, independent of the process image.
                        slaveFmmu.LStart = 4194304;
                        slaveFmmu.Length = 1;
                        slaveFmmu.LStartBit = 0;
                        slaveFmmu.Flags = "RE";
                        slaveFmmu.PStart = EtherCATDriveXmlWrapper.ToStringHex(0x080D, 4);
                        break;
                }
            }
            TimeHelper.LogDuration(Log, "UpdateFmmuList", dt);
        }

        private bool IsInputInProcessImageList()
        {
            // Returns true as soon as any process-image entry resolves to an input (Tx) PDO of the
            // device, and false for an empty image.
            DeviceEtherCAT device = this.SlaveMain.Device;
            Dictionary<long, RxTxPdoEtherCAT> txPdoList = device.TxPdoList;
            foreach (KeyValuePair<int, List<string>> pair in this.SlaveMain.ProcessImageDictionary)
            {
                foreach (string str in pair.Value)
                {
                    RxTxPdoEtherCAT pdo = SlaveMain.GetPDO(str, device, txPdoList);
                    if (pdo != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsOutputInProcessImageList()
        {
            // Same check as IsInputInProcessImageList, but against the device's output (Rx) PDOs.
            DeviceEtherCAT device = this.SlaveMain.Device;
            Dictionary<long, RxTxPdoEtherCAT> rxPdoList = device.RxPdoList;
            foreach (KeyValuePair<int, List<string>> pair in this.SlaveMain.ProcessImageDictionary)
            {
                foreach (string str in pair.Value)
                {
                    RxTxPdoEtherCAT pdo = SlaveMain.GetPDO(str, device, rxPdoList);
                    if (pdo != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void GetDataLength(ref int[] bitSizeByteSummInputs, ref int[] bitSizeByteSummOutputs)
        {
            DeviceEtherCAT device = this.SlaveMain.Device;

            Dictionary<long, RxTxPdoEtherCAT> txPdoList = device.TxPdoList;
            // Bit counts are summed per SM, using the SM each PDO is assigned to. Sixteen slots
            // match the per-SM arrays kept by this class.
            int[] lenInputAr = new int[16];
            foreach (KeyValuePair<int, List<string>> pair in this.SlaveMain.ProcessImageDictionary)
            {
                foreach (string str in pair.Value)
                {
                    RxTxPdoEtherCAT rx = SlaveMain.GetPDO(str, device, txPdoList);
                    if (rx != null)
                    {
                        // PDOs with no SM assignment are logged and not counted.
                        if (rx.SelectInSm == -1)
                        {
                            Log.Error("rx.SelectInSm == -1 index=" + rx.Index);
                            continue;
                        }
                        else
                        {
                            int numberSm = rx.SelectInSm;
                            foreach (EntryEtherCAT entry in rx.EntryList.Values)
                            {
                                lenInputAr[numberSm] += entry.BitLen;
                            }
                        }
                    }
                }
            }
            for (int numSm = 0; numSm < 16; numSm++)
            {
                if (lenInputAr[numSm] != 0)
                {
                    // Bits are rounded up to whole bytes and added to the caller's arrays. For
                    // example, 12 bits give 2 bytes and an end bit of 3, while 16 bits give 2
                    // bytes and an end bit of 7.
                    if ((lenInputAr[numSm] % 8) != 0)
                    {
                        bitSizeByteSummInputs[numSm] += ((lenInputAr[numSm] / 8) + 1);
                        // A single field holds the end bit, so when several SMs have data the last
                        // non-zero SM decides it.
                        this._lengthInputsBit = (lenInputAr[numSm] % 8) - 1;
                    }
                    else
                    {
                        bitSizeByteSummInputs[numSm] += (lenInputAr[numSm] / 8);
                        this._lengthInputsBit = 7;
                    }
                }
            }

            // The same buffer is reset and reused to count output bits.
            for (int index = 0; index < 16; index++)
            {
                lenInputAr[index] = 0;
            }
            Dictionary<long, RxTxPdoEtherCAT> rxPdoList = device.RxPdoList;
            foreach (KeyValuePair<int, List<string>> pair in this.SlaveMain.ProcessImageDictionary)
            {
                foreach (string str in pair.Value)
                {
                    RxTxPdoEtherCAT rx = SlaveMain.GetPDO(str, device, rxPdoList);
                    if (rx != null)
                    {
                        if (rx.SelectInSm == -1)
                        {
                            Log.Error("rx.SelectInSm == -1 index=" + rx.Index);
                            continue;
                        }
                        else
                        {
                            int numberSm = rx.SelectInSm;
                            foreach (EntryEtherCAT entry in rx.EntryList.Values)
                            {
                                lenInputAr[numberSm] += entry.BitLen;
                            }
                        }
                    }
                }
            }
            for (int numSm = 0; numSm < 16; numSm++)
            {
                if (lenInputAr[numSm] != 0)
                {
                    if ((lenInputAr[numSm] % 8) != 0)
                    {
                        // Output byte counts are added to the caller's output array, rounded up
                        // the same way as the inputs.
                        bitSizeByteSummOutputs[numSm] += ((lenInputAr[numSm] / 8) + 1);
                        this._lengthOutputsBit = (lenInputAr[numSm] % 8) - 1;
                    }
                    else
                    {
                        bitSizeByteSummOutputs[numSm] += (lenInputAr[numSm] / 8);
                        this._lengthOutputsBit = 7;
                    }
                }
            }
        }

        /// <summary>
        /// Assign device module to slot.
        /// </summary>
        public void AssignModuleToSlot(SlaveSlot slaveSlot, Module module)
        {
            
            // A null slot does nothing. A null module clears the slot and still publishes the
            // update event.
            if (slaveSlot != null)
            {
                slaveSlot.Module = module;
                if (module != null && !string.IsNullOrEmpty(module.DcOpModeName))
                {
                    // A module naming a DC op mode that the device defines makes that mode active.
                    // This changes the DC data used by the next CreateInitCommands.
                    if (this.SlaveMain.Device.Dc.OpModeList.ContainsKey(module.DcOpModeName))
                    {
                        if (this.SlaveMain.Device.Dc.OpModeList.ContainsKey(module.DcOpModeName))
                        {
                            OpModeEtherCAT opModeEtherCAT = this.SlaveMain.Device.Dc.OpModeList[module.DcOpModeName];
                            this.SlaveMain.Device.Dc.ActiveOpMode = opModeEtherCAT; 
                        }
                    }
                }
                
                // Subscribers to UpdateSlaveDataEvent are notified with this configuration after
                // every assignment.
                Messenger.Instance.GetEvent<UpdateSlaveDataEvent>().Publish(this);
            }
        }

        public void Dispose()
        {
            // This object owns its init commands and its mailbox, so both are disposed and the
            // list is emptied.
            foreach (KeyValuePair<int, InitCmd> initCmd in this.InitCmdsList)
            {
                initCmd.Value.Dispose();
            }
            this.InitCmdsList.Clear();
            this.SlaveMailbox.Dispose();
        }
    }
}
