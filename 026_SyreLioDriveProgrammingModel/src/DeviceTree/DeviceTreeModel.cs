/*
 * Keeps a tree of workspace targets (drives and controllers) in step with the workspace and the
 * drive-programming tool, and shows which drive project is linked under each target. The tree is
 * rebuilt in full whenever the workspace loads, a target is renamed, the tool becomes visible or
 * the user program model loads. Smaller changes such as a new or removed project link, a
 * communication change or a new active target only patch the affected nodes. After each patch the
 * matching added, removed, expanded or changed event is raised for the view. Dragging a project
 * item onto a target node links that project to the target. If the target already has a project,
 * the user is asked before the old link is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Common.Logging;

using SyreLio.Core.Programs;
using SyreLio.Core.Model;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using SyreLio.Target.Model;
using SyreLio.DriveProgramming.Model.Properties;
using SyreLio.Workspace.Model;
using SyreLio.Main.Model;
using SyreLio.Core.Base.Collections;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Selection;
using Microsoft.Practices.Prism.Regions;
using SyreLio.ErrorProcessing;
using SyreLio.Core.Base.Elements;


namespace SyreLio.DriveProgramming.Model.DeviceTree
{
    public class DeviceTreeModel : DriveUPTreeModel, IHelpService, IDisposable
    {
        /// <summary>
        /// Shared by all instances; records the start of each rebuild and any exception raised
        /// while an existing project child is removed.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceTreeModel));

        /// <summary>
        /// Backing field for Workspace; the setter moves the event subscriptions from the old
        /// workspace to the new one.
        /// </summary>
        private WorkspaceModel _workspace;

        public DelegateCommand<TreeNodeModel> UpdateContextMenuCommand { get; set; }

        public override void UpdateContextMenuExecute(TreeNodeModel node)
        {
            // Hands the node a copy of the tree's menu list, so changes the node makes to its list
            // leave the shared list untouched.
            if (node != null && ContextMenuList != null)
                node.updatecontextMenuList(new List<MenuItemModel>(ContextMenuList));
        }

        /// <summary>
        /// Gets and sets workspace model.
        /// </summary>
        public WorkspaceModel Workspace
        {
            get { return _workspace; }
            set
            {
                // Detach from the previous workspace first, or its load, status and rename events
                // would keep driving rebuilds of this tree.
                if (_workspace != null)
                {
                    _workspace.LoadedChanged -= WorkspaceLoaded;
                    _workspace.ChangeStatusEvent -= TargetCommunicationChanged;
                    _workspace.TargetNameChanged -= _workspace_TargetNameChanged;
                }

                _workspace = value;

                if (_workspace != null)
                {
                    _workspace.LoadedChanged += WorkspaceLoaded;
                    _workspace.ChangeStatusEvent += TargetCommunicationChanged;
                    _workspace.TargetNameChanged += _workspace_TargetNameChanged;
                }

                // A workspace that is already loaded raises no load event after this point, so the
                // tree is built here straight away.
                if (_workspace != null && _workspace.Loaded)
                {
                    BuildTree();
                }
            }
        }

        /// <summary>
        /// Initializes new instance of the DeviceTreeModel.
        /// </summary>
        public DeviceTreeModel()
        {

            // Assigning through the property subscribes to the shared workspace and may build the
            // tree at once. The tool model is not set yet, so that first build selects no active
            // target.
            Workspace = MainModel.Instance.Workspace;
            TreeNodeDragOver += DeviceTreeModel_TreeNodeDragOver;
            TreeNodeDrop += DeviceTreeModel_TreeNodeDrop;
            AllowDragDrop = true;
            UpdateContextMenuCommand = new DelegateCommand<TreeNodeModel>(UpdateContextMenuExecute);
        }

        /// <summary>
        /// Only a project item dropped on a target node does anything; every other combination
        /// returns silently.
        /// </summary>
        void DeviceTreeModel_TreeNodeDrop(object sender, TreeNodeModelDragDropEventArgs e)
        {
            if (e == null ||
                e.DragNodeModel == null ||
                e.DropNodeModel == null)
            {
                return;
            }

            if (e.DragNodeModel.NodeType != TreeNodeType.TreeNodeProjectItem ||
                e.DropNodeModel.NodeType != TreeNodeType.Target)
            {
                return;
            }

            DeviceTreeNodeModel dnode = e.DropNodeModel as DeviceTreeNodeModel;
            var sNode = e.DragNodeModel as SolutionTreeNodeModel;

            if (sNode == null || dnode == null)
            {
                return;
            }

            // Linking is refused while the debugger runs and the drop target is the tool's active
            // target, compared by name. The error names the project currently linked to that
            // target.
            if (ToolModel != null &&
                ToolModel.ActiveTarget != null &&
                ToolModel.ActiveTarget.Name == dnode.Target.Name &&
                ToolModel.DebugModel.IsRunning())
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "projectUnableAttach", ToolModel.UserProgramModel.GetModelByTargetName(dnode.Target.Name).Project.ProjectName);
                return;
            }
            AddProjectToTarget(dnode, sNode.Model);
        }

        /// <summary>
        /// Cancels the drag for anything but a project item over a target node, so the view shows
        /// where dropping is allowed.
        /// </summary>
        void DeviceTreeModel_TreeNodeDragOver(object sender, TreeNodeModelDragDropEventArgs e)
        {
            if (e.DragNodeModel == null || e.DropNodeModel == null)
            {
                e.Cancel = true;
                return;
            }
            if (e.DragNodeModel.NodeType != TreeNodeType.TreeNodeProjectItem ||
                e.DropNodeModel.NodeType != TreeNodeType.Target)
            {
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
        }

        /// <summary>
        /// Deal with TargetModelNameChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _workspace_TargetNameChanged(object sender, TargetModelNameChangedEventArgs e)
        {
            // A rename is handled as a full rebuild, which only happens when the workspace reports
            // itself loaded.
            WorkspaceLoaded(sender, EventArgs.Empty);
        }

        private void UserProgramModel_OnModelLoaded(DriveUPModel model)
        {
            // Rebuilds first, so that the selection check below looks for the selected node in the
            // new nodes.
            BuildTree();
            if (_selection != null)
            {
                CheckSelectionSelectedItem();
            }
        }

        /// <summary>
        /// Returns the right image of the node.
        /// </summary>
        /// <param name="nodeModel">
        /// the object from which get the image.
        /// </param>
        /// <returns>
        /// The right image of the node.
        /// </returns>
        public override string GetRightImage(TreeNodeModel nodeModel)
        {
            // Returns an image key string, not an image. Only target nodes that are connected get
            // a program-status key; every other case gives an empty string.
            switch (nodeModel.NodeType)
            {
                case TreeNodeType.Target:
                    DeviceTreeNodeModel node = (DeviceTreeNodeModel)nodeModel;
                    if (node.Connected)
                    {
                        switch (node.ProgramStatus)
                        {
                            case ProgramStatus.NotRunning:
                                return "ProgramStoped";

                            case ProgramStatus.Halted:
                                return "ProgramHalted";

                            case ProgramStatus.Running:
                                // A connected target in the Running state shows
                                // "ProgramDebugRunning" when under the debugger and
                                // "ProgramRunning" otherwise.
                                if (node.IsUnderDebugger)
                                {
                                    return "ProgramDebugRunning";
                                }
                                else
                                {
                                    return "ProgramRunning";
                                }
                            default:
                                return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the left image of the node.
        /// </summary>
        /// <param name="nodeModel">
        /// the object from which get the image.
        /// </param>
        /// <returns>
        /// The left image of the node.
        /// </returns>
        public override string GetLeftImage(TreeNodeModel nodeModel)
        {
            // Nodes that are not device nodes get no left image.
            DeviceTreeNodeModel node = nodeModel as DeviceTreeNodeModel;
            if (node == null)
            {
                return "";
            }

            // Order matters: being connected wins over everything else, then a disconnect caused
            // by a communication fault, then plain offline. The key is the enum member's name
            // produced by ToString.
            if (node.Connected)
            {
                if (node.MotorOn)
                    return TreeImageIndices.DriveOnlineMotorOn.ToString();
                else
                    return TreeImageIndices.DriveOnlineMotorOff.ToString();
            }
            if(node.Target != null && node.Target.IsDisconnectedDueToCommunicationFault)
                 return TreeImageIndices.DriveDissconnectedDueToCommError.ToString();
            else
                return TreeImageIndices.DriveOffline.ToString();
        }

        public override DriveUPtoolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                // Handlers are only moved when the tool model has a user program model, because
                // three of the four events are reached through it or are paired with it.
                if (_toolModel != null && _toolModel.UserProgramModel != null)
                {
                    _toolModel.OnActiveDeviceChanged -= UserProgramModelActiveTargetChanged;
                    _toolModel.UserProgramModel.OnDriveProjectRelationsipChanged -= UserProgramModelDriveProjectRelationsipChanged;
                    _toolModel.UserProgramModel.OnModelLoaded -= UserProgramModel_OnModelLoaded;
                    _toolModel.VisibleChanged -= _toolModel_VisibleChanged;
                }

                _toolModel = value;

                if (_toolModel != null && _toolModel.UserProgramModel != null)
                {
                    _toolModel.OnActiveDeviceChanged += UserProgramModelActiveTargetChanged;
                    _toolModel.UserProgramModel.OnDriveProjectRelationsipChanged += UserProgramModelDriveProjectRelationsipChanged;
                    _toolModel.UserProgramModel.OnModelLoaded += UserProgramModel_OnModelLoaded;
                    _toolModel.VisibleChanged += _toolModel_VisibleChanged;
                }
            }
        }

        void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            // Rebuilds only when the tool becomes visible; hiding it leaves the tree as it is.
            if (ToolModel != null && ToolModel.Visible)
            {
                BuildTree();
            }
        }

        private void TargetCommunicationChanged(object sender, TargetModelEventArgs eventArgs)
        {
            DeviceTreeNodeModel node = GetTreeNode(eventArgs.Target);
            if (node != null)
            {
                // Only raises a changed event for the node so the view can read its images again;
                // the tree is not rebuilt.
                OnTreeNodeChanged(new TreeNodeModelEventArgs(node, false));
            }
        }

        private void WorkspaceLoaded(object sender, EventArgs eventArgs)
        {
            // Shared by the load and rename handlers; the tree is left alone while the workspace
            // is not loaded.
            if (_workspace.Loaded)
            {
                BuildTree();
            }
        }

        private void UserProgramModelActiveTargetChanged(TargetModel activeTarget)
        {
            if (activeTarget != null)
            {
                //// remove bold from other devices
                foreach (DeviceTreeNodeModel node in Root.Children)
                {
                    if (node.IsBold && node.Target.Name != activeTarget.Name)
                    {
                        node.IsBold = false;
                        break;
                    }
                }

                DeviceTreeNodeModel dtn = GetTreeNode(activeTarget.Name);
                if (dtn != null)
                {
                    dtn.IsBold = true;

                    dtn.Selected = true;                   
                    
                    SelectNode(dtn, true); 
                }
            }
        }

        private void UserProgramModelDriveProjectRelationsipChanged(TypeOfChanges type, DriveProjectRelationshipModel model)
        {
            // Change and Added take the same path: the relationship is stored on the target node
            // and a project child is appended.
            switch (type)
            {
                case TypeOfChanges.change:
                case TypeOfChanges.Added:
                    {
                        DeviceTreeNodeModel c = GetTreeNode(model.Target);
                        if (c != null)
                        {
                            c.RelationshipModel = model;
                            c.AddChild(CreateNode(model));
                            // The view is told about the first child and the target is expanded;
                            // with no earlier children the first child is the node just added.
                            if (c.Children.Count > 0)
                            {
                                DeviceTreeNodeModel child = c.Children[0] as DeviceTreeNodeModel;
                                if (child != null)
                                {
                                    OnTreeNodeAdded(new TreeNodeModelEventArgs(child, false));
                                    OnTreeNodeExpanded(new TreeNodeModelExpandEventArgs(c, true));
                                }
                            }
                        }
                    }
                    break;
                case TypeOfChanges.Removed:
                    {
                        DeviceTreeNodeModel c = GetTreeNode(model.Target);
                        // Removes children from the front until none are left. Each removal is
                        // announced, and the relationship's project reference is cleared on every
                        // pass.
                        while (c != null && c.Children != null && c.Children.Count > 0)
                        {
                            DeviceTreeNodeModel child = c.Children[0] as DeviceTreeNodeModel;
                            c.RemoveChild(child);
                            OnTreeNodeRemoved(new TreeNodeModelEventArgs(child, false));
                            c.RelationshipModel.Project = null;
                            child = null;
                        }
                    }
                    break;
            }
        }

        public virtual void InitRoot()
        {
            // An existing root's children are disposed first, so handlers and references held by
            // old nodes are released before the root is replaced.
            if (Root != null)
            {
                CleanTree();
            }
            DriveUPTreeNodeModel node = new DeviceTreeNodeModel();
            node.TreeModel = this;
            Root = node;

            // Unsubscribing before subscribing keeps the handler attached exactly once, even if
            // the same node could pass through here again.
            Root.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            Root.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;

            // InitRoot sets Root before it calls UpdateRoot, so UpdateRoot's call back into
            // InitRoot cannot recurse without end.
            UpdateRoot();
        }

        public virtual void UpdateRoot()
        {
            if (Root == null)
            {
                InitRoot();
            }
            string name = null;

            // A missing workspace or an empty name falls back to the no-name root text; otherwise
            // the name is formatted into the root text.
            if (_workspace != null && !string.IsNullOrEmpty(_workspace.Name))
            {
                name = _workspace.Name;
            }
            if (string.IsNullOrEmpty(name))
            {
                Root.Text = Resources.WorkspacTree_RootNoName;
            }
            else
            {
                Root.Text = string.Format(Resources.WorkspacTree_RootName, name);
            }

            ((DeviceTreeNodeModel)Root).NodeType = default(TreeNodeType);
        }

        /// <summary>
        /// Builds the tree.
        /// </summary>
        public override void BuildTree()
        {
            log.Debug("Starting to Build SyreLio.DriveProgramming.ViewModel.DeviceTree");

            // The first build creates the tree settings and their backing collection, then creates
            // the root and puts it into the list the view shows.
            if (TreeList == null)
            {
                TreeSettings = new TreeSettings(new BetterObservableCollectionUI<TreeNodeModel>(), new List<string> { 
                                                                   "IsGmas",
                                                                   "Text"});
                InitRoot();
                TreeList.Add(Root);
            }

            ////  start building the tree
            CleanTree();

            Root.Text = BuildWorkspaceText();

            // Targets are added in the workspace's order. AddTreeNode skips unsupported target
            // types and attaches any linked project below each target.
            foreach (TargetModel target in _workspace.Targets)
            {
                AddTreeNode(target);
            }

            ////Print tree
            PrintTree();

            // The view gets one tree-changed event for the whole rebuild, then an expand-all
            // request.
            OnTreeChanged(EventArgs.Empty);

            OnTreeExpandAll(new EventArgs());

            // Select tabbedTarget's node
            if (ToolModel != null && ToolModel.ActiveTarget != null)
            {
                // Restores the selection after a rebuild: the tool's active target node, if
                // present, is made bold and selected again.
                DeviceTreeNodeModel dtn = GetTreeNode(ToolModel.ActiveTarget);
                if (dtn != null)
                {
                    dtn.Selected = true;
                    dtn.IsBold = true;
                    SelectNode(dtn, true);
                }
            }
        }

        /// <summary>
        /// Builds the workspace test.
        /// </summary>
        /// <returns>
        /// the workspace text.
        /// </returns>
        private string BuildWorkspaceText()
        {
            // Unlike UpdateRoot, this formats the name without a no-name fallback.
            return string.Format(Resources.WorkspacTree_RootName, Workspace.Name);
        }

        private void CleanTree()
        {
            // Each child subtree is disposed before the list is cleared, so no node keeps its
            // references after leaving the tree.
            if (Root != null && Root.Children != null && Root.Children.Count > 0)
            {
                foreach (TreeNodeModel node in Root.Children)
                {
                    CleanNode(node as DeviceTreeNodeModel);
                }
                Root.Children.Clear();
            }
        }

        /// <summary>
        /// Depth first: children are cleaned before their parent. Each node drops its references
        /// before it is disposed.
        /// </summary>
        private void CleanNode(DeviceTreeNodeModel node)
        {
            if (node == null)
            {
                return;
            }
            if (node.Children != null && node.Children.Count > 0)
            {
                foreach (TreeNodeModel child in node.Children)
                {
                    CleanNode(child as DeviceTreeNodeModel);
                }
            }
            node.RemoveReference();
            node.Dispose();
        }

        /// <summary>
        /// Adds a new tree node.
        /// </summary>
        /// <param name="target">
        /// the target model.
        /// </param>
        private void AddTreeNode(TargetModel target)
        {
            DeviceTreeNodeModel node = null;

            // Only DriveNG, DriveSimpleIQ, MAC and MicroMac targets get a node; any other target
            // type is left out of the tree.
            if (target.TargetType == TargetType.DriveNG ||
                target.TargetType == TargetType.DriveSimpleIQ ||
                target.TargetType == TargetType.MAC ||
                target.TargetType == TargetType.MicroMac)
            {
                node = CreateNode(target);

                if (node != null)
                {
                    Root.AddChild(node);
                    OnTreeNodeAdded(new TreeNodeModelEventArgs(node, false));
                    OnTreeNodeExpanded(new TreeNodeModelExpandEventArgs(node, true));
                }

                DriveProjectRelationshipModel model;
                // A project child is added only when the tool model holds a relationship for this
                // target's name and that relationship has a project.
                if (_toolModel == null ||
                   !_toolModel.UserProgramModel.TargetProjectRelationships.TryGetValue(target.Name, out model))
                {
                    return;
                }
                if (model.Project == null)
                {
                    return;
                }

                // Both the target node and its project child share the same relationship object.
                // The child is not announced on its own, because BuildTree raises a tree-changed
                // event afterwards.
                DeviceTreeNodeModel ChildNode = CreateNode(model);

                if (ChildNode != null)
                {
                    ChildNode.RelationshipModel = model;
                    node.RelationshipModel = model;
                    node.AddChild(ChildNode);
                }
            }
        }

        public void AddProjectToTarget(DeviceTreeNodeModel dropNode, DriveProjectModel dragModel)
        {
            if (dropNode != null)
            {
                // Checks again, here against the debug model's own target, so callers other than
                // the drop handler are also stopped while that target is running.
                if (_toolModel.DebugModel.IsRunning() && _toolModel.DebugModel.Target == dropNode.Target)
                {
                    string message = string.Format(Resources.TargetIsRunningCanNotLinkProject, dropNode.Target);
                    MessagePanel.ShowWarningMessagePanel(Resources.LinkProjectToTarget, message, MessageBoxButtons.OK);
                    return;
                }

                if (dropNode.RelationshipModel != null)
                {
                    DriveProjectRelationshipModel newModel = null;
                    // The relationship is looked up again by the node's name, so the check below
                    // uses the model currently held by the user program model rather than a
                    // possibly stale one on the node.
                    if (_toolModel.UserProgramModel.TargetProjectRelationships.TryGetValue(dropNode.Name, out newModel))
                    {
                        dropNode.RelationshipModel = newModel;
                    }
                    // When a project is already linked, the user must confirm with OK; any other
                    // answer leaves the old link in place.
                    if (dropNode.RelationshipModel.Project != null)
                    {
                        string message = string.Format(Resources.TargetAlreadyContainProject, dropNode.Target.Name);

                        if (MessagePanel.ShowQuestionMessagePanel(Resources.LinkProjectToTarget, message, MessageBoxButtons.OKCancel) != System.Windows.Forms.DialogResult.OK)
                        {
                            return;
                        }

                        try
                        {
                            // The existing project node is taken as the first child. Any exception
                            // here is only logged, so the unlink below still runs.
                            DeviceTreeNodeModel child = dropNode.Children[0] as DeviceTreeNodeModel;
                            RemoveTreeNode(child);
                            OnTreeNodeRemoved(new TreeNodeModelEventArgs(child, false));
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }

                        // Unlinking happens in the model after the view node is gone, then the
                        // target is expanded so the view refreshes it.
                        _toolModel.UserProgramModel.UnlinkProjectFromTarget(dropNode.Target.Name);

                        OnTreeNodeExpanded(new TreeNodeModelExpandEventArgs(dropNode, true));

                    }
                }
                if (dragModel != null)
                {
                    LinkToDriveProjectModel linkModel = dragModel.GetLink();

                    // Links by target name. A null link or a null resulting relationship ends the
                    // method without touching the tree.
                    DriveProjectRelationshipModel model = _toolModel.UserProgramModel.LinkProjectToTarget(dropNode.Target.Name, linkModel);
                    if (linkModel == null || model == null)
                    {
                        return;
                    }

                    dropNode.RelationshipModel = model;
                    // If the target node has a child by now, the first child is announced as added
                    // and the target is expanded to show it.
                    if (dropNode.Children.Count > 0)
                    {
                        DeviceTreeNodeModel child = dropNode.Children[0] as DeviceTreeNodeModel;
                        if (child != null)
                        {
                            OnTreeNodeAdded(new TreeNodeModelEventArgs(child, false));
                            OnTreeNodeExpanded(new TreeNodeModelExpandEventArgs(dropNode, true));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets node type by target type.
        /// </summary>
        /// <param name="target">
        /// the target type.
        /// </param>
        /// <returns>
        /// the node type enumerator value.
        /// </returns>
        private TreeNodeType GetNodeType(TargetModel target)
        {
            // Target types not listed here map to Unknown.
            TreeNodeType nodeType = TreeNodeType.Unknown;
            // MAC and MicroMac map to GMAS; DriveSimpleIQ and DriveNG map to SingleDrive.
            switch (target.TargetType)
            {
                case TargetType.MAC:
                case TargetType.MicroMac:
                    nodeType = TreeNodeType.GMAS;
                    break;

                case TargetType.DriveSimpleIQ:
                case TargetType.DriveNG:
                    nodeType = TreeNodeType.SingleDrive;
                    break;
            }

            return nodeType;
        }

        /// <summary>
        /// Removes target tree node.
        /// </summary>
        /// <param name="target">
        /// the target model to be removed.
        /// </param>
        private void RemoveTreeNode(TargetModel target)
        {
            // Looks the node up with the recursive search, so nested target nodes can be removed
            // too. The node must have a parent node for the removal.
            DeviceTreeNodeModel node = GetTreeNode(target);
            if (node != null)
            {
                node.RemoveReference();
                node.ParentNode.RemoveChild(node);

                OnTreeNodeRemoved(new TreeNodeModelEventArgs(node, false));
            }
        }

        private void RemoveTreeNode(DeviceTreeNodeModel node)
        {
            if (node != null)
            {
                // References are dropped before the node is detached from its parent, and only
                // then is the view told. The node itself is not disposed here.
                node.RemoveReference();
                node.ParentNode.RemoveChild(node);

                OnTreeNodeRemoved(new TreeNodeModelEventArgs(node, false));
            }
        }

        protected override void CheckSelectionSelectedItem()
        {
            // Only acts when nothing is selected or the selected node is no longer in the current
            // tree, for example after a rebuild replaced every node.
            TreeNodeModel nodeModel = _selection.SelectedItem;
            if (nodeModel == null || !IsNodeInTree(Root, nodeModel))
            {
                nodeModel = null;
                // Prefers the target saved for this selection model; if none is found it falls
                // back to the old selected item, even if that item is no longer in the tree.
                nodeModel = GetSavedSelectedTarget();
                if (nodeModel == null)
                {
                    nodeModel = _selection.SelectedItem;
                }
                if (nodeModel != null)
                {
                    // The node is enabled before it is selected, so the selection model accepts
                    // it. The item is selected without raising a change and its own Selected flag
                    // is set.
                    nodeModel.Enabled = true;
                    _selection.SelectItem(nodeModel, false);
                    nodeModel.Selected = true;
                }
                if (nodeModel == null)
                {
                    SelectionNode = null;
                }
            }
        }

        /// <summary>
        /// Obtaines saved target from settings in case that our tree is empty yet.
        /// </summary>
        /// <returns>Returns target or null if not found.</returns>
        private TreeNodeModel GetSavedSelectedTarget()
        {
            // The saved choice is keyed by the selection model's name in the shared target
            // selection. The target name found there is used to find the node.
            if (TreeSelectionModel != null && TreeSelectionModel is SelectionModel<TreeNodeModel>)
            {
                string selectionModelName = ((SelectionModel<TreeNodeModel>)TreeSelectionModel).SelectionModelName;
                if (selectionModelName != null && MainModel.Instance.TargetSelection.TargetForSelectionModels.ContainsKey(selectionModelName))
                {
                    string targetName = MainModel.Instance.TargetSelection.TargetForSelectionModels[selectionModelName];
                    if (!string.IsNullOrEmpty(targetName))
                    {
                        return FindNodeModelByDirectory(targetName);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a new tree node model based on the node type.
        /// </summary>
        /// <param name="nodeType">
        /// the tree node type.
        /// </param>
        /// <returns>
        /// the device tree node model.
        /// </returns>
        private DeviceTreeNodeModel CreateNode(TreeNodeType nodeType)
        {
            DeviceTreeNodeModel node = null;
            // Builds structural nodes with their resource caption; each case sets the type
            // together with the matching text.
            switch (nodeType)
            {
                case TreeNodeType.Gateway:
                    node = new DeviceTreeNodeModel { NodeType = nodeType, Text = Resources.WorkspacTree_Gateway };
                    break;
                case TreeNodeType.CANNetwork:
                    node = new DeviceTreeNodeModel { NodeType = nodeType, Text = Resources.WorkspacTree_CANNetwork };
                    break;
                case TreeNodeType.EtherCATNetwork:
                    node = new DeviceTreeNodeModel { NodeType = nodeType, Text = Resources.WorkspacTree_EtherCATNetwork };
                    break;
                case TreeNodeType.GroupsRoot:
                    node = new DeviceTreeNodeModel { NodeType = nodeType, Text = Resources.WorkspacTree_Groups };
                    break;
            }

            // Every created node is tied back to this tree, gets the selection handler exactly
            // once and is enabled according to CanSelectNode.
            node.TreeModel = this;
            node.Enabled = CanSelectNode(node);
            node.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            node.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;

            return node;
        }

        /// <summary>
        /// Creates a new tree node model based on the target.
        /// </summary>
        /// <param name="target">
        /// the target model.
        /// </param>
        /// <returns>
        /// the device tree node model.
        /// </returns>
        private DeviceTreeNodeModel CreateNode(TargetModel target)
        {
            DeviceTreeNodeModel node = new DeviceTreeNodeModel();
            node.Target = target;
            node.RelationshipModel = null;
            node.NodeType = TreeNodeType.Target;
            node.Text = target.Name;
            node.TreeModel = this;

            // Every target node starts bold while a tool model with a user program model is
            // present. BuildTree and the active-target handler then bold the active target.
            if (_toolModel != null && _toolModel.UserProgramModel != null)
            {
                node.IsBold = true;
            }

            node.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            node.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            node.Enabled = CanSelectNode(node);
            return node;
        }

        /// <summary>
        /// Creates a new tree ndoe model based on the user program relation.
        /// </summary>
        /// <param name="model">
        /// the user program relation model.
        /// </param>
        /// <returns>
        /// the device tree node model.
        /// </returns>
        private DeviceTreeNodeModel CreateNode(DriveProjectRelationshipModel model)
        {
            DeviceTreeNodeModel node = new DeviceTreeNodeModel();
            node.Target = null;
            node.NodeType = TreeNodeType.DriveProject;
            node.TreeModel = this;
            node.Enabled = CanSelectNode(node);
            // The caption is set only when the relationship has a project; otherwise the node
            // keeps its default text.
            if (model.Project != null)
            {
                node.Text = model.Project.ProjectName;
            }

            node.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            node.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            node.Enabled = CanSelectNode(node);
            return node;
        }

        /// <summary>
        /// Creates a new tre node model based on the linked project model.
        /// </summary>
        /// <param name="model">
        /// the linked to user program model.
        /// </param>
        /// <returns>
        /// the device tree node model.
        /// </returns>
        private DeviceTreeNodeModel CreateNode(LinkToDriveProjectModel model)
        {
            // Like the relationship overload, but the caption comes from the link's project name
            // and no null check is made on it.
            DeviceTreeNodeModel node = new DeviceTreeNodeModel();
            node.Target = null;
            node.NodeType = TreeNodeType.DriveProject;
            node.TreeModel = this;
            node.Text = model.ProjectName;

            node.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            node.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            node.Enabled = CanSelectNode(node);
            return node;
        }

        /// <summary>
        /// Returns device tree node model of the specified target.
        /// </summary>
        /// <param name="target">
        /// the target model.
        /// </param>
        /// <returns>
        /// the device tree node model.
        /// </returns>
        public DeviceTreeNodeModel GetTreeNode(TargetModel target)
        {
            // Searches the whole tree from the root, matching on type, name and parent GMAS name,
            // not just on name.
            return GetChildNode(Root, target);
        }

        private DeviceTreeNodeModel GetTreeNode(string targetName)
        {
            // Looks only at the root's direct children and matches on target name alone, using
            // ordinal comparison.
            if (Root.Children == null || Root.Children.Count == 0)
            {
                return null;
            }

            foreach (DeviceTreeNodeModel node in Root.Children)
            {
                if (node.Target != null &&
                    string.Equals(node.Target.Name, targetName))
                {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets tree node of the specified target from the specified parent.
        /// </summary>
        /// <param name="parent">
        /// the device tree node model to get children of.
        /// </param>
        /// <param name="target">
        /// the target to get tree node of.
        /// </param>
        /// <returns>
        /// device tree node model that matches the specified target.
        /// </returns>
        public DeviceTreeNodeModel GetChildNode(TreeNodeModel parent, TargetModel target)
        {
            // A null target yields null rather than matching a node whose target is also unset.
            if (target == null)
            {
                return null;
            }

            // Depth-first, pre-order search. Each node is tested before its subtree, and the first
            // match wins.
            foreach (DeviceTreeNodeModel node in parent.Children)
            {
                // All four must agree. Two targets both named "X" but under different parent GMAS
                // names therefore match different nodes.
                if (node.Target != null &&
                    node.Target.TargetType == target.TargetType &&
                    string.Equals(node.Target.Name, target.Name) &&
                    string.Equals(node.Target.ParentGMASName, target.ParentGMASName))
                {
                    return node;
                }

                DeviceTreeNodeModel child = GetChildNode(node, target);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        public string HelpKey
        {
            // Fixed key given to the help service for this tree.
            get { return "DriveProgramingSecondTree"; }
        }

        public void Dispose()
        {
            // Detaches the drag-over and drop handlers wired up in the constructor.
            TreeNodeDragOver -= DeviceTreeModel_TreeNodeDragOver;
            TreeNodeDrop -= DeviceTreeModel_TreeNodeDrop; 
        }
    }
}
