/*
 * Wraps quick-settings tree data in check-box view-model nodes, building the whole subtree
 * recursively from a TreeCaption. Each constructor turns its category's items into child nodes
 * chosen by item type. TreeLevel2Caption nodes are leaves with an empty child list, and
 * TreeElement nodes get no child list at all. Setting IsChecked true first unchecks any checked
 * sibling. Nodes with a child list then report the change to ToolModel as an event whose type is
 * picked from the parent's name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Elements;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using SyreLio.Controls.ViewModel;
using Common.Logging;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// 编辑器中显示的Node
    /// </summary>
    class EtherCATQuickSettingsApplayTreeNodeModel : TreeNodeViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATQuickSettingsApplayTreeNodeModel));

        /// <summary>
        /// Set by the creating parent: true for element and level-one children, false for captions
        /// and level-two captions.
        /// </summary>
        public bool ShowCheckBox { get; set; }

        public NamedElement Element { get; set; }

        public EtherCATConfigToolModel ToolModel { get; set; }

        /// <summary>
        /// FmmuList and InitCmdsMailboxList are copied only by the TreeLevel1Caption constructor
        /// and stay null on other node kinds.
        /// </summary>
        public List<string> FmmuList { get; set; }

        public List<InitCmdsMailbox> InitCmdsMailboxList { get; set; }
       
        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                // Every child of the parent, this node included, must be this node type or the
                // foreach cast throws. Siblings are cleared through the setter, so each one may
                // raise its own event.
                if (value && Parent != null && Parent.Children!=null)
                {
                    foreach (EtherCATQuickSettingsApplayTreeNodeModel child in Parent.Children)
                    {
                        if (child.IsChecked)
                        {
                            child.IsChecked = false;
                        }
                    }
                }
                isChecked = value;
                OnPropertyChanged("IsChecked");

                // Nodes without a child list stop here without raising the quick-settings event.
                if (Children == null)
                    return;

                {
                    // The parent's name picks the type: Resources.Input gives Input,
                    // Resources.User_Init gives UserInit, and any other name gives Output. Parent
                    // must be non-null at this point.
                    string temp = ((EtherCATQuickSettingsApplayTreeNodeModel)Parent).Name;
                    var type = InOutputType.Output;
                    if (temp.Equals(Resources.Input))
                    {
                        type = InOutputType.Input;
                    }

                    if (temp.Equals(Resources.User_Init))
                    {
                        type = InOutputType.UserInit;
                    }

                    ToolModel.InvokeQuickSettingsSelectedDeviceTypeEvent(new TypeParameterEventArgs(
                                    type, isChecked));
                }
            }
        }

        /// <summary> 
        /// Cnstructor for categories. 
        /// </summary> 
        public EtherCATQuickSettingsApplayTreeNodeModel(TreeCaption category) : this(category, null)
        {
            ToolModel = category.ToolModel;
        }

        /// <summary> 
        /// Cnstructor for categories. 
        /// </summary> 
        public EtherCATQuickSettingsApplayTreeNodeModel(TreeCaption category, EtherCATQuickSettingsApplayTreeNodeModel parent)
            : base(parent)
        {
            Element = category;
            ToolModel = category.ToolModel;
            Log.Debug("2 Create Name-"+Name);
            ShowCheckBox = false;
            // Elements and level-one captions become check-box children and captions do not;
            // TreeLevel2Caption items are dropped here, since only the level-one constructor turns
            // them into nodes.
            IList<TreeNodeViewModel> children = new List<TreeNodeViewModel>();
            foreach (ITreeItem item in category.Items)
            {
                if (item is TreeElement)
                {
                    // The initializer supplies ToolModel because the TreeElement constructor does
                    // not set it.
                    children.Add(new EtherCATQuickSettingsApplayTreeNodeModel(item as TreeElement, this) {ShowCheckBox = true,ToolModel = category.ToolModel});
                }
                else if (item is TreeCaption)
                {
                    children.Add(new EtherCATQuickSettingsApplayTreeNodeModel(item as TreeCaption, this) { ShowCheckBox = false});
                }
                else if (item is TreeLevel1Caption)
                {
                    children.Add(new EtherCATQuickSettingsApplayTreeNodeModel(item as TreeLevel1Caption, this) { ShowCheckBox = true });
                }
            }
            _children = new ReadOnlyCollection<TreeNodeViewModel>(children);
        }

        public EtherCATQuickSettingsApplayTreeNodeModel(TreeLevel1Caption category, EtherCATQuickSettingsApplayTreeNodeModel parent) : base(parent)
        {
            Element = category;
            FmmuList = category.FmmuList;
            InitCmdsMailboxList = category.InitCmdsMailboxList;

            Log.Debug("3 Create Name-" + Name);
            ToolModel = category.ToolModel;
            IList<TreeNodeViewModel> children = new List<TreeNodeViewModel>();
            foreach (ITreeItem item in category.Items)
            {
                if (item is TreeElement)
                {
                    children.Add(new EtherCATQuickSettingsApplayTreeNodeModel(item as TreeElement, this) { ShowCheckBox = true, ToolModel = category.ToolModel });
                }
                else if (item is TreeCaption)
                {
                    children.Add(new EtherCATQuickSettingsApplayTreeNodeModel(item as TreeCaption, this) { ShowCheckBox = false});
                }
                else if (item is TreeLevel1Caption)
                {
                    children.Add(new EtherCATQuickSettingsApplayTreeNodeModel(item as TreeLevel1Caption, this) { ShowCheckBox = true });
                }
                else if (item is TreeLevel2Caption)
                {
                    var level2Caption = item as TreeLevel2Caption;
                    // The initializer writes the isChecked field, not the property, so the stored
                    // Checked state is copied without unchecking siblings or raising the event
                    // during construction. It runs after the constructor, so its values replace
                    // those the constructor set.
                    var caption = new EtherCATQuickSettingsApplayTreeNodeModel(level2Caption, this)
                    {
                        ShowCheckBox = false,
                        isChecked = level2Caption.Checked,
                        ToolModel = level2Caption.ToolModel
                    };
                    children.Add(caption);
                }
            }
            _children = new ReadOnlyCollection<TreeNodeViewModel>(children);
        }

        public EtherCATQuickSettingsApplayTreeNodeModel(TreeLevel2Caption category, EtherCATQuickSettingsApplayTreeNodeModel parent)
            : base(parent)
        {
            Element = category;

            Log.Debug("4 Create Name-" + Name);
            ToolModel = category.ToolModel;
            IList<TreeNodeViewModel> children = new List<TreeNodeViewModel>();
            // The list is empty but non-null, so checking a level-two node still reaches the
            // event.
            _children = new ReadOnlyCollection<TreeNodeViewModel>(children);
        }


        /// <summary> 
        /// Constructor for commands 
        /// </summary> 
        public EtherCATQuickSettingsApplayTreeNodeModel(TreeElement command, EtherCATQuickSettingsApplayTreeNodeModel parent) : base(parent)
        {
            Log.Debug("5 Create Name-" + Name);
            Element = command;
        }

        public string Name
        {
            // Without an Element the name reads "###" and assignments are ignored.
            get { return Element == null ? "###" : Element.Name; }
            set { if (Element != null) Element.Name = value; }
        }
    }
}
