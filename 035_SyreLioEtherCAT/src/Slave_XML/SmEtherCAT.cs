/*
 * Reads an Sm element from XML into sizes, addresses, flags and a type. ToXml writes part of it
 * back as a new Sm element through EtherCATDriveXmlWrapper. Numeric attributes go through
 * Utility.GetHexOrDecValue, and the element text gives both Name and the parsed NameType.
 */
using System.Xml;
using Common.Logging;
using SyreLio.Core.XML;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class SmEtherCAT
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SmEtherCAT));

        public long MinSize { get; set; }
        public long? MaxSize { get; set; }
        public long DefaultSize { get; set; }
        public long StartAddress { get; set; }
        public long ControlByte { get; set; }
        public bool Enable { get; set; }
        public string Name { get; set; }
        public bool Watchdog { get; set; }
        public bool Virtual { get; set; }
        public int NumFmmu { get; set; }
        public int NumSm { get; set; }
        public SmType NameType { get; set; }

        /// <summary>
        /// NumFmmu and NumSm start at -1; neither FromXml nor ToXml touches them.
        /// </summary>
        public SmEtherCAT()
        {
            NumFmmu = -1;
            NumSm = -1;
        }
        public void FromXml(XmlNode node)
        {
            // Each numeric property is assigned only when GetHexOrDecValue returns true; otherwise
            // it keeps its current value. The single value variable is reused for all five
            // attributes.
            uint value = 0;
            if (Utility.GetHexOrDecValue(XmlUtils.GetAttributeText(node, "MinSize"), ref value))
                MinSize = value;

            // MaxSize stays null unless the attribute is present, non-empty and parses.
            string tempStr = XmlUtils.GetAttributeText(node, "MaxSize");
            if (!string.IsNullOrEmpty(tempStr))
            {
                if (Utility.GetHexOrDecValue(tempStr, ref value))
                    MaxSize = value;
            }

            if (Utility.GetHexOrDecValue(XmlUtils.GetAttributeText(node, "DefaultSize"), ref value))
                DefaultSize = value;

            if (Utility.GetHexOrDecValue(XmlUtils.GetAttributeText(node, "ControlByte"), ref value))
                ControlByte = value;

            if (Utility.GetHexOrDecValue(XmlUtils.GetAttributeText(node, "StartAddress"), ref value))
                StartAddress = value; 

            Name = node.InnerText;
            // Enable is true only for exactly "1", while Watchdog and Virtual also accept "true"
            // in any case.
            Enable = XmlUtils.GetAttributeText(node, "Enable").Equals("1") ? true : false;
            tempStr = XmlUtils.GetAttributeText(node, "Watchdog");
            Watchdog = tempStr.Equals("1") || tempStr.ToUpper().Equals("TRUE") ? true : false;
            tempStr = XmlUtils.GetAttributeText(node, "Virtual");
            Virtual = tempStr.Equals("1") || tempStr.ToUpper().Equals("TRUE") ? true : false;

            NameType = SmType.None;
            SmType type;
            // Parsing is case-sensitive. On failure the error is logged and NameType stays None.
            if (System.Enum.TryParse<SmType>(Name, out type))
                NameType = type;
            else
                Log.Error("Error Enum.TryParse(" + Name + "..)");
        }

        /// <summary>
        /// The Sm node is created and appended to xmlNodeDevices. MaxSize is passed as a
        /// nullable value and may be null.
        /// </summary>
        public void ToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlNodeDevices)
        {
            XmlNode xmlNodeSm = xmlWrapper.CreateNode(XmlNodeType.Element, "Sm", null);
            xmlNodeSm.InnerText = Name;
            xmlWrapper.AppendObjectAttribute(xmlNodeSm, "MinSize", MinSize);
            xmlWrapper.AppendObjectAttribute(xmlNodeSm, "MaxSize", MaxSize);
            xmlWrapper.AppendObjectAttribute(xmlNodeSm, "DefaultSize", DefaultSize);
            xmlWrapper.AppendObjectAttribute(xmlNodeSm, "ControlByte", ControlByte);
            xmlWrapper.AppendObjectAttribute(xmlNodeSm, "StartAddress", StartAddress);
            // Enable is written as "1" or "0", the form FromXml reads back. Watchdog, Virtual and
            // NameType are not written.
            xmlWrapper.AppendObjectAttribute(xmlNodeSm, "Enable", Enable ? "1" : "0");
            xmlNodeDevices.AppendChild(xmlNodeSm);
        }
    }
}
