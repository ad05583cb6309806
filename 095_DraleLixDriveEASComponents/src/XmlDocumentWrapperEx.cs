/*
 * Extends XmlDocumentWrapper with helpers that read typed values from child nodes selected by
 * XPath and that append child elements and attributes. The readers return 0, false or an empty
 * string when the node is missing, and they ignore StringConverter's success flag on parsing.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System.Xml;

namespace DraleLix.Drive.EASComponents
{
  internal  class XmlDocumentWrapperEx:XmlDocumentWrapper
    {
        public XmlDocumentWrapperEx(string path) : base(path)
        {
        }
        /// <summary>
        /// nodeName is an XPath evaluated relative to xmlNode; a missing node gives 0, otherwise
        /// the result is whatever StringConverter.TryParseInt32 places in its output.
        /// </summary>
        public int GetNodeValueInt(XmlNode xmlNode,string nodeName)
        {
            int result=0;
            XmlNode nde=xmlNode.SelectSingleNode(nodeName);
            if(nde!=null)
            {
                StringConverter.TryParseInt32(nde.InnerText, out result);
            }
            return result;
        }
        /// <summary>
        /// The parse outcome is discarded, so callers cannot tell a failed parse from a parsed
        /// value.
        /// </summary>
        public int GetInt(string str)
        {
            int result;
            StringConverter.TryParseInt32(str,out result);
            return result;
        }
        
        public long GetLong(string str)
        {
            long result;
            StringConverter.TryParseInt64(str,out result);
            return result;
        }
        /// <summary>
        /// A null parent creates nothing and returns null; a null value leaves the new element
        /// empty.
        /// </summary>
        public XmlNode AppendNode(XmlNode xmlNode,string nodeName,object value)
        {
            if(xmlNode!=null)
            {
                XmlNode node=CreateNode(XmlNodeType.Element, nodeName, null);
                if(value!=null)
                {
                    node.InnerText = value.ToString();
                }
                xmlNode.AppendChild(node);
                return node;
            }
            return null;
        }
        /// <summary>
        /// Overrides the base class's root-creation hook with an element created from an empty
        /// name.
        /// </summary>
        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement("");
        }
        public void AppendObjectAttribute(XmlNode node,string name,object value)
        {
            if(node!=null)
            {
                // value.ToString() is called directly, so a null value throws even when node is
                // present.
                AppendAttributeToXMLNode(node, name, value.ToString());
            }
        }
        /// <summary>
        /// Despite its name, comment is an XPath selecting the node whose inner text is returned.
        /// </summary>
        public string GetNodeValue(XmlNode xmlNode,string comment)
        {
            XmlNode node=xmlNode.SelectSingleNode(comment);
            if (node != null)
            {
                return node.InnerText;
            }
            return string.Empty;
                
        }
        public bool GetNodeValueBool(XmlNode xmlNode, string nodeName)
        {
            bool result=false;
            XmlNode nde=xmlNode.SelectSingleNode(nodeName);
            if(nde!=null)
            {
               StringConverter.TryParseBool(nde.InnerText, out result);
            }
            return result;
        }


    }
}
