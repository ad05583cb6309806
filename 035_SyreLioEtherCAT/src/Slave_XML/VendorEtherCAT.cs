/*
 * Holds the vendor of a slave description: its numeric ID, name and small icon, which FromXml
 * reads from the Vendor element. ToXml writes back the ID and name.
 */
using System.Xml;
using SyreLio.EtherCAT.StaticUtility;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class VendorEtherCAT
    {
        public uint Id { get; set; }
        public string Name { get; set; }
        public string ImageData { get; set; }

        public void FromXml(XmlNode node)
        {
            // With no Vendor element, every property keeps its previous value, so a fresh instance
            // keeps Id 0.
            var vendorNode = node.SelectSingleNode("Vendor");
            if (vendorNode != null)
            {
                var nodeId = vendorNode.SelectSingleNode("Id");
                if (nodeId != null)
                {
                    uint iValue = 0;
                    // The ID text may be hex or decimal. When Utility.GetHexOrDecValue fails, Id
                    // is left unchanged rather than set to zero.
                    if (Utility.GetHexOrDecValue(nodeId.InnerText, ref iValue))
                    {
                        Id = iValue;
                    }
                }

                var nodeName = vendorNode.SelectSingleNode("Name");

                if (nodeName != null)
                {
                    Name = nodeName.InnerText;
                }

                var nodeImageData = vendorNode.SelectSingleNode("ImageData16x14");
                if (nodeImageData != null)
                {
                    ImageData = nodeImageData.InnerText;
                }
            }
        }

        public void ToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlRoot)
        {
            var xmlNode = xmlWrapper.CreateNode(XmlNodeType.Element, "Vendor", null);
            xmlWrapper.AppendNode(xmlNode, "Id", Id);
            xmlWrapper.AppendNode(xmlNode, "Name", Name);
            xmlRoot.AppendChild(xmlNode);
        }
    }
}
