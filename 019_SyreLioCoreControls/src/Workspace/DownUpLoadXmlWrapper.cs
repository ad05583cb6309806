/*
 * Stores named paths in an XML document rooted at a DownUpLoad element. Each path is kept as the
 * Path attribute of a child element named after the item. A new document gets an XML header and an
 * empty root.
 */
using SyreLio.Core.XML;
using System.Xml;

namespace SyreLio.Core.Controls.Workspace
{
    public class DownUpLoadXmlWrapper : XmlDocumentWrapper
    {

        #region C'tor
        public DownUpLoadXmlWrapper()
            : base()
        {
        }

        public DownUpLoadXmlWrapper(string path)
            : base(path)
        {
        }
        #endregion C'tor

        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement("DownUpLoad");
        }

        protected override XmlElement MakeDefault()
        {
            // The header is appended before the root so that it comes first in the document.
            XmlProcessingInstruction header = CreateXMLHeader();
            AppendChild(header);

            XmlElement root = CreateXmlRoot();
            AppendChild(root);

            return root;
        }

        public void AppendItem(string name, string path)
        {
            // Without a root element nothing is added. Calling this twice with the same name adds
            // a second element, and lookups by that name find the first one.
            XmlNode myPathNode = SelectSingleNode("DownUpLoad");
            if (myPathNode != null)
            {
                XmlNode node = CreateNode(XmlNodeType.Element, name, null);
                AppendAttributeToXMLNode(node, "Path", path);
                myPathNode.AppendChild(node);
            }
        }

        public string GetItem(string name)
        {
            XmlNode node = SelectSingleNode("DownUpLoad/" + name);
            if (node == null)
            {
                // A missing item defaults to the root of the C: drive.
                return "C:\\";
            }

            return XmlUtils.GetAttributeInnerText(node, "Path");
        }

        public void SetItem(string name, string path)
        {
            XmlNode node = SelectSingleNode("DownUpLoad/" + name);
            if (node == null)
            {
                // Unknown names are ignored because SetItem never creates an element, so
                // AppendItem must run first.
                return;
            }

            AppendAttributeToXMLNode(node, "Path", path);
        }

    }
}
