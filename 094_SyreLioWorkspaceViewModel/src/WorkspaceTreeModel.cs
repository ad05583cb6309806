using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.Logging;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.Workspace.ViewModel
{
    /// <summary>
    /// The workspace tree: a root node for the workspace and one node per target of the
    /// workspace. Controllers and direct access drives stand under the root; the axes and groups
    /// of a controller's network stand under the controller's node. The tree follows the
    /// workspace (targets added, removed, renamed, connected) and keeps the workspace's expand
    /// state. With check boxes shown, checking a node raises SelectedTargetsChanged with the node
    /// as sender.
    /// </summary>
    public class WorkspaceTreeModel : TreeModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WorkspaceTreeModel));

        private WorkspaceModel _workspace;

        /// <summary>
        /// Raised when a node's check state changed; the sender is the node.
        /// </summary>
        public event EventHandler SelectedTargetsChanged;

        /// <summary>
        /// Raised when the tree has been built again from the workspace.
        /// </summary>
        public event EventTreeLoaded TreeLoaded;

        /// <summary>
        /// Run by the view on a right-click: gives the node the tree's menu items that it shows.
        /// </summary>
        public RelayCommand<TreeNodeModel> UpdateContextMenuCommand { get; set; }

        /// <summary>
        /// Builds the tree of the application's current workspace.
        /// </summary>
        public WorkspaceTreeModel()
        {
            UpdateContextMenuCommand = new RelayCommand<TreeNodeModel>(UpdateContextMenuExecute);
            PropertyChanged += WorkspaceTreeModel_PropertyChanged;
            Workspace = MainModel.Instance.Workspace;
        }

        /// <summary>
        /// The workspace shown. Setting it moves the handlers from the old workspace to the new
        /// one and builds the tree when the new one is loaded; null leaves the tree as it is,
        /// detached from any workspace.
        /// </summary>
        public WorkspaceModel Workspace
        {
            get { return _workspace; }
            set
            {
                if (_workspace != null)
                {
                    _workspace.LoadedChanged -= Workspace_LoadedChanged;
                    _workspace.AddTargetEvent -= Workspace_AddTarget;
                    _workspace.RemoveTargetEvent -= Workspace_RemoveTarget;
                    _workspace.ChangeStatusEvent -= Workspace_TargetChanged;
                    _workspace.ChangeTargetEvent -= Workspace_TargetChanged;
                    _workspace.RefreshWorkspaceTreeEvent -= Workspace_RefreshWorkspaceTree;
                    _workspace.RefreshWorkspaceTreeAdditionalDataEvent -= Workspace_RefreshAdditionalData;
                    _workspace.TargetNameChanged -= Workspace_TargetNameChanged;
                    _workspace.SaveWorkspaceExpandStateEvent -= SaveExpandState;
                }

                _workspace = value;

                if (_workspace != null)
                {
                    _workspace.LoadedChanged += Workspace_LoadedChanged;
                    _workspace.AddTargetEvent += Workspace_AddTarget;
                    _workspace.RemoveTargetEvent += Workspace_RemoveTarget;
                    _workspace.ChangeStatusEvent += Workspace_TargetChanged;
                    _workspace.ChangeTargetEvent += Workspace_TargetChanged;
                    _workspace.RefreshWorkspaceTreeEvent += Workspace_RefreshWorkspaceTree;
                    _workspace.RefreshWorkspaceTreeAdditionalDataEvent += Workspace_RefreshAdditionalData;
                    _workspace.TargetNameChanged += Workspace_TargetNameChanged;
                    _workspace.SaveWorkspaceExpandStateEvent += SaveExpandState;

                    if (_workspace.Loaded)
                    {
                        BuildTree();
                    }
                }
                OnPropertyChanged("Workspace");
            }
        }

        #region Building

        /// <summary>
        /// Replaces the root with an empty workspace node named after the workspace.
        /// </summary>
        public override void InitRoot()
        {
            if (Root != null)
            {
                RemoveAllTreeNodes(Root as WorkspaceTreeNodeModel);
                Root.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
                Root.TreeNodeCheckedEvent -= Node_Checked;
            }

            var root = new WorkspaceTreeNodeModel
            {
                NodeType = TreeNodeType.Workspace,
                Text = _workspace != null ? _workspace.Name : string.Empty,
                ShowCheckBoxes = ShowCheckBoxes
            };
            root.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            root.TreeNodeCheckedEvent += Node_Checked;
            Root = root;
            TreeSettings = new TreeSettings(new BetterObservableCollectionUI<TreeNodeModel> { Root }, new List<string>());
        }

        /// <summary>
        /// Builds the whole tree again from the workspace's targets, then applies the saved
        /// expand state.
        /// </summary>
        public override void BuildTree()
        {
            InitRoot();
            if (_workspace != null)
            {
                // Controllers and drives first, so that every network target finds its parent's
                // node whatever the order of the workspace list.
                foreach (TargetModel target in _workspace.Targets.ToList())
                {
                    if (GetParentTarget(target) == null)
                    {
                        AddTargetNode(target);
                    }
                }
                foreach (TargetModel target in _workspace.Targets.ToList())
                {
                    if (GetParentTarget(target) != null)
                    {
                        AddTargetNode(target);
                    }
                }
                ApplyExpandState();
            }
            CheckSelectionSelectedItem();
            base.BuildTree();
            if (TreeLoaded != null)
            {
                TreeLoaded();
            }
        }

        /// <summary>
        /// Adds a node for the target under its controller's node (or under the root when it
        /// has none in the tree). A target that already has a node is not added twice.
        /// </summary>
        public WorkspaceTreeNodeModel AddTargetNode(TargetModel target)
        {
            if (target == null || Root == null)
            {
                return null;
            }
            WorkspaceTreeNodeModel node = GetTreeNode(target);
            if (node != null)
            {
                return node;
            }

            TreeNodeModel parentNode = GetTreeNode(GetParentTarget(target)) ?? Root;
            node = new WorkspaceTreeNodeModel
            {
                Target = target,
                NodeType = GetNodeType(target),
                Text = target.Name,
                ShowCheckBoxes = ShowCheckBoxes
            };
            node.TreeNodeCheckedEvent += Node_Checked;
            parentNode.AddChild(node);
            node.UpdateAllowEdit();

            // Network targets whose controller came after them are moved under it.
            foreach (TreeNodeModel child in Root.Children.ToList())
            {
                var childNode = child as WorkspaceTreeNodeModel;
                if (childNode != null && childNode != node && GetParentTarget(childNode.Target) == target)
                {
                    Root.RemoveChild(childNode);
                    node.AddChild(childNode);
                }
            }

            OnTreeNodeAdded(new TreeNodeModelEventArgs(node, false));
            return node;
        }

        /// <summary>
        /// Removes every node below the given one (the root when null), releases their targets
        /// and announces each removal. The given node itself stays.
        /// </summary>
        public void RemoveAllTreeNodes(WorkspaceTreeNodeModel node)
        {
            TreeNodeModel parent = node ?? Root;
            if (parent == null || parent.Children == null)
            {
                return;
            }
            foreach (TreeNodeModel child in parent.Children.ToList())
            {
                RemoveNode(child as WorkspaceTreeNodeModel);
            }
        }

        /// <summary>
        /// Removes the target's node with everything below it.
        /// </summary>
        public void RemoveTargetNode(TargetModel target)
        {
            RemoveNode(GetTreeNode(target));
            CheckSelectionSelectedItem();
        }

        private void RemoveNode(WorkspaceTreeNodeModel node)
        {
            if (node == null)
            {
                return;
            }
            RemoveAllTreeNodes(node);
            node.TreeNodeCheckedEvent -= Node_Checked;
            if (node.ParentNode != null)
            {
                node.ParentNode.RemoveChild(node);
            }
            node.Dispose();
            OnTreeNodeRemoved(new TreeNodeModelEventArgs(node, false));
        }

        #endregion

        #region Lookup

        /// <summary>
        /// The node of the target, or null when the target has none in the tree.
        /// </summary>
        public WorkspaceTreeNodeModel GetTreeNode(TargetModel target)
        {
            if (target == null)
            {
                return null;
            }
            return FindNode(Root, n => n.Target == target);
        }

        /// <summary>
        /// The node of the target of that name (case is ignored), or null.
        /// </summary>
        public WorkspaceTreeNodeModel GetTreeNode(string targetName)
        {
            if (string.IsNullOrEmpty(targetName))
            {
                return null;
            }
            return FindNode(Root, n => n.Target != null
                && string.Equals(n.Target.Name, targetName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The targets of the checked nodes, in tree order.
        /// </summary>
        public List<TargetModel> GetCheckedTargets()
        {
            var targets = new List<TargetModel>();
            CollectChecked(Root, targets);
            return targets;
        }

        private static void CollectChecked(TreeNodeModel node, List<TargetModel> targets)
        {
            if (node == null)
            {
                return;
            }
            var workspaceNode = node as WorkspaceTreeNodeModel;
            if (workspaceNode != null && workspaceNode.IsChecked && workspaceNode.Target != null)
            {
                targets.Add(workspaceNode.Target);
            }
            foreach (TreeNodeModel child in node.Children)
            {
                CollectChecked(child, targets);
            }
        }

        private static WorkspaceTreeNodeModel FindNode(TreeNodeModel node, Func<WorkspaceTreeNodeModel, bool> match)
        {
            if (node == null)
            {
                return null;
            }
            var workspaceNode = node as WorkspaceTreeNodeModel;
            if (workspaceNode != null && match(workspaceNode))
            {
                return workspaceNode;
            }
            foreach (TreeNodeModel child in node.Children.ToList())
            {
                WorkspaceTreeNodeModel found = FindNode(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The controller a network target belongs to, when that controller is in the workspace.
        /// </summary>
        private TargetModel GetParentTarget(TargetModel target)
        {
            var child = target as GMASChildTargetModel;
            if (child == null || child.Parent == null || _workspace == null)
            {
                return null;
            }
            return _workspace.Targets.Contains(child.Parent) ? child.Parent : null;
        }

        private TreeNodeType GetNodeType(TargetModel target)
        {
            if (target is MaestroTargetModel)
            {
                return TreeNodeType.GMAS;
            }
            if (target is SingleAxisTargetModel)
            {
                return TreeNodeType.DirectAccessDrive;
            }
            if (target is GMASGroupTargetModel)
            {
                return TreeNodeType.GroupRoot;
            }
            if (target is GMASNetworkTargetModel)
            {
                TargetModel parent = ((GMASNetworkTargetModel)target).Parent;
                return parent != null && parent.IsCanMaestro() ? TreeNodeType.CANNetworkDrive : TreeNodeType.EtherCATNetworkDrive;
            }
            return TreeNodeType.Unknown;
        }

        #endregion

        #region Expand state

        /// <summary>
        /// Writes the expand state of the workspace node, of each controller node and of each
        /// group node into the workspace's WorkspaceExpandModel.
        /// </summary>
        private void SaveExpandState()
        {
            if (_workspace == null || Root == null)
            {
                return;
            }
            var expandModel = new WorkspaceExpandModel
            {
                WorkspaceName = _workspace.Name,
                IsExpand = Root.Expanded,
                GmasExpandModelDictionary = new Dictionary<GmasExpandModel, bool>()
            };
            foreach (WorkspaceTreeNodeModel node in Root.Children.OfType<WorkspaceTreeNodeModel>())
            {
                if (node.NodeType != TreeNodeType.GMAS || node.Target == null)
                {
                    continue;
                }
                var gmasExpand = new GmasExpandModel
                {
                    Name = node.Target.Name,
                    GroupsDictionary = new Dictionary<string, bool>()
                };
                foreach (WorkspaceTreeNodeModel child in node.Children.OfType<WorkspaceTreeNodeModel>())
                {
                    if (child.NodeType == TreeNodeType.GroupRoot && child.Target != null)
                    {
                        gmasExpand.GroupsDictionary[child.Target.Name] = child.Expanded;
                    }
                }
                expandModel.GmasExpandModelDictionary.Add(gmasExpand, node.Expanded);
            }
            _workspace.WorkspaceExpandModel = expandModel;
        }

        /// <summary>
        /// Applies the workspace's saved expand state, when it was saved for this workspace.
        /// Nodes it does not name keep their state.
        /// </summary>
        private void ApplyExpandState()
        {
            WorkspaceExpandModel expandModel = _workspace.WorkspaceExpandModel;
            if (expandModel == null || Root == null || expandModel.WorkspaceName != _workspace.Name)
            {
                return;
            }
            Root.Expanded = expandModel.IsExpand;
            if (expandModel.GmasExpandModelDictionary == null)
            {
                return;
            }
            foreach (KeyValuePair<GmasExpandModel, bool> pair in expandModel.GmasExpandModelDictionary)
            {
                WorkspaceTreeNodeModel node = GetTreeNode(pair.Key.Name);
                if (node == null)
                {
                    continue;
                }
                node.Expanded = pair.Value;
                if (pair.Key.GroupsDictionary == null)
                {
                    continue;
                }
                foreach (WorkspaceTreeNodeModel child in node.Children.OfType<WorkspaceTreeNodeModel>())
                {
                    bool expanded;
                    if (child.Target != null && pair.Key.GroupsDictionary.TryGetValue(child.Target.Name, out expanded))
                    {
                        child.Expanded = expanded;
                    }
                }
            }
        }

        #endregion

        #region Handlers

        private void Node_Checked(TreeNodeModel node)
        {
            if (SelectedTargetsChanged != null)
            {
                SelectedTargetsChanged(node, EventArgs.Empty);
            }
        }

        private void WorkspaceTreeModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowCheckBoxes")
            {
                SetShowCheckBoxes(Root, ShowCheckBoxes);
            }
        }

        private static void SetShowCheckBoxes(TreeNodeModel node, bool show)
        {
            if (node == null)
            {
                return;
            }
            node.ShowCheckBoxes = show;
            foreach (TreeNodeModel child in node.Children)
            {
                SetShowCheckBoxes(child, show);
            }
        }

        private void Workspace_LoadedChanged(object sender, EventArgs e)
        {
            if (_workspace != null && _workspace.Loaded)
            {
                BuildTree();
            }
        }

        private void Workspace_AddTarget(object sender, TargetModelEventArgs e)
        {
            if (e != null && e.Target != null && Root != null)
            {
                AddTargetNode(e.Target);
            }
        }

        private void Workspace_RemoveTarget(object sender, TargetModelEventArgs e)
        {
            if (e != null && e.Target != null)
            {
                RemoveTargetNode(e.Target);
            }
        }

        private void Workspace_TargetChanged(object sender, TargetModelEventArgs e)
        {
            if (e == null || e.Target == null)
            {
                return;
            }
            WorkspaceTreeNodeModel node = GetTreeNode(e.Target);
            if (node != null)
            {
                node.UpdateAllowEdit();
                node.RefreshToolTip();
                RefreshNode(node);
            }
        }

        /// <summary>
        /// With a target only its node is redrawn; without one the whole tree is built again.
        /// </summary>
        private void Workspace_RefreshWorkspaceTree(object sender, TargetModelEventArgs e)
        {
            if (e == null || e.Target == null)
            {
                log.Debug("Workspace tree rebuilt");
                BuildTree();
            }
            else
            {
                Workspace_TargetChanged(sender, e);
            }
        }

        private void Workspace_RefreshAdditionalData(object sender, EventArgs e)
        {
            RefreshToolTips(Root);
        }

        private static void RefreshToolTips(TreeNodeModel node)
        {
            if (node == null)
            {
                return;
            }
            node.RefreshToolTip();
            foreach (TreeNodeModel child in node.Children)
            {
                RefreshToolTips(child);
            }
        }

        private void Workspace_TargetNameChanged(object sender, TargetModelNameChangedEventArgs e)
        {
            if (e == null || e.Target == null)
            {
                return;
            }
            WorkspaceTreeNodeModel node = GetTreeNode(e.Target);
            if (node != null)
            {
                node.Text = e.Target.Name;
                node.RefreshToolTip();
                RefreshNode(node);
            }
        }

        #endregion
    }
}
