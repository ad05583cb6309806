/*
 * Builds the CoE mailbox init commands that set a slave's PDO mapping and sync manager PDO
 * assignment, plus the commands copied from the ESI description of the device and its modules.
 * InitializeCoE picks one of two layouts from the mailbox flags. With complete access, each sync
 * manager and each configurable PDO gets one command carrying the whole list, built by
 * FormAndReplaceCoEElement, AddDownloadPdoEntry and ReplaceCoEElement. Otherwise each entry goes
 * to its own subindex and is followed by a count, via the Separately and End helpers. Every helper
 * adds to one shared dictionary keyed by hex index, a colon and the subindex. Indexes are written
 * little-endian as hex text by swapping the two byte pairs of a four-digit hex string.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SyreLio.Core.Base.Strings;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCAT.Properties;
using System;
using Common.Logging;


namespace SyreLio.EtherCAT.ConfigurationFile
{
    public partial class EtherCATUtility
    {
        /// <summary>
        /// Timeout used for the per-PDO commands and for module init commands; other commands take
        /// the caller's mailbox timeout or the fixed 10000 or 3000.
        /// </summary>
        const int CoE_Timeout = 2100;

        private static readonly ILog log = LogManager.GetLogger(typeof(EtherCATUtility));

        /// <summary>
        /// Rounds a bit count up to whole bytes: 13 bits gives 1 + 1 = 2, 16 gives 2 and 0 gives 0.
        /// </summary>
        public static int BitToByte(int bitSizeTx)
        {
            int value = bitSizeTx / 8;
            if (bitSizeTx % 8 != 0)
                value = (bitSizeTx / 8) + 1;
            return value;
        }
        /// <summary>
        /// List of InitCmds
        /// </summary>
        /// <param name="listDictionary">Dictionary<int(numSm), List<string>(Pdos addresses)></param>
        /// <param name="slaveMain">EtherCAT slave</param>
        /// <param name="mailboxTimeout"> Mailbox timeout</param>
        /// <returns>List<InitCmdsStruct></returns>
        public static Dictionary<string, InitCmdsMailbox> InitializeCoE(Dictionary<int, List<string>> listDictionary, SlaveMain slaveMain, int mailboxTimeout)
        {
            // Returns an empty result when the device has no mailbox or no PDO lists were given.
            // listDictionary maps a sync manager number to the PDO names assigned to it.
            var coEListMrSys = new Dictionary<string, InitCmdsMailbox>();
            var deviceEtherCAT = slaveMain.Device;
            if (deviceEtherCAT.Mailbox.Exists == false) return coEListMrSys;
            if (listDictionary.Count == 0) return coEListMrSys;

            // Inputs (Tx) sync managers are handled before Outputs (Rx), so their commands are
            // added first.
            if (deviceEtherCAT.Mailbox.CompleteAccess)
            {
                //Download Tx Pdo Entries
                foreach (var sm in deviceEtherCAT.SmList)
                {
                    if (sm.Value.NameType == SmType.Inputs)
                    {
                        // 7184 is 0x1C10; adding the sync manager number gives, for example,
                        // 0x1C12 for SM 2, the index the generated comment shows.
                        var index = 7184 + sm.Value.NumSm;
                        var rxTxPdoList = deviceEtherCAT.TxPdoList;
                        string comment = string.Format("download sm ({0:X}) pdo entries", index);
                        // listDictionary is indexed without a ContainsKey check, so every Inputs
                        // or Outputs sync manager must have a key there or KeyNotFoundException is
                        // thrown.
                        FormAndReplaceCoEElement(deviceEtherCAT, listDictionary[sm.Value.NumSm], index, rxTxPdoList, comment, ref coEListMrSys, mailboxTimeout, sm.Value.NumSm, sm.Value.Virtual);
                    }
                }
                //Download Rx Pdo Entries
                foreach (var sm in deviceEtherCAT.SmList)
                {
                    if (sm.Value.NameType == SmType.Outputs)
                    {
                        var index = 7184 + sm.Value.NumSm;
                        var rxTxPdoList = deviceEtherCAT.RxPdoList;
                        var comment = string.Format("download sm ({0:X}) pdo entries", index);
                        FormAndReplaceCoEElement(deviceEtherCAT, listDictionary[sm.Value.NumSm], index, rxTxPdoList, comment, ref coEListMrSys, mailboxTimeout, sm.Value.NumSm, sm.Value.Virtual);
                    }
                }
            }
            else
            {
                if (deviceEtherCAT.Mailbox.PdoAssign)
                {
                    //****-   Clear Pdo -***
                    for (int index = deviceEtherCAT.SmList.Count - 1; index >= 0; index--)
                    {
                        var sm = deviceEtherCAT.SmList["SM " + index.ToString(CultureInfo.InvariantCulture)];
                        if ((sm.NameType == SmType.Inputs) || (sm.NameType == SmType.Outputs))
                        {
                            var itemIndex = 7184 + sm.NumSm;
                            // Writes 00 to subindex 0 to empty the assignment. The ":00" key stays
                            // distinct from the ":0" key that ReplaceCoEElementEnd later gives the
                            // count for the same index, so both commands can coexist in the
                            // dictionary.
                            var item = new InitCmdsMailbox("Studio generated") { Index = itemIndex, SubIndex = 0, Comment = "clear sm pdos(1c1" + sm.NumSm + ")", CompleteAccess = 0, Timeout = 10000, Data = "00", DataExists = true };
                            item.Transitions.Add("PS");
                            var key = EtherCATDriveXmlWrapper.ToStringHex(itemIndex, 4);
                            coEListMrSys.Add(key + ":00", item);
                        }
                    }
                }
                // The clears are added first, then the contents of non-fixed PDOs, then the new
                // assignments, so the dictionary receives the commands in that order.
                if (deviceEtherCAT.Mailbox.PdoConfig)
                {
                    foreach (var item in deviceEtherCAT.SmList)
                    {
                        //Download Tx Pdo Entries
                        if (item.Value.NameType == SmType.Inputs)
                        {
                            int index;
                            int.TryParse(item.Key.Substring(3), out index);
                            // Sync managers with no entry in listDictionary are skipped here,
                            // unlike in the complete-access branch.
                            if (listDictionary.ContainsKey(item.Value.NumSm))
                                FormAndReplaceCoEElementPDO(deviceEtherCAT, listDictionary[item.Value.NumSm], deviceEtherCAT.TxPdoList, ref coEListMrSys, item.Value.Virtual);
                        }
                    }
                    foreach (var item in deviceEtherCAT.SmList)
                    {
                        //Download Rx Pdo Entries
                        if (item.Value.NameType == SmType.Outputs)
                        {
                            int index;
                            int.TryParse(item.Key.Substring(3), out index);
                            if (listDictionary.ContainsKey(item.Value.NumSm))
                                FormAndReplaceCoEElementPDO(deviceEtherCAT, listDictionary[item.Value.NumSm], deviceEtherCAT.RxPdoList, ref coEListMrSys, item.Value.Virtual);
                        }
                    }
                }
                if (deviceEtherCAT.Mailbox.PdoAssign)
                {
                    //Tx Pdo Assignment tab
                    foreach (var item in deviceEtherCAT.SmList)
                    {
                        if (item.Value.NameType == SmType.Inputs)
                        {
                            int index;
                            int.TryParse(item.Key.Substring(3), out index);
                            if (listDictionary.ContainsKey(item.Value.NumSm))
                                FormAndReplaceCoEElementSeparatelyAccordinglySm(deviceEtherCAT, listDictionary[item.Value.NumSm], index, deviceEtherCAT.TxPdoList, ref coEListMrSys, 3000, item.Value.Virtual);
                        }
                    }
                    //Rx Pdo Assignment
                    foreach (var item in deviceEtherCAT.SmList)
                    {
                        if (item.Value.NameType == SmType.Outputs)
                        {
                            int index;
                            int.TryParse(item.Key.Substring(3), out index);
                            if (listDictionary.ContainsKey(item.Value.NumSm))
                                FormAndReplaceCoEElementSeparatelyAccordinglySm(deviceEtherCAT, listDictionary[item.Value.NumSm], index, deviceEtherCAT.RxPdoList, ref coEListMrSys, 3000, item.Value.Virtual);
                        }
                    }
                }
            }
            return coEListMrSys;
        }


        /// <summary>
        /// For each named PDO that resolves and is not fixed, emits a clear of subindex 0, one
        /// command per mapping entry in subindexes 1 to n, and a count. Keys go through
        /// Dictionary.Add, so listing the same PDO twice throws ArgumentException.
        /// </summary>
        public static void FormAndReplaceCoEElementPDO(DeviceEtherCAT device, IEnumerable<string> list, Dictionary<long, RxTxPdoEtherCAT> rtxPdoList, ref Dictionary<string, InitCmdsMailbox> coEListStudioGen, bool virtualSm)
        {
            foreach (var item in list)
            {
                // PDO names that GetPDO cannot resolve are skipped.
                RxTxPdoEtherCAT pdo = SlaveMain.GetPDO(item, device, rtxPdoList);
                if (pdo != null)
                {
                    if (pdo.Fixed == 0)
                    {
                        //if pdo non fixed
                        string index = EtherCATDriveXmlWrapper.ToStringHex(pdo.Index, 4);
                        // The clear command does not set Active. The entry and count commands
                        // below are marked inactive for a virtual sync manager.
                        var newItem = new InitCmdsMailbox("Studio generated") { Index = (int)pdo.Index, SubIndex = 0, Comment = "clear pdo (" + index.Substring(2) + ") entries", CompleteAccess = 0, Timeout = CoE_Timeout, Data = "00", DataExists = true };
                        newItem.Transitions.Add("PS");
                        var key = EtherCATDriveXmlWrapper.ToStringHex(pdo.Index, 4);
                        coEListStudioGen.Add(key + ":0", newItem);
                        int countIndex = 0;
                        //download pdo entries
                        foreach (var rx in pdo.EntryList.Values)
                        {

                            countIndex++;
                            var indexTemp1 = string.Format("{0:X4}", rx.Index);
                            var indexTemp2 = string.Format("{0:X2}", rx.BitLen);
                            var indexTemp3 = string.Format("{0:X2}", rx.SubIndex);
                            // Packs an entry as bit length, subindex, then the index's low and
                            // high byte. For example, index 0x6041, subindex 0 and 16 bits give
                            // "10", "00", "41", "60", which is "10004160".
                            var data = indexTemp2 + indexTemp3 + indexTemp1.Substring(2, 2) + indexTemp1.Substring(0, 2);
                            var indexTemp = EtherCATDriveXmlWrapper.ToStringHex(rx.Index, 4);
                            newItem = new InitCmdsMailbox("Studio generated") { Index = (int)pdo.Index, SubIndex = countIndex, Comment = "download pdo (" + index + ") entry " + indexTemp, CompleteAccess = 0, Timeout = CoE_Timeout, Data = data, DataExists = true, Active = !virtualSm };
                            newItem.Transitions.Add("PS");
                            key = EtherCATDriveXmlWrapper.ToStringHex(pdo.Index, 4);
                            coEListStudioGen.Add(key + ":" + countIndex, newItem);
                        }
                        //download pdo count
                        if (pdo.BitSize > 0)
                        {
                            newItem = new InitCmdsMailbox("Studio generated") { Index = (int)pdo.Index, SubIndex = 0, Comment = "download pdo (" + index.Substring(2) + ") entries count", CompleteAccess = 0, Timeout = CoE_Timeout, Data = string.Format("{0:X2}", pdo.EntryList.Values.Count), DataExists = true, Active = !virtualSm };
                            newItem.Transitions.Add("PS");
                            key = EtherCATDriveXmlWrapper.ToStringHex(pdo.Index, 4);
                            coEListStudioGen.Add(key + ":" + pdo.EntryList.Values.Count + 1, newItem);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Writes each resolved PDO's index, little-endian, to subindexes 1, 2 and onward of index,
        /// then the count at subindex 0. The count command is added even when no PDO resolved, and
        /// then carries "00".
        /// </summary>
        public static void FormAndReplaceCoEElementSeparately(DeviceEtherCAT device, IEnumerable<string> list, int index, Dictionary<long, RxTxPdoEtherCAT> rtxPdoList, string comment, ref Dictionary<string, InitCmdsMailbox> coEListStudioGen, int mailboxTimeout, bool virtualSm)
        {
            int countNumber = 0;
            string data = string.Empty;
            foreach (var item in list)
            {
                RxTxPdoEtherCAT rx = SlaveMain.GetPDO(item, device, rtxPdoList);
                if (rx != null)
                {
                    countNumber++;
                    var indexTemp = string.Format("{0:X4}", rx.Index);
                    data = indexTemp.Substring(2, 2) + indexTemp.Substring(0, 2);
                    ReplaceCoEElementSeparately(index, countNumber, data, comment, ref coEListStudioGen, mailboxTimeout, device.Mailbox.CompleteAccess, virtualSm);
                }
            }
            ReplaceCoEElementEnd(index, countNumber, data, comment, ref coEListStudioGen, mailboxTimeout, virtualSm);
        }

        /// <summary>
        /// Uses the same per-subindex layout, but the target index is 0x1C10 + numSm and only PDOs
        /// whose SelectInSm equals numSm are taken. For example, numSm 3 gives index 0x1C13 and the
        /// comment "download pdo(1c13)". No count command is added when nothing matched.
        /// </summary>
        public static void FormAndReplaceCoEElementSeparatelyAccordinglySm(DeviceEtherCAT device, IEnumerable<string> list, int numSm, Dictionary<long, RxTxPdoEtherCAT> rtxPdoList, ref Dictionary<string, InitCmdsMailbox> coEListStudioGen, int mailboxTimeout, bool virtualSm)
        {
            int countNumber = 0;
            string data = string.Empty;
            var index = 7184 + numSm;
            var comment = "download pdo(1c1" + numSm + ")";
            foreach (var item in list)
            {
                RxTxPdoEtherCAT rx = SlaveMain.GetPDO(item, device, rtxPdoList);
                if ((rx != null) && (rx.SelectInSm == numSm))
                {
                    countNumber++;
                    var indexTemp = string.Format("{0:X4}", rx.Index);
                    data = indexTemp.Substring(2, 2) + indexTemp.Substring(0, 2);
                    ReplaceCoEElementSeparately(index, countNumber, data, comment, ref coEListStudioGen, mailboxTimeout, device.Mailbox.CompleteAccess, virtualSm);
                }
            }
            if (countNumber > 0)
            {
                ReplaceCoEElementEnd(index, countNumber, data, comment, ref coEListStudioGen, mailboxTimeout, virtualSm);
            }
        }

        public static void ReplaceCoEElementEnd(int index, int number, string data, string comment, ref Dictionary<string, InitCmdsMailbox> coEListStudioGen, int mailboxTimeout, bool virtualSm)
        {
            // The count is formatted with at least two hex digits, so 5 gives "05" and 300 gives
            // "12C"; the key ends in ":0".
            var item = new InitCmdsMailbox("Studio generated") { Index = index, SubIndex = 0, Comment = comment + " count", CompleteAccess = 0, Timeout = mailboxTimeout, Active = !virtualSm };
            item.Transitions.Add("PS");
            item.Data = string.Format("{0:X2}", number);
            item.DataExists = true;
            string key = EtherCATDriveXmlWrapper.ToStringHex(item.Index, 4) + ":" + item.SubIndex;
            coEListStudioGen.Add(key, item);
        }

        /// <summary>
        /// CompleteAccess comes from the device flag. InitializeCoE calls this only when that flag
        /// is false, so there it is 0. A repeated key makes Add throw ArgumentException.
        /// </summary>
        public static void ReplaceCoEElementSeparately(int index, int number, string data, string comment, ref Dictionary<string, InitCmdsMailbox> coEListStudioGen, int mailboxTimeout, bool completeAccess, bool virtualSm)
        {
            var completeAccessTemp = completeAccess ? 1 : 0;
            var item = new InitCmdsMailbox("Studio generated") { Index = index, SubIndex = number, Comment = comment + " entry", CompleteAccess = completeAccessTemp, Timeout = mailboxTimeout, Active = !virtualSm };
            item.Transitions.Add("PS");
            item.Data = data;
            item.DataExists = true;
            string key = EtherCATDriveXmlWrapper.ToStringHex(item.Index, 4) + ":" + item.SubIndex;
            coEListStudioGen.Add(key, item);
        }
        /// <summary>
        /// Create CoE init command
        /// </summary>
        /// <param name="device">EtherCAT slave device structure</param>
        /// <param name="list">List of PDOs</param>
        /// <param name="index">Index</param>
        /// <param name="rtxPdoList">Rx/Tx PDO list</param>
        /// <param name="comment">Comment</param>
        /// <param name="coEListStudioGen"> List of CoE init command</param>
        /// <param name="mailboxTimeout">Mailbox timeout</param>
        /// <param name="numSm">Sync manager number</param>
        /// <param name="virtualSm">Virtual sync manager</param>
        public static void FormAndReplaceCoEElement(DeviceEtherCAT device, IEnumerable<string> list, int index, Dictionary<long, RxTxPdoEtherCAT> rtxPdoList, string comment, ref Dictionary<string, InitCmdsMailbox> coEListStudioGen, int mailboxTimeout, int numSm, bool virtualSm)
        {
            // data accumulates the little-endian index of every PDO placed in numSm; for example,
            // 0x1A00 and 0x1A01 give "001A011A".
            int countNumber = 0;
            string data = string.Empty;
            foreach (var item in list)
            {
                RxTxPdoEtherCAT rx = SlaveMain.GetPDO(item, device, rtxPdoList);
                if ((rx != null) && (rx.SelectInSm == numSm))
                {
                    countNumber++;
                    var indexTemp = string.Format("{0:X4}", rx.Index);
                    data = data + indexTemp.Substring(2, 2) + indexTemp.Substring(0, 2);
                    // Configurable PDOs also get their own complete-access mapping command, but
                    // only when the mailbox allows PDO configuration.
                    if ((rx.Fixed == 0) && device.Mailbox.PdoConfig)
                    {
                        AddDownloadPdoEntry(rx, coEListStudioGen, mailboxTimeout, virtualSm);
                    }
                }
            }
            // The assignment command is added even when countNumber is 0; it then carries only the
            // zero count.
            if (device.Mailbox.PdoAssign)
            {
                ReplaceCoEElement(index, countNumber, data, comment, ref coEListStudioGen, mailboxTimeout, virtualSm);
            }
        }

        /// <summary>
        /// Builds one complete-access write of a PDO's whole mapping, eight hex digits per entry:
        /// bit length, subindex, then the index's low and high byte. For example, 0x7000:01 with 8
        /// bits gives "08010070". A padding entry with index 0 always gets subindex "00".
        /// </summary>
        private static void AddDownloadPdoEntry(RxTxPdoEtherCAT rx, Dictionary<string, InitCmdsMailbox> coEListStudioGen, int mailboxTimeout, bool virtualSm)
        {
            var countNumber = 0;
            var data = string.Empty;
            var indexTemp = string.Format("{0:X4}", rx.Index);
            var comment = string.Format("download pdo ({0}) entry", indexTemp);
            foreach (var item in rx.EntryList)
            {
                countNumber++;
                indexTemp = string.Format("{0:X2}", item.Value.BitLen);
                data += indexTemp;
                indexTemp = (item.Value.Index == 0) ? "00" : string.Format("{0:X2}", item.Value.SubIndex);

                data += indexTemp;
                indexTemp = string.Format("{0:X4}", item.Value.Index);
                data = data + indexTemp.Substring(2, 2) + indexTemp.Substring(0, 2);
            }
            ReplaceCoEElement((int)rx.Index, countNumber, data, comment, ref coEListStudioGen, mailboxTimeout, virtualSm);
        }
        public static void ReplaceCoEElement(int index, int number, string data, string comment, ref Dictionary<string, InitCmdsMailbox> coEListStudioGen, int mailboxTimeout, bool virtualSm)
        {

            // The complete-access payload starts with the count as a two-byte little-endian value,
            // then the listed data: count 2 gives "0002", swapped to "0200". This is unlike the
            // one-byte count of the per-subindex commands.
            var item = new InitCmdsMailbox(Resource.Studio_generated) { Index = index, SubIndex = 0, Comment = comment, CompleteAccess = 1, Timeout = mailboxTimeout, Active = !virtualSm };
            item.Transitions.Add("PS");
            var indexTemp = string.Format("{0:X4}", number);
            item.Data = indexTemp.Substring(2, 2) + indexTemp.Substring(0, 2) + data;
            item.DataExists = true;
            indexTemp = EtherCATDriveXmlWrapper.ToStringHex(item.Index, 4) + ":" + item.SubIndex;
            // Unlike the per-subindex helpers, a repeated key is logged and the first command is
            // kept rather than throwing.
            if (coEListStudioGen.ContainsKey(indexTemp) == false)
            {
                coEListStudioGen.Add(indexTemp, item);
            }
            else
                log.Error(string.Format("Duplicate KEY='{0}' in CoE InitCmd", indexTemp));
        }
        /// <summary>
        /// List of InitCmds
        /// </summary>
        /// <param name="slaveMain">EtherCAT slave</param>
        /// <param name="mailboxTimeout">Mailbox timeout</param>
        /// <returns>List<InitCmdsStruct></returns>
        public static Dictionary<string, InitCmdsMailbox> InitializeCoEMBox(SlaveMain slaveMain, int mailboxTimeout)
        {
            // Copies the ESI init commands of the device, then those of each slot's module, into
            // one dictionary keyed hex index:subindex. On a repeated key the first command stays
            // and an error is logged.
            var coEListStudioGen = new Dictionary<string, InitCmdsMailbox>();
            if (slaveMain != null && slaveMain.Device != null && slaveMain.Device.Mailbox != null && slaveMain.Device.Mailbox.Exists == false) return coEListStudioGen;
            foreach (var item in slaveMain.Device.Mailbox.InitCmdList)
            {
                // Device-level commands take the caller's timeout and Ccs 1. The module commands
                // below take CoE_Timeout and set DataExists instead.
                InitCmdsMailbox coEItemStudioGen = new InitCmdsMailbox("ESI") { Timeout = mailboxTimeout };
                coEItemStudioGen.Comment = item.Value.Comment;
                coEItemStudioGen.Index = (int)(item.Value.Index);
                coEItemStudioGen.SubIndex = item.Value.SubIndex;
                coEItemStudioGen.Data = item.Value.Data;
                coEItemStudioGen.Transitions.Add(item.Value.Transition);
                coEItemStudioGen.Ccs = 1;
                coEItemStudioGen.CompleteAccess = 0;
                var key = EtherCATDriveXmlWrapper.ToStringHex(coEItemStudioGen.Index, 4) + ":" + coEItemStudioGen.SubIndex;
                if (!coEListStudioGen.ContainsKey(key))
                    coEListStudioGen.Add(key, coEItemStudioGen);
                else
                    log.Error(string.Format("Duplicate KEY='{0}' in CoE InitCmd", key));

            }

            //Module CoE InitCmds
            if (slaveMain.Slots.Count > 0)
            {
                foreach (var slot in slaveMain.Slots)
                {
                    // Slots without a module, or whose module has no init commands, add nothing.
                    if (slot.Module != null)
                    {
                        Module module = slot.Module;
                        if ((module.Mailbox != null) && (module.Mailbox.InitCmdList != null) && (module.Mailbox.InitCmdList.Count > 0))
                        {

                            foreach (var id in slot.Module.Mailbox.InitCmdList.Keys)
                            {
                                InitCmdEtherCAT itemCoE = module.Mailbox.InitCmdList[id];
                                // Module commands are moved by the slot's index increment: index
                                // 0x8000 in Position 3 with SlotIndexIncrement 0x10 and
                                // DependOnSlot set becomes 0x8030.
                                var increment = GetSlotIndexIncrement(slot, itemCoE.DependOnSlot, itemCoE.DependOnSlotGroup);
                                InitCmdsMailbox coEItemStudioGen = new InitCmdsMailbox("ESI") { Index = (int)itemCoE.Index + (int)increment, SubIndex = itemCoE.SubIndex, Comment = itemCoE.Comment, Data = itemCoE.Data, DataExists = true, CompleteAccess = 0, Timeout = CoE_Timeout };
                                coEItemStudioGen.Transitions.Add(itemCoE.Transition);
                                var key = EtherCATDriveXmlWrapper.ToStringHex(coEItemStudioGen.Index, 4) + ":" + coEItemStudioGen.SubIndex;
                                if (!coEListStudioGen.ContainsKey(key))
                                    coEListStudioGen.Add(key, coEItemStudioGen);
                                else
                                    log.Error(string.Format("Duplicate KEY='{0}' in CoE InitCmd", key));
                            }
                        }

                    }
                }
            }
            return coEListStudioGen;
        }
    }
}
