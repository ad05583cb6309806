/*
 * Binds an XML document to a file path and provides shared load, save and editing helpers for
 * concrete document types. Constructing with a path loads the file when it exists. Otherwise it
 * builds a default document, made of an XML declaration and the root from CreateXmlRoot, and saves
 * it immediately. Every save goes through Save(Encoding), which writes tab-indented XML to Path,
 * with UTF-16 as the default encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    public abstract class XmlDocumentWrapper : XmlDocument
    {

        /// <summary>
        /// Must return a new element created on this document; MakeDefault appends it as the
        /// document root.
        /// </summary>
        protected abstract XmlElement CreateXmlRoot();

        public string Path { get; set; }

        public bool NewLineOnAttributes { get; set; }

        /// <summary>
        /// Setting XmlResolver to null stops loads from fetching external resources such as DTDs.
        /// Only this constructor turns NewLineOnAttributes on, so the path constructor leaves it
        /// false.
        /// </summary>
        protected XmlDocumentWrapper()
        {
            XmlResolver = null;
            NewLineOnAttributes = true;
        }

        /// <summary>
        /// Load or New, and through New also CreateXmlRoot, run here before a derived class's
        /// constructor body. An override therefore cannot rely on fields that the derived
        /// constructor sets.
        /// </summary>
        protected XmlDocumentWrapper(string path)
        {
            XmlResolver = null;
            Path = path;
            if (Exists())
                Load();
            else
                New();
        }

        /// <summary>
        /// Does nothing when the file is missing, and the current content is kept.
        /// </summary>
        public void Load()
        {
            if (File.Exists(Path))
                base.Load(Path);
        }

        /// <summary>
        /// Path is updated first, so later calls to Save() write back to the same file.
        /// </summary>
        public override void Load(string path)
        {
            Path = path;
            Load();
        }

        /// <summary>
        /// Path must be set before this runs. The settings keep the declaration, indent one tab per
        /// level, and put each attribute on a new line when NewLineOnAttributes is true.
        /// </summary>
        public void Save(Encoding encoding)
        {
            var s = new XmlWriterSettings
                        {
                            OmitXmlDeclaration = false,
                            ConformanceLevel = ConformanceLevel.Document,
                            NewLineOnAttributes = NewLineOnAttributes,
                            Indent = true,
                            IndentChars = "\t",
                            Encoding = encoding
                        };

            XmlWriter xw = XmlWriter.Create(Path, s);

            WriteTo(xw);

            xw.Flush();
            xw.Close();
        }

        public void Save(string path, Encoding encoding)
        {
            Path = path;
            Save(encoding);
        }

        public override void Save(string path)
        {
            Path = path;
            Save();
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16, which matches the encoding named by CreateXMLHeader.
        /// </summary>
        public void Save()
        {
            Save(Encoding.Unicode);
        }

        /// <summary>
        /// RemoveAll clears every child, so the default content replaces whatever was loaded, and
        /// the result is written to Path at once.
        /// </summary>
        public void New()
        {
            RemoveAll();
            MakeDefault();
            Save();
        }

        public void New(string path)
        {
            Path = path;
            New();
        }

        /// <summary>
        /// Returns the new root so that an override can call this method and then add children to
        /// the root.
        /// </summary>
        protected virtual XmlElement MakeDefault()
        {
            XmlProcessingInstruction pi = CreateXMLHeader();
            AppendChild(pi);
            XmlElement xmlRoot = CreateXmlRoot();
            AppendChild(xmlRoot);

            return xmlRoot;        
        }

        protected XmlProcessingInstruction CreateXMLHeader()
        {
            return CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-16\"");
        }

        protected XmlProcessingInstruction CreateXMLHeaderUTF8()
        {
            return CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
        }

        protected XmlProcessingInstruction CreateXMLHeader(string encodingName)
        {
            return CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encodingName + "\"");
        }


        public bool Exists()
        {
            return Exists(Path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }
        /// <summary>
        /// val must not be null because its length is read; an empty val leaves the element without
        /// text. The comment node is added inside the element, after any text.
        /// </summary>
        protected XmlElement AppendElementToRoot(XmlElement xmlRoot, string title, string val, string comment)
        {
            XmlElement element = CreateElement(title);

            if (val.Length > 0)
                element.InnerText = val;
            XmlComment elementComment = CreateComment(comment);
            element.AppendChild(elementComment);
            xmlRoot.AppendChild(element);

            return element;
        }
        protected XmlElement AppendElementToRoot(XmlElement xmlRoot, string title, string val)
        {
            XmlElement element = CreateElement(title);

            if (val.Length > 0)
                element.InnerText = val;
            xmlRoot.AppendChild(element);

            return element;
        }

        /// <summary>
        /// Finds the node at the same path below newParentNode, measured from the ancestor named
        /// boundNodename, and puts it in place of nodeToReplace under that node's current parent.
        /// </summary>
        protected void InternalReplaceNode(XmlNode newParentNode, XmlNode nodeToReplace, string boundNodename)
        {
            var newPath = CreateNewXmlNodePath(boundNodename, nodeToReplace);
            var newNode = newParentNode.SelectSingleNode(newPath);
            nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
        }

        /// <summary>
        /// Example: with the bound name ROOT and nodeToReplace at ROOT/A/B/C, the parents give
        /// "/A/B", which is trimmed to "A/B", and the result is "A/B/C". When the parent is the
        /// bound node itself, the result is just "C".
        /// </summary>
        private string CreateNewXmlNodePath(string boundName, XmlNode childNodeToReplace)
        {
            string parentNodes = "";
            if (!(childNodeToReplace.ParentNode.Name.Equals(boundName)))
            {
                parentNodes = CreateXMLNodeParentName(boundName, childNodeToReplace.ParentNode);
                parentNodes = parentNodes.TrimStart(new[] { '/' });
            }

            var childNodeName = childNodeToReplace.Name;

            if (!(parentNodes.Equals("")))
            {
                childNodeName = parentNodes + "/" + childNodeName;
            }

            return childNodeName;
        }

        /// <summary>
        /// Climbs parents until it reaches a node named boundName. boundName must name an ancestor,
        /// otherwise the climb reaches a node with no parent and fails.
        /// </summary>
        private static string CreateXMLNodeParentName(string boundName, XmlNode node)
        {
            if (node.Name.Equals(boundName))
            {
                return "";
            }
            return CreateXMLNodeParentName(boundName, node.ParentNode) + "/" + node.Name;
        }

        /// <summary>
        /// Returns the text of the first matching attribute, or an empty string when none matches;
        /// that empty string cannot be told apart from an empty value.
        /// </summary>
        protected string GetAttributeInnerText(XmlNode xmlNode, string attributeName)
        {
            foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
            {
                if (xmlAttribute.Name == attributeName)
                    return xmlAttribute.InnerText;
            }

            return "";
        }

        protected bool SetAttributeInnerText(XmlNode xmlNode, string attributeName, string value)
        {
            foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
            {
                if (xmlAttribute.Name == attributeName)
                {
                    xmlAttribute.InnerText = value;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates every matching attribute, and unlike the string overload returns false in every
        /// case.
        /// </summary>
        protected bool SetAttributeInnerText(XmlNode xmlNode, string attributeName, int value)
        {
            foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
            {
                if (xmlAttribute.Name == attributeName)
                    xmlAttribute.InnerText = StringConverter.ToString(value);
            }

            return false;
        }

        protected bool SetAttributeInnerText(XmlNode xmlNode, string attributeName, double value)
        {
            foreach (XmlAttribute xmlAttribute in xmlNode.Attributes)
            {
                if (xmlAttribute.Name == attributeName)
                    xmlAttribute.InnerText = StringConverter.ToString(value);
            }

            return false;
        }

        /// <summary>
        /// SetNamedItem replaces an attribute of the same name if one exists, or otherwise adds
        /// one. The overloads below differ only in how StringConverter formats the value.
        /// </summary>
        protected void AppendAttributeToXMLNode(XmlNode node, string name, string value)
        {
            var attributeNode = CreateNode(XmlNodeType.Attribute, name, null);
            attributeNode.InnerText = value;
            node.Attributes.SetNamedItem(attributeNode);
        }

        protected void AppendAttributeToXMLNode(XmlNode node, string name, double value)
        {
            var attributeNode = CreateNode(XmlNodeType.Attribute, name, null);
            attributeNode.InnerText = StringConverter.ToString(value);
            node.Attributes.SetNamedItem(attributeNode);
        }

        protected void AppendAttributeToXMLNode(XmlNode node, string name, bool value)
        {
            var attributeNode = CreateNode(XmlNodeType.Attribute, name, null);
            attributeNode.InnerText = StringConverter.ToString(value);
            node.Attributes.SetNamedItem(attributeNode);
        }

        protected void AppendAttributeToXMLNode(XmlNode node, string name, int value)
        {
            var attributeNode = CreateNode(XmlNodeType.Attribute, name, null);
            attributeNode.InnerText = StringConverter.ToString(value);
            node.Attributes.SetNamedItem(attributeNode);
        }

        protected void AppendAttributeToXMLNode(XmlNode node, string name, uint value)
        {
            var attributeNode = CreateNode(XmlNodeType.Attribute, name, null);
            attributeNode.InnerText = StringConverter.ToString(value);
            node.Attributes.SetNamedItem(attributeNode);
        }

        protected void AppendAttributeToXMLNode(XmlNode node, string name, short value)
        {
            var attributeNode = CreateNode(XmlNodeType.Attribute, name, null);
            attributeNode.InnerText = StringConverter.ToString(value);
            node.Attributes.SetNamedItem(attributeNode);
        }

        protected void AppendAttributeToXMLNode(XmlNode node, string name, ushort value)
        {
            var attributeNode = CreateNode(XmlNodeType.Attribute, name, null);
            attributeNode.InnerText = StringConverter.ToString(value);
            node.Attributes.SetNamedItem(attributeNode);
        }

    }
}
