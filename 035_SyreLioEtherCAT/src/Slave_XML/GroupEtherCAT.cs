/*
 * Holds one device group from a slave description: its sort order, localized name, type key and
 * small icon, which devices borrow when they have no image of their own. FromXml reads the group,
 * and ToXml writes SortOrder, Name with its LcId, and Type.
 */
using System.Globalization;
using System.Xml;
using SyreLio.Core.XML;

namespace SyreLio.EtherCAT.Slave_XML
{
    public class GroupEtherCAT
    {
        public int SortOrder { get; set; }
        public int LcId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string ImageData { get; set; }

        public void FromXml(XmlNode node)
        {
            var sortOrder = XmlUtils.GetAttributeText(node, "SortOrder");
            int number;
            // The helper's success flag is ignored, so SortOrder takes whatever number the helper
            // leaves in the out parameter.
            Core.Base.Strings.StringHelper.TryParseInt32(sortOrder, out number);
            SortOrder = number;
            var nodeGroupName = node.SelectSingleNode("Name");

            // LcId is read only when a Name element exists; otherwise Name and LcId keep their
            // previous values.
            if (nodeGroupName != null)
            {
                Name = nodeGroupName.InnerText;
                var lcId = XmlUtils.GetAttributeText(nodeGroupName, "LcId");
                LcId = XmlUtils.GetInt(lcId);
            }
            var nodeType = node.SelectSingleNode("Type");
            if (nodeType != null)
            {
                Type = nodeType.InnerText;
            }
            var nodeImageData = node.SelectSingleNode("ImageData16x14");
            if (nodeImageData != null)
            {
                ImageData = nodeImageData.InnerText;
            }
        }

        public void ToXml(EtherCATDriveXmlWrapper xmlWrapper, XmlNode xmlRoot)
        {
            var xmlNode = xmlWrapper.CreateNode(XmlNodeType.Element, "Group", null);
            // Invariant culture keeps the number free of culture-specific formatting.
            xmlWrapper.AppendObjectAttribute(xmlNode, "SortOrder", SortOrder.ToString(CultureInfo.InvariantCulture));
            var xmlNodeName = xmlWrapper.AppendNode(xmlNode, "Name", Name);
            xmlWrapper.AppendObjectAttribute(xmlNodeName, "LcId", LcId);
            xmlWrapper.AppendNode(xmlNode, "Type", Type);
            xmlRoot.AppendChild(xmlNode);
        }
    }
}
