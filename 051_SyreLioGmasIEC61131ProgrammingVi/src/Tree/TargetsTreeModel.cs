/*
 * Shows the workspace's Maestro targets as children of a single workspace root node, with at most
 * one linked project node under each target. BuildTree rebuilds the root, adds a node for each
 * Maestro target and its linked project, and selects the node for the programming model's selected
 * target. Selection marks the target node even when its project child is chosen, and it can ask
 * the programming model to reveal the linked project's POUs. Dragging a project node onto a target
 * node relinks the project, and Delete on a project node unlinks it; both update the programming
 * model's links. Function-key shortcuts run commands fetched by name, each given the programming
 * model as its only argument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Selection;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Base;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using GalaSoft.MvvmLight.Command;
using Control = System.Windows.Forms.Control;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Keys = System.Windows.Forms.Keys;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public class TargetsTreeModel : ProgrammingModelPresenterTree, IHelpService
    {
        /// <summary>
        /// True only while BuildTree runs; it stops SetMarkedNode from firing the find-in-tree
        /// request for the selection made during a rebuild.
        /// </summary>
        private bool isBuildTree;

        #region Constructors

        public TargetsTreeModel()
        {
            // The content is a fixed string, which identifies this model rather than holding data.
            Content = "TargetsTreeModel";

            TreeNodeDrop += OnTreeNodeDrop;
            TreeNodeDragOver += OnTreeNodeDragOver;
            TreeNodeBeginDrag += OnTreeNodeBeginDrag;

            // The command's execute handler, UpdateContextMenuExecute, is not shown in this
            // document.
            UpdateContextMenuCommand = new RelayCommand<TreeNodeModel>(UpdateContextMenuExecute);
        }

        #endregion //Constructors

        #region Properties

        public WorkspaceModel Workspace
        {
            get
            {
                if (ProgrammingModel == null)
                    return null;

                return ProgrammingModel.Workspace;
            }
        }

        #endregion //Properties

        #region Target & Project Methods

        public ProjectModel GetLinkedProject(ITargetModel target)
        {
            if (ProgrammingModel == null)
                return null;

            return ProgrammingModel.GetLinkedProject(target);
        }

        /// <summary>
        /// Targets are compared by name with the string equality operator, which is ordinal and
        /// case-sensitive, unlike the case-insensitive lookups in GetTargetNode.
        /// </summary>
        public bool IsSelectedTarget(ITargetModel target)
        {
            if (SelectedTarget == null)
                return false;

            if (target == null)
                return false;

            return target.Name == SelectedTarget.Name;
        }

        public TargetModel SelectedTarget
        {
            get
            {
                if (ProgrammingModel == null)
                    return null;

                return ProgrammingModel.SelectedTarget;
            }
        }

        public ICommunication SelectedTargetCommunication
        {
            get
            {
                if (SelectedTarget == null)
                    return null;

                return SelectedTarget.Communication;
            }
        }

        public ICommunicationInfo SelectedTargetCommunicationInfo
        {
            get
            {
                if (SelectedTargetCommunication == null)
                    return null;

                return SelectedTargetCommunication.GetInfo();
            }
        }

        public ProjectModel ProjectLinkedWithSelectedTarget
        {
            get
            {
                return GetLinkedProject(SelectedTarget);
            }
        }

        /// <summary>
        /// True only when an active project exists and is not connected; the drag, drop and Delete
        /// handlers allow relinking or unlinking only in this state.
        /// </summary>
        public bool IsActiveProjectAccessible
        {
            get
            {
                if (ProgrammingModel == null)
                    return false;

                if (ProgrammingModel.ActiveProject == null)
                    return false;

                return !ProgrammingModel.ActiveProject.IsProjectConnected;
            }
        }

        public bool IsActiveProjectNotAccessible
        {
            get
            {
                return !IsActiveProjectAccessible;
            }
        }

        #endregion //Target & Project Methods

        #region Virtual methods

        /// <summary>
        /// Workspace must be non-null here, since its Targets list is enumerated directly. Only
        /// targets for which IsMaestro is true get nodes, and only the first node whose target name
        /// matches the selected target is selected.
        /// </summary>
        public override void BuildTree()
        {
            // Set before anything is added or selected, so no find-in-tree request fires during
            // the rebuild.
            isBuildTree = true;
            UpdateRoot();

            TargetTreeNodeModel selectedNode = null;
            foreach (var target in Workspace.Targets)
            {
                if (target.IsMaestro())
                {
                    var targetNode = AddTargetNode(target);
                    if (selectedNode == null && targetNode != null && IsSelectedTarget(target))
                        selectedNode = targetNode;
                }
            }

            if (selectedNode != null)
                SelectNode(selectedNode);

            isBuildTree = false;
        }

        public override void UpdateRoot()
        {
            // The handler is removed before the old root is disposed, so the discarded tree no
            // longer raises selection events into this model.
            if (Root != null)
            {
                Root.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
                Root.Dispose();
            }

            Root = new WorkspaceTreeNodeModel();
            Root.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            ((WorkspaceTreeNodeModel) Root).Workspace = Workspace;

            
            // The root is the only top-level item; the target nodes are its children.
            var liste = new BetterObservableCollectionUI<TreeNodeModel> {Root};

            TreeSettings = new TreeSettings(liste, new List<string>
                                                       {
                                                           "IsGmas",
                                                           "Text"
                                                       });
        }

        /// <summary>
        /// The Marked flag always belongs to a target node: selecting a project node marks its
        /// parent target, and deselecting it unmarks that parent. For example, moving the selection
        /// from the project under target A to target B clears A's mark and sets B's mark.
        /// Reselecting the same node returns at once without any changes.
        /// </summary>
        public override void SetMarkedNode(TreeNodeModel newNode, TreeNodeModel oldNode, TreeNodeModel treeSelectionNode, TreeNodeType treeSelectionNodeType)
        {
            if (newNode == oldNode)
                return;

            if (oldNode != null)
            {
                oldNode.Selected = false;
                switch (oldNode.NodeType)
                {
                    case TreeNodeType.Project:
                        if (oldNode.ParentNode != null)
                            oldNode.ParentNode.Marked = false;

                        break;

                    case TreeNodeType.IEC61131Target:
                        oldNode.Marked = false;
                        break;
                }
            }

            if (newNode != null)
            {
                ProjectModel project = null;

                newNode.Selected = true;
                switch (newNode.NodeType)
                {
                    case TreeNodeType.Project:
                        if (newNode.ParentNode != null)
                        {
                            newNode.ParentNode.Marked = true;
                            project = GetLinkedProjectFromNode(newNode.ParentNode);
                        }

                        break;

                    case TreeNodeType.IEC61131Target:
                        newNode.Marked = true;
                        project = GetLinkedProjectFromNode(newNode);
                        break;
                }

                // The linked project is reported only outside BuildTree, and only when the
                // FindPouInTheTree option is on.
                if (project != null && (!isBuildTree && GdiOptions.FindPouInTheTree))
                    ProgrammingModel.FireFindPouInTheTree(project);
            }
        }

        #endregion //Virtual methods

        #region Target node

        public TargetTreeNodeModel GetTargetNode(TargetModel target)
        {
            return target != null ? GetTargetNode(target.Name) : null;
        }

        /// <summary>
        /// The foreach casts every root child to TargetTreeNodeModel, so the root is expected to
        /// hold only target nodes. Names are matched case-insensitively, and the first match wins.
        /// </summary>
        public TargetTreeNodeModel GetTargetNode(string targetName)
        {
            foreach (TargetTreeNodeModel node in Root.Children)
            {
                if (node != null && node.Target != null && string.Compare(node.Target.Name, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                    return node;
            }

            return null;
        }

        /// <summary>
        /// Uses the same case-insensitive search as GetTargetNode but returns the node's target.
        /// </summary>
        public TargetModel GetTargetModelByNode(string targetName)
        {
            foreach (TargetTreeNodeModel node in Root.Children)
            {
                if (node != null && node.Target != null && string.Compare(node.Target.Name, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                    return node.Target;
            }

            return null;
        }

        /// <summary>
        /// The target is converted with "as", so a non-Maestro target gives a node with a null
        /// Target. BuildTree calls this with the default updateLinks false, so existing links are
        /// shown without being written back to the programming model.
        /// </summary>
        public TargetTreeNodeModel AddTargetNode(TargetModel target, bool updateLinks = false)
        {
            var targetNode = new TargetTreeNodeModel(target as MaestroTargetModel);
            Root.AddChild(targetNode);
            if (ProgrammingModel != null)
            {
                var linkedProject = GetLinkedProject(target);
                if (linkedProject != null)
                    AddLinkedProjectNode(targetNode, linkedProject, updateLinks);
            }

            return targetNode;
        }

        #endregion //Target node

        #region Linked project node

        /// <summary>
        /// Expands the target so the new project is visible. When updateLinks is true, the link is
        /// also stored in the programming model by target name and project folder; when false, only
        /// the tree changes.
        /// </summary>
        public void AddLinkedProjectNode(TargetTreeNodeModel targetNode, ProjectModel project, bool updateLinks = false)
        {
            var projectNode = new ProjectTreeNodeModel(project, ProgrammingModel);
            targetNode.AddChild(projectNode);
            targetNode.Expanded = true;
            projectNode.Enabled = true;

            if (updateLinks)
                ProgrammingModel.LinkProjectToTarget(targetNode.TargetName, projectNode.ProjectFolder);
        }

        /// <summary>
        /// Any child counts as a link, which relies on the linked project node being the target's
        /// only child.
        /// </summary>
        public bool IsLinkedWithProject(TargetTreeNodeModel targetNode)
        {
            return targetNode.Children.Count > 0;
        }

        public ProjectTreeNodeModel GetLinkedProjectNode(TargetTreeNodeModel targetNode)
        {
            if (!IsLinkedWithProject(targetNode))
                return null;

            // Returns the first child, or null when that child is not a project node.
            return targetNode.Children[0] as ProjectTreeNodeModel;
        }

        public ProjectModel GetLinkedProjectFromNode(TreeNodeModel node)
        {
            var targetNode = node as TargetTreeNodeModel;
            if (targetNode == null)
                return null;

            var projectNode = GetLinkedProjectNode(targetNode);
            if (projectNode == null)
                return null;

            return projectNode.Project;
        }

        /// <summary>
        /// Does nothing when no project is linked. The project folder is read for the unlink call
        /// before the node is disposed, which is why disposal comes last.
        /// </summary>
        public void RemoveLinkedProjectNode(TargetTreeNodeModel targetNode, bool updateLinks = false)
        {
            var projectNode = GetLinkedProjectNode(targetNode);
            if (projectNode == null)
                return;

            targetNode.RemoveChild(projectNode);
            if (updateLinks)
                ProgrammingModel.UnlinkProjectFromTarget(targetNode.TargetName, projectNode.ProjectFolder);
            projectNode.Dispose();
        }

        #endregion //Linked project node

        public void RemoveTargetNode(TargetModel target)
        {
            var targetNode = GetTargetNode(target);
            TreeNodeModelWithContent.RemoveAndDisposeNode(targetNode);
        }

        #region Command Methods

        /// <summary>
        /// The command runs only when it accepts the given parameters; otherwise the call does
        /// nothing.
        /// </summary>
        private static void ExecuteCommand(ICommand command, object[] parameters)
        {
            if (!command.CanExecute(parameters))
                return;
            command.Execute(parameters);
        }

        #endregion //Command Methods

        #region Events (tree node)

        /// <summary>
        /// For a project node, the project is resolved through its parent target, so both node
        /// kinds lead to the same linked project.
        /// </summary>
        public override void DoubleClickCommandExecute(TreeNodeModel node)
        {
            if (node == null)
                return;

            var contentOwner = node as IContentOwner;
            if (contentOwner == null || contentOwner.Content == null)
                return;

            ProjectModel project = null;
            if (node is TargetTreeNodeModel)
            {
                project = GetLinkedProjectFromNode(node);
            }
            else if (node is ProjectTreeNodeModel)
            {
                project = GetLinkedProjectFromNode(node.ParentNode);
            }

            if (project != null && GdiOptions.FindPouInTheTree)
                ProgrammingModel.FireFindPouInTheTree(project);
        }

        /// <summary>
        /// With no selected node, every key is marked handled and ignored. Modifier checks use
        /// exact equality against Control.ModifierKeys, the current keyboard state. For example,
        /// Ctrl+Shift+F5 matches neither Shift nor Control alone, so it falls to the F5 else branch
        /// and starts debugging.
        /// </summary>
        public override void KeyDownCommandExecute(KeyEventArgs e)
        {
            var code = e.Key;

            if (SelectionNode == null)
            {
                e.Handled = true;
                return;
            }

            switch (code)
            {
                // Only Ctrl+Alt+Pause is handled; Pause with any other modifiers passes through.
                case Key.Pause:
                    if (Control.ModifierKeys == (Keys.Control | Keys.Alt))
                    {
                        var command = CommandRepository.Instance.GetCommand("PauseDebuggingProjectIECCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }

                    break;

                // Shift+F5 stops, Ctrl+F5 starts, and F5 with any other modifiers starts
                // debugging.
                case Key.F5:
                    if (Control.ModifierKeys == Keys.Shift)
                    {
                        var command = CommandRepository.Instance.GetCommand("StopProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }
                    else if (Control.ModifierKeys == Keys.Control)
                    {
                        var command = CommandRepository.Instance.GetCommand("StartProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }
                    else
                    {
                        var command = CommandRepository.Instance.GetCommand("StartDebuggingProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }

                    break;

                // Ctrl+F10 runs a single cycle; F10 with any other modifiers steps over.
                case Key.F10:
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        var command = CommandRepository.Instance.GetCommand("SingleCycleProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }
                    else
                    {
                        var command = CommandRepository.Instance.GetCommand("StepOverProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }

                    break;

                // Shift+F11 steps out; F11 with any other modifiers steps into.
                case Key.F11:
                    if (Control.ModifierKeys == Keys.Shift)
                    {
                        var command = CommandRepository.Instance.GetCommand("StepOutProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }
                    else
                    {
                        var command = CommandRepository.Instance.GetCommand("StepIntoProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }

                    break;

                // Only exactly Ctrl+Shift+B builds.
                case Key.B:
                    if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
                    {
                        var command = CommandRepository.Instance.GetCommand("BuildProjectTaskCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }

                    break;

                // Only exactly Ctrl+Shift+C compiles.
                case Key.C:
                    if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
                    {

                        var command = CommandRepository.Instance.GetCommand("CompileProjectIECCommand");
                        var arguments = new object[] { ProgrammingModel };
                        ExecuteCommand(command, arguments);
                        e.Handled = true;
                    }

                    break;

                // Delete acts only on a project node. When the active project is not accessible,
                // the method returns without marking the key handled.
                case Key.Delete:
                    if (!(SelectionNode is ProjectTreeNodeModel))
                        break;

                    if (!IsActiveProjectAccessible)
                        return;

                    var result =
                        MessageModelHelper.ShowQuestionMessage(
                            string.Format(
                                Resources.TargetsTreeModel_KeyDownCommandExecute_Do_you_really_want_to_unlink,
                                SelectionNode.Text,
                                SelectionNode.ParentNode.Text), Resources.TargetsTreeModel_KeyDownCommandExecute_IEC61131_Project_Linking);
                    // A confirmed answer unlinks the project from its parent target in both the
                    // tree and the programming model.
                    if (result)
                        RemoveLinkedProjectNode(SelectionNode.ParentNode as TargetTreeNodeModel, true);
                    e.Handled = true;

                    return;
            }
        }

        #endregion //Events (tree node)

        /// <summary>
        /// The node is selected first only when right-button selection is allowed. The menu gets
        /// the programming model as its context, and the event is always reported as handled.
        /// </summary>
        public override bool OnRightButtonDown(TreeNodeModel node, Point point)
        {
            if (node != null)
            {
                if (AllowRightButtonSelection)
                    TreeSelectionModel.SelectItem(node, false);

                var presenter = node as IContextMenuOwner;
                if (presenter != null)
                    presenter.ShowContextMenu(point, ProgrammingModel);
            }
            return true;
        }

        /// <summary>
        /// Returns the name cached on the target node by ApplyContent, or an empty string for other
        /// node kinds.
        /// </summary>
        public override string GetRightImage(TreeNodeModel nodeModel)
        {
            var targetNode = nodeModel as TargetTreeNodeModel;
            return targetNode != null ? targetNode.RightImageName : string.Empty;
        }

        /// <summary>
        /// Unlike the cached LeftImageName, this reads the target's live state. It uses
        /// IsOperationalMode instead of the communication's operation mode, and it has an extra
        /// image for a communication fault. For example, a disconnected non-PMAS target with a
        /// communication fault gets MaestroGoldDissconnectedDueToCommError.
        /// </summary>
        public override string GetLeftImage(TreeNodeModel nodeModel)
        {
            var targetNode = nodeModel as TargetTreeNodeModel;

            if (targetNode == null)
                return string.Empty;

            var target = targetNode.Target;

            var isPmac = target.IsPMAS();

            if (targetNode.Connected)
            {
                if (target.IsOperationalMode)
                    return (isPmac ? TreeImageIndices.MaestroPlatOnlineOpMode : TreeImageIndices.MaestroGoldOnlineOpMode).ToString();

                return (isPmac ? TreeImageIndices.MaestroPlatOnlinePreopMode : TreeImageIndices.MaestroGoldOnlinePreopMode).ToString();
            }

            if (target.IsDisconnectedDueToCommunicationFault)
                return (isPmac ? TreeImageIndices.MaestroPlatDissconnectedDueToCommError : TreeImageIndices.MaestroGoldDissconnectedDueToCommError).ToString();

            return (isPmac ? TreeImageIndices.MaestroPlatOffline : TreeImageIndices.MaestroGoldOffline).ToString();
        }

        #region IHelpService Members

        public string HelpKey
        {
            get { return "IECProgramingSecondTree"; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Only nodes whose exact type is ProjectTreeNodeModel can be dragged; subclasses are
        /// refused by the type equality. Dragging is also cancelled while the active project is not
        /// accessible.
        /// </summary>
        private void OnTreeNodeBeginDrag(object sender, TreeNodeModelCancelEventArgs e)
        {
            if (e == null)
                return;

            if (e.NodeModel == null || (e.NodeModel.GetType() != typeof(ProjectTreeNodeModel)))
            {
                e.Cancel = true;
                return;
            }

            e.Cancel = IsActiveProjectNotAccessible;
        }

        /// <summary>
        /// A drop relinks the dragged project to the target node. Any existing link on that target
        /// is removed first, so the target keeps a single project child.
        /// </summary>
        private void OnTreeNodeDrop(object sender, TreeNodeModelDragDropEventArgs e)
        {
            if (e == null)
                return;

            if (e.DragNodeModel == null || e.DropNodeModel == null)
            {
                e.Cancel = true;
                return;
            }

            var projectNode = e.DragNodeModel as ProjectTreeNodeModel;
            var targetNode = e.DropNodeModel as TargetTreeNodeModel;
            if (targetNode == null || projectNode == null)
            {
                e.Cancel = true;
                return;
            }

            if (IsActiveProjectNotAccessible)
            {
                e.Cancel = true;
                return;
            }

            //link node to another target
            if (IsLinkedWithProject(targetNode))
                RemoveLinkedProjectNode(targetNode, true);

            AddLinkedProjectNode(targetNode, projectNode.Project, true);
        }

        /// <summary>
        /// Accepts only an exact ProjectTreeNodeModel dragged over an exact TargetTreeNodeModel.
        /// Project accessibility is checked later, at begin-drag and drop.
        /// </summary>
        private void OnTreeNodeDragOver(object sender, TreeNodeModelDragDropEventArgs e)
        {
            if (e == null)
                return;

            if (e.DragNodeModel == null || (e.DragNodeModel.GetType() != typeof(ProjectTreeNodeModel)))
            {
                e.Cancel = true;
                return;
            }

            if (e.DropNodeModel == null || (e.DropNodeModel.GetType() != typeof(TargetTreeNodeModel)))
            {
                e.Cancel = true;
                return;
            }

            e.Cancel = false;
        }

        #endregion
    }
}
