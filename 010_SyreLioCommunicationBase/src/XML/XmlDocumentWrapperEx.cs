using System.Xml;

namespace SyreLio.Core.XML
{
    /// <summary>
    /// An XmlDocumentWrapper that can be used as it is (to read a file) and that adds helpers to
    /// append child elements and attributes holding any value.
    /// </summary>
    public class XmlDocumentWrapperEx : XmlDocumentWrapper
    {
        public XmlDocumentWrapperEx(string path)
            : base(path)
        {
        }

        /// <summary>
        /// A plain wrapper has no root of its own: a file that does not exist cannot be made from
        /// it (an empty element name is refused), subclasses give theirs.
        /// </summary>
        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement("");
        }

        /// <summary>
        /// Decimal text as a number; 0 when it does not parse.
        /// </summary>
        public long GetLong(string str)
        {
            long result;
            long.TryParse(str, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result);
            return result;
        }

        /// <summary>
        /// Appends an element named nodeName under xmlNode holding value's text (an empty element
        /// when value is null). Returns null and appends nothing when the parent is null.
        /// </summary>
        public XmlNode AppendNode(XmlNode xmlNode, string nodeName, object value)
        {
            if (xmlNode != null)
            {
                XmlNode node = CreateNode(XmlNodeType.Element, nodeName, null);
                if (value != null)
                {
                    node.InnerText = ToText(value);
                }
                xmlNode.AppendChild(node);
                return node;
            }
            return null;
        }

        /// <summary>
        /// Sets attribute name on node to value's text; nothing happens when node is null.
        /// </summary>
        public void AppendObjectAttribute(XmlNode node, string name, object value)
        {
            if (node != null)
            {
                AppendAttributeToXMLNode(node, name, ToText(value));
            }
        }

        private static string ToText(object value)
        {
            if (value == null)
                return string.Empty;
            var formattable = value as System.IFormattable;
            if (formattable != null)
                return formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
            return value.ToString();
        }
    }
}
