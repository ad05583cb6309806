/*
 * Builds and keeps a per-slave map of EtherCAT process-image variables, taken from each slave's
 * assigned PDOs, and reads and writes it as a GallerexPI XML element. CalculateTotalInOut rebuilds
 * the whole map from SlaveConfigList. It walks each slave's process-image PDO names through
 * GetPdoType, GetPdoAssigmentTable and GetList, which give out running bit offsets held in two
 * fields shared across slaves. UpdateTotalInOut and UpdateAllAndAlias rebuild all slaves or one
 * slave, then carry user-edited aliases over by matching default aliases. GetAlias and SetAlias
 * find variables by slave id, index, subindex and direction.
 */
using System.Collections.Generic;
using System.Xml;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using System.Globalization;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class GallerexPI
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GallerexPI));

        public GallerexPI()
        {
        }

        /// <summary>
        /// Null until FromXml or CalculateTotalInOut assigns it. AddInList and SetAlias assume it
        /// is set, while GetAlias, GetSelectSlaveGallerexPI and UpdateTotalInOut check for null.
        /// </summary>
        public List<SlaveGallerexPI> SlaveGallerexPIList { get; set; }

        /// <summary>
        /// Sums of the slaves' InputSize and OutputSize, which count variables rather than bits.
        /// CalculateTotalInOut recomputes them, while FromXml only reads back the stored values.
        /// </summary>
        public int TotalIn { get; set; }
        public int TotalOut { get; set; }

        /// <summary>
        /// Assigned from outside. It is the source of slaves for CalculateTotalInOut and AddInList,
        /// each keyed by the negated SlaveMain.AutoIncAddr.
        /// </summary>
        public List<SlaveConfig> SlaveConfigList { get; set; }
        /// <summary>
        /// Running bit offsets across slaves; InitilizeSlaveGallerexPI advances them and
        /// SlaveAlignment rounds them up to a byte boundary after each slave.
        /// </summary>
        private int _offsetSumInput = 0;
        private int _offsetSumOutput = 0;

        #region XML

        /// <summary>
        /// Returns the GallerexPI element with the totals and one slave child for each slave that
        /// has variables. The element is attached to xmlNode inside the slave loop, so when no
        /// slave is written it is returned unattached.
        /// </summary>
        public XmlNode ToXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNode, bool addGallerexPIName)
        {
            XmlNode newXmlNode = xmlWrapper.CreateNode(XmlNodeType.Element, "GallerexPI", null);
            xmlWrapper.AppendObjectAttribute(newXmlNode, "TotalIN", TotalIn);
            xmlWrapper.AppendObjectAttribute(newXmlNode, "TotalOut", TotalOut);
            foreach (SlaveGallerexPI sEI in SlaveGallerexPIList)
            {
                // A slave with no variables in either direction is left out of the output
                // entirely.
                if (sEI.InputList.Count == 0 && sEI.OutputList.Count == 0)
                    continue;

                XmlNode slaveNode = xmlWrapper.CreateNode(XmlNodeType.Element, "slave", null);
                xmlWrapper.AppendObjectAttribute(slaveNode, "ID", sEI.Id);
                XmlNode inputNode = xmlWrapper.CreateNode(XmlNodeType.Element, "Inputs", null);
                xmlWrapper.AppendObjectAttribute(inputNode, "Size", sEI.InputSize);
                foreach (VariableGallerexPI variableGallerexPI in sEI.InputList)
                {
                    // Variables with Index 0 are not written. If every input has Index 0, the
                    // Inputs node is never attached to the slave node, even though its Size
                    // attribute was set.
                    if(variableGallerexPI.Index == 0)
                        continue;
                    XmlNode variableNode = XmlNodeVariable(xmlWrapper, variableGallerexPI, addGallerexPIName);
                    inputNode.AppendChild(variableNode);
                    // The Inputs node is attached on the first written variable. Later appends of
                    // the same node only move it, so it appears once; the Outputs loop below works
                    // the same way.
                    slaveNode.AppendChild(inputNode);
                }
                XmlNode outputNode = xmlWrapper.CreateNode(XmlNodeType.Element, "Outputs", null);
                xmlWrapper.AppendObjectAttribute(outputNode, "Size", sEI.OutputSize);
                foreach (VariableGallerexPI variableGallerexPI in sEI.OutputList)
                {
                    if (variableGallerexPI.Index == 0)
                        continue;
                    XmlNode variableNode = XmlNodeVariable(xmlWrapper, variableGallerexPI, addGallerexPIName);
                    outputNode.AppendChild(variableNode);
                    slaveNode.AppendChild(outputNode);
                }

                newXmlNode.AppendChild(slaveNode);
                // Appending the same GallerexPI node again only moves it; the node is attached
                // only if at least one slave was written.
                xmlNode.AppendChild(newXmlNode);
            }
            return newXmlNode;
        }

        private static XmlNode XmlNodeVariable(EtherCATConfigXMLWrapper xmlWrapper, VariableGallerexPI variableGallerexPI, bool addGallerexPIName)
        {
            XmlNode variableNode = xmlWrapper.CreateNode(XmlNodeType.Element, "Variable", null);
            xmlWrapper.AppendObjectAttribute(variableNode, "Alias", variableGallerexPI.Alias);


            xmlWrapper.AppendObjectAttribute(variableNode, "VarType", variableGallerexPI.DataType);
            xmlWrapper.AppendObjectAttribute(variableNode, "BitSize", variableGallerexPI.BitSize);
            xmlWrapper.AppendObjectAttribute(variableNode, "BitOffs", variableGallerexPI.BitOfsset);
            xmlWrapper.AppendObjectAttribute(variableNode, "Index", variableGallerexPI.Index);
            xmlWrapper.AppendObjectAttribute(variableNode, "SubIndex", variableGallerexPI.SubIndex);
            xmlWrapper.AppendObjectAttribute(variableNode, "VarOffset", variableGallerexPI.VarOffset);
            if (addGallerexPIName)
            {
                // An empty or missing display name is written as two spaces, so a requested
                // DisplayName attribute never has empty text.
                string dName = string.IsNullOrEmpty(variableGallerexPI.Name) ? "  " : variableGallerexPI.Name;
                xmlWrapper.AppendObjectAttribute(variableNode, "DisplayName", dName);
            }
            return variableNode;
        }

        /// <summary>
        /// The list is reset before the lookup, so a missing GallerexPI element leaves an empty map
        /// with the totals unchanged.
        /// </summary>
        public virtual void FromXml(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlConfigEtherCATConfig)
        {
            SlaveGallerexPIList = new List<SlaveGallerexPI>();
            XmlNode xmlGallerexPi = xmlConfigEtherCATConfig.SelectSingleNode("GallerexPI");
            if (xmlGallerexPi == null)
                return;

            // The totals are read as stored and not recomputed from the slave entries below.
            TotalIn = XmlUtils.GetAttributeInt(xmlGallerexPi, "TotalIN");
            TotalOut = XmlUtils.GetAttributeInt(xmlGallerexPi, "TotalOut");

            XmlNodeList xmlSlaveNodeList = Utility.SelectNodes(xmlGallerexPi, "slave");
            if (xmlSlaveNodeList != null)
                foreach (XmlNode xmlSlaveNode in xmlSlaveNodeList)
                {
                    SlaveGallerexPI sEI = new SlaveGallerexPI();
                    // ID holds the Id that ToXml wrote. Other methods match it against the negated
                    // AutoIncAddr of a SlaveConfig.
                    sEI.Id = XmlUtils.GetAttributeInt(xmlSlaveNode, "ID");

                    XmlNode xmlInputNode = xmlSlaveNode.SelectSingleNode("Inputs");
                    if (xmlInputNode != null)
                    {
                        // Size is taken from the attribute, not from the number of Variable
                        // children read.
                        sEI.InputSize = XmlUtils.GetAttributeInt(xmlInputNode, "Size");
                        XmlNodeList xmlVariableList = xmlInputNode.SelectNodes("Variable");
                        if (xmlVariableList != null)
                            foreach (XmlNode node in xmlVariableList)
                            {
                                VariableGallerexPI variableGallerexPI = VariableGallerexPI(xmlWrapper, node, InOutputType.Input);
                                sEI.InputList.Add(variableGallerexPI);
                            }
                    }
                    XmlNode xmlOutputNode = xmlSlaveNode.SelectSingleNode("Outputs");
                    if (xmlOutputNode != null)
                    {
                        sEI.OutputSize = XmlUtils.GetAttributeInt(xmlOutputNode, "Size");
                        XmlNodeList xmlVariableList = xmlOutputNode.SelectNodes("Variable");
                        if (xmlVariableList != null)
                            foreach (XmlNode node in xmlVariableList)
                            {
                                VariableGallerexPI variableGallerexPI = VariableGallerexPI(xmlWrapper, node, InOutputType.Output);
                                sEI.OutputList.Add(variableGallerexPI);
                            }
                    }
                    SlaveGallerexPIList.Add(sEI);
                }
        }

        private static VariableGallerexPI VariableGallerexPI(EtherCATConfigXMLWrapper xmlWrapper, XmlNode xmlNodeVariable, InOutputType inOutputType)
        {
            VariableGallerexPI variableGallerexPI = new VariableGallerexPI
            {
                InOutType = inOutputType,
                Alias = XmlUtils.GetAttributeText(xmlNodeVariable, "Alias"),
                DataType = XmlUtils.GetAttributeText(xmlNodeVariable, "VarType"),
                BitSize = XmlUtils.GetAttributeText(xmlNodeVariable, "BitSize"),
                BitOfsset = XmlUtils.GetAttributeText(xmlNodeVariable, "BitOffs"),
                Index = XmlUtils.GetAttributeInt(xmlNodeVariable, "Index"),
                SubIndex = XmlUtils.GetAttributeInt(xmlNodeVariable, "SubIndex"),
                VarOffset = XmlUtils.GetAttributeInt(xmlNodeVariable, "VarOffset"),
                Name = XmlUtils.GetAttributeText(xmlNodeVariable, "DisplayName")
            };

            return variableGallerexPI;
        }

        #endregion

        public void UpdateAllAndAlias(SlaveConfig slave)
        {
            // Slave ids are the negated auto-increment address; for example, AutoIncAddr -3 gives
            // id 3. A slave with no entry in the map is ignored, so AddInList or
            // CalculateTotalInOut must have created its entry first.
            int slaveId = -slave.SlaveMain.AutoIncAddr;
            SlaveGallerexPI selectSlaveGallerexPI = GetSelectSlaveGallerexPI(slaveId);
            Log.Debug("UpdateAllAndAlias START id=" + slaveId);

            if (selectSlaveGallerexPI == null)
                return;

            // Aliases that differ from their defaults are collected before the lists are cleared.
            // They are keyed by default alias so they can be matched against the rebuilt
            // variables.
            Dictionary<string, string> dicAlias = new Dictionary<string, string>();
            SetDicAlias(selectSlaveGallerexPI.InputList, dicAlias);
            SetDicAlias(selectSlaveGallerexPI.OutputList, dicAlias);

            // The running bit offsets restart at the slave's old first input and output offsets,
            // so the rebuilt slave keeps its place in the process image. A direction with no old
            // variables starts at bit 0.
            if (selectSlaveGallerexPI.InputList.Count > 0)
                StringHelper.TryParseInt32(selectSlaveGallerexPI.InputList[0].BitOfsset, out _offsetSumInput);
            else
                _offsetSumInput = 0;

            if (selectSlaveGallerexPI.OutputList.Count > 0)
                StringHelper.TryParseInt32(selectSlaveGallerexPI.OutputList[0].BitOfsset, out _offsetSumOutput);
            else
                _offsetSumOutput = 0;

            // The lists are cleared in place, so the entry object stays in SlaveGallerexPIList
            // while InitilizeSlaveGallerexPI refills it.
            selectSlaveGallerexPI.InputList.Clear();
            selectSlaveGallerexPI.OutputList.Clear();

            InitilizeSlaveGallerexPI(slave, selectSlaveGallerexPI);

            // A rebuilt variable whose default alias matches a saved key gets the saved alias
            // back. Saved aliases whose variable no longer exists are dropped.
            foreach (var kvp in dicAlias)
            {
                foreach (VariableGallerexPI variableGallerexPI in selectSlaveGallerexPI.InputList)
                {
                    if (variableGallerexPI.GetDefaultAlias().Equals(kvp.Key))
                        variableGallerexPI.Alias = kvp.Value;
                }
                foreach (VariableGallerexPI variableGallerexPI in selectSlaveGallerexPI.OutputList)
                {
                    if (variableGallerexPI.GetDefaultAlias().Equals(kvp.Key))
                        variableGallerexPI.Alias = kvp.Value;
                }
            }
            Log.Debug("UpdateAllAndAlias END id=" + slaveId);
        }

        /// <summary>
        /// Linear search that returns the first entry with the id, or null when the list is null or
        /// nothing matches.
        /// </summary>
        private SlaveGallerexPI GetSelectSlaveGallerexPI(int id)
        {
            SlaveGallerexPI selectSlaveGallerexPI = null;
            if (SlaveGallerexPIList != null)
            {
                foreach (SlaveGallerexPI sl in SlaveGallerexPIList)
                {
                    if (sl.Id == id)
                    {
                        selectSlaveGallerexPI = sl;
                        break;
                    }
                }
            }
            return selectSlaveGallerexPI;
        }

        private static void SetDicAlias(List<VariableGallerexPI> list, Dictionary<string, string> dicAlias)
        {
            foreach (VariableGallerexPI variableGallerexPI in list)
            {
                string defaultAlias = variableGallerexPI.GetDefaultAlias();
                if (!defaultAlias.Equals(variableGallerexPI.Alias))
                    if (!dicAlias.ContainsKey(defaultAlias))
                        dicAlias.Add(defaultAlias, variableGallerexPI.Alias);
            }
        }

        /// <summary>
        /// Fills a slave's lists in two passes over its process-image PDO names: the first keeps
        /// only TxPdo names as inputs, the second only RxPdo names as outputs. varOffset restarts
        /// at 0 for each pass and ends as the variable count stored in InputSize or OutputSize. The
        /// bit offsets run on in the shared fields and are rounded to a byte at the end.
        /// </summary>
        private void InitilizeSlaveGallerexPI(SlaveConfig slave, SlaveGallerexPI slaveGallerexPI)
        {
            DeviceEtherCAT selectDevice = slave.SlaveMain.Device;
            int varOffset = 0;
            int pdoType;
            foreach (var pdoName in slave.SlaveMain.ProcessImageDictionary)
                foreach (var name in pdoName.Value)
                {
                    pdoType = GetPdoType(name, selectDevice);
                    switch (pdoType)
                    {
                        case 1:
                            GetPdoAssigmentTable(name, slaveGallerexPI, ref _offsetSumInput, ref varOffset, slave.SlaveMain, InOutputType.Input);
                            break;
                        case 0:
                            break;
                    }
                }
            slaveGallerexPI.InputSize = varOffset;

            varOffset = 0;
            foreach (var pdoName in slave.SlaveMain.ProcessImageDictionary)
                foreach (var name in pdoName.Value)
                {
                    pdoType = GetPdoType(name, selectDevice);
                    switch (pdoType)
                    {
                        case 2:
                            GetPdoAssigmentTable(name, slaveGallerexPI, ref _offsetSumOutput, ref varOffset, slave.SlaveMain, InOutputType.Output);
                            break;

                        case 0:
                            break;

                        case 1:
                            break;
                    }
                }

            slaveGallerexPI.OutputSize = varOffset;
            SlaveAlignment();
        }

        /// <summary>
        /// Rounds both running offsets up to a multiple of 8. For example, 13 becomes (13/8+1)*8 =
        /// 16 and 16 stays 16, so the next slave starts on a byte boundary.
        /// </summary>
        private void SlaveAlignment()
        {
            if (_offsetSumInput % 8 != 0)
                _offsetSumInput = (_offsetSumInput / 8 + 1) * 8;
            if (_offsetSumOutput % 8 != 0)
                _offsetSumOutput = (_offsetSumOutput / 8 + 1) * 8;
        }

        /// <summary>
        /// Adds an empty entry for every configured slave not yet in the map; SlaveGallerexPIList
        /// must be non-null here.
        /// </summary>
        public void AddInList()
        {
            Log.Debug("AddInList START ");
            // SlaveConfigList must be non-null. Existing entries keep their variables; new entries
            // start with empty lists until a rebuild fills them.
            foreach (SlaveConfig sl in SlaveConfigList)
            {
                if (GetSelectSlaveGallerexPI(-sl.SlaveMain.AutoIncAddr) == null)
                {
                    var temp = new SlaveGallerexPI
                        {
                            Id = -sl.SlaveMain.AutoIncAddr,
                            InputSize = 0,
                            OutputSize = 0,
                        };
                    SlaveGallerexPIList.Add(temp);
                }
            }
        }

        public void UpdateTotalInOut()
        {
            if (SlaveGallerexPIList == null)
            {
                Log.Debug("UpdateTotalInOut SlaveGallerexPIList == null");
                return;
            }
            Log.Debug("UpdateTotalInOut START SlaveGallerexPIList.Count=" + SlaveGallerexPIList.Count);

            // The old entries are copied to an array because CalculateTotalInOut replaces
            // SlaveGallerexPIList with a new list. The copy is the only remaining source of the
            // aliases the user edited.
            SlaveGallerexPI[] slArray = new SlaveGallerexPI[SlaveGallerexPIList.Count];
            SlaveGallerexPIList.CopyTo(0, slArray, 0, SlaveGallerexPIList.Count);
            Log.Debug("UpdateTotalInOut COPY END slArray.Length=" + slArray.Length);

            CalculateTotalInOut();
            Log.Debug("UpdateTotalInOut CalculateTotalInOut END");

            foreach (SlaveGallerexPI sl in SlaveGallerexPIList)
            {
                // Each new entry takes the non-default aliases of the old entry with the same id.
                // Slaves that had no old entry keep their default aliases.
                SlaveGallerexPI slaveGallerexPI = GetSelectArrayElement(sl.Id, slArray);
                if (slaveGallerexPI != null)
                {
                    Dictionary<string, string> dicAlias = new Dictionary<string, string>();
                    SetDicAlias(slaveGallerexPI.InputList, dicAlias);
                    SetDicAlias(slaveGallerexPI.OutputList, dicAlias);

                    foreach (var kvp in dicAlias)
                    {
                        foreach (VariableGallerexPI variableGallerexPI in sl.InputList)
                        {
                            if (variableGallerexPI.GetDefaultAlias().Equals(kvp.Key))
                                variableGallerexPI.Alias = kvp.Value;
                        }
                        foreach (VariableGallerexPI variableGallerexPI in sl.OutputList)
                        {
                            if (variableGallerexPI.GetDefaultAlias().Equals(kvp.Key))
                                variableGallerexPI.Alias = kvp.Value;
                        }
                    }
                }
            }
            Log.Debug("UpdateTotalInOut END");
        }

        private SlaveGallerexPI GetSelectArrayElement(int id, SlaveGallerexPI[] slArray)
        {
            SlaveGallerexPI selectSlaveGallerexPI = null;
            for (int i = 0; i < slArray.Length; i++)
            {
                if (slArray[i].Id.Equals(id))
                {
                    selectSlaveGallerexPI = slArray[i];
                    break;
                }
            }
            return selectSlaveGallerexPI;
        }

        /// <summary>
        /// Starts from nothing: the totals, both running bit offsets and the list are reset. Slaves
        /// are then laid out in SlaveConfigList order, with bit offsets running on from one slave
        /// to the next. A null or empty SlaveConfigList leaves an empty list and zero totals, and
        /// all aliases return to their defaults.
        /// </summary>
        public void CalculateTotalInOut()
        {
            TotalIn = 0;
            TotalOut = 0;
            _offsetSumInput = 0;
            _offsetSumOutput = 0;
            SlaveGallerexPIList = new List<SlaveGallerexPI>();
            if (SlaveConfigList != null && SlaveConfigList.Count > 0)
            {
                foreach (SlaveConfig slave in SlaveConfigList)
                {
                    SlaveGallerexPI slaveGallerexPI = new SlaveGallerexPI
                        {
                            Id = -slave.SlaveMain.AutoIncAddr,
                            InputSize = 0,
                            OutputSize = 0
                        };
                    InitilizeSlaveGallerexPI(slave, slaveGallerexPI);
                    SlaveGallerexPIList.Add(slaveGallerexPI);
                    TotalIn += slaveGallerexPI.InputSize;
                    TotalOut += slaveGallerexPI.OutputSize;
                }
            }
            Log.Debug("CalculateTotalInOut STOP");
        }

        /// <summary>
        /// Reads four hex digits starting at the third character of the PDO name as the PDO index;
        /// for example, "0x1A00" gives 0x1A00. A name shorter than six characters makes Substring
        /// throw. Returns 1 if a TxPdo has that index, 2 if an RxPdo does, and 0 otherwise,
        /// checking TxPdos first.
        /// </summary>
        private static int GetPdoType(string name, DeviceEtherCAT selectDevice)
        {
            int result;
            StringHelper.TryParseHexInt32(name.Substring(2, 4), out result);
            foreach (RxTxPdoEtherCAT rxTxPi in selectDevice.TxPdoList.Values)
                if (rxTxPi.Index == result)
                    return 1;
            foreach (RxTxPdoEtherCAT rxTxPi in selectDevice.RxPdoList.Values)
                if (rxTxPi.Index == result)
                    return 2;
            return 0;
        }

        /// <summary>
        /// Resolves the name to a PDO the same way as GetPdoType and appends that PDO's entries. A
        /// TxPdo goes to InputList and an RxPdo to OutputList whatever inOutType says, and a name
        /// matching neither adds nothing.
        /// </summary>
        private void GetPdoAssigmentTable(string name, SlaveGallerexPI slaveGallerexPI, ref int offsetSum, ref int varOffset, SlaveMain slaveMain, InOutputType inOutType)
        {
            int result;
            DeviceEtherCAT selectDevice = slaveMain.Device;
            StringHelper.TryParseHexInt32(name.Substring(2, 4), out result);
            foreach (RxTxPdoEtherCAT rxTxPi in selectDevice.TxPdoList.Values)
                if (rxTxPi.Index == result)
                {
                    GetList(rxTxPi, slaveGallerexPI.InputList, ref offsetSum, ref varOffset, inOutType);
                    return;
                }
            foreach (RxTxPdoEtherCAT rxTxPi in selectDevice.RxPdoList.Values)
                if (rxTxPi.Index == result)
                {
                    GetList(rxTxPi, slaveGallerexPI.OutputList, ref offsetSum, ref varOffset, inOutType);
                    return;
                }
        }

        /// <summary>
        /// Turns each PDO entry into a variable placed at the current bit offset, then advances
        /// offset by its BitLen and varOffset by one.
        /// </summary>
        private void GetList(RxTxPdoEtherCAT rtx, List<VariableGallerexPI> list, ref int offset, ref int varOffset, InOutputType inOutType)
        {
            VariableGallerexPI variableGallerexPI = null;
            int lastBitLen = 0;
            bool isArray = false;
            foreach (EntryEtherCAT entry in rtx.EntryList.Values)
            {
                // isArray changes only on entries with a non-zero index, so an Index 0 entry keeps
                // the array state of the entry before it. It needs a data type longer than five
                // characters that starts with ARRAY in any case.
                if (entry.Index != 0)
                    isArray = entry.Index != 0 && !string.IsNullOrEmpty(entry.DataType) && entry.DataType.Length > 5 && entry.DataType.Substring(0, 5).ToUpper().Equals("ARRAY");
                // Entries whose name contains Alignment are padding: they move the bit offset but
                // get no variable or VarOffset. After an array variable, the padding is added to
                // its BitSize; for example, a 48-bit array followed by 16 bits of padding is given
                // BitSize 64.
                if (entry.Name.Contains("Alignment")) //for Alignment
                {
                    offset += entry.BitLen;
                    if (variableGallerexPI != null && isArray)
                    {
                        lastBitLen += entry.BitLen;
                        variableGallerexPI.BitSize = lastBitLen.ToString(CultureInfo.InvariantCulture);
                    }
                    continue;
                }

                // VarOffset is the variable's position among the non-padding entries of this
                // direction, counted across all PDOs of the slave because varOffset is passed by
                // reference.
                int varOffsetTemp = varOffset++;
                // A null DataType is replaced on the entry itself, so the Contains and Trim calls
                // in the type conversion always get a string.
                if (entry.DataType == null)
                    entry.DataType = string.Empty;
                string gallerexApiDataType = ConvertStandardTypeToGallerexAPIType(entry.DataType, entry.BitLen);
                // Alias is not set here, so the Index and SubIndex setters fill in the default
                // alias. InOutType is assigned first so that alias gets the right prefix.
                variableGallerexPI = new VariableGallerexPI
                {
                    Name = entry.Name,
                    InOutType = inOutType,
                    SubIndex = entry.SubIndex,
                    Index = (int)entry.Index,
                    DataType = gallerexApiDataType,
                    BitSize = entry.BitLen.ToString(CultureInfo.InvariantCulture),
                    BitOfsset = offset.ToString(CultureInfo.InvariantCulture),
                    VarOffset = varOffsetTemp,
                };
                lastBitLen = entry.BitLen;
                list.Add(variableGallerexPI);
                offset += entry.BitLen;
            }
        }

        /// <summary>
        /// Maps a type name and bit length to a code string. Array types, the BITARR names and
        /// UDINT are decided by length. Any unlisted type falls back to "12" when the length is a
        /// whole number of bytes and "11" otherwise; for example, an unknown 24-bit type gives "12"
        /// and a 3-bit one gives "11".
        /// </summary>
        private string ConvertStandardTypeToGallerexAPIType(string standardType, int length)
        {
            // The array test runs on the untrimmed text and needs the space before the bracket.
            if (standardType.Contains("ARRAY ["))
            {
                switch (length)
                {
                    case 8: return "2";
                    case 16: return "4";
                    case 32: return "6";
                    case 64: return "8";
                    default:
                        if (length%8 == 0)
                            return "12";
                        return "11";
                }
            }
            string trimType = standardType.Trim();
            switch (trimType)
            {
                case "BOOL": return "0";
                case "SINT": return "1";
                case "INT": return "3";
                case "DINT": return "5";
                case "USINT":
                case "BYTE":
                    return "2";
                case "UINT":
                case "UINT16":
                case "WORD":
                    return "4";
                case "UDINT":
                    // UDINT is decided by length: a 16-bit UDINT gets the same code as UINT and a
                    // 32-bit one the same as DWORD.
                    switch (length)
                    {
                        case 16:
                            return "4";
                        case 32:
                            return "6";
                        default:
                            if (length % 8 == 0)
                                return "12";
                            return "11";
                    }
                case "UINT32":
                case "DWORD":
                    return "6";
                case "REAL": return "9";
                case "LREAL": return "10";
                case "LINT": return "7";
                case "ULINT": return "8";
                case "UDINT48":
                case "INT24":
                case "INT40":
                case "INT48":
                case "INT56":
                case "UINT24":
                case "UINT40":
                case "UINT48":
                case "UINT56":
                    return "12";
                case "STRING":
                case "BIT2":
                    return "11";
                case "10":
                case "BITARR8":
                case "BITARR16":
                case "BITARR32":
                case "BITARR64":
                    switch (length)
                    {
                        case 8: return "2";
                        case 16: return "4";
                        case 32: return "6";
                        case 64: return "8";
                        default:
                            if (length%8 == 0)
                                return "12";
                            return "11";
                    }
                default:
                    if (length % 8 == 0)
                        return "12";
                    return "11";
            }
        }

        /// <summary>
        /// Returns the alias and VarOffset of the matching variable in the chosen direction, or an
        /// empty string and -1 when nothing matches. All slave entries are scanned, so if two
        /// entries share the id, a later match wins.
        /// </summary>
        public string GetAlias(int slaveId, long index, int subIndex, InOutputType inOutput, out int varOffset)
        {
            string aliasStr = string.Empty;
            varOffset = -1;
            if (SlaveGallerexPIList != null)
            {
                foreach (SlaveGallerexPI slaveGallerexPI in SlaveGallerexPIList)
                    if (slaveGallerexPI.Id == slaveId)
                    {
                        List<VariableGallerexPI> list = inOutput == InOutputType.Input
                                                        ? slaveGallerexPI.InputList
                                                        : slaveGallerexPI.OutputList;
                        foreach (VariableGallerexPI variableGallerexPI in list)
                        {
                            if (variableGallerexPI.Index == index && variableGallerexPI.SubIndex == subIndex)
                            {
                                aliasStr = variableGallerexPI.Alias;
                                varOffset = variableGallerexPI.VarOffset;
                                break;
                            }
                        }
                    }
            }
            return aliasStr;
        }

        /// <summary>
        /// SlaveGallerexPIList must be non-null; an unmatched slave, index or subindex changes
        /// nothing.
        /// </summary>
        public void SetAlias(int slaveId, long index, int subIndex, InOutputType inOutput, string aliasValue)
        {
            foreach (SlaveGallerexPI slaveGallerexPI in SlaveGallerexPIList)
                if (slaveGallerexPI.Id == slaveId)
                {
                    List<VariableGallerexPI> list = inOutput == InOutputType.Input
                                                    ? slaveGallerexPI.InputList
                                                    : slaveGallerexPI.OutputList;
                    foreach (VariableGallerexPI variableGallerexPI in list)
                    {
                        if (variableGallerexPI.Index == index && variableGallerexPI.SubIndex == subIndex)
                        {
                            // Setting Alias marks the variable as edited, so later Index or
                            // SubIndex changes keep this text instead of the default.
                            variableGallerexPI.Alias = aliasValue;
                            break;
                        }
                    }
                }
        }
    }
}
