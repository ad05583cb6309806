/*
 * Describes one sub-item of a data type: its sub-index, name, type, bit size, bit offset, default
 * data and flags, read from a SubItem node. DataTypeEtherCAT creates one of these for each SubItem
 * and calls FromXml on it. When the node has no SubIdx child, DataTypeEtherCAT replaces the -1
 * sub-index with a position.
 */
using SyreLio.Core.XML;
using System.Xml;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class DataTypeElementEtherCAT
    {

        public string Name { get; set; }
        public int SubIndex { get; set; }
        public string Type { get; set; }
        public int BitSize { get; set; }
        public int BitOffs { get; set; }
        public long Value { get; set; }
        public string DefaultData { get; set; }

        public FlagsEtherCAT Flags { get; set; }

        public bool Error { get; set; }

        public string ValueString { get; set; }

        public DataTypeElementEtherCAT()
        {
            // Flags is created here so that FromXml can call Flags.FromXml without a null check.
            Flags = new FlagsEtherCAT();
            // -1 means that no SubIdx was read. DataTypeEtherCAT.FromXml checks for exactly this
            // value and gives the sub-item a sequential sub-index instead.
            SubIndex = -1;
            Error = false;
        }

        /// <summary>
        /// Copies every property of obj into this instance and overwrites its current values; obj
        /// itself does not change.
        /// </summary>
        public void Clone(DataTypeElementEtherCAT obj)
        {

            Name = obj.Name;
            SubIndex = obj.SubIndex;
            Type = obj.Type;
            BitSize = obj.BitSize;
            BitOffs = obj.BitOffs;
            Value = obj.Value;
            Flags = obj.Flags;
            DefaultData = obj.DefaultData;
            Error = obj.Error;
            ValueString = obj.ValueString;
        }


        /// <summary>
        /// Each child is optional, and a missing one leaves its property as it was. On a new
        /// object, SubIndex therefore stays -1 when SubIdx is absent. This method does not touch
        /// Value, Error or ValueString.
        /// </summary>
        public void FromXml(XmlNode node)
        {
            var xmlNodeSubIndex = node.SelectSingleNode("SubIdx");
            if (xmlNodeSubIndex != null)
            {
                SubIndex = XmlUtils.GetInt(xmlNodeSubIndex.InnerText);
            }
            var xmlNodeName = node.SelectSingleNode("Name");
            if (xmlNodeName != null)
            {
                Name = xmlNodeName.InnerText;
            }
            var xmlNodeType = node.SelectSingleNode("Type");
            if (xmlNodeType != null)
            {
                Type = xmlNodeType.InnerText;
            }
            var xmlNodeBitSize = node.SelectSingleNode("BitSize");
            if (xmlNodeBitSize != null)
            {
                BitSize = XmlUtils.GetInt(xmlNodeBitSize.InnerText);
            }

            var xmlNodeBitOffs = node.SelectSingleNode("BitOffs");
            if (xmlNodeBitOffs != null)
            {
                BitOffs = XmlUtils.GetInt(xmlNodeBitOffs.InnerText);
            }

            var xmlNodeDefaultData = node.SelectSingleNode("DefaultData");
            if (xmlNodeDefaultData != null)
            {
                DefaultData = xmlNodeDefaultData.InnerText;
            }

            var xmlNodeFlags = node.SelectSingleNode("Flags");
            if (xmlNodeFlags != null)
            {
                Flags.FromXml(xmlNodeFlags);
            }

        }
    }
}
