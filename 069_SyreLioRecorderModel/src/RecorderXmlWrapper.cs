/*
 * Reads and writes the recorder's XML configuration through the XmlDocumentWrapper base. A root
 * element named by RootString holds Drive elements with Name and Version attributes and child
 * nodes such as SignalSet and ChartParameters. It also holds DlgInitialDirectory and
 * ConfigDirectory elements that keep dialog folders and filter indexes as attributes. Every lookup
 * builds its path from RootString, so the root must exist before drive or directory data can be
 * added; the append methods do nothing, or return null, when the root or parent node is missing.
 * Settings written by AppendNodeAndValue are read back by GetItem.
 */
using System;
using System.Linq;
using System.Xml;
using System.Windows;
using System.IO;
using Common.Logging;
using SyreLio.Tools.Model;
using System.Xml.Serialization;
using SyreLio.Core.XML;
using SyreLio.Recorder.Model.Setup;

/// <summary>
/// RecorderXmlWrapper is the XmlWrapper class representing
/// the configuration of the Recorder
/// </summary>
public class RecorderXmlWrapper : XmlDocumentWrapper
{
    /// <summary>
    /// True when the document has no top-level element named RootString, for example before a load
    /// or after loading a file whose root has another name.
    /// </summary>
    public bool IsNewVersion
    {
        get
        {
            XmlNode isNew = SelectSingleNode(RootString);
            return isNew == null; 
        } 
        
    }
    /// <summary>
    /// Public and writable, so changing it redirects every path in this class; field initializers
    /// run before the base constructor, so it is already set if that constructor calls
    /// CreateXmlRoot or MakeDefault.
    /// </summary>
    public string RootString = "Recorder";

    public RecorderXmlWrapper()
    { }

    public RecorderXmlWrapper(string path)
        : base(path)
    { }

    //Create the root element
    //This is needed to be overridden so that this class
    //doesn't access non existens directory
    protected override XmlElement CreateXmlRoot()
    {
        return CreateElement(RootString);
    }

    /// <summary>
    /// The header is appended first so it precedes the document element; the bare root is then
    /// appended and returned for the caller to fill.
    /// </summary>
    protected override XmlElement MakeDefault()
    {
        XmlProcessingInstruction xmlHeader = CreateXMLHeader();
        AppendChild(xmlHeader);

        XmlElement newRoot = CreateXmlRoot();
        AppendChild(newRoot);
        return newRoot;
    }

    /// <summary>
    /// Adds a Drive element with Name and Version attributes as the last child of the root, for
    /// example ("Axis1", "2.1"); returns null and changes nothing when there is no root.
    /// </summary>
    public XmlNode AppendNodeDrive(string name, string deviceVersion)
    {
        XmlNode child = null;
        XmlNode root = SelectSingleNode(RootString);
        if (root != null)
        {
            child = CreateNode(XmlNodeType.Element, "Drive", null);
            AppendAttributeToXMLNode(child, "Name", name);
            AppendAttributeToXMLNode(child, "Version", deviceVersion);
            root.AppendChild(child);
        }
        return child;
    }

    /// <summary>
    /// Returns the new empty child, or null for a null parent, so chained calls pass the null along
    /// instead of throwing.
    /// </summary>
    public XmlNode AppendNode(XmlNode xmlNode, string nodeName)
    {
        if (xmlNode != null)
        {
            XmlNode child = CreateNode(XmlNodeType.Element, nodeName, null);
            xmlNode.AppendChild(child);
            return child;
        }
        return null;
    }

    /// <summary>
    /// value must be non-null, since its ToString text becomes the attribute value.
    /// </summary>
    public void AppendObjectAttribute(XmlNode node, string name, object value)
    {
        if (node != null)
        {
            AppendAttributeToXMLNode(node, name, value.ToString());

        }
    }

    /// <summary>
    /// Stores a setting as a child element whose text sits in a Value attribute, such as an element
    /// Resolution with Value "5", which is the shape GetItem reads.
    /// </summary>
    public void AppendNodeAndValue(XmlNode node, string name, string value)
    {
        if (node != null)
        {
            XmlNode child = CreateNode(XmlNodeType.Element, name, null);
            AppendAttributeToXMLNode(child, "Value", value);
            node.AppendChild(child);
        }
    }

    /// <summary>
    /// get item form the xmlDocument node
    /// </summary>
    /// <param name="node"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetItem(XmlNode xmlNode, string name)
    {
        XmlNode child = xmlNode.SelectSingleNode(name);
        if (child == null)
        {
            return "0";
        }

        return XmlUtils.GetAttributeInnerText(child, "Value");
    }

    public string GetNodeAttribute(XmlNode xmlNode, string nameAttribute)
    {
        return XmlUtils.GetAttributeInnerText(xmlNode, nameAttribute);
    }

    /// <summary>
    /// Returns the first node matching RootString; when nothing matches, the XmlNodeList indexer
    /// yields null instead of throwing.
    /// </summary>
    public XmlNode GetRoot(string name)
    {
        XmlNodeList xmlNodeList = SelectNodes(RootString);
        if (xmlNodeList == null)
        {
            return null;
        }

        return xmlNodeList[0];
    }

    /// <summary>
    /// All Drive children of the root in document order; ClearXMLFile walks this list.
    /// </summary>
    public XmlNodeList GetNodeDriveList()
    {
        return SelectNodes(RootString + "/" + "Drive");
    }
    public XmlNode GetNodeDrive(string name)
    {
        XmlNodeList xmlNodeList = SelectNodes(RootString + "/" + "Drive");

        if (xmlNodeList != null)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                return xmlNode;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first Drive whose Name matches exactly; with useDeviceVersion its Version must
    /// match too, and same-named drives with another version are skipped. With drives (A, 1) and
    /// (A, 2), asking for A and version 2 returns the second when useDeviceVersion is true and the
    /// first when it is false. Null when none match.
    /// </summary>
    public XmlNode GetNodeDrive(string name, bool useDeviceVersion, string deviceVersion)
    {
        XmlNodeList xmlNodeList = SelectNodes(RootString + "/" + "Drive");

        if (xmlNodeList != null)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                string nameAttribute = XmlUtils.GetAttributeInnerText(xmlNode, "Name");
                if (name.Equals(nameAttribute))
                {
                    if (useDeviceVersion)
                    {
                        string version = XmlUtils.GetAttributeInnerText(xmlNode, "Version");
                        if (!version.Equals(deviceVersion))
                        {
                            continue;
                        }
                        else
                        {
                            return xmlNode;
                        }
                    }
                    else
                    {
                        return xmlNode;
                    }
                }
            }
        }

        return null;
    }


    /// <summary>
    /// The loop returns on its first pass, giving the first Drive in document order, or null when
    /// there is none.
    /// </summary>
    public XmlNode GetNodeDriveFirst()
    {
        XmlNodeList xmlNodeList = SelectNodes(RootString + "/" + "Drive");

        if (xmlNodeList != null)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                return xmlNode;
            }
            
        }

        return null;
    }

    /// <summary>
    /// Takes the first SignalSet across all Drive elements, so with several drives it comes from
    /// the first drive that has one, not from a drive chosen by name.
    /// </summary>
    public XmlNode GetNodeSignalSet()
    {
        XmlNodeList xmlNodeList = SelectNodes(RootString + "/" + "Drive" + "/SignalSet");

        if (xmlNodeList != null)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                return xmlNode;
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-match rule as GetNodeSignalSet, applied to ChartParameters.
    /// </summary>
    public XmlNode GetNodeChartParameters()
    {
        XmlNodeList xmlNodeList = SelectNodes(RootString + "/" + "Drive" + "/ChartParameters");

        if (xmlNodeList != null)
        {
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                return xmlNode;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches direct children only, comparing names with case-sensitive string equality, and
    /// returns the first match or null.
    /// </summary>
    public XmlNode GetNodeChild(XmlNode xmlNode, string name)
    {
        XmlNodeList childNodes = xmlNode.ChildNodes;
        foreach (XmlNode item in childNodes)
        {
            if (name .Equals (item.Name))
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// gets the existing item, alters it's path, and then attaches it's new node to the root
    /// </summary>
    /// <param name="name"></param>
    /// <param name="path"></param>
    public void SetItem(string name, string path)
    {
        XmlNode node = SelectSingleNode(RootString + "/" + name);
        if (node == null)
        {
            return;
        }

        AppendAttributeToXMLNode(node, "Path", path);
    }

    /// <summary>
    /// append the DlgInitialDirectory with the appropriate attribute
    /// </summary>
    /// <param name="name"></param>
    public void AppendDlgInitialDirectory(string name)
    {
        AppendDirectory(NameDlgInitialDirectory, name);
    }

    /// <summary>
    /// append the ConfigDirectory with the appropriate attribute
    /// </summary>
    /// <param name="name"></param>
    public void AppendConfigDirectory(string name)
    {
        AppendDirectory(NameConfigDirectory, name);
    }

    /// <summary>
    /// Element and attribute names; the DlgInitialDirectory element holds the Directory attribute
    /// and both filter-index attributes together.
    /// </summary>
    private const string NameDirectory = "Directory";
    private const string NameDlgInitialDirectory = "DlgInitialDirectory";
    private const string NameIndexFilterLoad = "IndexFilterLoad";
    private const string NameIndexFilterSave = "IndexFilterSave";
    private const string NameConfigDirectory = "ConfigDirectory";

    /// <summary>
    /// Updates the Directory attribute of an existing nameDir element, or otherwise creates that
    /// element under the root with the attribute; without a root nothing is written.
    /// </summary>
    private void AppendDirectory(string nameDir, string name)
    {
        XmlNode node = SelectSingleNode(RootString + "/" + nameDir);
        if (node != null)
        {
            SetAttributeInnerText(node, NameDirectory, name);
        }
        else
        {
            XmlNode root = SelectSingleNode(RootString);
            if (root == null)
            {
                return;
            }

            node = CreateNode(XmlNodeType.Element, nameDir, null);
            AppendAttributeToXMLNode(node, NameDirectory, name);
            root.AppendChild(node);
        }
    }

    /// <summary>
    /// load the Initial Directory from the given xmlNode
    /// </summary>
    /// <returns></returns>
    public string GetDlgInitialDirectory()
    {
        XmlNode node = SelectSingleNode(RootString + "/" + NameDlgInitialDirectory);
        if (node == null)
        {
            return string.Empty;
        }

        return XmlUtils.GetAttributeInnerText(node, NameDirectory);
    }

    /// <summary>
    /// load the Config Directory from the given xmlNode
    /// </summary>
    /// <returns></returns>
    public string GetConfigDirectory()
    {
        // Both directory getters return empty text when their element is missing, so an empty
        // result means no folder is saved.
        XmlNode node = SelectSingleNode(RootString + "/" + NameConfigDirectory);
        if (node == null)
        {
            return string.Empty;
        }

        return XmlUtils.GetAttributeInnerText(node, NameDirectory);
    }

    /// <summary>
    /// Writes both indexes as decimal text on the DlgInitialDirectory element; a false result from
    /// SetAttributeInnerText is taken to mean the attribute is absent, and it is appended instead.
    /// A missing element is created with both attributes so GetFilterIndex can find them, and
    /// without a root nothing is written.
    /// </summary>
    public void AppendFilterIndex(int indexLoad, int indexSave)
    {
        XmlNode node = SelectSingleNode(RootString + "/" + NameDlgInitialDirectory);
        if (node != null)
        {
            if (!SetAttributeInnerText(node, NameIndexFilterLoad, indexLoad.ToString()))
            {
                AppendAttributeToXMLNode(node, NameIndexFilterLoad, indexLoad.ToString());
            }
            if (!SetAttributeInnerText(node, NameIndexFilterSave, indexSave.ToString()))
            {
                AppendAttributeToXMLNode(node, NameIndexFilterSave, indexSave.ToString());
            }
        }
        else
        {
            XmlNode root = SelectSingleNode(RootString);
            if (root == null)
            {
                return;
            }

            node = CreateNode(XmlNodeType.Element, NameDlgInitialDirectory, null);
            AppendAttributeToXMLNode(node, NameIndexFilterLoad, indexLoad.ToString());
            AppendAttributeToXMLNode(node, NameIndexFilterSave, indexSave.ToString());
            root.AppendChild(node);
        }
    }

    /// <summary>
    /// Reads the two attributes written by AppendFilterIndex; the out values are whatever
    /// StringHelper.TryParseHexInt32 produces for that text.
    /// </summary>
    public void GetFilterIndex(out int indexLoad, out int indexSave)
    {
        XmlNode node = SelectSingleNode(RootString + "/" + NameDlgInitialDirectory);
        string strValue = XmlUtils.GetAttributeInnerText(node, NameIndexFilterLoad);
        SyreLio.Core.Base.Strings.StringHelper.TryParseHexInt32(strValue, out indexLoad);
        strValue = XmlUtils.GetAttributeInnerText(node, NameIndexFilterSave);
        SyreLio.Core.Base.Strings.StringHelper.TryParseHexInt32(strValue, out indexSave);
    }
}
