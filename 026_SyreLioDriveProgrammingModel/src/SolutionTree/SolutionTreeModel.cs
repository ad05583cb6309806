/*
 * Keeps a tree view in step with a solution: one root node, a node per project, and under each
 * project one or more nodes for its program paths. Setting ToolModel sets Solution, and the
 * Solution setter moves the event subscriptions to the new solution and calls BuildTree. After
 * that, most solution events patch single nodes and raise the base class's added, removed or
 * changed events instead of rebuilding. Project nodes are found by matching both ProjectName and
 * ProjectID. When a selection model is attached, a rebuild checks that the selected item is still
 * in the tree and otherwise picks a saved target or the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Common.Logging;
using Microsoft.Practices.Prism.Commands;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using SyreLio.Core.Programs;
using SyreLio.Core.UI.Selection;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.DriveProgramming.Model.SolutionTree
{
    /// <summary>
    /// Int this model tree
    /// </summary>
    public class SolutionTreeModel : DriveUPTreeModel, IHelpService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SolutionTreeModel));
        /// <summary>
        /// Set to true only while BuildTree repopulates the root's children.
        /// </summary>
        private bool _updating = false;
        private SolutionModel _solution;

        /// <summary>
        /// The constructor pairs this command with UpdateContextMenuExecute and a can-execute check
        /// that always returns true.
        /// </summary>
        public DelegateCommand<TreeNodeModel> UpdateContextMenuCommand { get; set; }

        public bool UpdateContextMenuCanExecute(TreeNodeModel node)
        {
            return true;
        }
        public override void UpdateContextMenuExecute(TreeNodeModel node)
        {
            if (node != null && ContextMenuList != null)
            {
                // The node gets a new list built from ContextMenuList, so adding or removing
                // entries on the node leaves the model's own list unchanged (the items themselves
                // are shared).
                node.updatecontextMenuList(new List<MenuItemModel>(ContextMenuList));
            }

        }

        public override void DoubleClickCommandExecute(TreeNodeModel node)
        {
            // Only plain downloaded-program nodes toggle on double click; a node whose type was
            // switched to TreeNodeCurrentDownloadedProg is left as it is.
            if (node.NodeType == TreeNodeType.TreeNodeDownloadedProg)
            {
                node.Marked = !node.Marked;
            }

        }
        /// <summary>
        /// Constractur
        /// </summary>
        public SolutionTreeModel()
        {
            AllowDragDrop = true;
            // These two handlers limit dragging to project nodes and dropping to targets-folder
            // nodes.
            TreeNodeBeginDrag += BeginDragHandler;
            TreeNodeDragOver += OnTreeNodeDragOver;
            UpdateContextMenuCommand = new DelegateCommand<TreeNodeModel>(UpdateContextMenuExecute, UpdateContextMenuCanExecute);
            DoubleClickCommand = new DelegateCommand<TreeNodeModel>(DoubleClickCommandExecute);
        }

        public override DriveUPtoolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // Detaching from the old UserProgramModel first means only the current model's
                // load can trigger a rebuild of this tree.
                if (_toolModel != null && _toolModel.UserProgramModel != null)
                {
                    _toolModel.UserProgramModel.OnModelLoaded -= UserProgramModel_OnModelLoaded;
                }
                _toolModel = value;
                if (_toolModel != null && _toolModel.UserProgramModel != null)
                {
                    _toolModel.UserProgramModel.OnModelLoaded += UserProgramModel_OnModelLoaded;
                }
                // The tree shows the tool model's solution.
                Solution = _toolModel != null ? _toolModel.Solution : null;
            }
        }

        void UserProgramModel_OnModelLoaded(DriveUPModel model)
        {
            // A finished load rebuilds from Solution, so Solution must already be set when this
            // event fires.
            BuildTree();
            if (_selection != null)
            {
                CheckSelectionSelectedItem();
            }
        }
        public override void SetMarkedNode(TreeNodeModel selectionNode, TreeNodeModel oldNode, TreeNodeModel treeSelectionModelNode, TreeNodeType type)
        {
            // Selecting the node that is already selected changes nothing.
            if (oldNode == selectionNode)
            {
                return;
            }
            
            // Going from a program node to its own project keeps the program's marks. Example: old
            // is a program under project P and the new node is P, so the method returns early.
            if (selectionNode.NodeType == TreeNodeType.TreeNodeProjectItem && oldNode != null && oldNode.ParentNode != null && oldNode.ParentNode == selectionNode)
            {
                return;
            }

            if (oldNode != null && oldNode != selectionNode)
            {
                oldNode.Selected = false;
                oldNode.Marked = false;
                // A project's first child is the program node AddTreeNode put there, so it is
                // unmarked together with the project.
                if (oldNode.NodeType == TreeNodeType.TreeNodeProjectItem && oldNode.Children != null && oldNode.Children.Count > 0)
                {
                    oldNode.Children[0].Marked = false;
                }
            }

            // The case depends on the type argument, not on the node. Both the program and its
            // project become marked, but Selected ends up on the project.
            if (type == TreeNodeType.TreeNodeDownloadedProg)
            {
                if (selectionNode.ParentNode != null)
                {
                    selectionNode.Marked = true;
                    selectionNode.Selected = false;
                    selectionNode.ParentNode.Marked = true;
                    selectionNode.ParentNode.Selected = true;
                }
            }
        }
        private void OnTreeNodeDragOver(object sender, TreeNodeModelDragDropEventArgs e)
        {
            // Dropping is allowed only when both nodes are present and a project node is over a
            // targets-folder node; any other pair cancels.
            if (e.DragNodeModel == null || e.DropNodeModel == null)
            {
                e.Cancel = true;
                return;
            }
            if (e.DragNodeModel.NodeType != TreeNodeType.TreeNodeProjectItem || e.DropNodeModel.NodeType != TreeNodeType.TreeNodeTargetsFolder)
            {
                e.Cancel = true;
                return;
            }
            else
            {
                e.Cancel = false;
            }
        }

        private void BeginDragHandler(object sender, TreeNodeModelCancelEventArgs e)
        {
            // Without event args there is nothing to cancel, so the drag is left alone.
            if (e == null)
            {
                return;
            }

            if (e.NodeModel == null)
            {
                e.Cancel = true;
                return;
            }
            if (e.NodeModel.NodeType != TreeNodeType.TreeNodeProjectItem)
            {
                e.Cancel = true;
            }

        }
        #region solution
        /// <summary>
        /// Return The solution of the model
        /// </summary>
        public SolutionModel Solution
        {
            get { return _solution; }
            set
            {
                // All six handlers come off the old solution before the switch, so an old solution
                // can no longer change this tree.
                if (_solution != null)
                {//unregister from events
                    _solution.OnChangeActive -= _solution_OnChangeActive;
                    _solution.OnProjectAdded -= _solution_OnProjectAdded;
                    _solution.OnProjectRemoved -= _solution_OnProjectRemoved;
                    _solution.OnProjectChanged -= _solution_OnProjectChanged;
                    _solution.OnSolutionLoaded -= _solution_OnSolutionLoaded;
                    _solution.OnProgramStatusChanged -= _solution_OnProgramStatusChanged;
                }
                _solution = value;
                // A null solution only detaches the handlers; the tree is neither cleared nor
                // rebuilt.
                if (_solution == null)
                {
                    return;
                }
                _solution.OnChangeActive += _solution_OnChangeActive;
                _solution.OnProjectAdded += _solution_OnProjectAdded;
                _solution.OnProjectRemoved += _solution_OnProjectRemoved;
                _solution.OnProjectChanged += _solution_OnProjectChanged;
                _solution.OnSolutionLoaded += _solution_OnSolutionLoaded;
                _solution.OnProgramStatusChanged += _solution_OnProgramStatusChanged;
                // A non-null solution always causes a full rebuild.
                BuildTree();
            }
        }

        #region Events

        void _solution_OnProgramStatusChanged(DriveProjectModel link, string path, bool active)
        {
            // The project must have a node before its programs are looked up.
            SolutionTreeNodeModel projectNode = FindNode(TreeNodeType.TreeNodeProjectItem, link);
            if (projectNode == null)
            {
                return;
            }
            // The lookup matches on ProgramPath whatever the node's type, so a node already
            // switched to the current type is found again and can be switched back.
            SolutionTreeNodeModel programNode = FindNode(TreeNodeType.TreeNodeDownloadedProg, link, path);
            if (programNode != null)
            {
                if (active)
                {
                    programNode.NodeType = TreeNodeType.TreeNodeCurrentDownloadedProg;
                }
                else
                {
                    programNode.NodeType = TreeNodeType.TreeNodeDownloadedProg;
                }
                OnTreeNodeChanged(new TreeNodeModelEventArgs(programNode));
            }
        }
        /// <summary>
        /// Solution was loaded, Build its tree again
        /// </summary>
        /// <param name="solutionModel"></param>
        private void _solution_OnSolutionLoaded(SolutionModel solutionModel)
        {
            BuildTree();
            // BuildTree runs first, so the solution gets this tree model only after the nodes
            // match the loaded project list.
            solutionModel.SetTreeModel(this);
            if (_selection != null)
            {
                CheckSelectionSelectedItem();
            }
        }
        /// <summary>
        /// Tree node should be changed due to changes in project
        /// </summary>
        /// <param name="type">Type of changes</param>
        /// <param name="model">Project model</param>
        private void _solution_OnProjectChanged(TypeOfChanges type, DriveProjectModel model)
        {
            SolutionTreeNodeModel projectNode = FindNode(TreeNodeType.TreeNodeProjectItem, model);
            if (projectNode == null)
            {
                return;
            }

            switch (type)
            {
                case TypeOfChanges.ProgramRemoved:
                    #region progam remove

                    // Only the first child whose ProgramPath the project no longer has is removed.
                    // Example: if programs A and B were both deleted, this event removes A only.
                    // The loop stops right after the removal, so the collection is never
                    // enumerated once changed.
                    if (projectNode.Children == null || projectNode.Children.Count == 0)
                    {
                        return;
                    }
                    foreach (SolutionTreeNodeModel item in projectNode.Children)
                    {
                        if (!model.ProgramExist(item.ProgramPath))
                        {
                            projectNode.RemoveChild(item, false);
                            OnTreeNodeRemoved(new TreeNodeModelEventArgs(item));
                            break;
                        }
                    }

                    #endregion
                    break;
                case TypeOfChanges.ActiveProgramChanged:
                    #region active program changed
                    // A program node is added only when no child has this path yet. Old program
                    // nodes stay, so a project can hold several.
                    if (FindNode(TreeNodeType.TreeNodeDownloadedProg, model, model.ActiveProgramPath) == null)
                    {
                        SolutionTreeNodeModel newNode = CreateSubNode(model.ActiveProgramPath);
                        projectNode.AddChild(newNode);
                        OnTreeNodeAdded(new TreeNodeModelEventArgs(newNode));
                    }
                    #endregion
                    break;
                case TypeOfChanges.Configuration:
                case TypeOfChanges.Name:
                    SolutionTreeNodeModel projectItemNode = FindNode(TreeNodeType.TreeNodeProjectItem, model);
                    if (projectItemNode != null)
                    {
                        // Same label format as CreateNode. Example: project "Axis1", mode M and
                        // entry point "Main" give "Axis1 (M) <Main>".
                        projectItemNode.Text = model.ProjectName + " (" + model.Mode.ToString() + ") <" + model.EntryPoint + ">";
                        OnTreeNodeChanged(new TreeNodeModelEventArgs(projectItemNode, true));
                    }
                    break;
                default:
                    // Any other change kind only reports the project node as changed.
                    OnTreeNodeChanged(new TreeNodeModelEventArgs(projectNode));
                    break;
            }
        }

        void _solution_OnProjectRemoved(DriveProjectModel model)
        {
            RemoveTreeNode(model);
        }

        void _solution_OnProjectAdded(DriveProjectModel model)
        {
            AddTreeNode(model);
        }

        void _solution_OnChangeActive(DriveProjectModel model)
        {
            // FindNode returns null for a null model or for a project with no node.
            SolutionTreeNodeModel projectItemNode = FindNode(TreeNodeType.TreeNodeProjectItem, model);
            if (projectItemNode != null)
            {
                
                // When the active project's label equals the selected item's text, the node is
                // selected without moving the bold mark, and the method returns early.
                if (_selection != null && _selection.SelectedItem != null && !string.IsNullOrEmpty(_selection.SelectedItem.Text) && projectItemNode.Text == _selection.SelectedItem.Text)
                {
                    projectItemNode.Selected = true;
                    projectItemNode.Marked = true;
                    TreeSelectionModel.SelectItem(projectItemNode, false);
                    return;
                }
                else
                {
                    SelectNode(projectItemNode, true);
                }

                // The loop clears bold on the first other non-root project it finds, which keeps a
                // single project bold as long as only one was bold before.
                foreach (SolutionTreeNodeModel nd in Root.Children)
                {
                    if (nd.IsBold && !nd.IsRoot && nd != projectItemNode)
                    {
                        nd.IsBold = false;
                        break;
                    }
                }
                projectItemNode.IsBold = true;
            }
            else
            {
                // With no node for the project, the root is selected instead.
                SelectNode(Root, true);
            }
            if (projectItemNode != null)
            {
                projectItemNode.Selected = true;
                projectItemNode.Marked = true;
            }
        }
        #endregion
        #endregion
        #region Events
        private SolutionTreeNodeModel CreateSubNode(string name)
        {
            SolutionTreeNodeModel retval = SolutionTreeNodeModel.CreateSubNode(name);
            retval.TreeModel = this;
            // Removing the handler before adding it makes sure it is attached exactly once.
            retval.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            retval.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            // Enabled follows CanSelectNode, so a node that cannot be selected is shown disabled.
            retval.Enabled = CanSelectNode(retval, true);
            return retval;
        }

        private SolutionTreeNodeModel CreateRootNode()
        {
            // CanSelectNode below runs before InitRoot assigns this node to Root, so its root
            // check compares against the previous root, not this node.
            SolutionTreeNodeModel retval = SolutionTreeNodeModel.CreateRootNode("Solution");

            retval.TreeModel = this;
            retval.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            retval.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            retval.Enabled = CanSelectNode(retval, true);
            return retval;
        }

        private SolutionTreeNodeModel FindNode(TreeNodeType type, DriveProjectModel model)
        {
            // A null model or an empty root returns null before any project is compared.
            if (Root.Children == null || Root.Children.Count == 0 || model == null)
            {
                return null;
            }

            SolutionTreeNodeModel retvalP = null;
            foreach (SolutionTreeNodeModel n in Root.Children)
            {
                // Both ProjectName and ProjectID have to match, so two projects with the same name
                // but different IDs get separate nodes.
                if (n.Model.ProjectName == model.ProjectName && n.Model.ProjectID == model.ProjectID)
                {
                    retvalP = n;
                    break;
                }
            }
            if (retvalP == null)
            {
                return null;
            }
            switch (type)
            {
                case TreeNodeType.TreeNodeProjectItem:
                    return retvalP;
                case TreeNodeType.TreeNodeDownloadedProg:
                    if (retvalP.Children == null || retvalP.Children.Count == 0)
                    {
                        return null;
                    }
                    // For program lookups this overload always returns the project's first child,
                    // whatever its path.
                    return retvalP.Children[0] as SolutionTreeNodeModel;
                default:
                    return null;
            }
        }

        /// <summary>
        /// This overload has no null check on model, so callers must pass a project. The program
        /// child is found by exact string comparison of ProgramPath.
        /// </summary>
        private SolutionTreeNodeModel FindNode(TreeNodeType type, DriveProjectModel model, string programPath)
        {
            if (Root.Children == null || Root.Children.Count == 0)
            {
                return null;
            }

            SolutionTreeNodeModel retvalP = null;
            foreach (SolutionTreeNodeModel n in Root.Children)
            {
                if (n.Model.ProjectName == model.ProjectName && n.Model.ProjectID == model.ProjectID)
                {
                    retvalP = n;
                    break;
                }
            }
            if (retvalP == null)
            {
                return null;
            }
            switch (type)
            {
                case TreeNodeType.TreeNodeProjectItem:
                    return retvalP;
                case TreeNodeType.TreeNodeDownloadedProg:
                    if (retvalP.Children == null || retvalP.Children.Count == 0)
                    {
                        return null;
                    }
                    foreach (SolutionTreeNodeModel item in retvalP.Children)
                    {
                        if (item != null && programPath == item.ProgramPath)
                        {
                            return item;
                        }
                    }
                    return null;
                default:
                    // Only project and downloaded-program types are handled; any other type,
                    // including TreeNodeCurrentDownloadedProg, returns null.
                    return null;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Create nodes by model
        /// </summary>
        public virtual void InitRoot()
        {
            // Each call replaces Root with a new node. UpdateRoot then finds Root set and does
            // nothing more.
            Root = CreateRootNode();
            UpdateRoot();
        }
        public virtual void UpdateRoot()
        {
            if (Root == null)
            InitRoot();
        }

        /// <summary>
        /// Build new tree
        /// </summary>
        /// 
        public override void BuildTree()
        {            
            log.Debug("Starting to Build SyreLio.DriveProgramming.ViewModel.SolutionTree");
            _updating = true;
            // On the first build the root is created, settings are set up with a new collection
            // and the property names "IsGmas" and "Text", and the root is added to TreeList. Later
            // builds keep the same root object.
            if (TreeList == null)
            {
                InitRoot();
                TreeSettings = new TreeSettings(new BetterObservableCollectionUI<TreeNodeModel>(), new List<string> { "IsGmas","Text" });
                TreeList.Add(Root);
            }

            // Solution must be non-null here, because its ProjectList is read right after the
            // children are cleared.
            Root.Children.Clear();
            ////Build items
            foreach (DriveProjectModel proj in Solution.ProjectList)
            {
                AddTreeNode(proj);
            }
           
            _updating = false;
            PrintTree();
            // Listeners get the whole-tree change first and then the request to expand every node.
            OnTreeChanged(EventArgs.Empty);
            OnTreeExpandAll(EventArgs.Empty);
        }

        private void AddTreeNode(DriveProjectModel project)
        {
            // The project node is added to the root before its program child is created, so added
            // events arrive parent first and then child.
            SolutionTreeNodeModel projectItemNode = null;

            projectItemNode = CreateNode(project);
            
            if (projectItemNode != null)
            {
                Root.AddChild(projectItemNode);
            }
            OnTreeNodeAdded(new TreeNodeModelEventArgs(projectItemNode));

            // A project with an empty or null ActiveProgramPath gets no program child.
            if (!string.IsNullOrEmpty(project.ActiveProgramPath))
            {
                SolutionTreeNodeModel programNode = CreateSubNode(project.ActiveProgramPath);
                if (programNode != null)
                {
                    projectItemNode.AddChild(programNode);
                    OnTreeNodeAdded(new TreeNodeModelEventArgs(programNode));
                }
            }
            OnTreeNodeExpanded(new TreeNodeModelExpandEventArgs(projectItemNode, true));
            
        }
        /// <summary>
        /// Remove sonde
        /// </summary>
        /// <param name="project"></param>
        private void RemoveTreeNode(DriveProjectModel project)
        {
            SolutionTreeNodeModel projectItemNode = FindNode(TreeNodeType.TreeNodeProjectItem, project);
            if (projectItemNode != null)
            {
                // Clearing Model first removes the node's handler from the project, so a removed
                // project no longer expands this node.
                projectItemNode.Model = null;
                //remove sub nodes
                if (projectItemNode.Children != null && projectItemNode.Children.Count > 0)
                {
                    TreeNodeModel child = null;
                    // Children are always taken from index 0 until none are left, with one removed
                    // event each, and only then is the project removed from its parent.
                    while (projectItemNode.Children.Count != 0)
                    {
                        child = projectItemNode.Children[0];
                        projectItemNode.RemoveChild(child, false);
                        OnTreeNodeRemoved(new TreeNodeModelEventArgs(child));
                    }
                }
                projectItemNode.ParentNode.RemoveChild(projectItemNode,false);
                OnTreeNodeRemoved(new TreeNodeModelEventArgs(projectItemNode));
            }
        }
        /// <summary>
        /// Create the project node
        /// </summary>
        /// <param name="model"></param>
        private SolutionTreeNodeModel CreateNode(DriveProjectModel model)
        {
            SolutionTreeNodeModel retval = new SolutionTreeNodeModel();
            retval.Model = model;
            // The label is "Name (Mode) <EntryPoint>". Setting Model above also swaps the
            // constructor's placeholder project for this one, along with its change handler.
            retval.Text = model.ProjectName + " (" + model.Mode.ToString() + ") <" + model.EntryPoint + ">";
            retval.TreeModel = this;

            retval.TreeNodeModelSelectedChangedEvent -= node_TreeNodeModelSelectedChangedEvent;
            retval.TreeNodeModelSelectedChangedEvent += node_TreeNodeModelSelectedChangedEvent;
            retval.Enabled = CanSelectNode(retval, true);
            return retval;
        }

        protected override void CheckSelectionSelectedItem()
        {
            TreeNodeModel node = _selection.SelectedItem;
            // Nothing happens while the selected item is still a node in this tree.
            if (node == null || !IsNodeInTree(Root, node))
            {
                // The fallback order is the saved target, then the current selected item even
                // though it is not in the tree, then Root.
                node = GetSavedSelectedTarget();
                if (node == null)
                {
                    node = _selection.SelectedItem;
                }
                if (node == null)
                {
                    node = Root;
                }
                if (node != null)
                {
                    // Enabled is forced on just long enough for the selection to take, so a
                    // disabled node can still be selected; the old value is then put back.
                    bool tmpEnabled = node.Enabled;
                    node.Enabled = true;
                    node.Selected = true;
                    _selection.SelectItem(node, false);
                    node.Enabled = tmpEnabled;
                }
                if (node == null)
                {
                    SelectionNode = null;
                }
            }
        }

        /// <summary>
        /// Check if there is information about prev selected target. Saved in MainModel.Instance.TargetSelection.TargetForSelectionModels Dictionary, key - Selection Model Name, Value - Node directory(relative)
        /// </summary>
        /// <returns></returns>
        private TreeNodeModel GetSavedSelectedTarget()
        {
            // Null comes back when the selection model is not a SelectionModel<TreeNodeModel>,
            // when its name is null or not saved, or when the saved directory is empty.
            if (TreeSelectionModel != null && TreeSelectionModel is SelectionModel<TreeNodeModel>)
            {
                SelectionModel<TreeNodeModel> selection = (SelectionModel<TreeNodeModel>)TreeSelectionModel;
                string selectionName = selection.SelectionModelName;
                if (selectionName != null && MainModel.Instance.TargetSelection.TargetForSelectionModels.ContainsKey(selectionName))
                {
                    string relativeDirectory = MainModel.Instance.TargetSelection.TargetForSelectionModels[selectionName];
                    if (!string.IsNullOrEmpty(relativeDirectory))
                    {
                        return FindNodeModelByDirectory(relativeDirectory);
                    }
                }
            }
            return null;
        }

        public override bool CanSelectNode(TreeNodeModel node, bool select)
        {
            // The root can never be selected; every other node uses the base rule.
            if (node == Root)
            {
                return false;
            }
            return base.CanSelectNode(node, select);
        }
        #endregion
        public string HelpKey
        {
            get
            {
                // This key is fixed for every instance of the tree.
                return "DriveProgramingFirstTree";
            }
        }
    }
}

namespace SyreLio.DriveProgramming.Model.SolutionTree
{
    /// <summary>
    /// Create a node in the tree
    /// </summary>
    public class SolutionTreeNodeModel : DriveUPTreeNodeModel
    {
        /// <summary>
        /// Project this node stands for; root and program nodes end up with no project.
        /// </summary>
        private DriveProjectModel _model;
        private bool _isBold;
        private bool _isRoot;
        #region Model
        public DriveProjectModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                // Only the current project's OnProjectChanged is subscribed. Setting null just
                // detaches it.
                if (_model != null)
                {
                    _model.OnProjectChanged -= _model_OnProjectChanged;
                }
                _model = value;
                if (_model == null)
                {
                    return;
                }
                _model.OnProjectChanged += _model_OnProjectChanged;
            }
        }
        #endregion
        #region TreeNodeModel
        public override string Name
        {
            get
            {
                // Name depends on NodeType: the project name for project nodes (null with no
                // project), the full path for both program types, and "Solution" for the root
                // whatever Text says.
                switch (NodeType)
                {
                    case TreeNodeType.TreeNodeProjectItem:
                        if (Model != null)
                        {
                            return Model.ProjectName;
                        }
                        return null;
                    case TreeNodeType.TreeNodeDownloadedProg:                        
                    case TreeNodeType.TreeNodeCurrentDownloadedProg:
                        return _progPath;
                    case TreeNodeType.TreeNodeProject:
                        return "Solution";
                    default:
                        return null;
                }
            }
        }
        private string _progPath;
        public string ProgramPath {
            get
            {
                return _progPath;
            }
            set
            {
               _progPath = value;
            }
        }
        #endregion
        public SolutionTreeNodeModel()
        {
            // Until Model is replaced, each new node carries its own placeholder project and
            // defaults to a non-bold, non-root project item.
            _model = new DriveProjectModel(string.Empty, string.Empty);
            _isBold = false;
            _isRoot = false;
            NodeType = TreeNodeType.TreeNodeProjectItem;
        }

        public static SolutionTreeNodeModel CreateRootNode(string name)
        {
            // The result has no Model. Its Text is the argument, while Name always returns
            // "Solution". For example, CreateRootNode("X") gives Text "X" and Name "Solution".
            SolutionTreeNodeModel node = new SolutionTreeNodeModel
            {
                _isRoot = true,
                IsBold = true
            };
            node.Model.ProjectName = name;
            node.Model = null;
            node.Text = name;
            node.NodeType = TreeNodeType.TreeNodeProject;
            return node;
        }
        public static SolutionTreeNodeModel CreateNode()
        {
            return new SolutionTreeNodeModel();
        }

        public static SolutionTreeNodeModel CreateSubNode(string name)
        {
            // Setting Model to null removes the placeholder's handler. Text is the file name
            // without extension, for example "dir\Axis.prg" gives Text "Axis" while ProgramPath
            // keeps the full string.
            return new SolutionTreeNodeModel
            {
                Model = null,
                NodeType = TreeNodeType.TreeNodeDownloadedProg,
                ProgramPath = name,
                Text = System.IO.Path.GetFileNameWithoutExtension(name)
            };
        }
        private void _model_OnProjectChanged(TypeOfChanges type, DriveProjectModel model)
        {
            // Only a change of active program does anything here: it expands this project node so
            // its program children can be shown. All other kinds are ignored.
            switch (type)
            {
                case TypeOfChanges.ActiveProgramChanged:
                    Expanded = true;
                    break;
                case TypeOfChanges.ProgramRemoved:
                case TypeOfChanges.Configuration:
                case TypeOfChanges.Name:
                    break;
                default:
                    break;
            }
        }

        #region Bold way
        /// <summary>
        /// True for the root from the start. The tree model also moves it onto the active project.
        /// </summary>
        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                _isBold = value;
            }
        }
        public bool IsRoot
        {
            get { return _isRoot; }
            set
            {
                _isRoot = value;
            }
        }
        #endregion
    }
}
