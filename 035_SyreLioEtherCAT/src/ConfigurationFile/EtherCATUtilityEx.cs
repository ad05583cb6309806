/*
 * Builds the slot configuration commands for modular devices and works out which PDOs each
 * process-data sync manager carries. SetTabSyncManagerConfig first rebuilds the current assignment
 * from the generated init commands stored on the slave. It reads either the complete-access or the
 * per-subindex layout, according to the mailbox flag, then merges in the PDOs of plugged modules
 * shifted by their slot increments. If the stored commands held any PDOs, the result is filtered
 * through ConfigXml's edit variant; otherwise the device's own PDO lists go through the default
 * variant. InitializeCoE_Other separately lists module idents at one fixed index, either in one
 * complete-access command or in one command per subindex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using Common.Logging;
using System.Globalization;
using SyreLio.Core.Base.Strings;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public partial class EtherCATUtility
    {

        public static Dictionary<string, InitCmdsMailbox> InitializeCoE_Other(SlaveMain slaveMain, int MailboxTimeout)
        {
            // Every command built here targets this single index.
            int index = 0xF030;
            string comment, data;
            InitCmdsMailbox coE_Cmd = null;
            Dictionary<string, InitCmdsMailbox> loc_SlotCfg_InitCmd = new Dictionary<string, InitCmdsMailbox>();
            // Any exception ends the build, and whatever was added so far is returned; this
            // includes two commands producing the same comment key.
            try
            {
                // Nothing is produced unless the device asks for the module ident list to be
                // downloaded.
                if (slaveMain != null && slaveMain.Device != null && slaveMain.Device.Slots.DownloadModuleIdentList == true)
                {
                    if (slaveMain.Device.Mailbox != null && slaveMain.Device.Mailbox.CompleteAccess == true)
                    {
                        ushort actualSize = 0, numOfModules = 0;
                        StringBuilder sb = new StringBuilder();
                        foreach (SlaveSlot slot in slaveMain.Slots)
                        {
                            if (slot != null)
                            {
                                // A container slot contributes one position per child slot, with
                                // empty children counting as ident 0.
                                if (slot.IsContainerSlot)
                                {
                                    foreach (SlaveSlot slot2 in slot.Slots)
                                    {
                                        uint ident = 0;
                                        ++actualSize;
                                        if (slot2.Module != null)
                                        {
                                            ident = slot2.Module.ModuleIdent.Ident;
                                            // numOfModules records the position of the last filled
                                            // slot, not how many slots are filled.
                                            numOfModules = actualSize;
                                        }
                                        else
                                            ident = 0;
                                        sb.Append(Utility.FormatIntAsLittleEndian(ident));
                                    }
                                }
                                else
                                {
                                    if (slot.Module != null)
                                    {
                                        ++actualSize;
                                        numOfModules = actualSize;
                                        sb.Append(Utility.FormatIntAsLittleEndian(slot.Module.ModuleIdent.Ident));
                                    }
                                    else
                                    {
                                        ++actualSize;
                                        sb.Append(Utility.FormatIntAsLittleEndian(0u));
                                    }
                                }
                            }
                        }

                        comment = "download slot cfg";
                        data = sb.ToString();
                        // Trailing empty positions are cut off at eight hex digits per position.
                        // For example, slots A, empty, B, empty give actualSize 4 and numOfModules
                        // 3, so 24 digits stay, including the zero for the empty second slot.
                        if (!string.IsNullOrEmpty(data))
                            data = data.Substring(0, 8 * numOfModules);
                        // The count is prefixed to the ident list, and the whole payload is
                        // written at subindex 0 with complete access.
                        data = Utility.FormatIntAsLittleEndian(numOfModules) + data;
                        coE_Cmd = BuildCoEInitCmd(new string[] { "PS" }, index, 0, true, comment, data);
                        // The comment text also serves as the dictionary key.
                        loc_SlotCfg_InitCmd.Add(comment, coE_Cmd);
                    }
                    else
                    {
                        // In the per-subindex layout each ident goes to subindex actualSize + 1,
                        // keyed by a string such as "f030:01" built from the index and subindex.
                        int actualSize = 0;
                        ushort numOfModules = 0;
                        foreach (SlaveSlot slot in slaveMain.Slots)
                        {
                            if (slot != null)
                            {
                                if (slot.IsContainerSlot)
                                {
                                    // Empty children of a container still take a subindex, with
                                    // ident 0.
                                    foreach (SlaveSlot slot2 in slot.Slots)
                                    {
                                        uint ident = 0;
                                        if (slot2.Module != null)
                                        {
                                            ident = slot2.Module.ModuleIdent.Ident;
                                            numOfModules = ((ushort)(actualSize + 1));
                                        }
                                        else
                                            ident = 0;
                                        comment = string.Format("{0:x4}:{1:x2}", index, actualSize + 1);
                                        data = Utility.FormatIntAsLittleEndian(ident);
                                        coE_Cmd = BuildCoEInitCmd(new string[] { "PS" }, index, actualSize + 1, false, comment, data);
                                        loc_SlotCfg_InitCmd.Add(comment, coE_Cmd);
                                        actualSize++;
                                    }
                                    
                                }
                                else
                                {
                                    // An empty top-level slot takes no subindex, so later modules
                                    // move up one position.
                                    if (slot.Module != null)
                                    {
                                        comment = string.Format("{0:x4}:{1:x2}", index, actualSize + 1);
                                        data = Utility.FormatIntAsLittleEndian(slot.Module.ModuleIdent.Ident);
                                        coE_Cmd = BuildCoEInitCmd(new string[] { "PS" }, index, actualSize + 1, false, comment, data);
                                        loc_SlotCfg_InitCmd.Add(comment, coE_Cmd);
                                        actualSize++;
                                    }
                                }
                            }
                        }

                        // The count command at subindex 0 is added after all ident commands.
                        comment = string.Format("{0:x4}:{1:x2}", index, 0);
                        data = Utility.FormatIntAsLittleEndian(numOfModules);
                        coE_Cmd = BuildCoEInitCmd(new string[] { "PS" }, index, 0, false, comment, data);
                        loc_SlotCfg_InitCmd.Add(comment, coE_Cmd);
                    }
                }
            }
            catch (Exception)
            {
            }
            
            return loc_SlotCfg_InitCmd;
        }

        /// <summary>
        /// Adds every given transition and always marks the data present. The constructor receives
        /// the comment, and Timeout is left at the InitCmdsMailbox default.
        /// </summary>
        private static InitCmdsMailbox BuildCoEInitCmd(string[] transitions, int Index, int subIndx, bool completeAccess, string comment, string data)
        {            
            var coE_Cmd = new InitCmdsMailbox(comment) { Comment = comment };
            if (coE_Cmd != null)
            {
                foreach (string transition in transitions)
                    coE_Cmd.Transitions.Add(transition);

                coE_Cmd.Index = Index;
                coE_Cmd.SubIndex = subIndx;
                coE_Cmd.DataExists = true;
                coE_Cmd.CompleteAccess = completeAccess ? 1 : 0;
                coE_Cmd.Data = data;
            }
            return coE_Cmd;
        }

        /// <summary>
        /// Returns an empty map for a null slave. Otherwise keys are sync manager numbers and
        /// values are the assignment strings built by ConfigXml.
        /// </summary>
        public static Dictionary<int, List<string>> SetTabSyncManagerConfig(ConfigXml configXml, SlaveConfig slave)
        {
            if (slave != null)
            {
                bool isEdited;
                Dictionary<int, List<string>> processImageDictionaryName = new Dictionary<int, List<string>>(); 
                // The stored commands are parsed in the layout InitializeCoE uses for this
                // mailbox: one complete-access command per sync manager, or a count plus one
                // command per subindex.
                if (slave.SlaveMain.Device.Mailbox.CompleteAccess == true)
                    isEdited = GetProcessImageDictionaryNameCompleteAccess(slave, processImageDictionaryName);
                else
                    isEdited = GetProcessImageDictionaryName(slave, processImageDictionaryName);

                // Module PDOs are merged after isEdited is decided, so module PDOs alone never
                // switch to the edit path.
                UpdatePdoDictionaryForModules(slave, processImageDictionaryName);

                if (isEdited)
                {
                    Dictionary<int, List<string>> editSyncManConfigDictionaryName = SetTabSyncManagerConfigApplyEdit(slave, processImageDictionaryName);
                    return editSyncManConfigDictionaryName;
                }
                else
                {
                    Dictionary<int, List<string>> syncManConfigDictionaryName = SetTabSyncManagerConfigApply(slave);
                    return syncManConfigDictionaryName;
                }
            }
            else
                return new Dictionary<int, List<string>>();
        }

        /// <summary>
        /// For each module PDO, adds its index, shifted by GetSlotPdoIncrement, under every sync
        /// manager GetSmListForPdo returns. The list is created on first use and duplicates are
        /// skipped. For example, TxPdo 0x1A00 in Position 2 with SlotPdoIncrement 1 and
        /// DependOnSlot set is added as 0x1A02.
        /// </summary>
        public static void UpdatePdoDictionaryForModules(SlaveConfig slave, Dictionary<int, List<string>> editPIDictionaryName)
        {
            if (slave.SlaveMain != null && slave.SlaveMain.Slots != null && slave.SlaveMain.Slots.Count > 0)
            {
                foreach (var slot in slave.SlaveMain.Slots)
                {
                    var module = slot.Module;
                    if (module != null)
                    {
                        foreach (var rxpdo in module.RxPdoList.Values)
                        {
                            var listSmPdo = GetSmListForPdo(rxpdo, slave);
                            if (listSmPdo != null && listSmPdo.Count > 0)
                            {
                                foreach (var sm in listSmPdo)
                                {
                                    if (!editPIDictionaryName.ContainsKey(sm))
                                        editPIDictionaryName[sm] = new List<string>();
                                    var increment = EtherCATUtility.GetSlotPdoIncrement(slot, rxpdo.DependOnSlot, rxpdo.DependOnSlotGroup);
                                    var rxIndex = EtherCATDriveXmlWrapper.ToStringHex(rxpdo.Index + increment, 4);
                                    if (!editPIDictionaryName[sm].Contains(rxIndex))
                                        editPIDictionaryName[sm].Add(rxIndex);
                                }
                            }
                        }

                        foreach (var txpdo in module.TxPdoList.Values)
                        {
                            var listSmPdo = GetSmListForPdo(txpdo, slave);
                            if (listSmPdo != null && listSmPdo.Count > 0)
                            {
                                foreach (var sm in listSmPdo)
                                {
                                    if (!editPIDictionaryName.ContainsKey(sm))
                                        editPIDictionaryName[sm] = new List<string>();
                                    var increment = EtherCATUtility.GetSlotPdoIncrement(slot, txpdo.DependOnSlot, txpdo.DependOnSlotGroup);
                                    var txIndex = EtherCATDriveXmlWrapper.ToStringHex(txpdo.Index + increment, 4);
                                    if (!editPIDictionaryName[sm].Contains(txIndex))
                                        editPIDictionaryName[sm].Add(txIndex);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An explicit Sm on the PDO wins. Otherwise the candidate sync managers follow from the
        /// PDO index range: Rx indices select the Outputs sync managers and Tx indices select the
        /// Inputs ones. An index outside both ranges gives an empty list.
        /// </summary>
        private static List<int> GetSmListForPdo(RxTxPdoEtherCAT pdo, SlaveConfig slaveConfig)
        {
            List<int> listSmForPDO = new List<int>();
            if (pdo.Sm >= 0)
            {
                listSmForPDO.Add(pdo.Sm);
            }
            else
            {
                var deviceEtherCAT = slaveConfig.SlaveMain.Device;
                if ((pdo.Index >= Utility.FirstRxPdoIndex) && (pdo.Index <= Utility.LastRxPdoIndex))
                {
                    // A PDO without an explicit Sm is listed under every sync manager of the
                    // matching type, not just one.
                    foreach (SmEtherCAT smModelETCAT in deviceEtherCAT.SmList.Values)
                    {
                        SmType nameType = smModelETCAT.NameType;
                        if (nameType == SmType.Outputs)
                        {
                            listSmForPDO.Add(smModelETCAT.NumSm);
                        }
                    }
                }
                else if ((pdo.Index >= Utility.FirstTxPdoIndex) && (pdo.Index <= Utility.LastTxPdoIndex))
                {
                    foreach (SmEtherCAT smModelETCAT in deviceEtherCAT.SmList.Values)
                    {
                        SmType nameType = smModelETCAT.NameType;
                        if (nameType == SmType.Inputs)
                        {
                            listSmForPDO.Add(smModelETCAT.NumSm);
                        }
                    }
                }
            }            
            return listSmForPDO;
        }

        /// <summary>
        /// Reads back complete-access assignment commands. Data starts with the count as a
        /// little-endian word, of which only the first byte is read, followed by four hex digits
        /// per PDO index. For example, "0200001A011A" gives count 2 and "0x1A00", "0x1A01".
        /// </summary>
        public static bool GetProcessImageDictionaryNameCompleteAccess(SlaveConfig slave, Dictionary<int, List<string>> processImageDictionaryName)
        {
            bool isEdited = false;
            // Every stored command is parsed, mapping commands included; only those whose key
            // yields a matching FMMU number are kept.
            foreach (var item in slave.SlaveMailbox.InitCmdsListStudioGn)
            {
                var listTemp = new List<string>();
                var dataTemp = item.Value.Data;
                int count;
                if (dataTemp.Length >= 6)
                {
                    StringHelper.TryParseHexInt32(dataTemp.Substring(0, 2), out count);
                    for (int i = 4; i < (count * 4) + 4; i = i + 4)
                    {
                        var valueTemp = "0x" + dataTemp.Substring(i + 2, 2) + dataTemp.Substring(i, 2);
                        listTemp.Add(valueTemp);
                    }
                }
                try
                {
                    // Characters 4–5 of the key, read as hex, minus 18 give the FMMU number. For a
                    // key starting "0x1C12" they are "12", and 18 - 18 = 0; "0x1C13" gives 1.
                    StringHelper.TryParseHexInt32(item.Key.Substring(4, 2), out count);
                    var numOfFmmu = count - 18;
                    if (slave.SlaveFmmuList != null)
                    {
                        foreach (var fmmu in slave.SlaveFmmuList)
                        {
                            if ((fmmu.Sm != -1) && (fmmu.NumFmmu == numOfFmmu))
                            {
                                if (listTemp.Count > 0)
                                    isEdited = true;
                                // Add throws if two matches share a sync manager; the catch logs
                                // this and moves on to the next command.
                                processImageDictionaryName.Add(fmmu.Sm, listTemp);
                            }
                        }
                    }                    
                }
                catch (Exception e)
                {
                    log.Error(e.ToString());
                }
            }
            return isEdited;
        }

        /// <summary>
        /// Reads back per-subindex assignment commands. For each FMMU's sync manager, it looks up
        /// the count at 0x1C10 + Sm with key ":0", not the ":00" clear, and the count must be two
        /// hex digits. It then reads the entries at ":1" to ":count", turning each little-endian
        /// index back into "0x" + high + low, so "001A" becomes "0x1A00". Missing subindexes are
        /// skipped.
        /// </summary>
        public static bool GetProcessImageDictionaryName(SlaveConfig slave, Dictionary<int, List<string>> processImageDictionaryName)
        {
            bool isEdited = false;
            if (slave.SlaveFmmuList != null)
            {
                foreach (var item in slave.SlaveFmmuList)
                {
                    var list = new List<string>();
                    var index = 7184 + item.Sm;
                    var key = EtherCATDriveXmlWrapper.ToStringHex(index, 4) + ":0";
                    if (slave.SlaveMailbox.InitCmdsListStudioGn.ContainsKey(key))
                    {
                        var itemSm = slave.SlaveMailbox.InitCmdsListStudioGn[key];
                        if (itemSm.Data.Length == 2)
                        {
                            int count;
                            StringHelper.TryParseHexInt32(itemSm.Data, out count);
                            for (int i = 1; i <= count; i++)
                            {
                                key = EtherCATDriveXmlWrapper.ToStringHex(index, 4) + ":" + i.ToString(CultureInfo.InvariantCulture);
                                if (slave.SlaveMailbox.InitCmdsListStudioGn.ContainsKey(key))
                                {
                                    var itemTempr = slave.SlaveMailbox.InitCmdsListStudioGn[key];
                                    var data = itemTempr.Data;
                                    var pdo = "0x" + data.Substring(2, 2) + data.Substring(0, 2);
                                    list.Add(pdo);
                                }
                            }
                            if (list.Count > 0)
                                isEdited = true;

                            // Two FMMUs on the same sync manager make this Add throw
                            // ArgumentException.
                            processImageDictionaryName.Add(item.Sm, list);
                        }
                    }
                }
            }
            return isEdited;
        }

        /// <summary>
        /// Only sync managers that are present in the parsed map and of type Outputs or Inputs get
        /// an entry. Outputs are matched against the device's RxPdoList and Inputs against its
        /// TxPdoList.
        /// </summary>
        public static Dictionary<int, List<string>> SetTabSyncManagerConfigApplyEdit(SlaveConfig slave, Dictionary<int, List<string>> editPIDictionaryName)
        {
            DeviceEtherCAT deviceEtherCAT = slave.SlaveMain.Device;
            Dictionary<int, List<string>> result = new Dictionary<int, List<string>>();
            List<string> items;
            List<string> items1;
            foreach (SmEtherCAT item in deviceEtherCAT.SmList.Values)
            {
                if (editPIDictionaryName.ContainsKey(item.NumSm))
                {
                    switch (item.NameType)
                    {
                        case SmType.MBoxIn:
                        case SmType.MBoxOut:
                        case SmType.None:
                            break;
                        case SmType.Outputs:
                            items = SetPdoAssigmentEdit(editPIDictionaryName[item.NumSm], deviceEtherCAT.RxPdoList, slave, item);
                            result.Add(item.NumSm, items);
                            break;
                        case SmType.Inputs:
                            items1 = SetPdoAssigmentEdit(editPIDictionaryName[item.NumSm], deviceEtherCAT.TxPdoList, slave, item);
                            result.Add(item.NumSm, items1);
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// On the default path every Outputs and Inputs sync manager gets an entry, possibly empty,
        /// built from the device's own PDO lists without any stored edits.
        /// </summary>
        public static Dictionary<int, List<String>> SetTabSyncManagerConfigApply(SlaveConfig slave)
        {
            DeviceEtherCAT deviceEtherCAT = slave.SlaveMain.Device;
            Dictionary<int, List<string>> result = new Dictionary<int, List<string>>();
            List<string> items;
            List<string> items1;
            foreach (SmEtherCAT item in deviceEtherCAT.SmList.Values)
            {
                switch (item.NameType)
                {
                    case SmType.Outputs:
                        items = SetPdoAssigment(deviceEtherCAT.RxPdoList, slave, item);
                        result.Add(item.NumSm, items);
                        break;
                    case SmType.Inputs:
                        items1 = SetPdoAssigment(deviceEtherCAT.TxPdoList, slave, item);
                        result.Add(item.NumSm, items1);
                        break;
                    case SmType.MBoxIn:
                        break;
                    case SmType.MBoxOut:
                        break;
                    case SmType.None:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps the non-empty strings ConfigXml returns for each PDO, in the enumeration order of
        /// the PDO dictionary.
        /// </summary>
        public static List<string> SetPdoAssigment(Dictionary<long, RxTxPdoEtherCAT> list, SlaveConfig slave, SmEtherCAT sm)
        {
            List<string> L = new List<string>();
            foreach (RxTxPdoEtherCAT rx in list.Values)
            {
                string PDO_entry = ConfigXml.SetPdoAssigmentString(rx, slave, sm);
                if (!PDO_entry.Equals(string.Empty))
                {
                    L.Add(PDO_entry);
                }
            }
            return L;
        }

        /// <summary>
        /// Works like SetPdoAssigment, but ConfigXml also receives the PDO indexes read back for
        /// this sync manager.
        /// </summary>
        public static List<string> SetPdoAssigmentEdit(List<string> processImageList, Dictionary<long, RxTxPdoEtherCAT> list, SlaveConfig slave, SmEtherCAT sm)
        {
            List<string> L = new List<string>();
            foreach (RxTxPdoEtherCAT rx in list.Values)
            {
                string PDO_entry = ConfigXml.SetPdoAssigmentStringEdit(processImageList, rx, slave, sm);
                if (!PDO_entry.Equals(string.Empty))
                {
                    L.Add(PDO_entry);
                }
            }
            return L;
        }
    }
}
