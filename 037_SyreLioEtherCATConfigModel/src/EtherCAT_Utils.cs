/*
 * Thin managed wrappers around the native EtherCAT client calls, plus the logic that rebuilds a
 * modular slave's PDO lists from its device description and plugged modules. Each wrapper uses the
 * same pattern: allocate an unmanaged buffer, seed it from the caller's array, call the native
 * function, and copy the bytes back only when the status is 0. The buffer is freed in finally.
 * UpdatePdoList reads ConfigXml and writes into the SlaveConfig it is given. It then drives the
 * static EtherCATToolModel through a fixed refresh sequence, so that property must be set before
 * UpdatePdoList is called. The hot-plug helpers chain a slave count, a two-byte register
 * read/modify/write per slave, and a second count, and report each failure to the model's error
 * output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.WPF;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCATConfig.Model
{
    using System.Windows.Forms;

    #region Using Directives

    using Common.Logging;
    using SyreLio.Core.Base.Utils;
    using SyreLio.EtherCAT.ConfigurationFile;
    using SyreLio.EtherCAT.Slave_XML;

    #endregion
    public static class EtherCAT_Utils
    {
        // address 768. This address valid for EtherCAT Diagnositc object 0x10F3 (check if not changes)
        // http://infosys.beckhoff.com/english.php?content=../content/1033/ax5xxx/1036081291.html&id=
        public const int SlaveDiagBaseAddressToRead = 0x300;

        /// <summary>
        /// GetDiagnosticValue requires its buffer to hold at least this many bytes. A null or
        /// shorter buffer makes every lookup return 0.
        /// </summary>
        public const byte SlaveDiagLengthToRead = 32;

        #region Static and Readonly Fields

        /// <summary>
        /// Receives timing entries from TimeHelper.LogDuration and the debug and error messages
        /// written while module PDOs are merged.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(EtherCAT_Utils));

        #endregion


        #region Public methods

        /// <summary>
        /// Read EtherCAT register data for specified positions slaves in the jetherCAT ring *except the last*
        /// </summary>
        /// <param name="pMasterHandle">master handle</param>
        /// <param name="slaveCount">slave count.>0 in all cases</param>
        /// <param name="slaves">slaves</param>
        /// <param name="StartAddr">Address of slave object registry(physical addr)</param>
        /// <param name="dataLen">number of bytes to read</param>
        /// <param name="pData">In/out pDataBufffer with dataLen=dataLen * slaveCount</param>
        /// <returns></returns>
        public static int ReadMemoryByPosIndex(uint pMasterHandle,
                                                   short slaveCount,
                                                   short[] slaves,
                                                   short StartAddr,
                                                   short dataLen,
                                                   ref byte[] data)
        {
            // Reads dataLen bytes per slave for slaveCount slaves through one native call. The
            // results are stored back to back in data, in the order of the slaves array.
            int lResult = 0;
            IntPtr NData = IntPtr.Zero;

            try
            {
                // Buffer size is slaveCount * dataLen. For example, 3 slaves with 2 bytes each
                // need 6 bytes.
                NData = Marshal.AllocHGlobal(slaveCount * dataLen);
                // data must hold at least slaveCount * dataLen bytes, otherwise Marshal.Copy
                // throws before the native call is made.
                Marshal.Copy(data, 0, NData, slaveCount * dataLen);

                lResult = EtherCATClient.ReadMemoryByPosIndex(pMasterHandle, slaveCount, slaves, StartAddr, dataLen, NData);
                // Results are copied back only on status 0. On any other status, data keeps the
                // bytes it had on entry.
                if (lResult == 0)
                {
                    for (int i = 0; i < slaveCount; i++)
                    {
                        for (int j = 0; j < dataLen; j++)
                        {
                            // Slave i owns bytes i*dataLen through i*dataLen+dataLen-1. With
                            // dataLen 2, slave 1 occupies indexes 2 and 3.
                            var idx = (i * dataLen) + j;
                            data[idx] = Marshal.ReadByte(NData, idx);
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit path, including exceptions thrown by Marshal.Copy or the
                // native call, so the unmanaged block is never left allocated.
                if (NData != IntPtr.Zero)
                    Marshal.FreeHGlobal(NData);
            }

            return lResult;
        }

        /// <summary>
        /// Gets raw EEPROM data.
        /// </summary>
        /// <param name="MasterHandle">
        /// Master handle
        /// </param>
        /// <param name="slaveCount">
        /// slave Count.>0 in all cases.
        /// </param>
        /// <param name="pSlaves">
        /// array of position mase
        /// </param>
        /// <param name="pData">
        /// in/out pDataBufffer
        /// </param>
        /// <returns>
        /// int status
        /// </returns>
        public static int SSGetSIIContentByPosIndex(uint MasterHandle, short slaveCount, ref short pSlaves, ref byte[] pData)
        {
            // Start time for the duration entry written after the call.
            var now = DateTime.Now;
            int result;
            IntPtr NData = IntPtr.Zero;
            try
            {
                // The native buffer is sized to the caller's whole array, so the caller decides
                // how many SII bytes there is room for.
                NData = Marshal.AllocHGlobal(pData.Length);
                Marshal.Copy(pData, 0, NData, pData.Length);

                result = EtherCATClient.SSGetSIIContentByPosIndex(MasterHandle, slaveCount, ref pSlaves, NData);
                if (result == 0)
                {
                    for (int i = 0; i < pData.Length; i++)
                    {
                        pData[i] = Marshal.ReadByte(NData, i);
                    }
                }
            }
            finally
            {
                if (NData != IntPtr.Zero)
                    Marshal.FreeHGlobal(NData);
            }

            // This sits after the finally block, so the duration is logged for success and failure
            // statuses but not when an exception escapes.
            TimeHelper.LogDuration(log, "SSGetSIIContentByPosIndex", now);
            return result;
        }

        /// <summary>
        /// Get DL-Status from slot by Position
        /// </summary>
        /// <param name="MasterHandle">
        /// MasterHandle
        /// </param>
        /// <param name="slaveCount">
        /// slaveCount
        /// </param>
        /// <param name="slaves">
        /// slaves
        /// </param>
        /// <param name="pData">
        /// pData
        /// </param>
        /// <returns>
        /// >int status
        /// </returns>
        public static int GetDLStatus(uint MasterHandle, short slaveCount, ref short slaves, ref byte[] pData)
        {
            // Same seed, call and copy-back pattern as SSGetSIIContentByPosIndex, without timing.
            // pData must be large enough for everything the native call writes for slaveCount
            // slaves.
            int result;
            IntPtr NData = IntPtr.Zero;
            try
            {
                NData = Marshal.AllocHGlobal(pData.Length);
                Marshal.Copy(pData, 0, NData, pData.Length);

                result = EtherCATClient.GetDLStatus(MasterHandle, slaveCount, ref slaves, NData);
                if (result == 0)
                {
                    for (int i = 0; i < pData.Length; i++)
                    {
                        pData[i] = Marshal.ReadByte(NData, i);
                    }
                }
            }
            finally
            {
                if (NData != IntPtr.Zero)
                    Marshal.FreeHGlobal(NData);
            }

            return result;
        }

        /// <summary>
        /// Return the requested CoE Object.
        /// </summary>
        /// <param name="MasterHandle">
        /// MasterHandle
        /// </param>
        /// <param name="SlaveID">
        /// SlaveID
        /// </param>
        /// <param name="Index">
        /// Index
        /// </param>
        /// <param name="SubIndex">
        /// SubIndex
        /// </param>
        /// <param name="Service">
        /// Service
        /// </param>
        /// <param name="lTimeout">
        /// lTimeout
        /// </param>
        /// <param name="pData">
        /// pData
        /// </param>
        /// <param name="MaxDataLength">
        /// MaxDataLength
        /// </param>
        /// <param name="pDataLength">
        /// pDataLength
        /// </param>
        /// <returns>
        /// >int status
        /// </returns>
        public static int AddCoEObject(uint MasterHandle, short SlaveID, ushort Index, byte SubIndex, byte Service, int lTimeout, ref byte[] pData, int MaxDataLength, ref int pDataLength)
        {
            // The unmanaged buffer is not seeded from pData, so pData serves only as output here.
            // MaxDataLength and pDataLength are passed straight to the native call, which reports
            // the actual length through pDataLength.
            int result = 0;
            IntPtr NData = IntPtr.Zero;

            try
            {
                NData = Marshal.AllocHGlobal(pData.Length);

                result = EtherCATClient.AddCoEObject(MasterHandle, SlaveID, Index, SubIndex, Service, lTimeout, NData, MaxDataLength, ref pDataLength);

                if (result == 0)
                {
                    // The whole pData array is copied back, whatever length pDataLength reports.
                    for (int i = 0; i < pData.Length; i++)
                    {
                        pData[i] = Marshal.ReadByte(NData, i);
                    }
                }
            }
            finally
            {
                if (NData != IntPtr.Zero)
                    Marshal.FreeHGlobal(NData);
            }

            return result;
        }

        /// <summary>
        /// Memory the copy.
        /// </summary>
        /// <param name="src">
        /// The source
        /// </param>
        /// <param name="srcOffset">
        /// The source offset.
        /// </param>
        /// <param name="dest">
        /// The destination
        /// </param>
        /// <param name="destOffset">
        /// The destination offset.
        /// </param>
        /// <param name="len">
        /// The length.
        /// </param>
        public static unsafe void MemoryCopy(byte* src, int srcOffset, byte[] dest, int destOffset, int len)
        {
            try
            {
                // There is no bounds check on src. A destination overrun throws
                // IndexOutOfRangeException, which the catch swallows, so bytes copied before that
                // point remain in dest.
                for (int i = 0; i < len; ++i)
                {
                    dest[destOffset + i] = src[srcOffset + i];
                }
            }
            catch (Exception)
            {
                // don't throw an exception if fails
            }
        }

        /// <summary>
        /// Get data from specific offset.
        /// </summary>
        /// <param name="MasterHandle">
        /// MasterHandle
        /// </param>
        /// <param name="Offset">
        /// Offset
        /// </param>
        /// <param name="InputsData">
        /// InputsData
        /// </param>
        /// <param name="ReadSize">
        /// ReadSize
        /// </param>
        /// <returns>
        /// >int status
        /// </returns>
        public static int GetInputs(uint MasterHandle, short Offset, ref byte[] InputsData, short ReadSize)
        {
            // The whole InputsData array is seeded into the native buffer, but only the first
            // ReadSize bytes are copied back. ReadSize must not exceed InputsData.Length.
            int result = 0;
            IntPtr NData = IntPtr.Zero;
            try
            {
                NData = Marshal.AllocHGlobal(InputsData.Length);
                Marshal.Copy(InputsData, 0, NData, InputsData.Length);
                result = EtherCATClient.GetInputs(MasterHandle, Offset, NData, ReadSize);
                if (result == 0)
                {
                    for (int i = 0; i < ReadSize; i++)
                    {
                        InputsData[i] = Marshal.ReadByte(NData, i);
                    }
                }
            }
            finally
            {
                if (NData != IntPtr.Zero)
                    Marshal.FreeHGlobal(NData);
            }

            return result;
        }

        /// <summary>
        /// Get outputs data from specific offset.
        /// </summary>
        /// <param name="MasterHandle">
        /// MasterHandle
        /// </param>
        /// <param name="offset">
        /// Offset
        /// </param>
        /// <param name="outputsData">
        /// OutputsData
        /// </param>
        /// <param name="outputsSize">
        /// OutputsSize
        /// </param>
        /// <returns>
        /// >int status
        /// </returns>
        public static int GetOutputs(uint MasterHandle, short offset, ref byte[] outputsData, short outputsSize)
        {
            // Mirrors GetInputs for the outputs image. outputsSize bytes are copied back, so
            // outputsData must hold at least that many.
            int result = 0;
            IntPtr NData = IntPtr.Zero;
            try
            {
                NData = Marshal.AllocHGlobal(outputsData.Length);
                Marshal.Copy(outputsData, 0, NData, outputsData.Length);
                result = EtherCATClient.GetOutputs(MasterHandle, offset, NData, outputsSize);
                if (result == 0)
                {
                    for (int i = 0; i < outputsSize; i++)
                    {
                        outputsData[i] = Marshal.ReadByte(NData, i);
                    }
                }
            }
            finally
            {
                if (NData != IntPtr.Zero)
                    Marshal.FreeHGlobal(NData);
            }
            return result;
        }

        /// <summary>
        /// This function will return all available object indexes of the master Object Dictionary. 
        /// Room for 1024 indexes (2048 bytes) is allocated and freed again here.
        /// </summary>
        /// <param name="MasterHandle">MasterHandle</param>
        /// <param name="hObject">hObject</param>
        /// <param name="pIndexses">pIndexses</param>
        /// <param name="pIndexLen">pIndexLen</param>
        /// <returns>int</returns>
		public static int SlaveODGetObjectIndexesEx(uint MasterHandle, int hObject, out UInt16[] pIndexses, ref short pIndexLen)
		{
			// Fills pIndexses with the object indexes the native call writes as consecutive 16-bit
			// words. pIndexLen is passed by ref, so the native call reports the count through it
			// and the loop below uses that count.
			int result = 0;
			IntPtr ptr = IntPtr.Zero;
			// 0x400 is 1024 index slots of 2 bytes each, giving the 2048-byte block allocated
			// below.
			int maxIndexCount = 0x400;

			try
			{
				// 1024 * 2 (short to byte multiplier).
				ptr = Marshal.AllocHGlobal(maxIndexCount * 2);
				result = EtherCATClient.SlaveObjectDictionaryGetObjectIndexesEx(MasterHandle, hObject, ptr, ref pIndexLen);
				if (result == 0)
				{
					// The managed array is sized to the count reported by the native call, not to
					// the 1024 slots allocated.
					pIndexses = new ushort[pIndexLen];
					for (int i = 0; i < pIndexLen; ++i)
					{
						// Each word is read as Int16 and reinterpreted as unsigned, so the bit
						// pattern is kept. A word read as -1 becomes 65535.
						pIndexses[i] = (UInt16)Marshal.ReadInt16(ptr, i * 2);
					}
				}
				else
				{
					// An out parameter must be assigned on every path. Callers get null whenever
					// the status is non-zero.
					pIndexses = null;
				}
			}
			finally
			{
				if (ptr != IntPtr.Zero)
					Marshal.FreeHGlobal(ptr);
			}

			return result;
		}

        /// <summary>
        /// Get readData from specific slot.
        /// </summary>
        /// <param name="MasterHandle">
        /// MasterHandle
        /// </param>
        /// <param name="SlaveCount">
        /// SlaveCount
        /// </param>
        /// <param name="pSlaves">
        /// pSlaves
        /// </param>
        /// <param name="StartAddr">
        /// StartAddr
        /// </param>
        /// <param name="DataLength">
        /// DataLength
        /// </param>
        /// <param name="readData">
        /// ReadData
        /// </param>
        /// <returns>
        /// >int status
        /// </returns>
        public static int ReadEEPROMByPosIndex(uint MasterHandle, short SlaveCount, ref short pSlaves, short StartAddr, short DataLength, ref byte[] readData)
        {
            // StartAddr and DataLength are passed to the native call, but the seed and copy-back
            // use readData.Length. readData must therefore be at least DataLength bytes times the
            // slave count.
            int result = 0;
            IntPtr NData = IntPtr.Zero;
            try
            {
                NData = Marshal.AllocHGlobal(readData.Length);
                Marshal.Copy(readData, 0, NData, readData.Length);

                result = EtherCATClient.ReadEEPROMByPosIndex(MasterHandle, SlaveCount, ref pSlaves, StartAddr, DataLength, NData);

                if (result == 0)
                {
                    for (int i = 0; i < readData.Length; i++)
                    {
                        readData[i] = Marshal.ReadByte(NData, i);
                    }
                }
            }
            finally
            {
                if (NData != IntPtr.Zero)
                    Marshal.FreeHGlobal(NData);
            }

            return result;
        }

        /// <summary>
        /// Preallocate memory string with size.
        /// </summary>
        /// <param name="size">
        /// The size.
        /// </param>
        /// <returns>
        /// The get allocated string.
        /// </returns>
        public static string GetAllocatedString(int size)
        {
            // Returns a string of size NUL characters. For example, size 4 gives four '\0'
            // characters.
            return new string('\0', size);
        }

        public static void TraceOperation(EtherCATConfigToolModel etherCATToolModel, string message, string ShortMessage)
        {
            // Pumps the pending window messages so the output box and busy indicator can repaint
            // while a long blocking operation runs on the UI thread.
            Application.DoEvents();

            // text box content
            etherCATToolModel.EtherCATErrors.ShowtextOutput(message);

            // Only messages shorter than 30 characters replace the busy indicator text. Longer
            // ones appear only in the text output, and the indicator keeps its previous text.
            if (ShortMessage.Length < 30)
                BusyIndicator.Instance.Text = ShortMessage;
        }

        #endregion

        #region Static Properties

        #region EtherCATToolModel

        /// <summary>
        /// Gets the EtherCAT Tool model.
        /// </summary>
        public static EtherCATConfigToolModel EtherCATToolModel { get; set; }

        #endregion

        #endregion

        public static Module GetModule(Dictionary<uint, Module> moduleList, ModuleIdentEtherCAT mi)
        {
            // Returns null when the dictionary is null or has no entry for mi.Ident. mi itself
            // must not be null.
            Module module = null;

            if (moduleList != null && moduleList.ContainsKey(mi.Ident))
            {
                module = moduleList[mi.Ident];
            }

            return module;
        }

        /// <summary>
        /// Rebuilds a slave's Rx/Tx PDO lists in three steps. First it copies the base PDOs from
        /// the matching device description, skipping those marked as overwritten by a module. Next
        /// it merges the PDOs of each plugged module, in slot order, adding bit padding per module
        /// PDO group. Last it reinitialises the slave's configuration and process image in the
        /// static tool model. It returns false only if a merge step does.
        /// </summary>
        public static bool UpdatePdoList(SlaveConfig slaveConfig)
        {
            DeviceEtherCAT detectedDevice = null;
            // -1 means no PDO has been added yet. These values are taken over by the last merged
            // module's sync manager and unit and go into any padding PDO.
            int rxSm = -1;
            int txSm = -1;
            int rxSu = -1;
            int txSu = -1;

            // Only the first wrapper whose vendor ID matches and whose device list contains the
            // product/revision key is used.
            foreach (EtherCATDriveXmlWrapper configXmlWrapper in ConfigXml.ListXmlWrapper)
            {
                // find appropriate slave wrapper
                if (slaveConfig.SlaveMain.VendorID != configXmlWrapper.Vendor.Id ||
                    !configXmlWrapper.DeviceList.ContainsKey(Utility.GetSlaveKey(slaveConfig.SlaveMain.ProductCode, slaveConfig.SlaveMain.RevisionNumber)))
                    continue;

                // get PdoList from xml for detected slave
                detectedDevice = configXmlWrapper.DeviceList[Utility.GetSlaveKey(slaveConfig.SlaveMain.ProductCode, slaveConfig.SlaveMain.RevisionNumber)].Clone();

                break;
            }

            // If no description matched, the existing Rx/Tx lists are kept and module PDOs are
            // merged into whatever they already contain.
            if (detectedDevice != null)
            {
                slaveConfig.SlaveMain.Device.RxPdoList =
                    new Dictionary<long, RxTxPdoEtherCAT>();
                foreach (KeyValuePair<long, RxTxPdoEtherCAT> pair in detectedDevice.RxPdoList)
                {
                    RxTxPdoEtherCAT rxPdo = pair.Value;
                    // PDOs marked OverwrittenByModule are left out, so module PDOs can later take
                    // those indexes.
                    if (rxPdo.OverwrittenByModule)
                        continue;
                    slaveConfig.SlaveMain.Device.RxPdoList.Add(pair.Key, rxPdo.Clone());
                }

                slaveConfig.SlaveMain.Device.TxPdoList =
                    new Dictionary<long, RxTxPdoEtherCAT>();

                foreach (KeyValuePair<long, RxTxPdoEtherCAT> pair in detectedDevice.TxPdoList)
                {
                    RxTxPdoEtherCAT txPdo = pair.Value;
                    if (txPdo.OverwrittenByModule)
                        continue;
                    slaveConfig.SlaveMain.Device.TxPdoList.Add(pair.Key, txPdo.Clone());
                }
            }

            Dictionary<long, RxTxPdoEtherCAT> detectedModulerxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
            Dictionary<long, RxTxPdoEtherCAT> detectedModuletxPdoList = new Dictionary<long, RxTxPdoEtherCAT>();
            // With PDO groups, modules are merged group by group and each group's total is padded
            // to its alignment. Without groups, every module is merged in one pass with no
            // padding.
            if (slaveConfig.SlaveMain.Device.Slots.ModulePdoGroupsDictionary.Count > 0)
            {
                foreach (KeyValuePair<int, ModulePdoGroupEtherCAT> pair in slaveConfig.SlaveMain.Device.Slots.ModulePdoGroupsDictionary)
                {
                    int rxSize = 0;
                    int txSize = 0;
                    // Alignment is stored in bytes. An alignment of 1 gives 8 bits and 2 gives 16,
                    // while 0 disables padding below.
                    int alignment = pair.Value.Alignment * 8;//convert Byte to Bits                    

                    int numberModule = 0;
                    // Positions are probed from 0 upward. The first position with no slot ends the
                    // walk, so modules after a gap in the numbering are not reached.
                    SlaveSlot slot = GetSlotForPosition(slaveConfig.SlaveMain.Slots, numberModule);
                    while (slot != null)
                    {
                        Module module = slot.Module;
                        // Empty slots and modules from other groups are skipped, but the position
                        // still advances, so the position number stays part of the name prefix.
                        if (module == null || module.ModulePdoGroup != pair.Key)
                        {
                            numberModule++;
                            slot = GetSlotForPosition(slaveConfig.SlaveMain.Slots, numberModule);
                            continue;
                        }

                        if (log.IsDebugEnabled)
                            log.Debug(
                                "Type-" + module.Type + " Ident-" + module.ModuleIdent.Ident + " Name-" +
                                module.Name);
                        string[] mType = module.Type.Split(new[] { '.' });
                        // The prefix uses the last dot-separated part of the module type. Module
                        // type "A.B.C" at position 2 gives "Module_2_(C)_".
                        var s = "Module_" + numberModule + "_(" + mType[mType.Length - 1] + ")_";

                        detectedModulerxPdoList = module.RxPdoList;
                        var rxPdoList = slaveConfig.SlaveMain.Device.RxPdoList;
                        // The merge adds the module's PDOs to the slave's list. Its out values
                        // overwrite rxSm/rxSu, and they stay -1 if this module added no Rx PDO.
                        if (!UpdateModularDevicePdoList(slot, module.RxPdoList, rxPdoList, numberModule, s, out rxSm, out rxSu))
                            return false;

                        // Sizes are summed from the module's own definitions, so PDOs skipped as
                        // duplicates during the merge still count toward the padding.
                        rxSize = rxSize + GetSizePdoList(detectedModulerxPdoList);


                        detectedModuletxPdoList = module.TxPdoList;
                        var txPdoList = slaveConfig.SlaveMain.Device.TxPdoList;
                        if (!UpdateModularDevicePdoList(slot, module.TxPdoList, txPdoList, numberModule, s, out txSm, out txSu))
                            return false;

                        txSize = txSize + GetSizePdoList(detectedModuletxPdoList); ;
                        numberModule++;
                        slot = GetSlotForPosition(slaveConfig.SlaveMain.Slots, numberModule);
                    }
                    int tempSize = 0;
                    // Padding is a single BITARR PDO that fills the group's total up to the next
                    // multiple of the alignment in bits.
                    if (alignment != 0)
                    {
                        tempSize = rxSize;
                        if (tempSize % alignment != 0)
                        {
                            // The padding length fills up to the next alignment. For example, 20 bits
                            // with 16-bit alignment gives a 12-bit padding PDO.
                            RxTxPdoEtherCAT alRxPdo = AddAlignment(alignment - (tempSize % alignment), rxSm, rxSu, pair, "MDP_Rx");
                            // The padding PDO index comes from the group's RxPdo value (TxPdo for
                            // the Tx padding). A second group with the same value makes Add throw
                            // on the duplicate key.
                            slaveConfig.SlaveMain.Device.RxPdoList.Add(alRxPdo.Index, alRxPdo);
                        }
                        tempSize = txSize;
                        if (alignment != 0 && tempSize % alignment != 0)
                        {

                            // For example, 13 Tx bits with 8-bit alignment give 13 % 8 = 5, so a
                            // padding PDO of 8 - 5 = 3 bits is added.
                            RxTxPdoEtherCAT alTxPdo = AddAlignment(alignment - (tempSize % alignment), txSm, txSu, pair, "MDP_Tx");
                            slaveConfig.SlaveMain.Device.TxPdoList.Add(alTxPdo.Index, alTxPdo);
                        }
                    }
                }
            }
            else
            {
                // Flat path: every plugged module is merged. Sizes are summed here but never used
                // for padding.
                int rxSize = 0;
                int txSize = 0;
                int numberModule = 0;
                SlaveSlot slot = GetSlotForPosition(slaveConfig.SlaveMain.Slots, numberModule);
                while (slot != null)
                {
                    Module module = slot.Module;
                    if (module == null)
                    {
                        numberModule++;
                        slot = GetSlotForPosition(slaveConfig.SlaveMain.Slots, numberModule);
                        continue;
                    }

                    if (log.IsDebugEnabled)
                        log.Debug("Type-" + module.Type + " Ident-" + module.ModuleIdent.Ident + " Name-" + module.Name);
                    string[] size = module.Type.Split(new[] { '.' });
                    var s = "Module_" + numberModule + "_(" + size[size.Length - 1] + ")_";

                    detectedModulerxPdoList = module.RxPdoList;
                    var rxPdoList = slaveConfig.SlaveMain.Device.RxPdoList;
                    if (!UpdateModularDevicePdoList(slot, detectedModulerxPdoList, rxPdoList, numberModule, s, out rxSm, out rxSu))
                        return false;

                    rxSize = rxSize + GetSizePdoList(detectedModulerxPdoList);

                    detectedModuletxPdoList = module.TxPdoList;
                    var txPdoList = slaveConfig.SlaveMain.Device.TxPdoList;
                    if (!UpdateModularDevicePdoList(slot, detectedModuletxPdoList, txPdoList, numberModule, s, out txSm, out txSu))
                        return false;

                    txSize = txSize + GetSizePdoList(detectedModuletxPdoList);

                    numberModule++;
                    slot = GetSlotForPosition(slaveConfig.SlaveMain.Slots, numberModule);
                }
            }

            // This refresh sequence dereferences the static EtherCATToolModel, which must be set
            // before this method runs.
            if (slaveConfig.SlaveMain.Device != null)
            {
                EtherCATToolModel.InitSlaveConfigData(slaveConfig);
            }

            // The per-key string lists returned here are passed to InitialFromFmmu below, so the
            // slave has to be initialised first.
            Dictionary<int, List<string>> dict = EtherCATToolModel.ConfigMain.InitilizeSlave(slaveConfig);

            // The tree update is raised once here and again after InitialFromFmmu and the
            // process-image updates, so listeners see both states.
            EtherCATToolModel.InvokeUpdateTreeInOutEvent(new SlaveConfigEventArgs
            {
                SlaveConfig = slaveConfig
            });

            EtherCATToolModel.InitialFromFmmu(dict, slaveConfig.SlaveMain, false);
            EtherCATToolModel.ConfigMain.GallerexPIValue.UpdateAllAndAlias(slaveConfig);
            EtherCATToolModel.ConfigMain.GallerexPIValue.UpdateTotalInOut();

            EtherCATToolModel.InvokeUpdateTreeInOutEvent(new SlaveConfigEventArgs
            {
                SlaveConfig = slaveConfig
            });
            EtherCATToolModel.OnSelectedSlaveEvent();

            return true;
        }

		/// <summary>
		/// Searches depth-first in collection order. A container slot's children are searched
		/// before the container's own Position is compared, and the first match wins. Null entries
		/// are skipped, and no match returns null.
		/// </summary>
		private static SlaveSlot GetSlotForPosition(System.Collections.ObjectModel.ObservableCollection<SlaveSlot> slots,
													int pos)
		{
			SlaveSlot slotForPosition = null;
			for (int i = 0; i < slots.Count; i++)
			{
				SlaveSlot slot = slots[i];

				if (slot != null)
				{
					if (slot.IsContainerSlot)
					{
						// slotForPosition carries over between iterations, but it is returned as
						// soon as it is non-null, so a stale value is never reused.
						slotForPosition = GetSlotForPosition(slot.Slots, pos);
					}

					if (slotForPosition != null)
					{
						return slotForPosition;
					}

					if (slot.Position == pos)
					{
						return slot;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds one padding PDO that holds a single BITARR entry of bitlen bits with index 0 and
		/// subindex 0. The PDO takes the given sync manager and unit values, and it is selected in
		/// that same sync manager.
		/// </summary>
		private static RxTxPdoEtherCAT AddAlignment(Int32 bitlen, int sm, int su, KeyValuePair<int, ModulePdoGroupEtherCAT> pair, String r_t)
		{
			EntryEtherCAT ent = new EntryEtherCAT()
			{
				Index = 0,
				Name = r_t + "_Alignment_Signal",
				DataType = "BITARR",
				SubIndex = 0,
				BitLen = bitlen
			};

			// The entry key is the entry index as 4-digit hex, then the subindex, then ".0",
			// matching the key form used for entries in pdo.EntryList.
			string key = EtherCATDriveXmlWrapper.ToStringHex(ent.Index, 4) + "." + ent.SubIndex + ".0";

			uint rp = 0;
			// The "MDP_Tx" prefix selects the group's TxPdo text and any other prefix selects
			// RxPdo. The parsed value becomes the padding PDO's index, and rp starts at 0 before
			// parsing.
			Utility.GetHexOrDecValue(r_t == "MDP_Tx" ? pair.Value.TxPdo : pair.Value.RxPdo, ref rp);

			RxTxPdoEtherCAT pdo = new RxTxPdoEtherCAT
			{
				Name = r_t + "_Alignment_PDO",
				Index = (int)rp,
				BitSize = bitlen,
				Sm = sm,
				SelectInSm = sm,
				Su = su
			};

			pdo.EntryList.Add(key, ent);

			return pdo;
		}

		/// <summary>
		/// Sums BitSize over the list's PDOs. An empty list gives 0.
		/// </summary>
		private static int GetSizePdoList(Dictionary<long, RxTxPdoEtherCAT> rxPdoList)
		{
			int size = 0;
			foreach (RxTxPdoEtherCAT pair in rxPdoList.Values)
			{
				size = size + pair.BitSize;
			}
			return size;
		}


		/// <summary>
		/// Copies each module PDO into the slave list under its slot-adjusted index, adding the
		/// name prefix. It replaces an existing PDO only when that PDO is marked
		/// OverwrittenByModule. Any other collision is logged and skipped. sm and su report the
		/// values of the last PDO added, or stay -1 if none was added. The method returns true in
		/// every case.
		/// </summary>
		private static bool UpdateModularDevicePdoList(SlaveSlot slot, Dictionary<long, RxTxPdoEtherCAT> detectedModulerxPdoList, Dictionary<long, RxTxPdoEtherCAT> rxPdoList, int numberModule, string name, out int sm, out int su)
		{
			int size = 0;
			string hexIndex = string.Empty;

			sm = -1;
			su = -1;

			foreach (KeyValuePair<long, RxTxPdoEtherCAT> pair in detectedModulerxPdoList)
			{
				RxTxPdoEtherCAT rx = pair.Value;
				// The increment depends on the slot and on the PDO's DependOnSlot and
				// DependOnSlotGroup settings. It shifts the index so the same module in different
				// slots does not collide.
				UInt32 increment = EtherCATUtility.GetSlotPdoIncrement(slot, rx.DependOnSlot, rx.DependOnSlotGroup);
				// The lookup uses rx.Index + increment, while the insert uses clone.Index from
				// CloneAndIncrease.
				if (!rxPdoList.ContainsKey(rx.Index + increment))
				{
					RxTxPdoEtherCAT clone = pair.Value.CloneAndIncrease(slot, increment);

					clone.Name = name + clone.Name;
					
					hexIndex = clone.Name;
					rxPdoList.Add(clone.Index, clone);

					sm = clone.Sm;
					su = clone.Su;

					clone.GetBitSize(ref size);
				}
				else
				{
					RxTxPdoEtherCAT tempObj = rxPdoList[rx.Index + increment];
					// Base PDOs are normally filtered out when marked OverwrittenByModule, but a
					// marked PDO left in the list by earlier content is replaced here in place.
					if (tempObj.OverwrittenByModule)
					{
						RxTxPdoEtherCAT clone = pair.Value.CloneAndIncrease(slot, increment);

						clone.Name = name + clone.Name;

						hexIndex = clone.Name;

						rxPdoList[clone.Index] = clone;
						sm = clone.Sm;
						su = clone.Su;

						clone.GetBitSize(ref size);
					}
					else
					{
						// The existing PDO is kept and the module PDO is dropped. Nothing stops
						// the merge.
						log.Error(("Error Dublicate key -" + (pair.Key + numberModule)));
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the slave count into prevCount, clears the upper register bits on each of those
		/// slaves, then reads the count again into slaveCount. Both outs start at 0, and the method
		/// returns false at the first failing step after showing the error.
		/// </summary>
		public static bool SlaveCountHotPlug(EtherCATConfigToolModel cnt, uint pMasterHandle, out short slaveCount, out short prevCount)
        {
            DateTime now = DateTime.Now;

            try
            {
                int lResult;
                slaveCount = 0;
                prevCount = 0;
                // prevCount bounds the register loop in SendBWRToOpenAllPorts, so this first count
                // must succeed before any write is made.
                lResult = EtherCATClient.SSGetSlaveCount(pMasterHandle, ref prevCount);
                if (lResult != 0)
                {
                    cnt.EtherCATErrors.ShowErrorTextMessage("SSGetSlaveCount", lResult, "");
                    return false;
                }
                if (!SendBWRToOpenAllPorts(cnt, prevCount, pMasterHandle))
                {
                    return false;
                }
                // detect again the registers
                lResult = EtherCATClient.SSGetSlaveCount(pMasterHandle, ref slaveCount);
                if (lResult != 0)
                {
                    cnt.EtherCATErrors.ShowErrorTextMessage("SSGetSlaveCount", lResult, "");
                    return false;
                }
            }
            finally
            {
                // The duration is logged on every exit, including early returns.
                TimeHelper.LogDuration(log, "SlaveCountHotPlug", now);
            }
            return true;
        }

        /// <summary>
        /// For each position 0 to prevCount-1, reads two bytes from register 0x100, clears bits
        /// 8-15, and writes the two bytes back. It stops with false at the first failing read or
        /// write, so earlier slaves stay modified.
        /// </summary>
        public static bool SendBWRToOpenAllPorts(EtherCATConfigToolModel cnt, short prevCount, uint pMasterHandle)
        {
            DateTime now = DateTime.Now;
            try
            {
                // One two-byte buffer is reused for every slave. Each read overwrites it before
                // the bits are changed.
                byte[] data = new byte[2];
                for (short i = 0; i < prevCount; i++)
                {
                    if (ReadMemoryByPosIndex(cnt, pMasterHandle, 0x100, i, ref data) != 0)
                    {
                        return false;
                    }
                    // BitArray numbers bits from the least significant bit of data[0], so bits
                    // 8-15 are the eight bits of data[1].
                    var ba = new BitArray(data);
                    short j;
                    // Four two-bit fields are cleared, covering bits 8-9, 10-11, 12-13 and 14-15.
                    // The net effect sets data[1] to 0 and leaves data[0] as read.
                    for (j = 8; j < 16; j += 2)
                    {
                        ba.Set(j, false);
                        ba.Set(j + 1, false);
                    }
                    // This writes the modified bits back into the same array, which is then sent
                    // to the slave.
                    ba.CopyTo(data, 0);
                    if (CWriteMemoryByPosIndex(cnt, pMasterHandle, 0x100, i, data) != 0)
                        return false;
                }

                return true;
            }
            finally
            {
                TimeHelper.LogDuration(log, "SendBWRToOpenAllPorts", now);
            }
        }

        /// <summary>
        /// Single-slave, fixed two-byte overload. data must hold at least 2 bytes, and a non-zero
        /// status is shown through the model's error output before it is returned.
        /// </summary>
        public static int ReadMemoryByPosIndex(EtherCATConfigToolModel cnt, uint pMasterHandle, short aRegistr, short iSlv, ref byte[] data)
        {
            DateTime now = DateTime.Now;
            try
            {
                short[] posArray = new[] { iSlv };
                // A slave count of 1 with length 2 means exactly data[0] and data[1] are seeded
                // and copied back.
                var readRes = ReadMemoryByPosIndex(pMasterHandle, 1, posArray, aRegistr, 2, ref data);
                if (readRes != 0)
                {
                    cnt.EtherCATErrors.ShowErrorTextMessage("ReadMemoryByPosIndex", readRes, "");
                    return readRes;
                }
                else
                {
                    return readRes;
                }
            }
            finally
            {
                TimeHelper.LogDuration(log, "ReadMemoryByPosIndex", now);
            }
        }

        /// <summary>
        /// Calling EtherCAT API: CWriteMemoryByPosIndex to write data to slave.
        /// </summary>
        /// <param name="pMasterHandle">
        /// pMasterHandle
        /// </param>
        /// <param name="aRegistr">
        /// aRegistr
        /// </param>
        /// <param name="iSlv">
        /// iSlv
        /// </param>
        /// <param name="data">
        /// data
        /// </param>
        /// <returns>
        /// int status
        /// </returns>
        public static int CWriteMemoryByPosIndex(EtherCATConfigToolModel cnt, uint pMasterHandle, short aRegistr, short iSlv, byte[] data)
        {
            DateTime now = DateTime.Now;
            try
            {
                // Always writes exactly two bytes to one slave. data must hold at least 2 bytes.
                int lResult = EtherCATClient.CWriteMemoryByPosIndex(pMasterHandle, 1, ref iSlv, aRegistr, 2, data);
                if (lResult != 0)
                {
                    cnt.EtherCATErrors.ShowErrorOutput("CWriteMemoryByPosIndex", lResult);
                }
                return lResult;
            }
            finally
            {
                TimeHelper.LogDuration(log, "CWriteMemoryByPosIndex", now);
            }
        }

        /// <summary>
        /// Formats each key on its own line, followed by its values separated by commas with a
        /// trailing comma and no line break. A null dictionary gives an empty string.
        /// </summary>
        public static string DisplayDict(Dictionary<int, List<string>> dict)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (dict != null)
            {
                foreach (int key in dict.Keys)
                {
                    // For example, {1: ["a","b"]} gives "Key = 1 : " plus a newline, then "a,b,".
                    // The next key's line starts directly after the last comma.
                    stringBuilder.AppendLine(string.Format("Key = {0} : ", key));
                    foreach (string slot in dict[key])
                    {
                        stringBuilder.Append(string.Format("{0},", slot));
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// https://www.beckhoff.com/english.asp?download/ethercatre.htm
        ///   ETG.1020 EtherCAT Indicator and Labeling Specification
        ///   ETG.1500 EtherCAT Master Classes
        ///   ETG.1600 EtherCAT SubDevice Classes
        ///   ETG.2000 EtherCAT SubDevice Information Interface: Categories and Data Types
        /// </summary>
        /// <param name="DiagnosticsBuffData"> see https://infosys.beckhoff.com/english.php?content=../content/1033/ax5xxx/1036081291.html&id=</param>
        /// <param name="DiagnosticBuff"> read 32 bytes from base address 768</param>
        /// <returns></returns>
        public static byte GetDiagnosticValue(DiagnosticsBuffData DiagnosticsBuffData, byte[] DiagnosticBuff)
        {
            // Maps a counter selector to a fixed offset in the 32-byte buffer. Port A counters sit
            // at offsets 0, 1, 8 and 16, port B counters at 2, 3, 9 and 17, and the two unit
            // counters at 12 and 13.
            byte retVal = 0;
            // A null or short buffer returns 0, which cannot be told apart from a counter that
            // reads zero.
            if ((DiagnosticBuff != null) && (DiagnosticBuff.Length >= EtherCAT_Utils.SlaveDiagLengthToRead))
            {
                switch (DiagnosticsBuffData)
                {
                    case DiagnosticsBuffData.PortA_RxErrors:
                        // Rx Error Counter for RJ45 Port 0 at Base +1

                        retVal = DiagnosticBuff[1];
                        break;
                    case DiagnosticsBuffData.PortA_InvalidFrames:
                        // Invalid Frame Counter for Port 0 at Base +0
                        retVal = DiagnosticBuff[0];
                        break;
                    case DiagnosticsBuffData.PortB_RxErrors:
                        // Rx Error Counter for RJ45 Port 1 at Base +3
                        retVal = DiagnosticBuff[3];
                        break;
                    case DiagnosticsBuffData.PortB_InvalidFrames:
                        // Invalid Frame Counter for Port 1 at Base +2
                        retVal = DiagnosticBuff[2];
                        break;
                    case DiagnosticsBuffData.PortA_ForwardedRXError:
                        // Forwarded Rx Error Counter for RJ45 Port 0 at Base +8
                        retVal = DiagnosticBuff[8];
                        break;
                    case DiagnosticsBuffData.PortB_ForwardedRXError:
                        // Forwarded Rx Error Counter for RJ45 Port 1 at Base +9
                        retVal = DiagnosticBuff[9];
                        break;
                    case DiagnosticsBuffData.PortA_LostLinks:
                        // Lost Link Counter for RJ45 Port 0 at Base +16
                        retVal = DiagnosticBuff[16];
                        break;
                    case DiagnosticsBuffData.PortB_LostLinks:
                        // Lost Link Counter for RJ45 Port 1 at Base +17
                        retVal = DiagnosticBuff[17];
                        break;
                    case DiagnosticsBuffData.ECATProcessingUnitError:
                        // ECAT Processing Unit Error Counter at Base +12
                        retVal = DiagnosticBuff[12];
                        break;
                    case DiagnosticsBuffData.PDIErrorCounter:
                        // PDI Error Counter at Base +13
                        retVal = DiagnosticBuff[13];
                        break;
                    // Selectors without a case also return 0.
                    default:
                        break;
                }
            }
            return retVal;
        }
    }
}
