/*
 * Reads one category entry from an XML node. CatNo is parsed as an integer and Data is kept as raw
 * text, and a missing child leaves its property unchanged.
 */
using System.Xml;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class CategoryEtherCAT
    {
        public string Data { get; set; }
        public int CatNo { get; set; }
        public void FromXml(XmlNode node)
        {
            XmlNode tempNode = node.SelectSingleNode("CatNo");
            if (tempNode != null)
                CatNo = SyreLio.Core.XML.XmlUtils.GetInt(tempNode.InnerText);

            tempNode = node.SelectSingleNode("Data");
            if (tempNode != null)
                Data = tempNode.InnerText;
        }
    }
}
