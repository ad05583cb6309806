/*
 * Reads and writes a GMAS parameter values XML file at a fixed path. The file has
 * root/FILE_DESCRIPTION, holding name and version, and root/MMC_PARAMETERS_FILE, holding RESOURCES
 * elements. Load fills Name, Version and Resources1 and sets IsLoaded. Save rebuilds the same
 * XmlDocument from those properties, hands SaveOptions to every resource, and writes it back to
 * the same path. With XmlResolver set to null, external DTDs and entities are not resolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    public class GmasParameterValueListIOL
    {
        string path;
        XmlDocument doc;
        public GmasParameterValueListIOL(string path)
        {
            this.path = path;
            IsLoaded = false;
            doc = new XmlDocument();
            doc.XmlResolver = null;
        }

        public Options SaveOptions { get; set; }
        public string Name { get; set; }

        public IList<ResourceParametersSet> Resources1 { get; set; }
        public string Version { get; set; }
      
        public bool Load()
        {
            // Cleared first, so an exception during loading leaves IsLoaded false.
            IsLoaded = false;

            if (!File.Exists(path))
            {
                throw new Exception(string.Format("GMAS Parameters Values file {0} is absent.", path));
            }
            try
            {
                doc.Load(path);
            }
            catch (Exception)
            {
                // The parser's own exception is replaced, so its line and position details are not
                // passed on.
                throw new Exception(string.Format("GMAS Parameters file {0} has illegal XML format.", path));
            }

            ReadFileDescription();

            // When this element is missing, ReadResources receives null and returns an empty list.
            XmlNode root = doc.SelectSingleNode("root/MMC_PARAMETERS_FILE");

            Resources1 = ReadResources(root);

            IsLoaded = true;
            return IsLoaded;
        }

        /// <summary>
        /// Checks only that the file exists and is well-formed XML, not that it has the expected
        /// elements.
        /// </summary>
        public static bool Verificate(string filename)
        {
            if (!File.Exists(filename))
            {
                return false;
            }

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;

            try
            {
                document.Load(filename);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        void ReadFileDescription()
        {
            XmlNode node = doc.SelectSingleNode("root/FILE_DESCRIPTION");
            // Without a FILE_DESCRIPTION element, Name and Version keep whatever they held before;
            // a missing attribute alone gives an empty string.
            if (node == null)
            {
                return;
            }

            XmlNode name = node.Attributes.GetNamedItem("name");
            Name = name != null ? name.InnerText : string.Empty;

            XmlNode version = node.Attributes.GetNamedItem("version");
            Version = version != null ? version.InnerText : string.Empty;
        }

        IList<ResourceParametersSet> ReadResources(XmlNode nodeList)
        {
            IList<ResourceParametersSet> resources = new List<ResourceParametersSet>();

            if (nodeList != null)
            {

                XmlNodeList parentsList = nodeList.SelectNodes("RESOURCES");
                foreach (XmlNode node in parentsList)
                {
                    ResourceParametersSet resource = ResourceParametersSet.FromXmlNode(node);
                    resources.Add(resource);
                }
            }

            return resources;
        }
        public void Save()
        {
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

            // Clears whatever Load or an earlier Save left in the document before writing anew.
            doc.RemoveAll();
            doc.AppendChild(xmldecl);

            XmlNode root;
            root = doc.CreateElement("root");


            XmlNode node = doc.CreateElement("FILE_DESCRIPTION");

            XmlAttribute attr = doc.CreateAttribute("name");
            attr.Value = this.Name;
            node.Attributes.Append(attr);

            attr = doc.CreateAttribute("version");
            attr.Value = this.Version;
            node.Attributes.Append(attr);

            root.AppendChild(node);

            XmlNode fileNode = doc.CreateElement("MMC_PARAMETERS_FILE");

            // Resources1 must be set, by Load or the caller, or this loop throws. Each resource's
            // own SaveOptions is overwritten so all of them filter with the same options.
            foreach (ResourceParametersSet resource in Resources1)
            {
                resource.SaveOptions = SaveOptions;
                XmlNode resNode = resource.GetXmlNode(doc);
                fileNode.AppendChild(resNode);
            }


            root.AppendChild(fileNode);


            doc.AppendChild(root);
            // Overwrites the file given to the constructor.
            doc.Save(path);
        }
        public bool IsLoaded { get; private set; }
    }
}
