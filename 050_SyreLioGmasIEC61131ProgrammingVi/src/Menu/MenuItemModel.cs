/*
 * Models one menu entry with its name, command, command parameter and child entries. It takes its
 * display text and icon from resources, finds its command by name, saves itself to and loads
 * itself from XML, and builds Windows Forms ToolStripItems. Setting Name fills Text and Image.
 * Setting Command or CommandName fills in the other half of that pair, so reading XML gets a live
 * command back from only the stored name. A separator is recognised by its Name and a submenu by
 * having children, and neither reports a command. ToolStripItem() stores the model in each item's
 * Tag and hooks the item's click to Execute; ToolStripItemHelper later uses that Tag to unhook it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.Controller.Command;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    #region MenuItemModel Class

    [Serializable]
    public class MenuItemModel : IXmlSerializable, IDisposable
    {
        #region Xml Tags

        /// <summary>
        /// Element names shared by ReadXml and WriteXml. NoCommandTag is the stored command name
        /// meaning "no command", which FindCommandByName turns back into null.
        /// </summary>
        private const string MenuItemsTag = "MenuItems";
        private const string MenuItemNameTag = "Name";
        private const string MenuItemCommandTag = "Command";
        private const string NoCommandTag = "null";

        #endregion Xml Tags

        #region ctor(s)

        public MenuItemModel()
        {
            // Items starts empty, so a new model is a plain entry, not a submenu, until children
            // are added.
            Items = new List<MenuItemModel>();
            IsVisible = true;
            IsIconVisible = true;
            IsDisposed = false;
        }

        public MenuItemModel(string itemName) : this()
        {
            Name = itemName;
        }

        #endregion ctor(s)



        #region Private Members
        /// <summary>
        /// Disposing sets these to null, so ReadXml and WriteXml cannot be used after Dispose.
        /// </summary>
        private XmlSerializer stringSerializer = new XmlSerializer(typeof(string));
        private XmlSerializer menuItemSerializer = new XmlSerializer(typeof(MenuItemModel));
        #endregion Private Members
        #region Properties Accessor Members

        public List<MenuItemModel> Items { get; set; }

        private ICommand command;
        private object commandParameter;
        private string commandName;
        private string name;

        /// <summary>
        /// Each assignment reloads Text and Image from resources, so any Text set by hand is
        /// replaced the next time Name changes.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                Text = GetItemTextFromResources(name);
                Image = GetItemImageFromResources(name);
            }
        }
        public string Text { get; set; }
        public Image Image { get; set; }

        #endregion Properties Accessor Members

        #region Command Accessor Members

        public ICommand Command
        {
            get
            {
                // Separators and submenus never expose a command, even if one was assigned or
                // named.
                if (IsSeparator || IsSubmenu)
                    return null;

                // Looks the name up again only while no command is cached and a name is stored;
                // once found, the command is kept.
                if (command == null && !string.IsNullOrEmpty(CommandName))
                    command = FindCommandByName(CommandName);

                return command;
            }
            set
            {
                command = value;
                // Keeps the command's type name so WriteXml can save it; clearing the command
                // stores NoCommandTag rather than an empty name.
                commandName = (command == null) ? NoCommandTag : command.GetType().Name;
            }
        }
        public object CommandParameter
        {
            get { return commandParameter; }
            set
            {
                if (IsSeparator)
                {
                    commandParameter = null;
                    return;
                }

                // A submenu keeps no parameter of its own and passes the value to every
                // non-separator child; each child runs this same setter, so the value also reaches
                // deeper levels.
                if (IsSubmenu)
                {
                    commandParameter = null;
                    foreach (var item in Items.Where(item =>!item.IsSeparator))
                        item.CommandParameter = value;
                }
                else
                    commandParameter = value;
            }
        }
        public string CommandName
        {
            get { return commandName; }
            set
            {
                // Resolves the command at once; a null or empty name leaves the previously cached
                // command in place.
                commandName = value;
                if (!string.IsNullOrEmpty(CommandName))
                    command = FindCommandByName(CommandName);
            }
        }

        #endregion Command Accessor Members

        #region Properties boolean queries

        public bool IsEnabled
        {
            get
            {
                if (IsSeparator)
                    return true;

                // True when at least one non-separator child is enabled; for example, children
                // [separator, disabled A] give false.
                if (IsSubmenu)
                    return Items.Any(item => !item.IsSeparator && item.IsEnabled);

                // A leaf entry is enabled only when it has a resolved command whose CanExecute
                // accepts the current parameter.
                return (Command != null && Command.CanExecute(CommandParameter));
            }
        }
        public bool IsSubmenu
        {
            get { return (Items != null) && Items.Count > 0; }
        }
        public bool IsSeparator
        {
            // Compares Name with the separator name from resources, ignoring case and culture;
            // MenuItemSeparator sets exactly that name.
            get { return (String.Compare(this.Name, Properties.Resources.MenuItemSeparator,StringComparison.InvariantCultureIgnoreCase) == 0); }
        }
        public bool IsVisible { get; set; }
        public bool IsIconVisible { get; set; }

        #endregion Properties boolean queries
        #region GeneralFunctionality
        public static implicit operator ToolStripItem(MenuItemModel itemModel)
        {
            // Lets a model be used wherever a ToolStripItem is expected; a null model converts to
            // null.
            return itemModel != null ? itemModel.ToolStripItem() : null;
        }

        /// <summary>
        /// For a submenu, adds one level of drop-down entries, each made with
        /// CreateSingleToolStripItem, so grandchildren are not added. Hidden children, and
        /// separators that come before the first visible non-separator child, are skipped. Example:
        /// children [separator, hidden A, separator, B] give a drop-down holding only B. A submenu
        /// with no visible non-separator child returns null instead of an empty menu.
        /// </summary>
        public ToolStripItem ToolStripItem()
        {
            ToolStripItem item = CreateSingleToolStripItem();

            if (IsSubmenu && item is ToolStripMenuItem)
            {
                int itemCount = 0;

                ToolStripMenuItem menu = item as ToolStripMenuItem;
                foreach (var menuItem in Items)
                    if (menuItem.IsVisible)
                        if (!(menuItem.IsSeparator && itemCount == 0))
                        {
                            if (!menuItem.IsSeparator)
                                ++itemCount;
                            menu.DropDownItems.Add(menuItem.CreateSingleToolStripItem());
                        }
                if (itemCount == 0)
                    return null;
            }

            return item;
        }
        /// <summary>
        /// Builds only this entry. Text, icon and Enabled are read once at creation, and the model
        /// goes into Tag for ToolStripItemHelper.
        /// </summary>
        protected ToolStripItem CreateSingleToolStripItem()
        {
            ToolStripItem item;

            if (IsSeparator)
                item = new ToolStripSeparator {Tag = this};
            else
            {
                item = new ToolStripMenuItem(Text)
                {
                    Tag = this,
                    Image = IsIconVisible ? Image : null,
                    Enabled = IsEnabled,
                };
                // Only non-separator items get the click handler, which is why
                // DisposeSingleToolStripItem does not unsubscribe separators.
                SubscribeClick(item);
            }

            return item;
        }
        public void SubscribeClick(ToolStripItem item)
        {
            item.Click += OnClick;
        }
        public void UnsubscribeClick(ToolStripItem item)
        {
            item.Click -= OnClick;
        }
        protected void OnClick(object sender, EventArgs e)
        {
            Execute();
        }
        /// <summary>
        /// Does nothing when there is no command, which includes separators and submenus. Otherwise
        /// runs the command with the current parameter without calling CanExecute first.
        /// </summary>
        public virtual void Execute()
        {
            if (Command == null)
                return;
            Command.Execute(CommandParameter);
            
        }
        public XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Reads the layout WriteXml produces. Inside the wrapper element come Name, then Command,
        /// then an optional MenuItems element holding one wrapper per child, which a fresh model's
        /// ReadXml reads the same way. An empty wrapper leaves this model unchanged.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            // Move to envelope node
            if (!reader.Read())
                throw new XmlException("Error in Deserialization of MenuItemModel");

            // ReadInnerXml Fields
            reader.ReadStartElement(MenuItemNameTag);
            Name = (string)stringSerializer.Deserialize(reader); ;
            reader.ReadEndElement();

            reader.ReadStartElement(MenuItemCommandTag);
            // Assigning CommandName resolves the command right away through FindCommandByName.
            CommandName = (string)stringSerializer.Deserialize(reader); ;
            reader.ReadEndElement();

            // Drops existing children so that reading into a reused model does not add to them.
            Items.Clear();
            // MenuItems is written only for submenus, so when it is absent Items stays empty.
            if (reader.IsStartElement())
            {
                reader.ReadStartElement(MenuItemsTag);
                // Each pass reads one whole child wrapper, end tag included, so the loop stops at
                // the MenuItems end tag.
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    var item = new MenuItemModel();

                    item.ReadXml(reader);
                    Items.Add(item);
                }
                reader.ReadEndElement();
            }
            // Read close tag
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the content of the wrapper element, since XmlSerializer writes the wrapper
        /// itself. Each child goes through menuItemSerializer, which adds the child wrapper ReadXml
        /// expects.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(MenuItemNameTag);
            stringSerializer.Serialize(writer, Name);
            writer.WriteEndElement();

            writer.WriteStartElement(MenuItemCommandTag);
            // Saves CommandName, not the command: a type name for an assigned command, or
            // NoCommandTag after clearing.
            stringSerializer.Serialize(writer, CommandName);
            writer.WriteEndElement();

            if (IsSubmenu)
            {
                writer.WriteStartElement(MenuItemsTag);

                foreach (var itemModel in Items)
                {
                    menuItemSerializer.Serialize(writer, itemModel);
                }
                writer.WriteEndElement();
            }
        }
        #endregion GeneralFunctionality
        #region IDisposable interface etc...
        public bool IsDisposed { get; protected set; }
        /// <summary>
        /// Disposes children depth-first, then clears the list and this model's own state; later
        /// calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;

            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                    item.Dispose();

                Items.Clear();
            }
            Disposing();

            IsDisposed = true;
        }
        /// <summary>
        /// Hook for subclasses; the base version clears command state and the serializers.
        /// </summary>
        protected virtual void Disposing()
        {
            command = null;
            commandName = string.Empty;
            commandParameter = null;
            stringSerializer = null;
            menuItemSerializer = null;
        }
        #endregion IDisposable interface etc...
        #region Private Members

        #region Static Members

        /// <summary>
        /// Turns NoCommandTag (exact ordinal match) into null; any other name is looked up in the
        /// CommandRepository singleton.
        /// </summary>
        public static ICommand FindCommandByName(string name)
        {
            if (string.CompareOrdinal(name, NoCommandTag) == 0)
                return null;
            return CommandRepository.Instance.GetCommand(name);
        }

        /// <summary>
        /// Looks up the resource string name + "Text"; for example "Open" uses the key "OpenText".
        /// A missing or empty value, or a lookup that throws, falls back to the name itself.
        /// </summary>
        public static string GetItemTextFromResources(string name)
        {
            const string textPropertySuffix = "Text";
            var defaultValue = name;
            try
            {
                var resourceValue = Properties.Resources.ResourceManager.GetString(name + textPropertySuffix);
                return string.IsNullOrEmpty(resourceValue) ? defaultValue : resourceValue;
            }
            catch {}
            return defaultValue;
        }
        /// <summary>
        /// Looks up the resource name + "Image" and returns it only if it is an Image; any other
        /// result, or an exception, gives null, so the entry has no icon.
        /// </summary>
        public static Image GetItemImageFromResources(string name)
        {
            const string imagePropertySuffix = "Image";
            try
            {
                return Properties.Resources.ResourceManager.GetObject(name + imagePropertySuffix) as Image;
            }
            catch {}
            return null;
        }
        #endregion Static Members

        #endregion Private Members
    }
    

    #endregion MenuItemModel Class

    #region MenuItemSeparator Class
    /// <summary>
    /// An entry preset with the separator name from resources, so IsSeparator is true from
    /// construction.
    /// </summary>
    [Serializable]
    public sealed class MenuItemSeparator : MenuItemModel
    {
        public MenuItemSeparator()
        {
            Name = Properties.Resources.MenuItemSeparator;
        }
    }

    #endregion MenuItemSeparator Class

    #region ToolStripItemHelper

    /// <summary>
    /// Extension methods that read the MenuItemModel stored in a ToolStripItem's Tag; an item
    /// without a model in Tag counts as neither a separator nor a submenu.
    /// </summary>
    public static class ToolStripItemHelper
    {
        #region ToolStripItem

        public static bool IsSeparatorItem(this ToolStripItem item)
        {
            if (item == null)
                return false;
            var model = item.Tag as MenuItemModel;
            return model != null && model.IsSeparator;
        }
        public static bool IsSubmenuItem(this ToolStripItem item)
        {
            if (item == null)
                return false;
            var model = item.Tag as MenuItemModel;
            return model != null && model.IsSubmenu;
        }
        public static ToolStripMenuItem SubmenuItem(this ToolStripItem item)
        {
            if (!item.IsSubmenuItem())
                return null;
            return item as ToolStripMenuItem;
        }

        /// <summary>
        /// Handles drop-down entries depth-first before the item itself, so every nested entry
        /// loses its click handler and model reference.
        /// </summary>
        public static void DisposeToolStripItem(this ToolStripItem item)
        {
            if (item == null)
                return;

            var submenu = item.SubmenuItem();
            if (submenu != null)
                foreach (ToolStripItem subItem in submenu.DropDownItems)
                    subItem.DisposeToolStripItem();
            item.DisposeSingleToolStripItem();
        }
        /// <summary>
        /// Removes the click subscription added in CreateSingleToolStripItem and clears Tag; items
        /// whose Tag is not a model are left untouched.
        /// </summary>
        public static void DisposeSingleToolStripItem(this ToolStripItem item)
        {
            if (item == null)
                return;

            var model = item.Tag as MenuItemModel;

            if (model == null)
                return;
            if (!model.IsSeparator)
                model.UnsubscribeClick(item);
            item.Tag = null;
        }
        #endregion ToolStripItem
    }

    #endregion ToolStripItemHelper
}
