/*
 * Records and restores which nodes of a workspace tree are expanded. UpdateExpandStateByTree
 * snapshots the workspace node and its direct children into TreeName, IsExpand and
 * GmasExpandDictionary. SaveToXmlFile takes that snapshot and writes it as XML, and
 * LoadFromXmlFile reads such a file back into the same three properties. Only one level below the
 * workspace is kept, keyed by each child's text.
 */
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System;
using SyreLio.Core.UI.Tree;

namespace SyreLio.EtherCATDiagnostics.Model
{
    public class EtherCATTreeExpandModel
    {

        #region XMLWritingParams

        private const string FILE_HEADER = "EtherCATTreeExpandModelSetUp";

        #endregion

        #region Properties
        public Dictionary<string, bool> GmasExpandDictionary { get; set; }

        public bool IsExpand { get; set; }

        public string TreeName { get; set; }
        #endregion

        public void UpdateExpandStateByTree(TreeNodeModel root)
        {
            // A null root, or one that is not a workspace node, leaves all three properties
            // unchanged.
            if (root == null || root.NodeType != TreeNodeType.Workspace)
            {
                return;
            }
            this.TreeName = root.Text;
            this.IsExpand = root.Expanded;
            this.GmasExpandDictionary = new Dictionary<string, bool>();
            foreach (TreeNodeModel node in root.Children)
            {
                // Add throws ArgumentException if two children have the same text.
                this.GmasExpandDictionary.Add(node.Text, node.Expanded);
            }
        }

        public void SaveToXmlFile(string fullPath, TreeNodeModel root)
        {
            // If root is rejected, the values from the previous update or load are written
            // instead.
            UpdateExpandStateByTree(root);
            var document = new XDocument();
            document.Declaration = new XDeclaration("1.0", "utf-8", "yes");
            XElement dictionary = new XElement("GmasExpandModelDictionary");
            document.Add(new XElement(FILE_HEADER,
                                new XElement("WorkspaceName", TreeName.ToString()),
                                new XElement("IsExpand", IsExpand.ToString()),
                                dictionary
                            ));
            foreach (KeyValuePair<string, bool> entry in GmasExpandDictionary)
            {
                // XElement writes this bool in lowercase, while the top-level IsExpand uses
                // ToString and gets "True" or "False"; bool.Parse accepts both on load.
                XElement pair = new XElement("GmasExpandModel",
                                             new XElement("Name", entry.Key),
                                             new XElement("IsExpand", entry.Value)
                                );
                dictionary.Add(pair);
            }
            document.Save(fullPath);
        }

        public bool LoadFromXmlFile(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
                return false;
            try
            {
                XDocument document = XDocument.Load(fullPath);
                //Check For righe elements
                if (document.Elements().Last().Name != FILE_HEADER)
                {
                    return false;
                }
                // Properties are assigned as they are read, so a failure later in the file can
                // return false after TreeName or IsExpand already hold new values.
                XElement root = document.Element(FILE_HEADER);
                TreeName = root.Element("WorkspaceName").Value;
                IsExpand = bool.Parse(root.Element("IsExpand").Value.ToString());
                GmasExpandDictionary = new Dictionary<string, bool>();
                // Each child node is cast to XElement, so a comment or text node throws and the
                // catch below returns false.
                foreach (XElement element in root.Element("GmasExpandModelDictionary").Nodes())
                {
                    if (element == null)
                    {
                        return false;
                    }
                    GmasExpandDictionary.Add(element.Element("Name").Value,
                                             bool.Parse(element.Element("IsExpand").Value));
                }

                return true;
            }
            catch (Exception)
            {
                // Missing elements, unparsable booleans, duplicate names and load errors all end
                // here as false.
                return false;
            }
        }

    }
}
