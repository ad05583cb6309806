/*
 * Builds an EtherCAT network tree from the configured slave list and from registers read from each
 * slave through the master handle, then writes each slave's predecessor back into the
 * configuration. MakeTopology creates one EtherCATSlave per configured entry, placed by its
 * negated auto-increment address. It reads each slave's port types, then its link status to mark
 * which ports are connected, and links each outgoing port to the slave behind it by walking the
 * slaves in address order. It then records which slave and port feed every slave after the first,
 * and clears the tree flag when one has no predecessor. SetSectionPreviousPort must run after a
 * successful MakeTopology, because it reads the Slaves array that MakeTopology publishes only at
 * its end.
 */
using System;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Core.Base.Utils;
using SyreLio.EtherCAT;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCATConfig.Model.Properties;
using SyreLio.Core.UI.DynamicDialog;


namespace SyreLio.EtherCATConfig.Model.Topology
{
    public class EtherCATTopology
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATTopology));
        
        /// <summary>
        ///  Ports type memory data address
        /// </summary>
        private const short PortsTypeMemoryDataAddress = 0x7;

        /// <summary>
        /// Ports type memory data length
        /// </summary>
        private const short PortsTypeMemoryDataLengs = 0x1;

        /// <summary>
        ///  Errors memory data address
        /// </summary>
        private const short ErrorsMemoryDataAddress = 0x300;

        /// <summary>
        ///  Errors memory data length
        /// </summary>
        private const short ErrorsMemoryDataLength = 0x10;

        /// <summary>
        ///  RcvTime memory data address
        /// </summary>
        private const short MsgRcvTimeMemoryDataAddress = 0x900;

        /// <summary>
        ///  RcvTime memory data length
        /// </summary>
        private const short MsgRcvTimeMemoryDataLength = 0x10;

        /// <summary>
        ///  EEPROM alias data address
        /// </summary>
     
        private const short AliasEepromDataAddress = 0x8;

        /// <summary>
        ///  EEPROM Vendor Id data address
        /// </summary>
        private const short VendorIdeepromDataAddress = 0x10;

        /// <summary>
        ///  EEPROM Product Code data address
        /// </summary>
        private const short ProductCodeEepromDataAddress = 0x14;

        /// <summary>
        ///  EEPROM Revision data address
        /// </summary>
        private const short RevisionEepromDataAddress = 0x18;

        private EtherCATConfigToolModel _etherCATToolModel;

        /// <summary>
        /// A handle of 0 makes MakeTopology return false before any register is read.
        /// </summary>
        public EtherCATTopology(uint masterHandle)
        {
            MasterHandle = masterHandle;
        }

        /// <summary>
        /// Must be set before MakeTopology or SetSectionPreviousPort runs, since both dereference
        /// it without a null check; the read helpers also use it to report errors.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set { _etherCATToolModel = value; }
        }

        //
        // Summary:
        //     Master Handle.
        public uint MasterHandle { get; set; }

        //
        // Summary:
        //     Slaves network.
        public EtherCATSlave[] Slaves { get; protected set; }

        //
        // Summary:
        //     Gets Slave by index.
        //
        // Parameters:
        //   index:
        //     Slave's index
        //
        // Returns:
        //     Slave
        public EtherCATSlave this[int index]
        {
            get
            {

                // Returns null instead of throwing when Slaves is not yet built or the index is
                // past the end; a negative index still throws from the array.
                if (Slaves != null && Slaves.Length > index)
                {
                    return Slaves[index];
                }
                return null;
            }
        }

        //
        // Summary:
        //     Collects Slave's information
        //
        // Returns:
        //     True if there no errors.
        public bool MakeTopology()
        {
            Log.Debug(" *************** STARt MakeTopology Entry *******************");
          
            // A zero handle means nothing is read, and Slaves keeps whatever value it had before.
            if (MasterHandle== 0)
            {
                return false;
            }

            int nSlaves =EtherCATToolModel.ConfigMain.SlaveConfigListCount;
            var slaves = new EtherCATSlave[nSlaves];

            foreach (SlaveConfig slaveCfg in EtherCATToolModel.ConfigMain.SlaveConfigList) 
                {
                    // The array index is the negated auto-increment address, so addresses 0, -1
                    // and -2 map to slots 0, 1 and 2. The addresses must cover 0 down to -(n-1)
                    // once each: an address out of range throws, and a duplicate overwrites a slot
                    // and leaves another slot null for later loops to dereference.
                    short id = (short)(-slaveCfg.SlaveMain.AutoIncAddr);
                    slaves[id] = new EtherCATSlave(id)
                                     {
                                         VendorID = slaveCfg.SlaveMain.VendorID,
                                         ProductCode = slaveCfg.SlaveMain.Device.ProductCode,
                                         Revision = slaveCfg.SlaveMain.Device.RevisionNo
                                     };
                }

            // Port types are read first because this step creates the port objects that
            // ReadDlStatus then marks as connected; ports of any other type stay null.
            if (ReadPortsType(slaves) != 0)
            {
                Log.Debug(" Error ReadPortsType");
                return false;
            }
            if (ReadDlStatus(slaves) != 0)
            {
                Log.Debug(" Error ReadDlStatus");
                return false;
            }
            //
            // Finding Slaves on port
            //
            for (var iSlv = 0; iSlv < nSlaves; iSlv++)
            {
                // Each call links only the outgoing ports of slave iSlv. Together the calls form
                // the whole tree because auto-increment order lists a slave's children right after
                // it, one subtree after another. A slave with no connected port makes this throw
                // ApplicationException, which MakeTopology does not catch.
                FindSlavesOnPorts(iSlv, slaves);
            }

            //
            //  Build tree presentation for display only
            //
            TreeTopology(nSlaves, slaves);

            //
            // Define input and output port of the slave and output port of previous one 
            // to calculate delta time base on ethercat algorithm
            //
            for (int iSlv = 1; iSlv < nSlaves; iSlv++) 
            {
                // Starts at 1 because slave 0 is the root and has no predecessor; each call scans
                // every port of every slave.
                SetPrevSlave(iSlv, slaves);
            }

            // The tree is assumed valid until a slave without a predecessor is found. The first
            // such slave shows an error and clears the flag, but MakeTopology still returns true
            // and publishes the slaves.
            EtherCATToolModel.NewFormatTree = true;
            for (int iSlv = 1; iSlv < nSlaves; iSlv++) 
            {
                if (slaves[iSlv].PrevSlave == null)
                {
                    MessagePanel.ShowMessagePanel(Resource.EtherCAT_Configuration, string.Format(Resource.Wrong_incoming_port_for_slave_ID, iSlv - 1), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    EtherCATToolModel.NewFormatTree = false;
                    break;
                }
            }
            
            // Slaves is published only here, after both register reads succeeded; the early false
            // returns leave the previous array in place.
            Slaves = slaves;

            Log.Debug(" *************** END MakeTopology Entry *******************");
                
            return true;
        }

        /// <summary>
        /// Recurses depth first from the given slave through each connected port that has a next
        /// slave, one level deeper per hop, building an indentation of two spaces per level.
        /// </summary>
        private void TreeAxesTopology(EtherCATSlave slave, int level)
        {
            string topologyLevel = "";
            for (int iLevel = 0; iLevel < level; iLevel++)
            {
                topologyLevel += "  ";
            }

            for (short port = 0; port < EtherCATSlave.MaxPortsNumber; port++)
            {
                if ((slave.Ports[port] != null) && (slave.Ports[port].NextSlave !=null) && slave.Ports[port].Connected)
                {
                    TreeAxesTopology(slave.Ports[port].NextSlave, level + 1);
                }

            }
        }

        /// <summary>
        /// Finds the configuration entry whose negated auto-increment address equals id and returns
        /// its slave name followed by the vendor in brackets. When no vendor name is set it falls
        /// back to "Vendor ID" plus the number, so name Drive with vendor ID 2 gives "Drive(Vendor
        /// ID 2)". It returns an empty string when no entry matches.
        /// </summary>
        private string GetName(int id)
        {
            foreach (SlaveConfig slaveCfg in _etherCATToolModel.ConfigMain.SlaveConfigList)
            {
              
                if(-slaveCfg.SlaveMain.AutoIncAddr== id)
                {
                    string vendorName;
                    if (string.IsNullOrEmpty(slaveCfg.SlaveMain.VendorName))
                    {
                        vendorName = "Vendor ID " + slaveCfg.SlaveMain.VendorID;
                    }
                    else
                    {
                        vendorName = slaveCfg.SlaveMain.VendorName;
                    }

                    return slaveCfg.SlaveMain.SlaveName + "(" + vendorName + ")";
                }

            }
            return string.Empty;
        }

        #region *** Agent Implementation ***

        private void TreeTopology(int nSlv, EtherCATSlave[] slaves)
        {
            // The walk starts at slaves[0], the slave at auto-increment address 0, so the array
            // must not be empty.
            TreeAxesTopology(slaves[0], 0);
        }

        /// <summary>
        /// Finds the slave whose connected port points at slave iSlv and stores that slave and the
        /// port index as its predecessor. If several ports point there, the last one scanned wins;
        /// if none does, PrevSlave stays unset.
        /// </summary>
        private static void SetPrevSlave(int iSlv, EtherCATSlave[] slaves)
        {
            foreach(EtherCATSlave slave in slaves)
            {
                for (short iPrev = 0;iPrev < EtherCATSlave.MaxPortsNumber; iPrev++)
                {
                    if ((slave.Ports[iPrev] != null) && (slave.Ports[iPrev].NextSlave != null) && slave.Ports[iPrev].Connected)
                    {
                        if (slave.Ports[iPrev].NextSlave.ID == iSlv)
                        {
                            slaves[iSlv].PrevSlave = slave;
                            slaves[iSlv].PrevPort = iPrev;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links the outgoing ports of slave iSlv to its children. Ports are visited in
        /// NextPortTransferSequence order after the incoming port, and children are taken from the
        /// array in order: the first matching port gets slave iSlv + 1, and each later one gets the
        /// slave just past the previous child's subtree. If slave 1 is slave 0's first child with
        /// two slaves below it, the next branch starts at 1 + 1 + 2 = 4.
        /// </summary>
        private static void FindSlavesOnPorts(int iSlv, EtherCATSlave[] slaves)
        {
            // Turns an index equal to the length into a no-op instead of an array error.
            if (iSlv == slaves.Length) return;

            short iPort = FindIncomingPort(slaves[iSlv]);
            if (iPort < 0) throw new ApplicationException("FindIncomingPort failure for slave " + slaves[iSlv].Name);

            int jSlv = iSlv + 1;

            for (short i = 1; i < EtherCATSlave.MaxPortsNumber; i++)
            {
                // The loop runs MaxPortsNumber - 1 times, once for each step along the sequence
                // after the incoming port.
                iPort = EtherCATSlave.NextPortTransferSequence[iPort];
                if (jSlv < slaves.Length && slaves[iSlv].IsPortConnected(iPort))
                {
                    // FindIncomingPort also resets the child's incoming NextSlave to null, so the
                    // child's link back toward its parent is cleared.
                    short jPort = FindIncomingPort(slaves[jSlv]);
                    if (jPort < 0) throw new ApplicationException("FindIncomingPort failure for slave " + slaves[jSlv].Name);

                    // A connected port whose type differs from the candidate child's incoming port
                    // is skipped, and the same child is tried on the next port.
                    if (EtherCATPort.IsSamePortTypes(slaves[iSlv].Ports[iPort], slaves[jSlv].Ports[jPort]))
                    {
                        slaves[iSlv].Ports[iPort].NextSlave = slaves[jSlv];
                        // Skips the child and every slave below it, so jSlv lands on the next
                        // sibling.
                        jSlv += 1 + CalcConnectedSlaves(jSlv, slaves);

                    }
                }
            }
        }

        /// <summary>
        /// Counts the slaves below iSlv, not counting iSlv itself, using the same port walk as
        /// FindSlavesOnPorts but without setting links. Each matched child adds itself plus its own
        /// subtree: a leaf returns 0, and a slave whose only child has one child returns 1 + 1 = 2.
        /// </summary>
        private static int CalcConnectedSlaves(int iSlv, EtherCATSlave[] slaves)
        {
            int cnt = 0;
            short iPort = FindIncomingPort(slaves[iSlv]);
            if (iPort < 0) throw new ApplicationException("FindIncomingPort failure for slave " + slaves[iSlv].Name);

            int jSlv = iSlv + 1;

            if (jSlv < slaves.Length)
            {
                for (short i = 1; i < EtherCATSlave.MaxPortsNumber; i++)
                {
                    iPort = EtherCATSlave.NextPortTransferSequence[iPort];
                    if (slaves[iSlv].IsPortConnected(iPort))
                    {
                        short jPort = FindIncomingPort(slaves[jSlv]);
                        if (jPort < 0) throw new ApplicationException("FindIncomingPort failure for slave " + slaves[jSlv].Name);

                        if (EtherCATPort.IsSamePortTypes(slaves[iSlv].Ports[iPort], slaves[jSlv].Ports[jPort]))
                        {
                            int tmp = CalcConnectedSlaves(jSlv, slaves);
                            cnt += (tmp + 1);
                            jSlv += (tmp + 1);
                            // Stops once the array is used up, since no further slaves exist in
                            // auto-increment order.
                            if (jSlv >= slaves.Length) break;
                        }
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Returns the first connected port, checking port 0 first and then following
        /// NextPortTransferSequence, and stores it in IncomingPortIndex; it returns -1 when no port
        /// is connected. It also clears NextSlave on that port, so a link left from an earlier pass
        /// does not point back toward the parent.
        /// </summary>
        private static short FindIncomingPort(EtherCATSlave slave)
        {
            slave.IncomingPortIndex = -1;
            short iPort = 0;
            for (short i = 0; i < EtherCATSlave.MaxPortsNumber; i++)
            {
                if (i != 0) iPort = EtherCATSlave.NextPortTransferSequence[iPort];
                if (slave.Ports[iPort] != null && slave.Ports[iPort].Connected)
                {
                    slave.IncomingPortIndex = iPort;
                    break;
                }
            }
            if (slave.IncomingPort != null)
            {
                slave.IncomingPort.NextSlave = null;
            }
            return slave.IncomingPortIndex;
        }

        /// <summary>
        /// Reads every slave's error counters twice in succession and stores the per-port
        /// difference in ErrorsPerSecond. A failure in either read returns its code and leaves the
        /// ports unchanged.
        /// </summary>
        private int ReadPortsData(EtherCATSlave[] slaves)
        {
            uint[] portErrors1;
            int ret = ReadErrorStatusSingle(slaves, out portErrors1);
            if (ret != 0) return ret;
            uint[] portErrors2;
            ret = ReadErrorStatusSingle(slaves,out portErrors2);
            if (ret != 0) return ret;
            CalculateErrorStatus(slaves, portErrors1, portErrors2);
            return 0;
        }

        /// <summary>
        /// Both arrays use the flat layout slave * MaxPortsNumber + port, so counters of 10 and
        /// then 13 give 3. The subtraction is on uint, so a counter that went down wraps to a large
        /// value in an unchecked context.
        /// </summary>
        private static void CalculateErrorStatus(EtherCATSlave[] slaves, uint[] portErrors1, uint[] portErrors2)
        {
            short nSlaves = (short)slaves.Length;
            for (short i = 0; i < nSlaves; i++)
            {
                for (short p = 0; p < EtherCATSlave.MaxPortsNumber; p++)
                {
                    EtherCATPort port = slaves[i].Ports[p];
                    if (port != null) port.ErrorsPerSecond = portErrors2[i * EtherCATSlave.MaxPortsNumber + p] - portErrors1[i * EtherCATSlave.MaxPortsNumber + p];
                }
            }
        }

        /// <summary>
        /// Reads ErrorsMemoryDataLength bytes per slave, one slave per call, and splits them into
        /// MaxPortsNumber four-byte counters with BitConverter, which follows the machine's byte
        /// order. Port i of slave slv lands at slv * MaxPortsNumber + i; with four ports, slave 2
        /// port 1 is at index 9. The first failing read returns its code, and later entries stay
        /// zero.
        /// </summary>
        private int ReadErrorStatusSingle(EtherCATSlave[] slaves,out uint[] portErrors)
        {
            short nSlaves = (short)slaves.Length;
            portErrors = new uint[nSlaves * EtherCATSlave.MaxPortsNumber];
            for (short slv = 0; slv < nSlaves; slv++)
            {
                int ret = 0;
                var buff = new byte[ErrorsMemoryDataLength];

               
                ret = EtherCAT_Utils.ReadMemoryByPosIndex(MasterHandle, 1, new short[] { slv }, ErrorsMemoryDataAddress, ErrorsMemoryDataLength, ref buff);
                if (ret != 0)
                {
                    return ret;
                }
                for (short i = 0; i < EtherCATSlave.MaxPortsNumber; i++)
                {
                    portErrors[slv * EtherCATSlave.MaxPortsNumber + i] = BitConverter.ToUInt32(buff, i * sizeof(uint));
                }
            }
            
            return 0;
        }

        /// <summary>
        /// Reads one byte per slave and decodes two bits per port: port p uses bits 2p and 2p+1, so
        /// port 2 comes from bits 4 and 5. Only ports of type K or Y get an EtherCATPort; any other
        /// value sets the port to null, which later steps treat as absent.
        /// </summary>
        private int ReadPortsType(EtherCATSlave[] slaves)
        {
            var nSlaves = slaves.Length;
            // Slave positions are simply 0 to n-1, matching the array indices taken from the
            // auto-increment addresses.
            var slavesID = PrepareSlavesID(nSlaves);
            byte[] buff;
            int ret =ReadMemory(slavesID, PortsTypeMemoryDataAddress, PortsTypeMemoryDataLengs, out buff);
            if (ret != 0)
            {
                return ret;
            }
            for (var slave = 0; slave < nSlaves; slave++)
            {
                var bitHelper = new BitHelper32(buff[slave]);
                for (var p = 0; p < EtherCATSlave.MaxPortsNumber; p++)
                {
                    var portType = (EtherCATPortType)(int) bitHelper.GetSubSet(p * 2, 2);
                    if (portType == EtherCATPortType.K || portType == EtherCATPortType.Y)
                    {
                        slaves[slave].Ports[p] = new EtherCATPort((short) p, slaves[slave], portType, false);
                    }
                    else
                    {
                        slaves[slave].Ports[p] = null;
                    }
                }
            }

            return 0;
        }

        private static short[] PrepareSlavesID(int nSlv)
        {
            var ret = new short[nSlv];
            for (short i = 0; i < nSlv; i++)
            {
                ret[i] = i;
            }
            return ret;
        }

        /// <summary>
        /// Reads each slave's two-byte link status and sets Connected on every existing port. Port
        /// p counts as connected when bit 4+p or bit 9+2p is set, so port 1 checks bits 5 and 11.
        /// The first failing read is logged, shown to the user and returned, and later slaves stay
        /// unmarked.
        /// </summary>
        private int ReadDlStatus(EtherCATSlave[] slaves)
        {
            int ret = 0;
            for (short iSlv = 0; iSlv < slaves.Length; iSlv++)
            {
                var buff = new byte[2];
                ret = EtherCAT_Utils.GetDLStatus(MasterHandle,
                                                 1,
                                                 ref iSlv,
                                                 ref buff);
                if (ret != 0)
                {
                    Log.Debug(" Error GetDLStatus error-" + ret);
                    _etherCATToolModel.EtherCATErrors.ShowErrorTextMessage("GetDLStatus", ret,"");
                    
                    return ret;
                }
                var bitHelper = new BitHelper32(BitHelper32.CombineUInt16(buff[1], buff[0]));

                for (int p = 0; p < EtherCATSlave.MaxPortsNumber; p++)
                {
                    if (slaves[iSlv].Ports[p] != null)
                        slaves[iSlv].Ports[p].Connected = bitHelper.IsBitSet(4 + p) || bitHelper.IsBitSet(9 + p * 2);
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads length bytes from the given register address of each listed slave, one slave per
        /// call, into a buffer sized length times the slave count. With the one-byte reads used
        /// here, the byte for slave index i is data[i]. On the first error it logs, shows a message
        /// and returns that code, with data only partly filled.
        /// </summary>
        private int ReadMemory(Int16[] slaves, short address, short length, out byte[] data)
        {            
            int ret = 0;
            data = new byte[length * slaves.Length];
            for (int index = 0; index < slaves.Length; index++)
            {
                var buff = new byte[length];
                ret = EtherCAT_Utils.ReadMemoryByPosIndex(MasterHandle, 1, new short[] { slaves[index] }, address, length, ref buff);
                if (ret != 0)
                {
                    Log.Debug(" Error ReadMemoryByPosIndex error-"+ret);
                    _etherCATToolModel.EtherCATErrors.ShowErrorTextMessage("SSGetSIIContentByPosIndex", ret, "");
                    return ret;
                }
                
                Buffer.BlockCopy(buff, 0, data, index, length);
            }
            return ret;
        }
        
        #endregion
        
        /// <summary>
        /// *************************************
        /// ***  Update  EtherCATConfigToolModel***
        /// *************************************
        /// </summary>
        public void SetSectionPreviousPort()
        {
            // Copies each non-root slave's predecessor into its configuration entry; the entry at
            // address 0 is skipped because it has no predecessor. Slaves must already be set by a
            // successful MakeTopology, since iterating a null array throws.
            foreach (SlaveConfig slaveCfg in _etherCATToolModel.ConfigMain.SlaveConfigList)
            {
                if (slaveCfg.SlaveMain.AutoIncAddr != 0)
                {
                    foreach(EtherCATSlave slave in Slaves)
                    {
                        if (slave.ID == -slaveCfg.SlaveMain.AutoIncAddr)
                        {
                            slaveCfg.SlavePreviousPort.PrevPort = slave.PrevPort;
                            if (slave.PrevSlave != null)
                            {
                                // The previous slave is written as 1001 plus its position, so a
                                // predecessor at position 2 gives 1003.
                                slaveCfg.SlavePreviousPort.PhysAddr = 1001 + slave.PrevSlave.ID;
                                slaveCfg.SlavePreviousPort.IsPrevPort = true;
                            }
                            else
                            {
                                slaveCfg.SlavePreviousPort.IsPrevPort = false;
                            }
                        }
                    }
                }
            }
        }

    }
}
