/*
 * Small XML helpers for building and reading connection data. CreateXmlNode builds an element
 * whose text is a value's ToString. The array overload builds one child per item through it.
 * SelectSingleNode turns a missing child into an XmlChildException naming both the parent and the
 * child.
 */
using System;
using System.Xml;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tools.Model.FunctionBlock
{
    public static class XmlHelper
    {
        public static XmlElement CreateXmlNode(XmlDocument doc, string nodeName, object nodeValue)
        {
            XmlElement xmlNode = doc.CreateElement(nodeName);
            // A null value gives an empty element with no text child.
            if (nodeValue != null)
            {
                XmlText xmlText = doc.CreateTextNode(nodeValue.ToString());
                xmlText.Value = nodeValue.ToString();
                xmlNode.AppendChild(xmlText);
            }

            return xmlNode;
        }

        /// <summary>
        /// A null array gives an empty container. A null item gives an empty item element.
        /// </summary>
        public static XmlElement CreateXmlNode<T>(XmlDocument doc, string nodeName, T[] nodeValue, string itemName)
        {
            XmlElement xmlNode = doc.CreateElement(nodeName);
            if (nodeValue != null)
            {
                foreach (T value in nodeValue)
                {
                    XmlElement valueNode = CreateXmlNode(doc, itemName, value);
                    xmlNode.AppendChild(valueNode);
                }
            }

            return xmlNode;
        }

        public static XmlNode SelectSingleNode(XmlNode node, string childName)
        {
            // The child name is treated as an XPath expression, and only the first match is
            // returned.
            var childNode = node.SelectSingleNode(childName);
            if (childNode == null)
            {
                throw new XmlChildException(node.Name, childName);
            }
            return childNode;
        }

    }

    /// <summary>
    /// No message is passed to the Exception base, so only the two properties identify the missing
    /// child.
    /// </summary>
    public class XmlChildException : Exception
    {
        public XmlChildException(string nodeName, string childName)
        {
            NodeName = nodeName;
            ChildNodeName = childName;
        }

        public string NodeName { get; private set; }
        public string ChildNodeName { get; private set; }
    }
}
