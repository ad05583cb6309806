/*
 * Reads one object entry from an XML node into ObjectEtherCAT. Scalar children become strings or
 * ints, and the Flags child is handed to FlagsEtherCAT.FromXml. Default values found under Info
 * are collected into DefaultData, keyed by sub-item name or by the object's own Name.
 * FlagsEtherCAT keeps access rights in two forms: the Access/PdoMapping text read from XML and the
 * ObjectAccess bitmask. IsRead, IsWrite and ToString use the bitmask whenever it is non-zero and
 * fall back to the text otherwise. Clone copies another object's values into this one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SyreLio.Core.XML;

namespace SyreLio.EtherCAT.Slave_XML
{
    /// <summary>
    /// represent an Object in device States/Objects
    /// </summary>
    public class ObjectEtherCAT
    {
        public string Name { get; set; }
        public string Index { get; set; }
        public string Type { get; set; }
        public int BitSize { get; set; }
        public long Value { get; set; }
        public FlagsEtherCAT Flags { get; set; }
        /// <summary>
        /// data as (index, data)
        /// </summary>
        public Dictionary<string, string> DefaultData { get; set; }
        public DataTypeEtherCAT DataType { get; set; }
        public string ValueString { get; set; }

        /// <summary>
        /// DefaultData and Flags start non-null so FromXml and Clone can write into them without
        /// checks.
        /// </summary>
        public ObjectEtherCAT()
        {
            DefaultData = new Dictionary<string, string>();
            Flags = new FlagsEtherCAT();
            DataType = null;
            Value = 0;
        }

        /// <summary>
        /// Copies every property from obj into this instance. Flags is assigned by reference, so
        /// both objects share one FlagsEtherCAT afterwards. DefaultData entries are added to this
        /// object's existing dictionary rather than replacing it, so a key already present here
        /// makes Add throw.
        /// </summary>
        public void Clone(ObjectEtherCAT obj)
        {
            this.Name = obj.Name;
            this.Index = obj.Index;
            this.Type = obj.Type;
            this.BitSize = obj.BitSize;
            this.Value = obj.Value;
            this.Flags = obj.Flags;
            this.DataType = obj.DataType;
            foreach (KeyValuePair<string, string> pr in obj.DefaultData)
                DefaultData.Add(pr.Key, pr.Value);

            this.ValueString = obj.ValueString;
        }


        /// <summary>
        /// Each scalar child overwrites its property only when present. With SubItem elements under
        /// Info, each named sub-item contributes at most one DefaultData entry. Without them, a
        /// DefaultData directly under Info is stored under the object's Name. Entries accumulate in
        /// DefaultData across calls.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            XmlNode xmlNode = node.SelectSingleNode("Index");
            if (xmlNode != null)
                Index = xmlNode.InnerText;

            xmlNode = node.SelectSingleNode("Name");
            if (xmlNode != null)
                Name = xmlNode.InnerText;

            xmlNode = node.SelectSingleNode("Type");
            if (xmlNode != null)
                Type = xmlNode.InnerText;

            xmlNode = node.SelectSingleNode("BitSize");
            if (xmlNode != null)
                BitSize = XmlUtils.GetInt(xmlNode.InnerText);

            xmlNode = node.SelectSingleNode("Flags");
            if (xmlNode != null)
                Flags.FromXml(xmlNode);

            xmlNode = node.SelectSingleNode("Info");
            if (xmlNode != null)
            {
                //=============== SubItem ==============
                XmlNodeList nodeList = xmlNode.SelectNodes("SubItem");
                string subItemName;

                if (nodeList != null)
                {
                    if (nodeList.Count > 0)
                    {
                        foreach (XmlNode node1 in nodeList)
                        {
                            // Sub-items without a Name child are skipped, since the name is the
                            // dictionary key.
                            XmlNode tempNode = node1.SelectSingleNode("Name");
                            if (tempNode != null)
                            {
                                subItemName = tempNode.InnerText;
                                XmlNode dataNode = node1.SelectSingleNode("Info");
                                if (dataNode != null)
                                {
                                    XmlNode defaultDataNode = dataNode.SelectSingleNode("DefaultData");
                                    // DefaultData is stored with a "#x" prefix, e.g. 0A00 becomes
                                    // "#x0A00". Because of the ContainsKey checks the first value
                                    // for a sub-item name wins, so DefaultData takes precedence
                                    // over DefaultValue, which is stored without a prefix.
                                    if (defaultDataNode != null && !DefaultData.ContainsKey(subItemName))
                                        DefaultData.Add(subItemName, "#x" + defaultDataNode.InnerText);


                                    XmlNode defaultValueNode = dataNode.SelectSingleNode("DefaultValue");
                                    if (defaultValueNode != null && !DefaultData.ContainsKey(subItemName))
                                        DefaultData.Add(subItemName, defaultValueNode.InnerText);

                                }
                            }
                        }
                    }
                    else //=============== DefaultData ==============
                    {
                        // Directly inside Info without SubItem
                        XmlNode tempNode = xmlNode.SelectSingleNode("DefaultData");
                        if (tempNode != null)
                        {
                            // Unlike sub-item defaults, this value gets no "#x" prefix.
                            DefaultData.Add(Name, tempNode.InnerText);
                            return;
                        }
                    }
                }
                else
                {
                    // This branch searches the object node itself, not Info, for DefaultData.
                    XmlNode tempNode = node.SelectSingleNode("DefaultData");
                    if (tempNode != null)
                    {
                        DefaultData.Add(Name, tempNode.InnerText);
                        return;
                    }
                }
            }
        }

        public void ToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeObjects)
        {
        }
    }

    /// <summary>
    /// Holds access and mapping flags. ObjectAccess == 0 means only the text fields from XML are
    /// consulted; any non-zero value makes the bitmask decide IsRead, IsWrite and ToString.
    /// </summary>
    public class FlagsEtherCAT
    {
        public string Access { get; set; }
        public string Category { get; set; }
        public string PdoMapping { get; set; }
        public string Backup { get; set; }
        public string Setting { get; set; }
        public string Attribute { get; set; }
        public Int16 ObjectAccess { get; set; }
        public SdoAccessEnum SdoAccess { get; set; }


        /// <summary>
        /// Text fields start empty rather than null, so the ToLower calls in the query methods work
        /// on a fresh instance.
        /// </summary>
        public FlagsEtherCAT()
        {
            Access = string.Empty;
            Category = string.Empty;
            PdoMapping = string.Empty;
            Backup = string.Empty;
            Setting = string.Empty;
            Attribute = string.Empty;
            ObjectAccess = 0;
            SdoAccess = SdoAccessEnum.None;
        }

        /// <summary>
        /// On the text path, "ro" or "rw" in any case counts as readable. On the bitmask path, any
        /// of the three read bits counts, e.g. ObjectAccess 0x0004 (read in OP only) returns true.
        /// </summary>
        public bool IsRead()
        {
            if (ObjectAccess == 0)
            {
                if (this.Access.ToLower().Equals("ro") || this.Access.ToLower().Equals("rw"))
                    return true;

                return false;
            }

            return !((ObjectAccess & (Int16)EcatODObjectEntryFlags.EcatODObjectEntryFlagsRead) == 0);
        }

        /// <summary>
        /// Mirrors IsRead: "wo" or "rw" on the text path, or any of the write bits 0x0008, 0x0010,
        /// 0x0020.
        /// </summary>
        public bool IsWrite()
        {
            if (ObjectAccess == 0)
            {
                if (this.Access.ToLower().Equals("wo") || this.Access.ToLower().Equals("rw"))
                    return true;

                return false;
            }

            return !((ObjectAccess & (Int16)EcatODObjectEntryFlags.EcatODObjectEntryFlagsWrite) == 0);
        }
        /// <summary>
        /// Builds a short access summary. On the text path, Access "rw" with PdoMapping "t" gives
        /// "R:P.S.O | W:P.S.O | Tx". The bitmask path lists the states per direction, then the PDO
        /// directions, joined by '|' without spaces; e.g. 0x0087 gives "R:P,S,O|Tx".
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;
            if (ObjectAccess == 0)
            {
                if (this.Access.ToLower().Equals("ro"))
                    str += "R:P.S.O";
                else if (this.Access.ToLower().Equals("wo"))
                    str += "W:P.S.O";
                else if (this.Access.ToLower().Equals("rw"))
                    str += "R:P.S.O | W:P.S.O";

                if (PdoMapping.ToLower().Equals("rt"))
                    str += " | Tx| Rx";
                else if (PdoMapping.ToLower().Equals("t"))
                    str += " | Tx";
                else if (PdoMapping.ToLower().Equals("r"))
                    str += " | Rx";
            }
            else
            {
                // read
                Int16 temp = (Int16)(ObjectAccess & (short)EcatODObjectEntryFlags.EcatODObjectEntryFlagsRead);
                if (temp != 0)
                {
                    str += "R:";
                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsReadP) != 0)
                        str += "P,";
                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsReadS) != 0)
                        str += "S,";
                    // When O is absent the trailing comma left by P or S is removed, e.g. 0x0003
                    // gives "R:P,S" and 0x0001 gives "R:P".
                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsReadO) != 0)
                        str += "O";
                    else
                        if (str[str.Length - 1] == ',')
                            str = str.Substring(0, str.Length - 1);
                }

                // write
                temp = (Int16)(ObjectAccess & (short)EcatODObjectEntryFlags.EcatODObjectEntryFlagsWrite);
                if (temp != 0)
                {
                    // A '|' separator is added only when something is already in the string.
                    if (!str.Equals(string.Empty))
                        str += "|";

                    str += "W:";
                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsWriteP) != 0)
                        str += "P,";
                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsWriteS) != 0)
                        str += "S,";
                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsWriteO) != 0)
                        str += "O";
                    else
                        if (str[str.Length - 1] == ',')
                            str = str.Substring(0, str.Length - 1);
                }

                // Pdo mapping
                temp = (Int16)(ObjectAccess & (short)(EcatODObjectEntryFlags.EcatODObjectEntryFlagsPdo));
                if (temp != 0)
                {

                    // Tx is checked before Rx, so 0x00C1 gives "R:P|Tx|Rx".
                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsTxPdo) != 0)
                    {
                        if (!str.Equals(string.Empty))
                            str += "|";

                        str += "Tx";
                    }

                    if ((temp & (int)EcatODObjectEntryFlags.EcatODObjectEntryFlagsRxPdo) != 0)
                    {
                        if (!str.Equals(string.Empty))
                            str += "|";

                        str += "Rx";
                    }
                }
            }

            return str;
        }

        /// <summary>
        /// Only present children overwrite their field, so values from the constructor or an
        /// earlier call remain for absent ones.
        /// </summary>
        public void FromXml(XmlNode xmlFlags)
        {
            XmlNode xmlNode = xmlFlags.SelectSingleNode("Access");
            if (xmlNode != null)
                Access = xmlNode.InnerText;

            xmlNode = xmlFlags.SelectSingleNode("Category");
            if (xmlNode != null)
                Category = xmlNode.InnerText;

            xmlNode = xmlFlags.SelectSingleNode("PdoMapping");
            if (xmlNode != null)
                PdoMapping = xmlNode.InnerText;
            xmlNode = xmlFlags.SelectSingleNode("Backup");
            if (xmlNode != null)
                Backup = xmlNode.InnerText;

            xmlNode = xmlFlags.SelectSingleNode("Setting");
            if (xmlNode != null)
                Setting = xmlNode.InnerText;

            xmlNode = xmlFlags.SelectSingleNode("Attribute");
            if (xmlNode != null)
                Attribute = xmlNode.InnerText;

            xmlNode = xmlFlags.SelectSingleNode("SdoAccess");
            if (xmlNode != null)
            {
                // The match is exact and case-sensitive; any other text leaves SdoAccess as it
                // was.
                if (xmlNode.InnerText == "CompleteAccess")
                    SdoAccess = SdoAccessEnum.CompleteAccess;
                else if (xmlNode.InnerText == "SubIndexAccess")
                    SdoAccess = SdoAccessEnum.SubIndexAccess;
            }
        }

        /// <summary>
        /// Bits 0–2 hold read rights per state, bits 3–5 write rights, bits 6–7 PDO directions, and
        /// bits 8–9 backup and setting. Read, Write and Pdo are masks over these groups, and all
        /// values fit in the Int16 ObjectAccess.
        /// </summary>
        public enum EcatODObjectEntryFlags
        {
            /// <summary> access group: read in pre-OP </summary>
            EcatODObjectEntryFlagsReadP = 0x0001,
            /// <summary> access group: read in safe-OP </summary>
            EcatODObjectEntryFlagsReadS = 0x0002,
            /// <summary> access group: read in OP </summary>
            EcatODObjectEntryFlagsReadO = 0x0004,
            /// <summary> read flag </summary>
            EcatODObjectEntryFlagsRead = EcatODObjectEntryFlagsReadP | EcatODObjectEntryFlagsReadS | EcatODObjectEntryFlagsReadO,
            /// <summary> access group: write in pre-OP </summary>
            EcatODObjectEntryFlagsWriteP = 0x0008,
            /// <summary> access group: write in safe-OP </summary>
            EcatODObjectEntryFlagsWriteS = 0x0010,
            /// <summary> access group: write in OP </summary>
            EcatODObjectEntryFlagsWriteO = 0x0020,
            /// <summary> write flag </summary>
            EcatODObjectEntryFlagsWrite = EcatODObjectEntryFlagsWriteP | EcatODObjectEntryFlagsWriteS | EcatODObjectEntryFlagsWriteO,
            /// <summary> object can be mapped into rx-pdo  </summary>
            EcatODObjectEntryFlagsRxPdo = 0x0040,
            /// <summary> object can be mapped into tx-pdo </summary>
            EcatODObjectEntryFlagsTxPdo = 0x0080,
            /// <summary> pdo flag </summary>
            EcatODObjectEntryFlagsPdo = EcatODObjectEntryFlagsRxPdo | EcatODObjectEntryFlagsTxPdo,
            /// <summary> object can be stored permanently </summary>
            EcatODObjectEntryFlagsBackup = 0x0100,
            /// <summary> object can be restored default setting </summary>
            EcatODObjectEntryFlagsSetting = 0x0200
        };

    }
}
