/*
 * Holds one enumeration entry read from the Text and Enum children of a node. DataTypeEtherCAT
 * uses Enum as the key of its EnumInfoList, so on a new object Enum stays 0 when the Enum child is
 * missing.
 */
using System.Xml;
using SyreLio.Core.XML;
// ReSharper disable once CheckNamespace
namespace SyreLio.EtherCAT.Slave_XML
{
    public class EnumInfoElementEtherCAT
    {
        public string Text { get; set; }

        public int Enum { get; set; }

        public void FromXml(XmlNode node)
        {
            var xmlNodeText = node.SelectSingleNode("Text");
            if (xmlNodeText != null)
            {
                Text = xmlNodeText.InnerText;
            }
            var xmlNodeEnum = node.SelectSingleNode("Enum");
            if (xmlNodeEnum != null)
            {
                Enum = XmlUtils.GetInt(xmlNodeEnum.InnerText);
            }
        }

    }
}
