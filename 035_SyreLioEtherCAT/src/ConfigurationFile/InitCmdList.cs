/*
 * Loads the predefined initialization commands from InitCmdList.Xml in the application's
 * Configuration folder into two dictionaries, one for the InitCmdsMain section and one for
 * InitCmdsSlave. Construction triggers the load, and each InitCmd element is parsed through
 * InitCmd.FromXmlList with the wrapper that opened the file. InitCmdListXMLWrapper names the root
 * element and supplies helpers for appending nodes, attributes and comments.
 */
using System.Collections.Generic;
using System.Xml;
using SyreLio.Core.XML;
using SyreLio.Core.Base.Strings;

namespace SyreLio.EtherCAT.ConfigurationFile
{
    public class InitCmdList
    {
        InitCmdListXMLWrapper xmlWrapper;

        /// <summary>
        /// Keys are 1-based positions in file order, counted separately per dictionary: three main
        /// and two slave entries give keys 1–3 and 1–2.
        /// </summary>
        public Dictionary<int, InitCmd> MainInitCmdsList { get; set; }
        public Dictionary<int, InitCmd> SlaveInitCmdsList { get; set; }

        public InitCmdList()
        {
            MainInitCmdsList = new Dictionary<int, InitCmd>();
            SlaveInitCmdsList = new Dictionary<int, InitCmd>();
            // The dictionaries must exist before FromXml, which only adds to them.
            FromXml();
        }

        public static string InitCmdListPath()
        {
            return (StringHelper.CombineFolders(StringHelper.ApplicationFolder(), @"\Configuration\") + @"InitCmdList.Xml");
        }

        /// <summary>
        /// Neither dictionary is cleared here and keys restart at 1, so calling this again on a
        /// filled list makes Dictionary.Add throw on the repeated key; clear both first.
        /// </summary>
        public void FromXml()
        {
            xmlWrapper = new InitCmdListXMLWrapper(InitCmdListPath());
            XmlNode root = xmlWrapper.SelectSingleNode(xmlWrapper.RootString);
            int index = 1;

            // A missing root or section leaves the matching dictionary empty instead of failing.
            if (root != null)
            {
                XmlNode xmlNodeInitCmdsMain = root.SelectSingleNode("InitCmdsMain");
                if (xmlNodeInitCmdsMain != null)
                {
                    XmlNodeList xmlNodeListInitCmdMain = xmlNodeInitCmdsMain.SelectNodes("InitCmd");
                    index = 1;
                    if (xmlNodeListInitCmdMain != null)
                    {
                        foreach (XmlNode xmlNodeInitCmd in xmlNodeListInitCmdMain)
                        {
                            if (xmlNodeInitCmd != null)
                            {
                                InitCmd initCmd = new InitCmd();
                                initCmd.FromXmlList(xmlWrapper, xmlNodeInitCmd);
                                MainInitCmdsList.Add(index++, initCmd);
                            }
                        }
                    }
                }
                XmlNode xmlNodeInitCmdsSlave = root.SelectSingleNode("InitCmdsSlave");
                if (xmlNodeInitCmdsSlave != null)
                {
                    XmlNodeList xmlNodeListInitCmdSlave = xmlNodeInitCmdsSlave.SelectNodes("InitCmd");
                    index = 1;
                    if (xmlNodeListInitCmdSlave != null)
                    {
                        foreach (XmlNode xmlNodeInitCmd in xmlNodeListInitCmdSlave)
                        {
                            if (xmlNodeInitCmd != null)
                            {
                                InitCmd initCmd = new InitCmd();
                                initCmd.FromXmlList(xmlWrapper, xmlNodeInitCmd);
                                SlaveInitCmdsList.Add(index++, initCmd);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// RootString is a field initializer, so it is already set when the base(path) constructor runs
    /// and any root it creates is named InitCmdsList.
    /// </summary>
    public class InitCmdListXMLWrapper : XmlDocumentWrapper
    {
        public string RootString = "InitCmdsList";

        public InitCmdListXMLWrapper()
        {
        }

        public InitCmdListXMLWrapper(string path)
            : base(path)
        {
        }

        protected override XmlElement CreateXmlRoot()
        {
            return CreateElement(RootString);
        }
        /// <summary>
        /// Builds an empty document: the XML header followed by a bare InitCmdsList root, which is
        /// returned to be filled.
        /// </summary>
        protected override XmlElement MakeDefault()
        {
            XmlProcessingInstruction header = CreateXMLHeader();
            AppendChild(header);
            XmlElement root = CreateXmlRoot();
            AppendChild(root);
            return root;
        }

        /// <summary>
        /// Does nothing for a null node; the value is stored as its ToString() text.
        /// </summary>
        public void AppendObjectAttribute(XmlNode node, string name, object value)
        {
            if (node != null)
            {
                AppendAttributeToXMLNode(node, name, value.ToString());
            }
        }

        /// <summary>
        /// The element is always created but only filled and attached when the parent is non-null;
        /// otherwise it is discarded and null is returned. A null value throws on ToString().
        /// </summary>
        public XmlNode AppendNode(XmlNode xmlNode, string nodeName, object value)
        {
            XmlNode ourNode = CreateNode(XmlNodeType.Element, nodeName, null);
            if (xmlNode != null)
            {
                ourNode.InnerText = value.ToString();
                xmlNode.AppendChild(ourNode);
                return ourNode;
            }

            return null;
        }

        public void AppendComment(XmlNode xmlNode, string data)
        {
            if (xmlNode != null)
            {
                XmlComment newNode = CreateComment(data);
                xmlNode.AppendChild(newNode);
            }
        }
    }
}
