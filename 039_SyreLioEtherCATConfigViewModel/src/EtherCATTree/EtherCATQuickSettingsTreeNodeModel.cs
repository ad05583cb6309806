/*
 * Builds a tree of check-box view-model nodes over caption and element items, and turns check
 * changes into one selected-device event on the tool model. The constructors wrap one item each
 * and build child nodes from its Items recursively, taking the initial check state and tool model
 * only from level-2 captions. Checking a node clears checks on other nodes at the same depth under
 * its grandparent, may check its parent, and pushes the new state down to its children. The
 * selection is then found by matching the names of checked nodes against the configured slave
 * list. IsChangedByParent is raised around assignments made for another node, so a node set by its
 * parent does not push the state down again.
 */
using Common.Logging;
using SyreLio.Core.Base.Elements;
using SyreLio.EtherCAT;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Controls.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// A view model on a tree node in a tree-view.
    /// </summary>
    public class EtherCATQuickSettingsTreeNodeModel : TreeNodeViewModel
    {
        /// <summary>
        /// Shared by all nodes. Each constructor logs the node's Name at debug level, with a
        /// numeric prefix that tells which constructor ran.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATQuickSettingsTreeNodeModel));
        /// <summary>
        /// Set by the creating constructor through object initializers: true for element and
        /// level-2 caption nodes, false for level-1 captions, and left at its default for plain
        /// captions.
        /// </summary>
        public bool ShowCheckBox { get; set; }

        /// <summary>
        /// Backing store for IsChecked, where null is a third, indeterminate state. Constructors
        /// write it directly for level-2 captions, which skips the setter's cascading and event
        /// logic.
        /// </summary>
        private bool? isChecked;

        public NamedElement Element { get; set; }

        /// <summary>
        /// Constructors assign it only for level-2 caption nodes, from the caption's ToolModel.
        /// Other nodes keep null unless it is set from outside, and BuildApplayTree does nothing
        /// with a null tool model.
        /// </summary>
        public EtherCATConfigToolModel ToolModel { get; set; }


        /// <summary>
        /// Raised around assignments made for another node, so the receiving node stores the new
        /// state without pushing it to its own children. It is reset to false right after each such
        /// assignment.
        /// </summary>
        public bool IsChangedByParent { get; set; }

        public bool? IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Setting true first walks the grandparent's children and then their children,
                // which is every node at this node's depth, so the node needs two ancestors. Each
                // assignment inside the walk runs this setter again on the other node.
                EtherCATQuickSettingsTreeNodeModel parent = this.Parent as EtherCATQuickSettingsTreeNodeModel;

                if (value != null && value == true)
                {
                    foreach (EtherCATQuickSettingsTreeNodeModel slaveNode in this.Parent.Parent.Children)
                    {
                        foreach (EtherCATQuickSettingsTreeNodeModel treeNode in slaveNode.Children)
                        {
                            // A node with children is unchecked together with any checked
                            // children. This node is included when it has children, and its own
                            // true state is stored only after the loop.
                            if (treeNode.Children != null && treeNode.Children.Count > 0)
                            {
                                if (treeNode.IsChecked != null)
                                {
                                    if (treeNode.IsChecked == true)
                                    {
                                        treeNode.IsChecked = false;
                                    }
                                }
                                foreach (EtherCATQuickSettingsTreeNodeModel item in treeNode.Children)
                                {
                                    if (item.IsChecked != null)
                                    {
                                        if (item.IsChecked == true)
                                        {
                                            item.IsChecked = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Childless nodes are unchecked only when they hang under a
                                // different parent, so checked siblings under the same parent stay
                                // checked.
                                if (treeNode.Parent != parent)
                                {
                                    if (treeNode.IsChecked != null)
                                    {
                                        if (treeNode.IsChecked == true)
                                        {
                                            treeNode.IsChecked = false;
                                        }
                                    }
                                }

                                // Any childless node met in the walk makes this node's parent
                                // checked if it is false. The flag stops the parent from pushing
                                // true onto all its children, but the parent's setter still runs
                                // its own clearing walk and recomputes its selection.
                                if (parent != null)
                                {
                                    if (parent.IsChecked != null && parent.IsChecked == false)
                                    {
                                        parent.IsChangedByParent = true;
                                        parent.IsChecked = true;
                                        parent.IsChangedByParent = false;
                                    }
                                }
                            }

                        }
                    }

                }

                // The state is stored and announced before anything else. A null value stops here,
                // with no device event.
                isChecked = value;
                OnPropertyChanged("IsChecked");

                if (isChecked == null)
                {
                    return;
                }

                // A default parameter that this class never fills; it is sent only when a node
                // with children is unchecked.
                DeviceParameter deviceParameter = new DeviceParameter();

                // For a leaf, the selection is recomputed from the parent's children, so it
                // reflects all checked siblings and not just this node.
                if (Children == null || Children.Count == 0)
                {
                    if (parent != null)
                    {
                        BuildApplayTree(ToolModel, parent.Children);
                    }
                }
                else
                {
                    // Unless the change came from the parent, the new state is copied down to each
                    // child. Each child's setter then recomputes the selection from its siblings.
                    if (!IsChangedByParent)
                    {
                        foreach (EtherCATQuickSettingsTreeNodeModel item in Children)
                        {
                            item.IsChangedByParent = true;
                            item.IsChecked = isChecked;
                            item.IsChangedByParent = false;
                        }
                    }

                    // isChecked cannot be null here, so this branch runs when the node is
                    // unchecked, and listeners get an event with the default parameter.
                    if (isChecked == null || value.Value == false)
                    {
                        ToolModel.InvokeQuickSettingsSelectedDeviceTypeEvent(new DeviceParameterEventArgs(deviceParameter));
                        return;
                    }

                    // For a checked node with children, the selection comes from its checked
                    // children.
                    BuildApplayTree(ToolModel, this.Children);
                }



            }
        }

        /// <summary>
        /// For each checked child, finds the first slave config whose SlaveName equals the child's
        /// Name and copies its vendor name, product code and revision number. Later matches
        /// overwrite earlier ones, so with A and B both checked and matched, the event carries B's
        /// values. With no match it still raises the event, with an unfilled parameter; only a
        /// missing tool model, ConfigMain or slave list stops it.
        /// </summary>
        private void BuildApplayTree(EtherCATConfigToolModel toolModel, ReadOnlyCollection<TreeNodeViewModel> children)
        {
            if (toolModel == null || toolModel.ConfigMain == null || toolModel.ConfigMain.SlaveConfigList == null)
            {
                return;
            }
            DeviceParameter deviceParameter = new DeviceParameter();

            foreach (EtherCATQuickSettingsTreeNodeModel item in children)
            {
                if (item.IsChecked != null && item.IsChecked == true)
                {
                    foreach (SyreLio.EtherCAT.ConfigurationFile.SlaveConfig slaveConfig in toolModel.ConfigMain.SlaveConfigList)
                    {
                        if (slaveConfig.SlaveMain.SlaveName.Equals(item.Name))
                        {
                            deviceParameter.VendorName = slaveConfig.SlaveMain.VendorName;
                            deviceParameter.ProductCode = slaveConfig.SlaveMain.ProductCode;
                            deviceParameter.RevisionNo = slaveConfig.SlaveMain.RevisionNumber;
                            break;
                        }
                    }
                }
            }

            toolModel.InvokeQuickSettingsSelectedDeviceTypeEvent(new DeviceParameterEventArgs(deviceParameter));
        }

        /// <summary>
        /// Creates an instance with the supplied model.
        /// </summary>
        /// <param name="category">The caption that is wrapped.</param>
        public EtherCATQuickSettingsTreeNodeModel(TreeCaption category)
            : this(category, null)
        {
            // Runs after the chained constructor has built the whole subtree, so this line is
            // logged after all descendants.
            Log.Debug("1 Create Name-" + Name);

        }

        /// <summary>
        /// Wraps a caption and builds a child node for each item by its runtime type, skipping
        /// items of any other type. Object initializers run after each child's constructor, so
        /// flags such as ShowCheckBox are not yet set while the child builds its own children.
        /// </summary>
        public EtherCATQuickSettingsTreeNodeModel(TreeCaption category, EtherCATQuickSettingsTreeNodeModel parent)
            : base(parent)
        {
            Element = category;
            Log.Debug("2 Create Name-" + Name);
            IList<TreeNodeViewModel> nodes = new List<TreeNodeViewModel>();
            foreach (ITreeItem item in category.Items)
            {
                if (item is TreeElement)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeElement, this) { ShowCheckBox = true, IsExpanded = true });
                }
                else if (item is TreeCaption)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeCaption, this) { IsExpanded = true });
                }
                else if (item is TreeLevel1Caption)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeLevel1Caption, this) { ShowCheckBox = false, IsExpanded = true });
                }
                else if (item is TreeLevel2Caption)
                {
                    TreeLevel2Caption category2 = item as TreeLevel2Caption;
                    // A level-2 caption brings its initial check state and tool model. They are
                    // written without going through the IsChecked setter, so building the tree
                    // raises no events and no cascades.
                    EtherCATQuickSettingsTreeNodeModel model = new EtherCATQuickSettingsTreeNodeModel(category2, this) { ShowCheckBox = true, isChecked = category2.Checked, ToolModel = category2.ToolModel, IsExpanded = true };
                    nodes.Add(model);
                }
            }
            // Replaces the base children with a fixed read-only list. The IsChecked setter treats
            // a node with no children as a leaf.
            this._children = new ReadOnlyCollection<TreeNodeViewModel>(nodes);
        }
        /// <summary>
        /// Uses the same item mapping as the caption constructor, for a level-1 caption.
        /// </summary>
        public EtherCATQuickSettingsTreeNodeModel(TreeLevel1Caption category, EtherCATQuickSettingsTreeNodeModel parent)
            : base(parent)
        {
            Element = category;
            Log.Debug("3 Create Name-" + Name);
            IList<TreeNodeViewModel> nodes = new List<TreeNodeViewModel>();
            foreach (ITreeItem item in category.Items)
            {
                if (item is TreeElement)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeElement, this) { ShowCheckBox = true, IsExpanded = true });
                }
                else if (item is TreeCaption)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeCaption, this) { IsExpanded = true });
                }
                else if (item is TreeLevel1Caption)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeLevel1Caption, this) { ShowCheckBox = false, IsExpanded = true });
                }
                else if (item is TreeLevel2Caption)
                {
                    TreeLevel2Caption category2 = item as TreeLevel2Caption;
                    EtherCATQuickSettingsTreeNodeModel model = new EtherCATQuickSettingsTreeNodeModel(category2, this) { ShowCheckBox = true, isChecked = category2.Checked, ToolModel = category2.ToolModel, IsExpanded = true };
                    nodes.Add(model);
                }
            }
            this._children = new ReadOnlyCollection<TreeNodeViewModel>(nodes);
        }

        /// <summary>
        /// Uses the same mapping again, for a level-2 caption. Its own check state and tool model
        /// are set by whatever code creates it.
        /// </summary>
        public EtherCATQuickSettingsTreeNodeModel(TreeLevel2Caption category, EtherCATQuickSettingsTreeNodeModel parent)
            : base(parent)
        {
            Element = category;
            Log.Debug("4 Create Name-" + Name);
            IList<TreeNodeViewModel> nodes = new List<TreeNodeViewModel>();
            foreach (ITreeItem item in category.Items)
            {
                if (item is TreeElement)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeElement, this) { ShowCheckBox = true, IsExpanded = true });
                }
                else if (item is TreeCaption)
                {
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeCaption, this) { IsExpanded = true });
                }
                else if (item is TreeLevel1Caption)
                {

                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(item as TreeLevel1Caption, this) { ShowCheckBox = false, IsExpanded = true });
                }
                else if (item is TreeLevel2Caption)
                {
                    TreeLevel2Caption category2 = item as TreeLevel2Caption;
                    nodes.Add(new EtherCATQuickSettingsTreeNodeModel(category2, this) { ShowCheckBox = true, isChecked = category2.Checked, ToolModel = category2.ToolModel, IsExpanded = true });
                }
            }
            this._children = new ReadOnlyCollection<TreeNodeViewModel>(nodes);
        }
        /// <summary>
        /// Assigns no children itself, so the IsChecked setter handles the node as a leaf whenever
        /// Children is null or empty.
        /// </summary>
        public EtherCATQuickSettingsTreeNodeModel(TreeElement command, EtherCATQuickSettingsTreeNodeModel parent)
            : base(parent)
        {
            Element = command;
            Log.Debug("5 Create Name-" + Name);
        }
        /// <summary>
        /// Matched against slave names in BuildApplayTree. With no Element, the getter returns a
        /// fixed placeholder and the setter does nothing.
        /// </summary>
        public string Name
        {
            get
            {
                if (Element == null)
                {
                    return "###";
                }
                else return Element.Name;
            }
            set
            {
                if (Element != null)
                {
                    Element.Name = value;
                }
            }
        }
    }
}
