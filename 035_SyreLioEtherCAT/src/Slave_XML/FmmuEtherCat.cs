/*
 * Reads one FMMU entry from an XML node. The Sm and Su attributes become integers, the element's
 * inner content gives the FMMU type, and OpOnly becomes a flag.
 */
using System;
using System.Xml;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.Core.XML;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class FmmuEtherCAT
    {
        public int Sm { get; set; }
        public int Su { get; set; }
        public string TypeFmmuStr { get; set; }
        public FmmuType Type { get; set; }
        public bool OpOnly { get; set; }

        public FmmuEtherCAT()
        {
            Sm = -1;
            Su = -1;
        }

        public void FromXml(XmlNode node)
        {
            // Sm and Su are reset to -1 whenever the attribute is missing or empty, so a reused
            // instance never keeps an old index.
            string tempStr = XmlUtils.GetAttributeText(node, "Sm");
            if (!string.IsNullOrEmpty(tempStr))
                Sm = XmlUtils.GetInt(tempStr);
            else
                Sm = -1;
            tempStr = XmlUtils.GetAttributeText(node, "Su");
            if (!string.IsNullOrEmpty(tempStr))
                Su = XmlUtils.GetInt(tempStr);
            else
                Su = -1;
            TypeFmmuStr = node.InnerXml;
            FmmuType type;
            // Parsing ignores case. If it fails, type holds the enum's zero value, while
            // TypeFmmuStr still keeps the original text.
            Enum.TryParse<FmmuType>(node.InnerXml, true, out type);
            Type = type;
            OpOnly = XmlUtils.GetAttributeBool(node, "OpOnly", false);
        }
    }
}
