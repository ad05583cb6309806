/*
 * Drives the IEC projects tree view. It rebuilds the tree from the programming model's project
 * collection and turns double-clicks, key presses and right-clicks on nodes into named commands
 * looked up in the command repository. It also handles drag-and-drop of projects, folders,
 * programs and graphics. Most actions first check that the active project, or the project owning a
 * node, exists and is not connected, and refuse to act otherwise. A drop either moves a node
 * within one project or deep-copies its content into another project, then re-saves the
 * destination project's tree. Selection changes also mark the owning project node, except while
 * the active project is connected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Selection;
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Helper.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Menu;
using SyreLio.GmasIEC61131Programming.Wrappers;
using SyreLio.Workspace.Model;
using GalaSoft.MvvmLight.Command;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Drawing.Point;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    /// <summary>
    /// Provides a model for the IEC Projects tree.
    /// </summary>
    public class ProjectsTreeModel : ProgrammingModelPresenterTree, IHelpService
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ProjectsTreeModel class.
        /// </summary>
        public ProjectsTreeModel()
        {
            Content = "ProjectsTreeModel";

            // The drag handlers are wired here so that begin-drag and drag-over vetoes apply from
            // construction on; the drop handler is reached only through the public OnTreeNodeDrop
            // overload.
            TreeNodeDragOver += OnTreeNodeDragOver;
            TreeNodeBeginDrag += OnTreeNodeBeginDrag;
            // Both commands take the node the gesture happened on, so the handlers receive the
            // tree node directly rather than the event arguments.
            UpdateContextMenuCommand = new RelayCommand<TreeNodeModel>(UpdateContextMenuExecute);
            DoubleClickCommand = new RelayCommand<TreeNodeModel>(DoubleClickCommandExecute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the workspace root of the tree
        /// </summary>
        public WorkspaceModel Workspace
        {
            get
            {
                // Every model accessor below returns null while no ProgrammingModel is attached,
                // so callers must tolerate null before the tree is bound.
                return ProgrammingModel == null ? null : ProgrammingModel.Workspace;
            }
        }

        /// <summary>
        /// Gets the projects collection
        /// </summary>
        public ProjectsCollection Projects
        {
            get { return ProgrammingModel == null ? null : ProgrammingModel.Projects; }
        }

        /// <summary>
        /// Gets the active project
        /// </summary>
        public ProjectModel ActiveProject
        {
            get
            {
                return ProgrammingModel == null ? null : ProgrammingModel.ActiveProject;
            }
        }

        /// <summary>
        /// Gets Is active project accessible; otherwise, false.
        /// </summary>
        /// <value>
        ///   <c>true</c> if IsActiveProjectAccessible; otherwise, <c>false</c>.
        /// </value>
        public bool IsActiveProjectAccessible
        {
            // False both when there is no active project and when the active project is connected;
            // edits, deletes and drags are gated on this value.
            get { return ActiveProject != null && !ActiveProject.IsProjectConnected; }
        }

        /// <summary>
        /// Gets Is active project not accessible; otherwise, false.
        /// </summary>
        /// <value>
        ///   <c>true</c> if Is active project not accessible; otherwise, <c>false</c>.
        /// </value>
        public bool IsActiveProjectNotAccessible
        {
            get { return !IsActiveProjectAccessible; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Saves the project tree.
        /// </summary>
        /// <param name="project">The project.</param>
        public void SerializeProjectTree(ProjectModel project)
        {
            // The helper is built per call and bound to this tree; any exception from writing the
            // project files is reported to the user here rather than rethrown.
            var projectTreeModel = new ProjectTreeModel(this, project);
            try
            {
                projectTreeModel.SerializeProject();
            }
            catch (Exception exception)
            {
                ErrorHelper.ShowErrorMessage(
                    ErrorHelper.IdSavingProjectFiles,
                    exception.Message);
            }
        }

        /// <summary>
        /// Serializes the projects tree.
        /// </summary>
        public void SerializeProjectsTree()
        {
            // Errors from all projects are collected so one failing project does not stop the
            // others from being saved, and the user sees a single message. With failures "A" and
            // "B" the text becomes "A\nB".
            String resultingErrors = String.Empty;

            ProjectTreeModel projectTreeModel;
            // Projects enumerates as key/value pairs; only the ProjectModel value is used.
            foreach (var keyValuePair in Projects)
            {
                projectTreeModel = new ProjectTreeModel(this, keyValuePair.Value);
                try
                {
                    projectTreeModel.SerializeProject();
                }
                catch (Exception exception)
                {
                    resultingErrors += String.IsNullOrEmpty(resultingErrors)
                        ? exception.Message
                        : String.Format("\n{0}", exception.Message);
                }
            }

            if (!String.IsNullOrEmpty(resultingErrors))
            {
                ErrorHelper.ShowErrorMessage(
                    ErrorHelper.IdSavingProjectFiles,
                    resultingErrors);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Executes the command assigned to double click
        /// </summary>
        /// <param name="node"></param>
        public override void DoubleClickCommandExecute(TreeNodeModel node)
        {
            // Only nodes that own non-null content can open an editor; nodes without content are
            // ignored.
            if (node == null)
            {
                return;
            }
            var owner = node as IContentOwner;
            // ReSharper disable PossibleNullReferenceException
            if (owner == null || owner.Content == null)
            {
                return;
            }
            // Project and folder nodes deliberately fall into empty branches so a double-click on
            // them runs no command, leaving expand and collapse to the tree control.
            if (node is ProjectTreeNodeModel)
            {
            }
            else if (node is FolderTreeNodeModel)
            {
            }
            else if (node is ProgramTreeNodeModel)
            {
                ICommand command = CommandRepository.Instance.GetCommand("OpenProgramEditorIECCommand");
                // Each editor command receives the programming model first and then the item to
                // open: the program or graphic for leaf nodes, the owning project for the
                // project-wide editors below.
                object[] parameters = {ProgrammingModel, ((ProgramTreeNodeModel) (node)).Program};
                ExecuteCommand(command, parameters);
            }
            else if (node is GraphicTreeNodeModel)
            {
                ICommand command = CommandRepository.Instance.GetCommand("OpenGraphicEditorIECCommand");
                object[] parameters = {ProgrammingModel, ((GraphicTreeNodeModel) (node)).Graphic};
                ExecuteCommand(command, parameters);
            }
            else if (node is GlobalVariablesTreeNodeModel)
            {
                ICommand command = CommandRepository.Instance.GetCommand("OpenDictionaryEditorIECCommand");
                object[] parameters = {ProgrammingModel, ((GlobalVariablesTreeNodeModel) (node)).Project};
                ExecuteCommand(command, parameters);
            }
            else if (node is GlobalDefinesTreeNodeModel)
            {
                ICommand command = CommandRepository.Instance.GetCommand("OpenGlobalDefinesEditorIECCommand");
                object[] parameters = {ProgrammingModel, ((GlobalDefinesTreeNodeModel) (node)).Project};
                ExecuteCommand(command, parameters);
            }
            else if (node is DataTypesTreeNodeModel)
            {
                ICommand command = CommandRepository.Instance.GetCommand("OpenDataTypesEditorIECCommand");
                object[] parameters = {ProgrammingModel, ((DataTypesTreeNodeModel) (node)).Project};
                ExecuteCommand(command, parameters);
            }
            else if (node is ProfilesTreeNodeModel)
            {
                ICommand command = CommandRepository.Instance.GetCommand("OpenProfilesEditorIECCommand");
                object[] parameters = {ProgrammingModel, ((ProfilesTreeNodeModel) (node)).Project};
                ExecuteCommand(command, parameters);
            }
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Executes the command assigned to keydown
        /// </summary>
        /// <param name="e">The arguments of the event to process</param>
        public override void KeyDownCommandExecute(KeyEventArgs e)
        {
            var key = e.Key;

            // With no selection, or a selection without content, the key is swallowed so no
            // shortcut or default tree handling runs.
            if (SelectionNode == null)
                e.Handled = true;
            else
            {
                var owner = SelectionNode as IContentOwner;
                if (owner == null || owner.Content == null)
                {
                    e.Handled = true;

                    return;
                }
                switch (key)
                {
                    case Key.Pause:
                        // The modifier test is an exact equality, so Ctrl+Alt+Pause triggers the
                        // command but Ctrl+Alt+Shift+Pause does not; unmatched combinations leave
                        // e.Handled false and fall through to default handling.
                        if ((Keys.Control | Keys.Alt) == Control.ModifierKeys)
                        {
                            ICommand command = CommandRepository.Instance.GetCommand("PauseDebuggingProjectIECCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                        }
                        break;
                    case Key.B:
                        // Ctrl+Shift plus B, C, A or D selects build, compile, attach or detach;
                        // all of these project-level commands take only the programming model.
                        if ((Keys.Shift | Keys.Control) == Control.ModifierKeys)
                        {
                            ICommand command = CommandRepository.Instance.GetCommand("BuildProjectTaskCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                        }
                        break;
                    case Key.C:
                        if ((Keys.Shift | Keys.Control) == Control.ModifierKeys)
                        {
                            ICommand command = CommandRepository.Instance.GetCommand("CompileProjectIECCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                        }
                        break;
                    case Key.A:
                        if ((Keys.Shift | Keys.Control) == Control.ModifierKeys)
                        {
                            ICommand command = CommandRepository.Instance.GetCommand("AttachToProjectTaskCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                        }
                        break;
                    case Key.D:
                        if ((Keys.Shift | Keys.Control) == Control.ModifierKeys)
                        {
                            ICommand command = CommandRepository.Instance.GetCommand("DetachFromProjectIECCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                        }
                        break;
                    case Key.F5:
                        {
                            // F5 picks by exact modifiers: Shift stops, Ctrl starts, and any other
                            // state, including none or Ctrl+Shift, starts debugging. F5, F10 and
                            // F11 are always marked handled even if the command cannot execute.
                            ICommand command = Control.ModifierKeys == Keys.Shift
                                                   ? CommandRepository.Instance.GetCommand("StopProjectTaskCommand")
                                                   : Control.ModifierKeys == Keys.Control
                                                         ? CommandRepository.Instance.GetCommand(
                                                             "StartProjectTaskCommand")
                                                         : CommandRepository.Instance.GetCommand(
                                                             "StartDebuggingProjectTaskCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                            break;
                        }
                    case Key.F10:
                        {
                            // Ctrl+F10 runs a single cycle; F10 with any other modifiers steps
                            // over.
                            ICommand command = Control.ModifierKeys == Keys.Control
                                                   ? CommandRepository.Instance.GetCommand(
                                                       "SingleCycleProjectTaskCommand")
                                                   : CommandRepository.Instance.GetCommand("StepOverProjectTaskCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                            break;
                        }
                    case Key.F11:
                        {
                            // Shift+F11 steps out; F11 with any other modifiers steps into.
                            ICommand command = Control.ModifierKeys == Keys.Shift
                                                   ? CommandRepository.Instance.GetCommand("StepOutProjectTaskCommand")
                                                   : CommandRepository.Instance.GetCommand("StepIntoProjectTaskCommand");
                            object[] parameters = {ProgrammingModel};
                            ExecuteCommand(command, parameters);
                            e.Handled = true;
                            break;
                        }
                    case Key.Delete:
                        // Deletion is allowed only while the active project exists and is not
                        // connected; otherwise Delete is left unhandled.
                        if (IsActiveProjectAccessible)
                        {
                            if (SelectionNode is ProjectTreeNodeModel)
                            {
                                ICommand command = CommandRepository.Instance.GetCommand("RemoveProjectIECCommand");
                                // Remove commands receive the selected node's content object, for
                                // example the ProgramModel of a program node, not the node itself.
                                object[] parameters = {ProgrammingModel, owner.Content};
                                ExecuteCommand(command, parameters);
                                e.Handled = true;
                            }
                            else if (SelectionNode is FolderTreeNodeModel)
                            {
                                ICommand command = CommandRepository.Instance.GetCommand("RemoveFolderIECCommand");
                                object[] parameters = {ProgrammingModel, owner.Content};
                                ExecuteCommand(command, parameters);
                                e.Handled = true;
                            }
                            else if (SelectionNode is ProgramTreeNodeModel)
                            {
                                ICommand command = CommandRepository.Instance.GetCommand("RemoveProgramIECCommand");
                                object[] parameters = {ProgrammingModel, owner.Content};
                                ExecuteCommand(command, parameters);
                                e.Handled = true;
                            }
                            else if (SelectionNode is GraphicTreeNodeModel)
                            {
                                ICommand command = CommandRepository.Instance.GetCommand("RemoveGraphicIECCommand");
                                object[] parameters = {ProgrammingModel, owner.Content};
                                ExecuteCommand(command, parameters);
                                e.Handled = true;
                            }
                            else if (SelectionNode is GlobalVariablesTreeNodeModel)
                            {
                                // The fixed project sections (global variables, defines, data
                                // types, profiles) cannot be removed, so Delete is swallowed
                                // without running a command.
                                e.Handled = true;
                            }
                            else if (SelectionNode is GlobalDefinesTreeNodeModel)
                            {
                                e.Handled = true;
                            }
                            else if (SelectionNode is DataTypesTreeNodeModel)
                            {
                                e.Handled = true;
                            }
                            else if (SelectionNode is ProfilesTreeNodeModel)
                            {
                                e.Handled = true;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the current tree node folder
        /// if failed returns nul
        /// </summary>
        /// <returns>The current tree node folder</returns>
        public FolderModel GetCurrentFolder()
        {
            // A selected folder is its own current folder; a selected program or graphic yields
            // its parent folder. For a program lying directly under a project node the parent is
            // not a folder, so the result is null, as it is for any other selection.
            var folderTreeNodeModel = SelectionNode as FolderTreeNodeModel;
            if (folderTreeNodeModel != null)
            {
                return folderTreeNodeModel.FolderModel;
            }
            var programTreeNodeModel = SelectionNode as ProgramTreeNodeModel;
            if (programTreeNodeModel != null)
            {
                folderTreeNodeModel = programTreeNodeModel.ParentNode as FolderTreeNodeModel;
                if (folderTreeNodeModel == null)
                {
                    return null;
                }
                return folderTreeNodeModel.FolderModel;
            }
            var graphicTreeNodeModel = SelectionNode as GraphicTreeNodeModel;
            if (graphicTreeNodeModel != null)
            {
                folderTreeNodeModel = graphicTreeNodeModel.ParentNode as FolderTreeNodeModel;
                if (folderTreeNodeModel == null)
                {
                    return null;
                }
                return folderTreeNodeModel.FolderModel;
            }
            return null;
        }
        #endregion

        #region Events
        /// <summary>
        /// Executes the command assigned to right button down
        /// </summary>
        /// <param name="node">The node that the event was raised upon.</param>
        /// <param name="point">The point that the mouse event occurred.</param>
        /// <returns>Bool indicating success</returns>
        public override bool OnRightButtonDown(TreeNodeModel node, Point point)
        {
            // We need to select the node under the mouse
            if (node != null)
            {
                // Selecting before showing the menu makes the menu act on the clicked node; when
                // right-button selection is disabled the menu still opens but the selection stays
                // where it was.
                if (AllowRightButtonSelection)
                    TreeSelectionModel.SelectItem(node, false);

                //  Raise the right button down event for the node
                var menuOwner = node as IContextMenuOwner;
                if (menuOwner != null)
                {
                    // Only nodes that implement IContextMenuOwner show a menu, and they get the
                    // programming model to build it from.
                    menuOwner.ShowContextMenu(point, ProgrammingModel);
                }
            }
            // The click is reported as handled whether or not a node was hit.
            return true;
        }
        #endregion

        #region PrivateOverrides

        /// <summary>
        /// Builds the tree according to the tree settings
        /// </summary>
        public override void BuildTree()
        {
            // The root is recreated first, so rebuilding always starts from an empty tree and
            // drops any previous nodes.
            UpdateRoot();
            ProjectTreeNodeModel firstProjectNode = null;

            foreach (var keyValuePair in Projects)
            {
                var addProjectNodeModel = AddProjectTree(keyValuePair.Value);
                // Only the active project's node is remembered, and only the first match, so after
                // the rebuild the selection lands on the active project. If there is no active
                // project, nothing is selected.
                if (firstProjectNode == null && addProjectNodeModel != null && IsActiveProject(keyValuePair))
                {
                    firstProjectNode = addProjectNodeModel;
                }
            }

            if (firstProjectNode != null)
            {
                SelectNode(firstProjectNode, true, true);
            }
        }

        /// <summary>
        /// Updates the tree root.
        /// </summary>
        public override void UpdateRoot()
        {
            // The handler is detached before disposing the old root so the discarded node tree
            // cannot keep raising selection changes into this model.
            if (Root != null)
            {
                Root.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
                Root.Dispose();
            }

            Root = new ProgrammingTreeNodeModel();
            Root.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            ((ProgrammingTreeNodeModel) Root).ProgrammingModel = ProgrammingModel;

            // To comply with the old root architecture
            var rootList = new BetterObservableCollectionUI<TreeNodeModel> {Root};

            // The tree settings take a collection of roots, so the single root is wrapped in a
            // one-element collection.
            TreeSettings = new TreeSettings(rootList, new List<string> {"NodeType", "Text"});
        }

        /// <summary>
        /// Gets the right image for the Tree model's nodes
        /// </summary>
        /// <param name="nodeModel">The node model</param>
        /// <returns>The right image</returns>
        public override string GetRightImage(TreeNodeModel nodeModel)
        {
            // Only program nodes carry a right-hand image; every other node type gets an empty
            // name.
            var programTreeNodeModel = nodeModel as ProgramTreeNodeModel;
            if (programTreeNodeModel == null)
            {
                return String.Empty;
            }
            return programTreeNodeModel.RightImageName;
        }

        #endregion

        #region PrivateMethods
        /// <summary>
        /// Determines whether [is active project].
        /// </summary>
        /// <param name="pair">The pair.</param>
        /// <returns>
        /// <c>true</c> if [is active project] [the specified pair]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsActiveProject(KeyValuePair<string, ProjectModel> pair)
        {
            // Compares by reference against the collection's active project, so the dictionary key
            // plays no part.
            return Projects.ActiveProject == pair.Value;
        }

        /// <summary>
        /// The function sets colors to nodes 
        /// </summary>
        /// <param name="newNode">The new selected node.</param>
        /// <param name="oldNode">The old selected node.</param>
        /// <param name="treeSelectionNode">The tree selection node.</param>
        /// <param name="treeSelectionNodeType">Type of the tree selection node</param>
        public override void SetMarkedNode(
            TreeNodeModel newNode,
            TreeNodeModel oldNode,
            TreeNodeModel treeSelectionNode,
            TreeNodeType treeSelectionNodeType)
        {
            // While the active project is connected, selection and marking are frozen: neither the
            // old nor the new node changes state.
            if (ProgrammingModel.ActiveProject != null && ProgrammingModel.ActiveProject.IsProjectConnected)
            {
                return;
            }

            //We handle a situation where we right clicked on an already marked node
            //We don't do anything
            if (newNode == oldNode)
                return;


            // Selected goes on the clicked node itself, while Marked goes on its enclosing project
            // node. Selecting a program in a folder of project P sets the program's Selected and
            // P's Marked, and clears both on the previous selection's node and project.
            if (oldNode != null)
            {
                oldNode.Selected = false;

                if (oldNode.NodeType == TreeNodeType.Project)
                {
                    oldNode.Marked = false;
                }
                else
                {
                    var parent = FindParentProjectNode(oldNode);
                    if (parent != null)
                        parent.Marked = false;
                }
            }
            if (newNode != null)
            {
                newNode.Selected = true;

                if (newNode.NodeType == TreeNodeType.Project)
                {
                    newNode.Marked = true;
                }
                else
                {
                    var parent = FindParentProjectNode(newNode);
                    if (parent != null)
                        parent.Marked = true;
                }
            }
        }

        /// <summary>
        /// Returns the project node corresponding to the input node
        /// </summary>
        /// <param name="node">The input node</param>
        /// <returns>The project node corresponding to the input node</returns>
        private TreeNodeModel FindParentProjectNode(TreeNodeModel node)
        {
            if (node == null)
                return null;

            // Walks up through ParentNode until a node of type Project is found; returns null if
            // the chain ends first, for example at the root.
            if (node.NodeType == TreeNodeType.Project)
                return node;

            return FindParentProjectNode(node.ParentNode);
        }

        /// <summary>
        /// Adds the project tree.
        /// </summary>
        /// <param name="project">The project.</param>
        private ProjectTreeNodeModel AddProjectTree(ProjectModel project)
        {
            // Each project's subtree is rebuilt from its saved tree description through a helper
            // bound to this model; the helper's root node is returned so BuildTree can pick the
            // active project's node.
            var projectTreeModel = new ProjectTreeModel(this, project);
            projectTreeModel.DeserializeProject(ProjectShortcuts.Default);
            return projectTreeModel.RootNode;
        }

        /// <summary>
        /// Gets the project node.
        /// </summary>
        /// <param name="project">The project.</param>
        public ProjectTreeNodeModel GetProjectNode(ProjectModel project)
        {
            if (Root == null)
            {
                return null;
            }
            // Only direct children of the root are searched, so this finds top-level project nodes
            // by reference equality with the given project, and null if none matches or the tree
            // is not built.
            return Root.Children.OfType<ProjectTreeNodeModel>().FirstOrDefault(prjNode => prjNode.Project == project);
        }

        private static void ExecuteCommand(ICommand command, object[] parameters)
        {
            // Commands run only when CanExecute accepts the same parameter array that Execute will
            // get, so each command decides for itself whether the current state allows it.
            if (!command.CanExecute(parameters))
            {
                return;
            }
            command.Execute(parameters);
        }
        #endregion

        #region Interface IHelpService

        /// <summary>
        /// Gets the Help.html anchor.
        /// </summary>
        public String HelpKey
        {
            // A fixed anchor; it does not depend on the selected node.
            get { return "IECProgramingFirstTree"; }
        }

        #endregion

        #region Drag-Drop Implementation

        private void OnTreeNodeBeginDrag(object sender, TreeNodeModelCancelEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // Dragging is refused while the active project is missing or connected, even if the
            // dragged node belongs to another project.
            if (IsActiveProjectNotAccessible)
            {
                e.Cancel = true;
                return;
            }
            if (e.NodeModel == null)
            {
                e.Cancel = true;
                return;
            }
            var dragType = e.NodeModel.GetType();
            // Exact type comparison is used, so only these four node classes can start a drag;
            // subclasses of them and all other nodes are rejected.
            if (dragType != typeof(ProjectTreeNodeModel) &&
                dragType != typeof(FolderTreeNodeModel) &&
                dragType != typeof(ProgramTreeNodeModel) &&
                dragType != typeof(GraphicTreeNodeModel))
            {
                e.Cancel = true;
                return;
            }
            // The drag starts only if the dragged node's own project can be resolved and is not
            // connected.
            e.Cancel = IsNodeProjectNotAccessible(e.NodeModel);
        }

        private void OnTreeNodeDragOver(object sender, TreeNodeModelDragDropEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (IsActiveProjectNotAccessible)
            {
                e.Cancel = true;
                return;
            }
            // Allowed moves are a project onto a target node, or a folder, program or graphic onto
            // a project or folder node, or onto a sibling item whose parent is a project or
            // folder. Everything else is vetoed during hover, before any drop is attempted.
            if (e.DragNodeModel != null && e.DropNodeModel != null)
            {
                if (e.DragNodeModel.GetType() == typeof(ProjectTreeNodeModel) &&
                    e.DropNodeModel.GetType() == typeof(TargetTreeNodeModel))
                {
                    e.Cancel = IsDragAndDropProjectNotAccessible(e);
                }
                else if (e.DragNodeModel.GetType() == typeof(FolderTreeNodeModel) ||
                         e.DragNodeModel.GetType() == typeof(ProgramTreeNodeModel) ||
                         e.DragNodeModel.GetType() == typeof(GraphicTreeNodeModel))
                {
                    if (e.DropNodeModel.GetType() == typeof(ProjectTreeNodeModel) ||
                        e.DropNodeModel.GetType() == typeof(FolderTreeNodeModel))
                    {
                        e.Cancel = IsDragAndDropProjectNotAccessible(e);
                    }
                    else if (e.DropNodeModel.ParentNode != null &&
                             (e.DropNodeModel.ParentNode.GetType() == typeof(ProjectTreeNodeModel) ||
                              e.DropNodeModel.ParentNode.GetType() == typeof(FolderTreeNodeModel)))
                    {
                        // When hovering over an item inside a folder, the check uses the item's
                        // parent as the effective destination, so the drag node's project and that
                        // parent's project must both be accessible.
                        e.Cancel = IsNodeProjectNotAccessible(e.DragNodeModel) ||
                                   IsNodeProjectNotAccessible(e.DropNodeModel.ParentNode);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        public void OnTreeNodeDrop(TreeNodeModel dragNodeModel, TreeNodeModel dropNodeModel)
        {
            // Builds event arguments from the two nodes with no sender and runs the same drop
            // logic as the event path.
            OnTreeNodeDrop(null, new TreeNodeModelDragDropEventArgs(dragNodeModel, dropNodeModel));
        }

        private void OnTreeNodeDrop(
            // ReSharper disable UnusedParameter.Local
            object sender, TreeNodeModelDragDropEventArgs e)
            // ReSharper restore UnusedParameter.Local
        {
            if (e == null)
            {
                return;
            }
            if (e.DropNodeModel == null)
            {
                e.Cancel = true;
                return;
            }
            // Dropping onto a project or folder puts the item inside it; dropping onto a program
            // or graphic puts it in that item's project or folder, next to the item.
            TreeNodeModel dstParentNode = null;
            if (e.DropNodeModel.GetType() == typeof(ProjectTreeNodeModel) ||
                e.DropNodeModel.GetType() == typeof(FolderTreeNodeModel))
            {
                dstParentNode = e.DropNodeModel;
            }
            else if (e.DropNodeModel.ParentNode != null &&
                     (e.DropNodeModel.ParentNode.GetType() == typeof(ProjectTreeNodeModel) ||
                      e.DropNodeModel.ParentNode.GetType() == typeof(FolderTreeNodeModel)))
            {
                dstParentNode = e.DropNodeModel.ParentNode;
            }
            var srcNode = e.DragNodeModel;
            // Dropping a node onto itself, or with either end unresolved, is rejected.
            if (dstParentNode == null || srcNode == null || dstParentNode == srcNode)
            {
                e.Cancel = true;
                return;
            }
            // A dragged node without a parent cannot be detached and re-attached, so the drop is
            // refused.
            var srcParentNode = srcNode.ParentNode;
            if (srcParentNode == null)
            {
                e.Cancel = true;
                return;
            }
            // Prevents a cycle: dropping folder F onto its own subfolder S makes S the
            // destination, the walk up from S reaches F, and the drop is cancelled.
            if (IsDraggedNodeParentOfDroppedNode(srcNode, dstParentNode))
            {
                e.Cancel = true;
                return;
            }
            if (IsActiveProjectNotAccessible)
            {
                e.Cancel = true;
                return;
            }
            if (IsDragAndDropProjectNotAccessible(e))
            {
                e.Cancel = true;
                return;
            }

            var dstNodeType = dstParentNode.GetType();
            var srcNodeType = srcNode.GetType();
            // Both projects are resolved from the original drag and drop nodes; a read-only
            // destination refuses every drop.
            var dstProject = GetDroppedProject(e);
            var srcProject = GetDraggedProject(e);
            if (srcProject == null || dstProject == null || dstProject.ReadOnly)
            {
                e.Cancel = true;
                return;
            }
            // A same-project drop moves the existing node and model; a cross-project drop copies
            // the content into the destination and leaves the source project untouched.
            var sameProject = srcProject == dstProject;

            var dstObj = dstParentNode as IContentOwner;
            var srcObj = srcNode as IContentOwner;
            if (dstObj == null || srcObj == null)
            {
                e.Cancel = true;
                return;
            }

            if (srcNodeType == typeof(ProgramTreeNodeModel))
            {
                var srcProgram = srcObj.Content as ProgramModel;
                if (srcProgram == null)
                {
                    e.Cancel = true;
                    return;
                }
                if (!sameProject)
                {
                    // CopyProgram creates the program inside the destination project; a null
                    // result means the copy failed and nothing is changed.
                    srcProgram = ProgramModel.CopyProgram(dstProject, srcProgram);
                    if (srcProgram == null)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // The model's folder link must match where the node ends up: null for the project
                // root, otherwise the destination folder's model.
                if (dstNodeType == typeof(ProjectTreeNodeModel))
                {
                    srcProgram.ProjectTreeFolder = null;
                }
                else if (dstNodeType == typeof(FolderTreeNodeModel))
                {
                    srcProgram.ProjectTreeFolder = dstObj.Content as FolderModel;
                }
                if (sameProject)
                {
                    // The node is detached from its old parent before AddChild below so it has
                    // only one parent in the tree.
                    srcParentNode.RemoveChild(srcNode, false);
                }
                else
                {
                    srcNode = new ProgramTreeNodeModel(srcProgram);
                }
                dstParentNode.AddChild(srcNode);
                // Only the destination project's tree file is re-saved; for a move within one
                // project that is also the source.
                SerializeProjectTree(dstProject);
                e.Cancel = false;
            }
            else if (srcNodeType == typeof(GraphicTreeNodeModel))
            {
                var srcGraphic = srcObj.Content as GraphicModel;
                if (srcGraphic == null)
                {
                    e.Cancel = true;
                    return;
                }
                if (!sameProject)
                {
                    // The destination project's editors are closed around the graphic copy and
                    // then restored; the restore runs before the null check, so editors come back
                    // even if the copy failed.
                    ProgrammingModel.FireTemporaryCloseAllProjectEditors(dstProject);
                    srcGraphic = GraphicModel.CopyGraphic(dstProject, srcGraphic);
                    ProgrammingModel.FireRestoreTemporaryClosedProjectEditors(dstProject);
                    if (srcGraphic == null)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                if (dstNodeType == typeof(ProjectTreeNodeModel))
                {
                    srcGraphic.ProjectTreeFolder = null;
                }
                else if (dstNodeType == typeof(FolderTreeNodeModel))
                {
                    srcGraphic.ProjectTreeFolder = dstObj.Content as FolderModel;
                }
                if (sameProject)
                {
                    srcParentNode.RemoveChild(srcNode, false);
                }
                else
                {
                    srcNode = new GraphicTreeNodeModel(srcGraphic);
                }
                dstParentNode.AddChild(srcNode);
                SerializeProjectTree(dstProject);
                e.Cancel = false;
            }
            else if (srcNodeType == typeof(FolderTreeNodeModel))
            {
                var srcFolder = srcObj.Content as FolderModel;
                if (srcFolder == null)
                {
                    e.Cancel = true;
                    return;
                }
                // A folder dropped on a project node, or next to an item at project level, gets a
                // null parent folder and so becomes a top-level folder.
                var parentFolder = dstNodeType == typeof(FolderTreeNodeModel)
                                       ? dstObj.Content as FolderModel : null;

                if (sameProject)
                {
                    // After re-parenting the folder model, its whole subtree is walked again so
                    // every contained program, graphic and subfolder points at the right folder
                    // model.
                    srcFolder.SetParent(parentFolder);
                    UpdateFolderContent(srcNode as FolderTreeNodeModel);
                    srcParentNode.RemoveChild(srcNode, false);
                }
                else
                {
                    // Cross-project folder drops rebuild the whole subtree as new models and nodes
                    // in the destination project.
                    srcNode = CopyFolder(srcNode as FolderTreeNodeModel, dstProject, parentFolder);
                }
                dstParentNode.AddChild(srcNode);
                SerializeProjectTree(dstProject);
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds a new folder under destinationFolder in the destination project and recursively
        /// copies its programs, graphics and subfolders. Children whose copy fails are skipped
        /// rather than aborting, so a partial copy can result; null is returned only for a missing
        /// source node, project or folder model.
        /// </summary>
        private FolderTreeNodeModel CopyFolder(FolderTreeNodeModel sourceNode, ProjectModel destinationProject,
                                                FolderModel destinationFolder)
        {
            if (sourceNode == null || destinationProject == null)
            {
                return null;
            }
            var sourceFolder = sourceNode.Content as FolderModel;

            if (sourceFolder == null)
            {
                return null;
            }

            var newFolder = new FolderModel(sourceFolder.Name, destinationProject, destinationFolder);
            var newFolderNode = new FolderTreeNodeModel(newFolder);
            foreach (TreeNodeModel childNode in sourceNode.Children)
            {
                if (childNode is ProgramTreeNodeModel)
                {
                    var childProgramNode = childNode as ProgramTreeNodeModel;
                    var childProgram = childProgramNode.Content as ProgramModel;
                    if (childProgram != null)
                    {
                        var newProgram = ProgramModel.CopyProgram(destinationProject, childProgram);
                        if (newProgram != null)
                        {
                            newProgram.ProjectTreeFolder = newFolder;
                            newFolderNode.AddChild(new ProgramTreeNodeModel(newProgram));
                        }
                    }
                }
                else if (childNode is GraphicTreeNodeModel)
                {
                    var childGraphicNode = childNode as GraphicTreeNodeModel;
                    var childGraphic = childGraphicNode.Content as GraphicModel;
                    if (childGraphic != null)
                    {
                        var newGraphic = GraphicModel.CopyGraphic(destinationProject, childGraphic);
                        if (newGraphic != null)
                        {
                            newGraphic.ProjectTreeFolder = newFolder;
                            newFolderNode.AddChild(new GraphicTreeNodeModel(newGraphic));
                        }
                    }
                }
                else if (childNode is FolderTreeNodeModel)
                {
                    var childFolderNode = childNode as FolderTreeNodeModel;
                    var childFolder = childFolderNode.Content as FolderModel;
                    if (childFolder != null)
                    {
                        // Recursion passes the new folder as parent, so nested folders keep their
                        // depth in the copy.
                        newFolderNode.AddChild(CopyFolder(childFolderNode, destinationProject, newFolder));
                    }
                }
            }

            return newFolderNode;
        }

        /// <summary>
        /// Re-links the models under a folder node to match the tree. For folder A holding program
        /// p and subfolder B with graphic g, it sets p's folder to A, B's parent to A, then
        /// recurses to set g's folder to B. Children whose content has the wrong type are left
        /// alone.
        /// </summary>
        public static void UpdateFolderContent(FolderTreeNodeModel folderNode)
        {
            var folder = folderNode.Content as FolderModel;
            foreach (TreeNodeModel childNode in folderNode.Children)
            {
                if (childNode is ProgramTreeNodeModel)
                {
                    var childProgramNode = childNode as ProgramTreeNodeModel;
                    var childProgram = childProgramNode.Content as ProgramModel;
                    if (childProgram != null)
                    {
                        childProgram.ProjectTreeFolder = folder;
                    }
                }
                else if (childNode is GraphicTreeNodeModel)
                {
                    var childGraphicNode = childNode as GraphicTreeNodeModel;
                    var childGraphic = childGraphicNode.Content as GraphicModel;
                    if (childGraphic != null)
                    {
                        childGraphic.ProjectTreeFolder = folder;
                    }
                }
                else if (childNode is FolderTreeNodeModel)
                {
                    var childFolderNode = childNode as FolderTreeNodeModel;
                    var childFolder = childFolderNode.Content as FolderModel;
                    if (childFolder != null)
                    {
                        childFolder.SetParent(folder);
                        UpdateFolderContent(childFolderNode);
                    }
                }
            }
        }

        private ProjectModel GetDraggedProject(TreeNodeModelDragDropEventArgs e)
        {
            return e != null ? GetNodeProject(e.DragNodeModel) : null;
        }

        private ProjectModel GetDroppedProject(TreeNodeModelDragDropEventArgs e)
        {
            return e != null ? GetNodeProject(e.DropNodeModel) : null;
        }

        /// <summary>
        /// A node belongs to a project when its content is the project itself or a container that
        /// exposes its project; any other content, or no content, gives null.
        /// </summary>
        private ProjectModel GetNodeProject(TreeNodeModel node)
        {
            if (node == null)
            {
                return null;
            }
            var contentOwner = node as IContentOwner;
            if (contentOwner != null && contentOwner.Content != null)
            {
                if (contentOwner.Content is ProjectModel)
                {
                    return contentOwner.Content as ProjectModel;
                }
                if (contentOwner.Content is IProjectModelContainer)
                {
                    return (contentOwner.Content as IProjectModelContainer).Project;
                }
            }
            return null;
        }
        public bool IsNodeProjectAccessible(TreeNodeModel node)
        {
            var project = GetNodeProject(node);
            // A node is accessible only when its project can be resolved and is not connected, so
            // nodes with no project are treated as not accessible.
            return project != null && !project.IsProjectConnected;
        }
        public bool IsNodeProjectNotAccessible(TreeNodeModel node)
        {
            return !IsNodeProjectAccessible(node);
        }

        public bool IsDragAndDropProjectAccessible(TreeNodeModelDragDropEventArgs e)
        {
            // Both the dragged and the dropped node must belong to accessible projects; null
            // arguments count as not accessible.
            return e != null && IsNodeProjectAccessible(e.DragNodeModel) &&
                IsNodeProjectAccessible(e.DropNodeModel);
        }
        public bool IsDragAndDropProjectNotAccessible(TreeNodeModelDragDropEventArgs e)
        {
            return !IsDragAndDropProjectAccessible(e);
        }
        public bool IsDraggedNodeParentOfDroppedNode(TreeNodeModel draggedNode, TreeNodeModel droppedNode)
        {
            if (droppedNode == null || draggedNode == null)
            {
                return false;
            }
            // The walk starts at the dropped node's parent, so a node equal to the dragged node is
            // not caught here; the drop handler rejects that case earlier by comparing the two
            // directly.
            for (var parent = droppedNode.ParentNode; parent != null; parent = parent.ParentNode)
            {
                if (parent == draggedNode)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
