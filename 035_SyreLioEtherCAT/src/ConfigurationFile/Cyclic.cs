/*
 * Builds the cyclic part of an EtherCAT configuration. Cyclic walks SlaveConfigList and adds up
 * the bit lengths of each slave's mapped PDO entries. It packs those slaves into LRD (input) and
 * LWR (output) CmdXml commands, and starts a new Frame whenever the next slave would not fit in
 * FrameMaxSize. Logical addresses and buffer offsets advance command by command from
 * LogAdrLRDStart and LogAdrLRWStart, and a mailbox-state read is added when slaves request
 * polling. Cyclic.ToXml rebuilds FrameList and serializes each Frame and then each CmdXml through
 * the XML wrapper, while FromXml restores only MaxErrors. RecalcSize separately lays out each
 * slave's start and length in the input and output images.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class PathAndStatus
    {
        public bool StatusICommand;
        public string Path;
    }
    /// <summary>
    /// Describes one device. Equality and hashing use only VendorId, Product and Revision, so two
    /// instances with different Name, IncAddress or PdiConfiguration still compare equal.
    /// </summary>
    public class DriveInfo
    {
        public int IncAddress { get; set; }
        public uint VendorId { get; set; }
        public uint Product { get; set; }
        public uint Revision { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Can be set only through the constructor.
        /// </summary>
        public ushort PdiConfiguration { get; private set; }
        public DriveInfo(string name, int incAddress, uint vendorId, uint product, uint revision, ushort pdiConfiguration)
        {
            Name = name;
            IncAddress = incAddress;
            VendorId = vendorId;
            Product = product;
            Revision = revision;
            PdiConfiguration = pdiConfiguration;
        }
        public override string ToString()
        {
            // Each id is printed as eight hex digits, so a VendorId of 2 appears as 00000002.
            return string.Format("{0} ({1:X8}.{2:X8}.{3:X8}", Name, VendorId, Product, Revision);
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var pi = obj as DriveInfo;
            // The as-cast gives null for any other type, so objects that are not DriveInfo compare
            // unequal.
            if (pi != null && pi.VendorId == this.VendorId && pi.Product == this.Product && pi.Revision == this.Revision)
            {
                return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal instances get equal hash
            // codes; for example 2, 4096 and 1 hash the string "2.4096.1".
            var hc = string.Format("{0}.{1}.{2}", VendorId, Product, Revision);
            return hc.GetHashCode();
        }
    }
    /// <summary>
    /// Turns the slave list into cyclic frames. SlaveConfigList and both logical start addresses
    /// must be set before CreateFrameList or ToXml runs.
    /// </summary>
    public class Cyclic
    {
        /// <summary>
        /// Scratch slot for the command being built. Every value assigned here is added to a frame
        /// before the next assignment.
        /// </summary>
        private CmdXml _cmdxml;
        public int FrameMaxSize { get; set; }
        public List<Frame> FrameList { get; private set; }
        public string Comment { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// Only FromXml assigns this, setting it to 0.
        /// </summary>
        public int GenerateSeparateCyclicCmd { get; set; }
        public CyclicTypes UseLRW { get; set; }
        public List<SlaveConfig> SlaveConfigList { get; set; }
        public int MaxErrors { get; set; }
        /// <summary>
        /// Base logical address of the first LWR command. OutputOffset of each LWR command is
        /// measured from it.
        /// </summary>
        public int LogAdrLRWStart { get; set; }
        /// <summary>
        /// Base logical address of the first LRD command. InputOffset of each LRD command is
        /// measured from it.
        /// </summary>
        public int LogAdrLRDStart { get; set; }
        private static readonly ILog Log = LogManager.GetLogger(typeof(Cyclic));

        public Cyclic(int ethernetFrameMaxSize)
        {
            // Default copied into every LRD and LWR command; FromXml may replace it.
            MaxErrors = 5;
            FrameList = new List<Frame>();
            // Leaves the bytes available for datagrams once the Ethernet and EtherCAT headers are
            // taken out. CreateFrames compares its running totals against this value.
            FrameMaxSize = ethernetFrameMaxSize - Utility.EtherCAT_Header_Size - Utility.Ethernet_Header_Size;
        }

        public virtual XmlNode ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode)
        {
            // FrameList is cleared and rebuilt on every call, so the output follows the current
            // slaves and settings, and any earlier FrameList content is discarded.
            CreateFrameList();
            var nodeCyclic = xmlWrapper.CreateNode(XmlNodeType.Element, "Cyclic", null);
            foreach (Frame f in FrameList)
            {
                var nodeFrame = f.ToXml(xmlWrapper);
                nodeCyclic.AppendChild(nodeFrame);
            }
            xmlNode.AppendChild(nodeCyclic);
            return nodeCyclic;
        }

        public virtual void FromXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeConfig)
        {
            // Only the first Frame under Cyclic is read. Missing nodes leave every property
            // unchanged.
            var nodeCyclic = xmlNodeConfig.SelectSingleNode("Cyclic");
            if (nodeCyclic == null) return;
            var nodeFrame = nodeCyclic.SelectSingleNode("Frame");
            if (nodeFrame == null) return;
            XmlNodeList nodeCmds = nodeFrame.SelectNodes("Cmd");
            if (nodeCmds != null)
            {
                GenerateSeparateCyclicCmd = 0;

                int maxErrors;
                foreach (XmlNode nodeCmd in nodeCmds)
                {
                    XmlNode nodeMaxErrors = nodeCmd.SelectSingleNode("MaxErrors");
                    if (nodeMaxErrors != null)
                    {
                        // MaxErrors comes from the first Cmd that has a MaxErrors node, parsed
                        // with the hex helper, and the loop stops there. Frames are not rebuilt
                        // from the file; ToXml regenerates them.
                        StringHelper.TryParseHexInt32(nodeMaxErrors.InnerText, out maxErrors);
                        MaxErrors = maxErrors;
                        break;
                    }
                }
            }
        }
        public void CreateFrameList()
        {
            FrameList.Clear();
            // With no slave list, FrameList stays empty and ToXml writes an empty Cyclic element.
            if (SlaveConfigList == null) return;
            
            // This frame is passed by ref through both passes. CreateFrames replaces it with a new
            // Frame each time it closes one into FrameList.
            var currentFrame = new Frame();

            //logical addresses are accumulated among all CreateFrames() calls
            var logAdrLRW = LogAdrLRWStart;
            var logAdrLRD = LogAdrLRDStart;
            
            // Only the LWR pass fills this list, with the physical addresses of slaves that need
            // mailbox polling.
            var ownerPhysAddrMailboxState = new List<int>();
            // Order matters: inputs come first, and the mailbox-state offset below is computed
            // from the summed LRD command lengths, so the LRD pass must have finished. Both passes share
            // currentFrame, so the first LWR command may join the frame holding the last LRD
            // command.
            CreateFrames(false, ref currentFrame, ref logAdrLRD, ownerPhysAddrMailboxState); //create LRD commands (input)
            CreateFrames(true, ref currentFrame, ref logAdrLRW, ownerPhysAddrMailboxState);  //create LWR commands (outputs)

            if(ownerPhysAddrMailboxState.Count >0 )
            {
                //create LRD command for reading mailbox status
                var lengthAll = CalcLRDDataLength(currentFrame);
                // Joins the still-open last frame after the LWR commands. It reads one byte per
                // polled slave, with one owner entry for each.
                _cmdxml = new CmdXml
                {
                    Comment = "mailbox state",
                    Addr = 4194304,
                    DataLength = 1,
                    InputOffset = lengthAll,
                    Cnt = ownerPhysAddrMailboxState.Count, OwnerPhysAddrList = ownerPhysAddrMailboxState,
                    State3 = "PREOP"
                };
                currentFrame.Cmds.Add(_cmdxml);
            }

            // The open frame is added only if it holds commands. When a frame closes at exact
            // capacity, the empty frame left behind is dropped here unless the mailbox read went
            // into it.
            if (currentFrame.Cmds.Count > 0)
                FrameList.Add(currentFrame);
        }

        /// <summary>
        /// Adds up DataLength over every command labelled "LRD" in the finished frames and in the
        /// open one, giving the total size of the input image.
        /// </summary>
        private int CalcLRDDataLength(Frame currentFrame)
        {
            var result = 0;
            foreach (Frame f in FrameList)
            {
                foreach (CmdXml cmd in f.Cmds)
                {
                    if (cmd.Comment.Equals("LRD"))
                        result += cmd.DataLength;
                }
            }
            foreach (CmdXml cmd in currentFrame.Cmds)
            {
                if (cmd.Comment.Equals("LRD"))
                    result += cmd.DataLength;
            }
            return result;
        }

        /// <summary>
        /// creates frames
        /// </summary>
        /// <param name="currentFrame"> </param>
        /// <param name="logAddr"></param>
        /// <param name="ownerPhysAddrMailboxState"> </param>
        /// <param name="isLWR">create LWR/false - create LRD</param>
        private void CreateFrames(bool isLWR, ref Frame currentFrame, ref int logAddr, List<int> ownerPhysAddrMailboxState)
        {
            // Each slave either joins the pending command, or closes it and starts the next one.
            // The pending command is held as a bit count, an owner list and a comment list. The
            // comment string chosen here also selects the output format in CmdXml.ToXml.
            var comment = isLWR ? "LWR" : "LRD";
            // Bits collected for the pending command, not yet converted to bytes.
            var frameSize = 0; //in bits
            var ownerPhysAddrList = new List<int>();
            var comments = new List<string>();

            // Written as OwnerPhysAddr1 on every command this method creates.
            const int physicalMasterAddress = 1001;

            foreach (SlaveConfig sc in SlaveConfigList)
            {
                var slaveSize = 0;
                // Slaves without a Device are skipped entirely: they add no bits, owners or
                // mailbox polling.
                var slavePdo = sc.SlaveMain.Device;
                if (slavePdo != null)
                {
                    var addToOwnerList = false;
                    // Outputs are taken from the slave's RxPdoList and inputs from its TxPdoList.
                    var dictionaryPdo = isLWR ? slavePdo.RxPdoList : slavePdo.TxPdoList;
                    var comment3 = new List<string>();
                    //grab all pdos of the Sync mgr need to be transfered
                    foreach (var pair in sc.SlaveMain.ProcessImageDictionary)
                    {
                        foreach (var processImageInputEntryString in pair.Value)
                        {
                            var pdoObj = SlaveMain.GetPDO(processImageInputEntryString, slavePdo, dictionaryPdo);
                            if (pdoObj != null)
                                foreach (EntryEtherCAT entryObj in pdoObj.EntryList.Values)
                                {
                                    slaveSize += entryObj.BitLen;
                                    // Labels are one-based from the negated auto-increment
                                    // address: AutoIncAddr 0 gives "Slave 1" and -1 gives "Slave
                                    // 2".
                                    var comment2 = "Slave " + (-sc.SlaveMain.AutoIncAddr + 1);

                                    comment3.Add(comment2 + "." + pdoObj.Name + "." + entryObj.Name);
                                    addToOwnerList = true;
                                }
                        }
                    }

                    // Payload bytes of the pending command if this slave joins; used only on the
                    // exact-fit path.
                    var frameSizeCurrent = CalcFrameDataLength(currentFrame, frameSize, slaveSize);
                    // Bytes the frame would need with this slave included: the data so far, every
                    // existing datagram's header and working counter, and one more of each for the
                    // pending command.
                    var frameSizeTotal = CalcFrameTotalLength(currentFrame, frameSize, slaveSize);


                    //try add s new slave to current command
                    var copacity = FrameMaxSize - frameSizeTotal - (Utility.Datagram_Header_Size + Utility.Datagram_Working_Counter_Size);
                    // Room left: the slave joins the pending command and nothing is emitted yet.
                    if (copacity > 0)
                    {
                        //create commands
                        if (addToOwnerList)
                            ownerPhysAddrList.Add(sc.SlaveMain.PhysicalAddress);
                        frameSize += slaveSize;
                        comments.AddRange(comment3);
                    }
                    else if (copacity < 0)
                    {
                        //create commands

                        _cmdxml = new CmdXml
                        {
                            Comment = comment,
                            Addr = logAddr,
                            DataLength = EtherCATUtility.BitToByte(frameSize),
                            Cnt = ownerPhysAddrList.Count,
                            CommentList = comments,
                            OwnerPhysAddrList = ownerPhysAddrList,
                            OwnerPhysAddr1 = physicalMasterAddress,
                            MaxErrors = MaxErrors
                        };
                        if (isLWR)
                            _cmdxml.OutputOffset = logAddr - LogAdrLRWStart;
                        else
                            _cmdxml.InputOffset = logAddr - LogAdrLRDStart;
                        currentFrame.Cmds.Add(_cmdxml);

                        comments = new List<string>();
                        comments.AddRange(comment3);

                        ownerPhysAddrList = new List<int>();
                        // Here the slave becomes an owner even when it contributed no bits.
                        ownerPhysAddrList.Add(sc.SlaveMain.PhysicalAddress);

                        //multiple LWR command in a single frame
                        logAddr = logAddr + EtherCATUtility.BitToByte(frameSize);
                        frameSize = slaveSize;

                        FrameList.Add(currentFrame);
                        currentFrame = new Frame();
                    }
                    else
                    {
                        //copasity == 0
                        //create commands
                        if (addToOwnerList)
                            ownerPhysAddrList.Add(sc.SlaveMain.PhysicalAddress);
                        frameSize += slaveSize;
                        comments.AddRange(comment3);

                        _cmdxml = new CmdXml
                        {
                            Comment = comment,
                            Addr = logAddr,
                            DataLength = frameSizeCurrent,
                            Cnt = ownerPhysAddrList.Count,
                            CommentList = comments,
                            OwnerPhysAddrList = ownerPhysAddrList,
                            OwnerPhysAddr1 = physicalMasterAddress,
                            MaxErrors = MaxErrors
                        };
                        if (isLWR)
                            _cmdxml.OutputOffset = logAddr - LogAdrLRWStart;
                        else
                            _cmdxml.InputOffset = logAddr - LogAdrLRDStart;
                        currentFrame.Cmds.Add(_cmdxml);

                        //multiple LWR command in a single frame
                        comments = new List<string>();
                        ownerPhysAddrList = new List<int>();
                        logAddr = logAddr + EtherCATUtility.BitToByte(frameSize);
                        frameSize = 0;

                        FrameList.Add(currentFrame);
                        currentFrame = new Frame();
                    }

                    // Done only in the LWR pass, so inputs are packed at bit granularity and
                    // outputs at byte granularity per slave.
                    if (isLWR)
                    {
                        //collect slaves need mailbox state LRD cmd (polling)
                        if ((sc.SlaveMain.Device.Mailbox.Exists) && (sc.SlaveMain.Device.FmmuMBoxState))
                            ownerPhysAddrMailboxState.Add(sc.SlaveMain.PhysicalAddress);

                        // Rounds the pending bit count up to a whole byte, so the next slave
                        // starts on a byte boundary; 12 bits become 16.
                        if (frameSize % 8 != 0)
                            frameSize = ((frameSize / 8) + 1) * 8;
                    }
                }
            }
            // Emits whatever remains after the last slave. This command stays in the open frame
            // instead of closing it, so the next pass or CreateFrameList can still add to that
            // frame.
            if (frameSize > 0)
            {
                //create commands
                _cmdxml = new CmdXml
                {
                    Comment = comment,
                    Addr = logAddr,
                    DataLength = EtherCATUtility.BitToByte(frameSize),
                    Cnt = ownerPhysAddrList.Count,
                    CommentList = comments,
                    OwnerPhysAddrList = ownerPhysAddrList,
                    OwnerPhysAddr1 = physicalMasterAddress,
                    MaxErrors = MaxErrors
                };
                if (isLWR)
                    _cmdxml.OutputOffset = logAddr - LogAdrLRWStart;
                else
                    _cmdxml.InputOffset = logAddr - LogAdrLRDStart;

                // When splitting is forced, the trailing command gets a frame of its own rather
                // than sharing the open one.
                if (Utility.IsForceSplitFrames())
                {
                    FrameList.Add(currentFrame);
                    currentFrame = new Frame();
                }

                currentFrame.Cmds.Add(_cmdxml);
            }
        }

        /// <summary>
        /// Converts the combined bits of the pending command and the candidate slave to bytes with
        /// BitToByte; for example, 12 and 5 bits are converted as 17.
        /// </summary>
        private static int CalcFrameDataLength(Frame currentFrame, int frameSizeInBits, int slaveSizeInBits)
        {
            var frameSize = frameSizeInBits + slaveSizeInBits;
            frameSize = EtherCATUtility.BitToByte(frameSize);
            return frameSize;
        }
        /// <summary>
        /// Adds the frame's existing datagram bytes, including headers and working counters, plus
        /// one header and working counter for the pending datagram, to the candidate data bytes.
        /// </summary>
        private static int CalcFrameTotalLength(Frame currentFrame, int frameSizeInBits, int slaveSizeInBits)
        {
            var frameSize = frameSizeInBits + slaveSizeInBits;
            frameSize = EtherCATUtility.BitToByte(frameSize);
            frameSize += currentFrame.LengthWithDatagramHeders + Utility.Datagram_Header_Size + Utility.Datagram_Working_Counter_Size;
            return frameSize;
        }

        /// <summary>
        /// Assigns each slave consecutive regions of the input and output images, in list order.
        /// Both start at 0, independent of the logical addresses used by CreateFrames.
        /// </summary>
        public void RecalcSize()
        {
            if (SlaveConfigList == null) return;
            DateTime start = DateTime.Now;
            var startAddrInputs = 0;
            var startAddrOutputs = 0;
            foreach (SlaveConfig sc in SlaveConfigList)
            {
                if (sc.SlaveMain.Device != null)
                {
                    // Sixteen slots filled by GetDataLength, which receives both arrays by ref and
                    // may replace them.
                    var dataInputs = new int[16];
                    var dataOutputs = new int[16];
                    // Recorded before the slave's lengths are added, so each start is the running
                    // sum of all earlier slaves.
                    sc.DataStartInputs = startAddrInputs;
                    sc.DataStartOutputs = startAddrOutputs;
                    sc.GetDataLength(ref dataInputs, ref dataOutputs);

                    for (int j = 0; j < 16; j++)
                    {
                        //side effects here because of references
                        if (dataInputs[j] != 0)
                        {
                            // Zero slots are skipped, so the matching element of
                            // DataLengthInputsAr keeps its previous value.
                            sc.DataLengthInputsAr[j] = dataInputs[j];
                            startAddrInputs += dataInputs[j];
                        }
                        if (dataOutputs[j] != 0)
                        {
                            sc.DataLengthOutputsAr[j] = dataOutputs[j];
                            startAddrOutputs += dataOutputs[j];
                        }
                    }
                    // The slave's total input length is the growth of the running sum, for example
                    // start 8 and end 20 give 12.
                    sc.DataLengthInputs = startAddrInputs - sc.DataStartInputs;
                    sc.DataLengthOutputs = startAddrOutputs - sc.DataStartOutputs;
                }
            }
            // Logs the time spent since start through the shared helper.
            TimeHelper.LogDuration(Log, "RecalcSize", start);
        }
    }

    /// <summary>
    /// One cyclic datagram. Comment doubles as its kind: "LRD", "LWR" or "mailbox state" decides
    /// which fields ToXml writes.
    /// </summary>
    public class CmdXml
    {
        /// <summary>
        /// choose active stated of the master during this cmd execution
        /// </summary>
        public string State1 { get; set; }
        /// <summary>
        /// choose active stated of the master during this cmd execution (can be defined none)
        /// </summary>
        public string State2 { get; set; }
        /// <summary>
        /// choose active stated of the master during this cmd execution (can be defined none)
        /// </summary>
        public string State3 { get; set; }
        /// <summary>
        /// Free - form text field for the description of the command.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Descriptions of the items carried by this command
        /// </summary>
        public List<string> CommentList { get; set; }
        /// <summary>
        /// physical addresses of the slaves taking part in this command
        /// </summary>
        public List<int> OwnerPhysAddrList { get; set; }

        /// <summary>
        /// Logical Address of the command where the data will be written or read depending if this is  read or write command. 
        /// </summary>
        public int Addr { get; set; }
        /// <summary>
        /// Copied from Cyclic.MaxErrors; written only for LRD and LWR commands.
        /// </summary>
        public int MaxErrors { get; set; }
        public string DefaultData { get; set; }
        public string DefaultDataMask { get; set; }
        /// <summary>
        /// Offset value where data is written in the buffer for the command upon reception from the bus.
        /// </summary>
        public int InputOffset { get; set; }
        /// <summary>
        /// Offset value from where the data is retrieved when stored in the buffer as such buffer is sent on the bus.
        /// </summary>
        public int OutputOffset { get; set; }
        /// <summary>
        /// The length of the data transferred with this command (in bytes)
        /// </summary>
        public int DataLength { get; set; }
        /// <summary>
        /// The number of slaves taking part in this command
        /// </summary>
        public int Cnt { get; set; }
        /// <summary>
        /// The first owner physical address
        /// </summary>
        public int OwnerPhysAddr1 { get; set; }
        /// <summary>
        /// The second owner physical address
        /// </summary>
        public int OwnerPhysAddr2 { get; set; }

        /// <summary>
        /// Pieces of the Comment node text: an opening CDATA marker, the text after the command
        /// name, and the closing part.
        /// </summary>
        readonly string _comment1;
        readonly string _comment2;
        readonly string _comment3;
        public CmdXml()
        {
            // The three defaults make ToXml write the states in the order SAFEOP, PREOP, OP.
            State1 = "OP";
            State2 = "SAFEOP";
            State3 = "PREOP";
            CommentList = new List<string>();

            // Overwritten in ToXml for LRD and LWR commands, so these defaults stay only on
            // commands of other kinds.
            DefaultData = "0000000000000000000000000000000000000000";
            DefaultDataMask = "0000000000000000000000000000000000000000";

            InputOffset = 0;
            OutputOffset = 0;
            _comment1 = "<![CDATA[ ";
            _comment2 = " cmd (carried items:\n\r";
            _comment3 = ")]]>";
        }

        public virtual XmlNode ToXml(EtherCATConfigXMLWrapper xmlWrapper)
        {
            XmlNode result = xmlWrapper.CreateNode(XmlNodeType.Element, "Cmd", null);
            xmlWrapper.AppendNode(result, "State", State2);
            // Setting State3 to an empty string drops the middle State element.
            if (!State3.Equals(string.Empty))
            {
                xmlWrapper.AppendNode(result, "State", State3);
            }
            xmlWrapper.AppendNode(result, "State", State1);
            if (Comment.Equals("mailbox state"))
            {
                string comment = _comment1;
                comment += "Read mailbox state (polling) cyclic command";
                // Substring(1) drops the leading ")" so the mailbox comment closes with just the
                // CDATA end marker.
                comment += _comment3.Substring(1);
                xmlWrapper.AppendNode(result, "Comment", comment);
            }
            else
            {
                // The command name is followed by each carried item, one per line, each ending
                // with ";".
                string longComment = _comment1 + Comment + _comment2;
                for (int i = 0; i < CommentList.Count; i++)
                {
                    longComment += CommentList[i];
                    longComment += ";\n";
                }
                longComment += _comment3;
                xmlWrapper.AppendNode(result, "Comment", longComment);
            }

            switch (Comment)
            {
                case "LRD":
                    {
                        DefaultData = string.Empty;
                        DefaultDataMask = string.Empty;
                        // Two characters per data byte, for example DataLength 3 gives "000000"
                        // for both data and mask.
                        for (int j = 0; j < DataLength * 2; j++)
                        {
                            DefaultData += "0";
                            DefaultDataMask += "0";
                        }
                        // The literal 10 is written as the Cmd value for LRD commands.
                        xmlWrapper.AppendNode(result, "Cmd", 10);
                        xmlWrapper.AppendNode(result, "Addr", Addr);
                        xmlWrapper.AppendNode(result, "MaxErrors", MaxErrors);
                        xmlWrapper.AppendNode(result, "InputDefaultData", DefaultData);
                        xmlWrapper.AppendNode(result, "InputDefaultDataMask", DefaultDataMask);
                        xmlWrapper.AppendNode(result, "InputOffs", InputOffset);
                        xmlWrapper.AppendNode(result, "DataLength", DataLength);
                        xmlWrapper.AppendNode(result, "Cnt", Cnt);
                        foreach (var physAddr in OwnerPhysAddrList)
                        {
                            xmlWrapper.AppendNode(result, "OwnerPhysAddr", physAddr);
                        }
                    }
                    break;
                case "LWR":
                    {
                        DefaultData = string.Empty;
                        DefaultDataMask = string.Empty;
                        for (int j = 0; j < DataLength * 2; j++)
                        {
                            DefaultData += "0";
                            DefaultDataMask += "0";
                        }
                        // The literal 11 is written as the Cmd value for LWR commands.
                        xmlWrapper.AppendNode(result, "Cmd", 11);
                        xmlWrapper.AppendNode(result, "Addr", Addr);
                        xmlWrapper.AppendNode(result, "MaxErrors", MaxErrors);
                        xmlWrapper.AppendNode(result, "OutputDefaultData", DefaultData);
                        xmlWrapper.AppendNode(result, "OutputDefaultDataMask", DefaultDataMask);
                        xmlWrapper.AppendNode(result, "OutputOffs", OutputOffset);
                        xmlWrapper.AppendNode(result, "DataLength", DataLength);
                        xmlWrapper.AppendNode(result, "Cnt", Cnt);
                        foreach (var physAddr in OwnerPhysAddrList)
                        {
                            xmlWrapper.AppendNode(result, "OwnerPhysAddr", physAddr);
                        }
                    }
                    break;
                // Writes no MaxErrors and no default data. Cnt is taken from the owner list rather
                // than the Cnt property.
                case "mailbox state":
                    {
                        xmlWrapper.AppendNode(result, "Cmd", 10);
                        xmlWrapper.AppendNode(result, "Addr", Addr);
                        xmlWrapper.AppendNode(result, "InputOffs", InputOffset);
                        xmlWrapper.AppendNode(result, "DataLength", DataLength);
                        xmlWrapper.AppendNode(result, "Cnt", OwnerPhysAddrList.Count);
                        foreach (var physAddr in OwnerPhysAddrList)
                        {
                            xmlWrapper.AppendNode(result, "OwnerPhysAddr", physAddr);
                        }
                    }
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// frame may contain multiple LRW commands
    /// </summary>
    public class Frame
    {
        public Frame()
        {
            Cmds = new List<CmdXml>();
        }
        public List<CmdXml> Cmds { get; private set; }
        /// <summary>
        /// Payload bytes only: the sum of DataLength over the frame's commands.
        /// </summary>
        public int Length
        {
            get
            {
                var lengthResult = 0;
                if (Cmds != null && Cmds.Count > 0)
                {
                    foreach (CmdXml cmd in Cmds)
                    {
                        lengthResult += cmd.DataLength;
                    }
                }
                return lengthResult;
            }
        }
        /// <summary>
        /// Adds one datagram header and working counter per command. For example, commands of 10
        /// and 4 bytes give 14 plus two header-and-counter pairs.
        /// </summary>
        public int LengthWithDatagramHeders
        {
            get
            {
                var lengthResult = 0;
                if (Cmds != null && Cmds.Count > 0)
                {
                    foreach (CmdXml cmd in Cmds)
                    {
                        lengthResult += cmd.DataLength;
                        lengthResult += Utility.Datagram_Working_Counter_Size + Utility.Datagram_Header_Size;
                    }
                }
                return lengthResult;
            }
        }
        internal XmlNode ToXml(EtherCATConfigXMLWrapper xmlWrapper)
        {
            XmlNode result = xmlWrapper.CreateNode(XmlNodeType.Element, "Frame", null);
            // Both factors are always written as 0.
            xmlWrapper.AppendObjectAttribute(result, "CycleTimeFactor", 0);
            xmlWrapper.AppendObjectAttribute(result, "CycleTimeShiftFactor", 0);
            foreach (var cmd in Cmds)
            {
                var nodeCmd = cmd.ToXml(xmlWrapper);
                result.AppendChild(nodeCmd);
            }
            return result;
        }
    }
}
