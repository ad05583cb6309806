/*
 * Holds a named tree of MenuItemModel entries that is read from and written to an XML file named
 * after the menu in the configuration folder. The XML has a Name element followed by a MenuItems
 * element holding one element per item, and each item reads itself from the reader. Recursive
 * lookups search the tree depth-first by item name, command name or exact command type. Dispose
 * disposes every top-level item, empties the list and drops the serializers, so the model must not
 * be serialized afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    [Serializable]
    public class ContextMenuModel : IXmlSerializable, IDisposable
    {
        private const string MenuNameTag = "Name";
        private const string MenuItemsTag = "MenuItems";

        /// <summary>
        /// Created per instance and set to null by Disposing.
        /// </summary>
        private XmlSerializer stringSerializer = new XmlSerializer(typeof(string));
        private XmlSerializer menuItemSerializer = new XmlSerializer(typeof(MenuItemModel));

        public ContextMenuModel()
        {
            Items = new List<MenuItemModel>();
            IsDisposed = false;
        }

        public ContextMenuModel(string name)
            :this()
        {
            Name = name;
        }

        public static ContextMenuModel CreateInstance(string name)
        {
            // For the name "X", the file is X.xml in the configuration folder; a missing file
            // gives null instead of an empty model.
            string path = Path.Combine(FileHelper.ConfigurationFolder(), name + ".xml");
            if (!File.Exists(path))
                return null;
            return ReadXml(path);
        }

        public string Name { get;  set; }

        public List<MenuItemModel> Items { get; set; }

        /// <summary>
        /// Treats a null Items list as empty.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                if (Items != null)
                {
                    return Items.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Write-only; it reaches only top-level items, not nested ones, and does nothing on an
        /// empty or null list.
        /// </summary>
        public object ItemCommandParameter
        {
            set
            {
                if (ItemsCount == 0) return;
                foreach (var item in Items)
                {
                    item.CommandParameter = value;
                }
            }
        }

        public MenuItemModel FindItemByName(string name)
        {
            // Checks each top-level item, then its subtree, in list order and returns the first
            // match; null if none matches.
            return Items.Select(subItem => FindItemByName(name, subItem)).FirstOrDefault(item => item != null);
        }

        public MenuItemModel FindItemByName(string name, MenuItemModel rootItem)
        {
            if (rootItem == null)
                return null;

            // The root is tested before its children, so a matching parent wins over a matching
            // child; comparison is ordinal string equality.
            if (rootItem.Name == name)
                return rootItem;

            if (rootItem.Items == null)
                return null;

            return rootItem.Items.Select(subItem => FindItemByName(name, subItem)).FirstOrDefault(item => item != null);
        }

        public MenuItemModel FindItemByCommandName(string commandName)
        {
            return Items.Select(subItem => FindItemByCommandName(commandName, subItem)).FirstOrDefault(item => item != null);
        }

        public MenuItemModel FindItemByCommandName(string commandName, MenuItemModel rootItem)
        {
            if (rootItem == null)
                return null;

            // Same pre-order search as by name, but compares CommandName.
            if (rootItem.CommandName == commandName)
                return rootItem;

            if (rootItem.Items == null)
                return null;

            return rootItem.Items.Select(subItem => FindItemByCommandName(commandName, subItem)).FirstOrDefault(item => item != null);
        }

        public MenuItemModel FindItemByCommandType(Type commandType)
        {
            return Items.Select(subItem => FindItemByCommandType(commandType, subItem)).FirstOrDefault(item => item != null);
        }

        public MenuItemModel FindItemByCommandType(Type commandType, MenuItemModel rootItem)
        {
            if (rootItem == null)
                return null;

            // Requires the exact runtime type, so a command of a derived type does not match.
            if (rootItem.Command != null && rootItem.Command.GetType() == commandType)
                return rootItem;

            if (rootItem.Items == null)
                return null;

            return rootItem.Items.Select(subItem => FindItemByCommandType(commandType, subItem)).FirstOrDefault(item => item != null);
        }

        /// <summary>
        /// IXmlSerializable expects null here.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element leaves Name and Items unchanged.
            if (reader.IsEmptyElement)
                return;
            
            // Moves from the wrapper start element onto the Name element.
            if (!reader.Read())
                throw new XmlException("Error in Deserialization of ContextMenuModel");

            // Clearing makes reading into an existing instance replace its items rather than
            // append.
            Items.Clear();

            reader.ReadStartElement(MenuNameTag);
            Name = (string)stringSerializer.Deserialize(reader);
            reader.ReadEndElement();

            reader.ReadStartElement(MenuItemsTag);

            // Each item's ReadXml must move the reader past its own element, or this loop does not
            // reach the MenuItems end tag.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                var item = new MenuItemModel();
                item.ReadXml(reader);
                Items.Add(item);
            }

            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            if (Items == null)
                throw new XmlException("Error in Serialization of ContextMenuModel: No Items...");
            
            writer.WriteStartElement(MenuNameTag);
            stringSerializer.Serialize(writer, Name);
            writer.WriteEndElement();

            writer.WriteStartElement(MenuItemsTag);

            foreach (var item in Items)
            {
                // Each item becomes its own element written by XmlSerializer; ReadXml reads it
                // back through MenuItemModel.ReadXml.
                menuItemSerializer.Serialize(writer, item);
            }

            writer.WriteEndElement();
        }

        public static ContextMenuModel ReadXml(string path)
        {
            return XmlSerializationHelper<ContextMenuModel>.DeserializeObject(path);
        }

        public void WriteXml(string path)
        {
            XmlSerializationHelper<ContextMenuModel>.SerializeObject(this, path);
        }

        #region IDisposable

        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
            // A second call returns at once.
            if (IsDisposed)
                return;

            if (ItemsCount > 0)
            {
                foreach (var item in Items)
                {
                    item.Dispose();
                }
                Items.Clear();
            }

            Disposing();
            IsDisposed = true;
        }

        /// <summary>
        /// Override to release extra resources; it runs after the items are disposed and cleared,
        /// before IsDisposed is set.
        /// </summary>
        protected virtual void Disposing()
        {
            stringSerializer = null;
            menuItemSerializer = null;
        }

        #endregion
    }
}
