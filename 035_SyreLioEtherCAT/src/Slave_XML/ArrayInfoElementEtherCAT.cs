/*
 * Reads one array bound, a lower bound and an element count, from the LBound and Elements children
 * of the node. A missing child leaves its property as it was, which is 0 on a new object.
 */
using SyreLio.Core.XML;
using System.Xml;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class ArrayInfoElementEtherCAT
    {
        public int LBound { get; set; }
        public int Elements { get; set; }

        public void FromXml(XmlNode node)
        {
            var xmlNodeLBound = node.SelectSingleNode("LBound");
            if (xmlNodeLBound != null)
            {
                LBound = XmlUtils.GetInt(xmlNodeLBound.InnerText);
            }
            var xmlNodeElements = node.SelectSingleNode("Elements");
            if (xmlNodeElements != null)
            {
                Elements = XmlUtils.GetInt(xmlNodeElements.InnerText);
            }
        }
    }
}
