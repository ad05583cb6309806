using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Input;
using Common.Logging;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Selection;

namespace SyreLio.Core.UI.Tree
{
    /// <summary>
    /// Base model of the application's trees (workspace, solution, device, EtherCAT, IEC 61131).
    /// It holds the root node and the list the view binds to (TreeSettings), ties the nodes'
    /// Selected flags to a selection model, and raises the tree events that views and tools
    /// follow. Derived trees build the nodes (BuildTree) and override the hooks: images, marking,
    /// double click, key down and context menus.
    /// </summary>
    public class TreeModel : ITreeModel, INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TreeModel));

        protected TreeNodeModel _root;

        /// <summary>
        /// The selection model when it is a TreeSelectionModel (null otherwise).
        /// </summary>
        protected TreeSelectionModel _selection;

        private ISelectionModel _treeSelectionModel;
        private TreeNodeModel _selectionNode;
        private TreeSettings _treeSettings;
        private readonly List<string> _sortProperties = new List<string>();
        private ObservableCollection<MenuItemModel> _contextMenuList;
        private bool _showCheckBoxes;
        private bool _showTree = true;
        private bool _allowDragDrop;
        private bool _allowRightButtonSelection;
        private bool _allowHighlightSelection = true;
        private ICommand _keyDownCommand;

        public TreeModel()
        {
            DoubleClickCommand = new RelayCommand<TreeNodeModel>(DoubleClickCommandExecute);
        }

        #region Properties

        public TreeNodeModel Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged("Root");
            }
        }

        /// <summary>
        /// Sort keys and node list for the view.
        /// </summary>
        public TreeSettings TreeSettings
        {
            get { return _treeSettings; }
            set
            {
                _treeSettings = value;
                OnPropertyChanged("TreeSettings");
                OnPropertyChanged("TreeList");
            }
        }

        /// <summary>
        /// Top-level nodes shown by the view; null until TreeSettings is set.
        /// </summary>
        public BetterObservableCollectionUI<TreeNodeModel> TreeList
        {
            get { return _treeSettings != null ? _treeSettings.TreeList : null; }
        }

        public List<string> SortProperties
        {
            get { return _sortProperties; }
        }

        public bool ShowCheckBoxes
        {
            get { return _showCheckBoxes; }
            set
            {
                _showCheckBoxes = value;
                OnPropertyChanged("ShowCheckBoxes");
            }
        }

        public bool ShowTree
        {
            get { return _showTree; }
            set
            {
                _showTree = value;
                OnPropertyChanged("ShowTree");
            }
        }

        public bool AllowDragDrop
        {
            get { return _allowDragDrop; }
            set
            {
                _allowDragDrop = value;
                OnPropertyChanged("AllowDragDrop");
            }
        }

        public bool AllowRightButtonSelection
        {
            get { return _allowRightButtonSelection; }
            set
            {
                _allowRightButtonSelection = value;
                OnPropertyChanged("AllowRightButtonSelection");
            }
        }

        public bool AllowHighlightSelection
        {
            get { return _allowHighlightSelection; }
            set
            {
                _allowHighlightSelection = value;
                OnPropertyChanged("AllowHighlightSelection");
            }
        }

        public ObservableCollection<MenuItemModel> ContextMenuList
        {
            get { return _contextMenuList; }
            set
            {
                _contextMenuList = value;
                OnPropertyChanged("ContextMenuList");
            }
        }

        /// <summary>
        /// The node last selected in the tree (set when a node's Selected turns true).
        /// </summary>
        public TreeNodeModel SelectionNode
        {
            get { return _selectionNode; }
            set
            {
                _selectionNode = value;
                OnPropertyChanged("SelectionNode");
            }
        }

        public ISelectionModel TreeSelectionModel
        {
            get { return _treeSelectionModel; }
            set
            {
                if (_treeSelectionModel == value)
                {
                    return;
                }

                if (_treeSelectionModel != null)
                {
                    _treeSelectionModel.SelectionChanged -= TreeSelectionModel_SelectionChanged;
                }
                if (_selection != null)
                {
                    _selection.TreeNodeSelectionChanging -= Selection_TreeNodeSelectionChanging;
                }

                _treeSelectionModel = value;
                _selection = value as TreeSelectionModel;

                if (_treeSelectionModel != null)
                {
                    _treeSelectionModel.SelectionChanged += TreeSelectionModel_SelectionChanged;
                }
                if (_selection != null)
                {
                    _selection.TreeNodeSelectionChanging += Selection_TreeNodeSelectionChanging;
                }

                OnSelectionModelChanged(EventArgs.Empty);
                OnPropertyChanged("TreeSelectionModel");
            }
        }

        /// <summary>
        /// Bound by the view to key presses on the tree. Made on first use, so the model itself
        /// can be used where the WPF input assemblies are not loaded.
        /// </summary>
        public ICommand KeyDownCommand
        {
            get
            {
                if (_keyDownCommand == null)
                {
                    _keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDownCommandExecute);
                }
                return _keyDownCommand;
            }
        }

        /// <summary>
        /// Bound by the view to a double click on a node; derived trees may replace it.
        /// </summary>
        public ICommand DoubleClickCommand { get; set; }

        public TreeNodeModel this[string text]
        {
            get { return FindNodeByText(_root, text); }
        }

        #endregion

        #region Selection

        public virtual bool CanSelectNode(TreeNodeModel node, bool select)
        {
            if (node == null)
            {
                return false;
            }
            return _selection == null || _selection.CanSelectNode(node, select);
        }

        /// <summary>
        /// Whether the selection filter accepts the node, without raising events; used to set
        /// the nodes' Enabled flag.
        /// </summary>
        public bool CanSelectNode(TreeNodeModel node)
        {
            if (node == null)
            {
                return false;
            }
            if (_selection == null || _selection.SelectionFilter == null)
            {
                return true;
            }
            return _selection.SelectionFilter.AcceptSelection(node.NodeType, node.Text, node);
        }

        public virtual void ApplySelection(IList<TreeNodeModel> selectedNodes, TreeNodeModel selected)
        {
            if (_selection != null)
            {
                _selection.ApplySelection(selectedNodes, selected);
            }
            else if (_treeSelectionModel != null)
            {
                _treeSelectionModel.SelectItem(selected, false);
            }
        }

        public bool SelectNode(TreeNodeModel node, bool select)
        {
            if (node == null || _treeSelectionModel == null)
            {
                return false;
            }
            return select
                ? _treeSelectionModel.SelectItem(node, true, false)
                : _treeSelectionModel.UnselectItem(node, true, false);
        }

        public bool CheckNode(TreeNodeModel node, bool check)
        {
            if (node == null)
            {
                return false;
            }
            node.IsChecked = check;
            return node.IsChecked == check;
        }

        /// <summary>
        /// Sets every node's Enabled flag from CanSelectNode, down the whole subtree.
        /// </summary>
        public void UpdateEnableNodes(IEnumerable<TreeNodeModel> nodes)
        {
            if (nodes == null)
            {
                return;
            }
            foreach (TreeNodeModel node in nodes)
            {
                if (node == null)
                {
                    continue;
                }
                node.Enabled = CanSelectNode(node);
                UpdateEnableNodes(node.Children);
            }
        }

        /// <summary>
        /// Handler that derived trees attach to their nodes' TreeNodeModelSelectedChangedEvent:
        /// the node becomes the SelectionNode and the selection model's current item, then the
        /// nodes are marked.
        /// </summary>
        protected void node_TreeNodeModelSelectedChangedEvent(TreeNodeModel selectedNode)
        {
            if (selectedNode == null)
            {
                return;
            }

            TreeNodeModel oldNode = SelectionNode;
            SelectionNode = selectedNode;

            if (_treeSelectionModel != null && !ReferenceEquals(_treeSelectionModel.SelectedItem, selectedNode))
            {
                _treeSelectionModel.SelectItem(selectedNode, true, false);
            }

            TreeNodeModel selectionItem = _treeSelectionModel != null ? _treeSelectionModel.SelectedItem as TreeNodeModel : null;
            SetMarkedNode(selectedNode, oldNode, selectionItem, selectionItem != null ? selectionItem.NodeType : selectedNode.NodeType);
        }

        /// <summary>
        /// Marks the newly selected node and unmarks the previous one (which is also unselected
        /// when the tree selects one node at a time).
        /// </summary>
        public virtual void SetMarkedNode(TreeNodeModel newNode, TreeNodeModel oldNode, TreeNodeModel treeSelectionNode, TreeNodeType treeSelectionNodeType)
        {
            if (newNode == oldNode)
            {
                return;
            }
            if (oldNode != null)
            {
                oldNode.Marked = false;
                if (_treeSelectionModel == null || !_treeSelectionModel.IsMultiSelect)
                {
                    oldNode.Selected = false;
                }
            }
            if (newNode != null)
            {
                newNode.Marked = true;
            }
        }

        /// <summary>
        /// Drops a selected item that is no longer in the tree.
        /// </summary>
        protected virtual void CheckSelectionSelectedItem()
        {
            if (_selection != null && _selection.SelectedItem != null && !IsNodeInTree(_root, _selection.SelectedItem))
            {
                _selection.Clear(true);
            }
        }

        protected bool IsNodeInTree(TreeNodeModel root, TreeNodeModel node)
        {
            if (root == null || node == null)
            {
                return false;
            }
            if (root == node)
            {
                return true;
            }
            if (root.Children != null)
            {
                foreach (TreeNodeModel child in root.Children)
                {
                    if (IsNodeInTree(child, node))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void TreeSelectionModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnTreeNodeSelectionChanged(new TreeNodeModelEventArgs(e.Item as TreeNodeModel, e.Selected));
        }

        private void Selection_TreeNodeSelectionChanging(object sender, TreeNodeModelCancelEventArgs e)
        {
            OnTreeNodeSelectionChanging(e);
        }

        #endregion

        #region ISelectionProvider<TreeNodeModel>

        /// <summary>
        /// The tree's selection model serves tree nodes; other types have none here.
        /// </summary>
        public ISelectionModel GetSelectionModel(Type type)
        {
            if (type != null && typeof(TreeNodeModel).IsAssignableFrom(type))
            {
                return _treeSelectionModel;
            }
            return null;
        }

        public event EventHandler SelectionModelChanged;

        protected virtual void OnSelectionModelChanged(EventArgs e)
        {
            if (SelectionModelChanged != null)
            {
                SelectionModelChanged(this, e);
            }
        }

        public void RegisterHandler(EventHandler<SelectionChangedEventArgs> selectionChangeHandler)
        {
            RegisterHandler(selectionChangeHandler, null);
        }

        public void RegisterHandler(EventHandler<SelectionChangedEventArgs> selectionChangeHandler,
                                    EventHandler<SelectionChangingEventArgs> selectionChangingHandler)
        {
            if (_treeSelectionModel == null)
            {
                return;
            }
            if (selectionChangeHandler != null)
            {
                _treeSelectionModel.SelectionChanged += selectionChangeHandler;
            }
            if (selectionChangingHandler != null)
            {
                _treeSelectionModel.SelectionChanging += selectionChangingHandler;
            }
        }

        public void UnregisterHandlers(EventHandler<SelectionChangedEventArgs> selectionChangeHandler,
                                       EventHandler<SelectionChangingEventArgs> selectionChangingHandler)
        {
            if (_treeSelectionModel == null)
            {
                return;
            }
            if (selectionChangeHandler != null)
            {
                _treeSelectionModel.SelectionChanged -= selectionChangeHandler;
            }
            if (selectionChangingHandler != null)
            {
                _treeSelectionModel.SelectionChanging -= selectionChangingHandler;
            }
        }

        #endregion

        #region Building

        /// <summary>
        /// Creates an empty root node when there is none.
        /// </summary>
        public virtual void InitRoot()
        {
            Root = new TreeNodeModel();
            Root.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            Root.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            UpdateRoot();
        }

        public virtual void UpdateRoot()
        {
            if (Root == null)
            {
                InitRoot();
            }
        }

        /// <summary>
        /// Derived trees create their nodes here; the base tree only announces the change.
        /// </summary>
        public virtual void BuildTree()
        {
            OnTreeChanged(EventArgs.Empty);
        }

        public virtual void RefreshNode(TreeNodeModel node)
        {
            if (node != null)
            {
                OnTreeNodeChanged(new TreeNodeModelEventArgs(node, node.Selected));
            }
        }

        public void PrintTree()
        {
            if (!log.IsDebugEnabled)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            AppendNode(text, _root, 0);
            log.Debug(text.ToString());
        }

        private static void AppendNode(StringBuilder text, TreeNodeModel node, int level)
        {
            if (node == null)
            {
                return;
            }
            text.AppendLine(new string(' ', level * 2) + node.Text + " [" + node.NodeType + "]");
            if (node.Children != null)
            {
                foreach (TreeNodeModel child in node.Children)
                {
                    AppendNode(text, child, level + 1);
                }
            }
        }

        /// <summary>
        /// Finds a node by its directory: the node texts from the root down joined with '\'
        /// ("Root\Axis\X"). The root's own text may be left out.
        /// </summary>
        public TreeNodeModel FindNodeModelByDirectory(string nodeDirectory)
        {
            if (_root == null || string.IsNullOrEmpty(nodeDirectory))
            {
                return null;
            }

            string[] names = nodeDirectory.Split('\\');
            TreeNodeModel node = _root;
            int index = names[0] == _root.Text ? 1 : 0;
            for (; index < names.Length && node != null; index++)
            {
                TreeNodeModel found = null;
                if (node.Children != null)
                {
                    foreach (TreeNodeModel child in node.Children)
                    {
                        if (child != null && child.Text == names[index])
                        {
                            found = child;
                            break;
                        }
                    }
                }
                node = found;
            }
            return node;
        }

        private static TreeNodeModel FindNodeByText(TreeNodeModel node, string text)
        {
            if (node == null)
            {
                return null;
            }
            if (node.Text == text)
            {
                return node;
            }
            if (node.Children != null)
            {
                foreach (TreeNodeModel child in node.Children)
                {
                    TreeNodeModel found = FindNodeByText(child, text);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Images

        /// <summary>
        /// Name of the node's image in the tree image list.
        /// </summary>
        public virtual string GetLeftImage(TreeNodeModel nodeModel)
        {
            if (nodeModel == null)
            {
                return "";
            }
            return Enum.IsDefined(typeof(TreeImageIndices), nodeModel.ImageIndex)
                ? ((TreeImageIndices)nodeModel.ImageIndex).ToString()
                : "";
        }

        /// <summary>
        /// Image name, or an icon file name with isLocalImage set.
        /// </summary>
        public virtual string GetLeftImage(TreeNodeModel nodeModel, out bool isLocalImage)
        {
            isLocalImage = false;
            return GetLeftImage(nodeModel);
        }

        /// <summary>
        /// Status image on the right of a node; none by default.
        /// </summary>
        public virtual string GetRightImage(TreeNodeModel nodeModel)
        {
            return "";
        }

        #endregion

        #region User actions

        public bool CanDragNode(TreeNodeModel node)
        {
            if (!AllowDragDrop || node == null)
            {
                return false;
            }
            TreeNodeModelCancelEventArgs e = new TreeNodeModelCancelEventArgs(node, node.Selected);
            OnTreeNodeBeginDrag(e);
            return !e.Cancel;
        }

        public bool CanDropNode(TreeNodeModel dragNode, TreeNodeModel dropNode)
        {
            if (!AllowDragDrop || dragNode == null || dropNode == null)
            {
                return false;
            }
            TreeNodeModelDragDropEventArgs e = new TreeNodeModelDragDropEventArgs(dragNode, dropNode);
            OnTreeNodeDragOver(e);
            if (e.Cancel)
            {
                return false;
            }
            BooleanEventArgs allow = new BooleanEventArgs(true);
            OnAllowDrop(allow);
            return allow.Value;
        }

        public void DropNode(TreeNodeModel dragNode, TreeNodeModel dropNode)
        {
            if (AllowDragDrop && dragNode != null && dropNode != null)
            {
                OnTreeNodeDrop(new TreeNodeModelDragDropEventArgs(dragNode, dropNode));
            }
        }

        public void DoubleClickNode(TreeNodeModel node)
        {
            DoubleClickCommandExecute(node);
        }

        public virtual void DoubleClickCommandExecute(TreeNodeModel node)
        {
        }

        public virtual void KeyDownCommandExecute(KeyEventArgs e)
        {
        }

        public virtual bool OnKeyDown(TreeNodeModel node, IntPtr keyChar)
        {
            return false;
        }

        /// <summary>
        /// Selects the node under the mouse when right-button selection is allowed.
        /// </summary>
        public virtual bool OnRightButtonDown(TreeNodeModel node, Point point)
        {
            if (node == null || !AllowRightButtonSelection || _treeSelectionModel == null)
            {
                return false;
            }
            return _treeSelectionModel.SelectItem(node, false);
        }

        /// <summary>
        /// Gives the node its own copy of the tree's context menu.
        /// </summary>
        public virtual void UpdateContextMenuExecute(TreeNodeModel node)
        {
            if (node != null && ContextMenuList != null)
            {
                node.updatecontextMenuList(new List<MenuItemModel>(ContextMenuList));
            }
        }

        #endregion

        #region Events

        public event EventHandler<TreeNodeModelEventArgs> TreeNodeAdded;
        public event EventHandler<TreeNodeModelEventArgs> TreeNodeRemoved;
        public event EventHandler<TreeNodeModelEventArgs> TreeNodeChanged;
        public event EventHandler TreeChanged;
        public event EventHandler<TreeNodeModelEventArgs> TreeNodeSelectionChanged;
        public event EventHandler<TreeNodeModelCancelEventArgs> TreeNodeSelectionChanging;
        public event EventHandler TreeExpandAll;
        public event EventHandler<BooleanEventArgs> AllowDrop;
        public event EventHandler<TreeNodeModelExpandEventArgs> TreeNodeExpanded;
        public event EventHandler<TreeNodeModelCancelEventArgs> TreeNodeBeginDrag;
        public event EventHandler<TreeNodeModelDragDropEventArgs> TreeNodeDragOver;
        public event EventHandler<TreeNodeModelDragDropEventArgs> TreeNodeDrop;

        protected virtual void OnTreeNodeAdded(TreeNodeModelEventArgs e)
        {
            if (TreeNodeAdded != null)
            {
                TreeNodeAdded(this, e);
            }
        }

        protected virtual void OnTreeNodeRemoved(TreeNodeModelEventArgs e)
        {
            if (TreeNodeRemoved != null)
            {
                TreeNodeRemoved(this, e);
            }
        }

        protected virtual void OnTreeNodeChanged(TreeNodeModelEventArgs e)
        {
            if (TreeNodeChanged != null)
            {
                TreeNodeChanged(this, e);
            }
        }

        protected virtual void OnTreeChanged(EventArgs e)
        {
            if (TreeChanged != null)
            {
                TreeChanged(this, e);
            }
        }

        protected virtual void OnTreeNodeSelectionChanged(TreeNodeModelEventArgs e)
        {
            if (TreeNodeSelectionChanged != null)
            {
                TreeNodeSelectionChanged(this, e);
            }
        }

        protected virtual void OnTreeNodeSelectionChanging(TreeNodeModelCancelEventArgs e)
        {
            if (TreeNodeSelectionChanging != null)
            {
                TreeNodeSelectionChanging(this, e);
            }
        }

        protected virtual void OnTreeExpandAll(EventArgs e)
        {
            if (TreeExpandAll != null)
            {
                TreeExpandAll(this, e);
            }
        }

        protected virtual void OnAllowDrop(BooleanEventArgs e)
        {
            if (AllowDrop != null)
            {
                AllowDrop(this, e);
            }
        }

        protected virtual void OnTreeNodeExpanded(TreeNodeModelExpandEventArgs e)
        {
            if (TreeNodeExpanded != null)
            {
                TreeNodeExpanded(this, e);
            }
        }

        protected virtual void OnTreeNodeBeginDrag(TreeNodeModelCancelEventArgs e)
        {
            if (TreeNodeBeginDrag != null)
            {
                TreeNodeBeginDrag(this, e);
            }
        }

        protected virtual void OnTreeNodeDragOver(TreeNodeModelDragDropEventArgs e)
        {
            if (TreeNodeDragOver != null)
            {
                TreeNodeDragOver(this, e);
            }
        }

        protected virtual void OnTreeNodeDrop(TreeNodeModelDragDropEventArgs e)
        {
            if (TreeNodeDrop != null)
            {
                TreeNodeDrop(this, e);
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
