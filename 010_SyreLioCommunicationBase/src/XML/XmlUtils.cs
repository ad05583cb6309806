using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SyreLio.Core.XML
{
    /// <summary>
    /// Reads typed values from XML nodes (attributes and child elements) and from LINQ to XML
    /// elements. Missing or unreadable values give an empty text, 0, or the default passed in.
    /// </summary>
    public static class XmlUtils
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Decimal text as a number, 0 when it is empty or does not parse.
        /// </summary>
        public static int GetInt(string str)
        {
            int result;
            int.TryParse(str, NumberStyles.Integer, Invariant, out result);
            return result;
        }

        /// <summary>
        /// The attribute's text, or an empty string when the node or the attribute is missing.
        /// </summary>
        public static string GetAttributeText(this XmlNode xmlNode, string attributeName)
        {
            if (xmlNode == null || xmlNode.Attributes == null)
                return string.Empty;
            XmlAttribute attribute = xmlNode.Attributes[attributeName];
            return attribute == null ? string.Empty : attribute.InnerText;
        }

        public static string GetAttributeInnerText(this XmlNode xmlNode, string attributeName)
        {
            return GetAttributeText(xmlNode, attributeName);
        }

        public static int GetAttributeInt(this XmlNode xmlNode, string attributeName)
        {
            return GetInt(GetAttributeText(xmlNode, attributeName));
        }

        public static uint GetAttributeUint(this XmlNode xmlNode, string attributeName)
        {
            uint result;
            uint.TryParse(GetAttributeText(xmlNode, attributeName), NumberStyles.Integer, Invariant, out result);
            return result;
        }

        /// <summary>
        /// "true"/"1" give true and "false"/"0" false (xs:boolean); a missing or other value gives
        /// defaultValue.
        /// </summary>
        public static bool GetAttributeBool(this XmlNode xmlNode, string attributeName, bool defaultValue)
        {
            return ToBool(GetAttributeText(xmlNode, attributeName), defaultValue);
        }

        /// <summary>
        /// The text of the first child matching nodeName (an XPath relative to xmlNode), or an
        /// empty string when there is none.
        /// </summary>
        public static string GetNodeValue(this XmlNode xmlNode, string nodeName)
        {
            XmlNode node = xmlNode == null ? null : xmlNode.SelectSingleNode(nodeName);
            return node == null ? string.Empty : node.InnerText;
        }

        public static int GetNodeValueInt(this XmlNode xmlNode, string nodeName)
        {
            return GetInt(GetNodeValue(xmlNode, nodeName));
        }

        /// <summary>
        /// The text of the child Name element in English (LcId 1033), else of the first Name
        /// child; an empty string when the node has no Name.
        /// </summary>
        public static string GetEnglishName(XmlNode xmlNode)
        {
            if (xmlNode == null)
                return string.Empty;
            XmlNodeList names = xmlNode.SelectNodes("Name");
            if (names == null || names.Count == 0)
                return string.Empty;
            foreach (XmlNode name in names)
            {
                if (GetAttributeText(name, "LcId") == "1033")
                    return name.InnerText;
            }
            return names[0].InnerText;
        }

        /// <summary>
        /// The value of the child element, or null when elem or the child is missing.
        /// </summary>
        public static string GetElementStringValue(XElement elem, string name)
        {
            XElement child = elem == null ? null : elem.Element(name);
            return child == null ? null : child.Value;
        }

        public static int GetElementIntValue(XElement elem, string name, int defaultValue)
        {
            int result;
            return int.TryParse(GetElementStringValue(elem, name), NumberStyles.Integer, Invariant, out result) ? result : defaultValue;
        }

        public static double GetElementDoubleValue(XElement elem, string name, double defaultValue)
        {
            double result;
            return double.TryParse(GetElementStringValue(elem, name), NumberStyles.Float, Invariant, out result) ? result : defaultValue;
        }

        /// <summary>
        /// False when the child is missing or holds no boolean.
        /// </summary>
        public static bool GetElementBoolValue(XElement elem, string name)
        {
            return ToBool(GetElementStringValue(elem, name), false);
        }

        /// <summary>
        /// The attribute's value as T (invariant culture), or defaultValue when elem or the
        /// attribute is missing or the value does not convert.
        /// </summary>
        public static T GetAttributeValue<T>(this XElement elem, string name, T defaultValue)
        {
            XAttribute attribute = elem == null ? null : elem.Attribute(name);
            if (attribute == null)
                return defaultValue;
            try
            {
                return (T)Convert.ChangeType(attribute.Value, typeof(T), Invariant);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Reads an object written by XmlSerializer for T; the element must be its root.
        /// </summary>
        public static T LoadObject<T>(this XElement elem)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (XmlReader reader = elem.CreateReader())
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// The elements under root (root included) that hold a child element named name, in
        /// document order, so GetElement*Value(found, name) reads that child.
        /// </summary>
        public static IEnumerable<XElement> FindElementsByName(this XElement root, string name)
        {
            return root.DescendantsAndSelf().Where(e => e.Element(name) != null);
        }

        /// <summary>
        /// Where the element sits, for messages: each element from the root down, followed by the
        /// value of its attribute attributeName when it has one, for example
        /// "root/CATEGORY[Table1]/RESOURCES[Curve_Data]/Data".
        /// </summary>
        public static string GetElementAddress(this XElement elem, string attributeName)
        {
            var address = new StringBuilder();
            foreach (XElement element in elem.AncestorsAndSelf().Reverse())
            {
                if (address.Length > 0)
                    address.Append('/');
                address.Append(element.Name.LocalName);
                XAttribute attribute = element.Attribute(attributeName);
                if (attribute != null)
                    address.Append('[').Append(attribute.Value).Append(']');
            }
            return address.ToString();
        }

        private static bool ToBool(string text, bool defaultValue)
        {
            if (text == null)
                return defaultValue;
            text = text.Trim();
            if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase))
                return true;
            if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase))
                return false;
            return defaultValue;
        }
    }
}
