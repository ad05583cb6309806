/*
 * Shows the project's function-block libraries as a filterable, sorted tree that users drag blocks
 * from, search, and open info or help for. SelectBlocks is the central rebuild: it snapshots which
 * folders are expanded under the previous filter, rebuilds folder and block nodes from
 * Project.FunctionBlocks keeping only names that contain the filter, refreshes a "Recent" folder
 * from a buffer filled by completed drags, and reapplies a saved expansion. Rebuilds are triggered
 * by filter text changes, by a new project, and by library or program events from weak event
 * managers on the ProgrammingModel. Block nodes carry the block name in Tag while folders carry an
 * empty Tag, and drag, info, help and recent handling rely on that distinction. A single find
 * window is kept in a static field shared by every instance.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using global::SyreLio.GmasIEC61131Programming.ViewModel;
    using global::SyreLio.GmasIEC61131Programming.ViewModel.Find;
    using global::SyreLio.GmasIEC61131Programming.ViewModel.Menu;
    using Helper.Tools;
    using Model;
    using Model.Events;
    using View.Find;
    using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
    using DragEventArgs = System.Windows.Forms.DragEventArgs;
    using DrawTreeNodeEventArgs = System.Windows.Forms.DrawTreeNodeEventArgs;
    using ImageList = System.Windows.Forms.ImageList;
    using ItemDragEventArgs = System.Windows.Forms.ItemDragEventArgs;
    using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
    using Keys = System.Windows.Forms.Keys;
    using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
    using Panel = System.Windows.Forms.Panel;
    using PreviewKeyDownEventArgs = System.Windows.Forms.PreviewKeyDownEventArgs;
    using TextBox = System.Windows.Forms.TextBox;
    using TextFormatFlags = System.Windows.Forms.TextFormatFlags;
    using ToolTip = System.Windows.Forms.ToolTip;
    using TreeNode = System.Windows.Forms.TreeNode;
    using TreeView = System.Windows.Forms.TreeView;
    using TreeViewDrawMode = System.Windows.Forms.TreeViewDrawMode;

    public partial class FunctionBlocksDepositary : ProgrammingModelPresentationControl, IProjectContainer, System.Windows.IWeakEventListener, IContextMenuOwner, global::SyreLio.Core.Model.IHelpService
    {
        #region Fields

        /// <summary>
        /// Placeholder shown in gray while no filter is typed; ApplyFilter and the focus handlers
        /// compare against it ignoring case, so typing this text by hand also counts as no filter.
        /// </summary>
        private const string DefFilterText = " Filter ";
        /// <summary>
        /// Help symbol GetSymbol returns when no block node is selected.
        /// </summary>
        public const string FunctionsAndFunctionBlocks = "FUNCTIONS_AND_FUNCTION_BLOCKS";
        /// <summary>
        /// Registered clipboard format under which TreeViewItemDrag places the dragged block name.
        /// </summary>
        private readonly System.Windows.Forms.DataFormats.Format dragFBFormat = System.Windows.Forms.DataFormats.GetFormat("CF_K5FUNCBLOCK");
        /// <summary>
        /// While true, TreeViewItemDrag starts no drag; set only through EnableDebugging.
        /// </summary>
        private bool isDebugging;
        private bool isFilterVisible = true;
        /// <summary>
        /// Holds the project weakly through the Project property, so this control does not keep a
        /// project alive on its own.
        /// </summary>
        private WeakReference weakRef;
        /// <summary>
        /// Expansion snapshots keyed by the filter the tree was built with; "*" stands for the
        /// unfiltered tree, and ApplyExpandedHistory maps an empty filter to it.
        /// </summary>
        private readonly Dictionary<string, FBTreeHistory> treeHistory = new Dictionary<string, FBTreeHistory>() { { "*", new FBTreeHistory() } };
        /// <summary>
        /// Key under which PrepareExpandedHistory files the current tree's expansion;
        /// ApplyExpandedHistory sets it to the filter each rebuild used.
        /// </summary>
        private string prevFilter = "*";
        /// <summary>
        /// Static, so one find window exists across all instances and any instance's
        /// CloseFindModeless closes it.
        /// </summary>
        private static System.Windows.Window findModelessWindow;
        private readonly Color DefFilterColor = Color.Gray;
        private readonly Color RealFilterColor = Color.Black;
        /// <summary>
        /// Recently dragged blocks, filled by AddToRecentFB and shown under the "Recent" folder.
        /// </summary>
        private readonly CircularBufferFB recentFbBuffer = new CircularBufferFB(8);

        #endregion

        #region Construction/Destruction

        public FunctionBlocksDepositary(global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel pm)
        {
            ProgrammingModel = pm;
            InitializeComponent();
            InitializeContextMenu();
            // Setting the text fires OnFilterChanged, because InitializeComponent already
            // subscribed it; that runs ApplyFilter, which sets Filter to empty and IsFilterEmpty
            // to true before any tree is built, and then SelectBlocks, which with no project just
            // clears the tree.
            textBoxFilter.Text = DefFilterText;
            textBoxFilter.ForeColor = DefFilterColor;
            // Sorter used when SelectTreeFolders calls treeView.Sort.
            treeView.TreeViewNodeSorter = FunctionBlocksSorter.GetInstance();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Forwards to the project; reads 0 and ignores writes while no project is set or the weak
        /// reference has been collected.
        /// </summary>
        public uint DatabaseClient
        {
            set
            {
                if (Project != null)
                {
                    Project.DatabaseClient = value;
                }
            }
            get
            {
                return Project == null ? 0 : Project.DatabaseClient;
            }
        }

        /// <summary>
        /// Same forwarding as DatabaseClient: 0 and ignored writes without a project.
        /// </summary>
        public uint DatabaseProject
        {
            set
            {
                if (Project != null)
                {
                    Project.DatabaseProject = value;
                }
            }
            get
            {
                return Project == null ? 0 : Project.DatabaseProject;
            }
        }

        /// <summary>
        /// Returns null both when none was set and when the referenced project has been garbage
        /// collected; setting null drops the reference.
        /// </summary>
        public global::SyreLio.GmasIEC61131Programming.Model.ProjectModel Project
        {
            get
            {
                return (weakRef == null || !weakRef.IsAlive) ? null : (weakRef.Target as global::SyreLio.GmasIEC61131Programming.Model.ProjectModel);
            }
            set
            {
                weakRef = (value == null) ? null : new WeakReference(value);
            }
        }

        #endregion

        #region Tree Operations

        /// <summary>
        /// Extracts the text between "(*" and "*)" for a tooltip, for example "ADD (*sum*)" gives
        /// "sum" ("(*" at 4, "*)" at 9, Substring(6, 3)). The comment is returned unchanged when
        /// either marker is missing, when "(*" is at position 0, or when "*)" comes before "(*".
        /// </summary>
        private string PrepareToolTip(string comment)
        {
            if (!string.IsNullOrEmpty(comment))
            {
                var start = comment.IndexOf("(*", StringComparison.InvariantCultureIgnoreCase);
                var end = comment.IndexOf("*)", StringComparison.InvariantCultureIgnoreCase);
                if (start > 0 && end > 0 && end - start > 0)
                {
                    comment = comment.Substring(start + 2, end - start - 2);
                }
            }
            return comment;
        }

        /// <summary>
        /// Moves the weak-event subscriptions on ProgrammingModel over to the new project and
        /// rebuilds. Listeners are removed while the old project is still set and added again only
        /// once the new one is set; each step needs ProgrammingModel and a non-null Project at that
        /// moment.
        /// </summary>
        public void SelectBlocks(global::SyreLio.GmasIEC61131Programming.Model.ProjectModel project)
        {
            if (Project != null && ProgrammingModel != null)
            {
                WeakEventManagerBase<LibrariesWeakEventManager, global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel>.RemoveListener(ProgrammingModel, this);
                WeakEventManagerBase<ProgramsWeakEventManager, global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel>.RemoveListener(ProgrammingModel, this);
            }
            Project = project;
            if (Project != null && ProgrammingModel != null)
            {
                WeakEventManagerBase<LibrariesWeakEventManager, global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel>.AddListener(ProgrammingModel, this);
                WeakEventManagerBase<ProgramsWeakEventManager, global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel>.AddListener(ProgrammingModel, this);
            }
            SelectBlocks();
        }

        /// <summary>
        /// Rebuild order matters: PrepareExpandedHistory must snapshot expansion before
        /// SelectTreeFolders clears the nodes, UpdateRecentFB must follow because that clear also
        /// removes the "Recent" folder, and ApplyExpandedHistory comes last so it sees every final
        /// node.
        /// </summary>
        public void SelectBlocks()
        {
            CloseFindModeless();
            // With no libraries the tree is emptied and the history steps are skipped, so
            // prevFilter keeps its old value.
            if (IsEmptyFbDictionary())
            {
                treeView.Nodes.Clear();
                return;
            }

            PrepareExpandedHistory();
            SelectTreeFolders();
            UpdateRecentFB();
            ApplyExpandedHistory();
        }

        /// <summary>
        /// Drops all expansion history, including the "*" seed, and the recent list;
        /// PrepareExpandedHistory adds an entry for prevFilter again on the next rebuild.
        /// </summary>
        public void ClearBlocks()
        {
            treeHistory.Clear();
            recentFbBuffer.Clear();
            treeView.Nodes.Clear();
        }

        /// <summary>
        /// Library table of the current project, or null without one; each value that is an
        /// FBLibrary becomes a root folder.
        /// </summary>
        public OrderedDictionary FBDictionary
        {
            get
            {
                return Project == null ? null : Project.FunctionBlocks;
            }
        }

        public bool IsEmptyFbDictionary()
        {
            return FBDictionary == null || FBDictionary.Count == 0;
        }

        /// <summary>
        /// Hides the tree while rebuilding, adds only libraries that still hold nodes after
        /// filtering, then sorts with FunctionBlocksSorter before showing it again.
        /// </summary>
        private void SelectTreeFolders()
        {
            treeView.Visible = false;
            treeView.Nodes.Clear();
            foreach (DictionaryEntry entry in FBDictionary)
            {
                TreeNode node = SelectTreeFolder(entry.Value as FBLibrary);
                if (node != null && node.Nodes.Count != 0)
                {
                    treeView.Nodes.Add(node);
                }
            }
            treeView.Sort();
            treeView.Visible = true;
        }

        /// <summary>
        /// Returns null for a missing or empty library; otherwise a folder node whose empty Tag
        /// marks it as not a block, so dragging, block info and help ignore it.
        /// </summary>
        private TreeNode SelectTreeFolder(FBLibrary fbLib)
        {
            if (fbLib == null || fbLib.Count == 0)
            {
                return null;
            }
            int index = GetIconIndex(fbLib);
            var result = new TreeNode(fbLib.Name)
            {
                Tag = string.Empty,
                Name = fbLib.Name,
                ImageIndex = index,
                SelectedImageIndex = index,
                ToolTipText = string.Format("{0} Category", fbLib.Name)
            };

            FillTreeFolder(fbLib, result);
            return result;
        }

        /// <summary>
        /// Recurses into nested libraries, dropping sub-folders that end up empty, and adds a node
        /// for each block whose name contains Filter, ignoring case.
        /// </summary>
        private void FillTreeFolder(FBLibrary fbLib, TreeNode treeLib)
        {
            foreach (DictionaryEntry entry in fbLib.Items)
            {
                if (entry.Value is FBLibrary)
                {
                    TreeNode lib = SelectTreeFolder(entry.Value as FBLibrary);
                    if (lib != null && lib.Nodes.Count != 0)
                    {
                        treeLib.Nodes.Add(lib);
                    }
                }
                else if (entry.Value is FBItem)
                {
                    FBItem fb = entry.Value as FBItem;
                    // The filter is tested against the block name only, not the comment; for
                    // example filter "AD" keeps a block named "ADD" whatever its comment says.
                    if (!IsFilterEmpty && fb.Name.IndexOf(Filter, StringComparison.InvariantCultureIgnoreCase) == -1)
                    {
                        continue;
                    }
                    int index = GetIconIndex(fb);
                    // Block nodes show the comment as text and use it as the node key, while Tag
                    // holds the block name used for drag, info, find and help.
                    var node = new TreeNode(fb.Comment)
                    {
                        Tag = fb.Name,
                        Name = fb.Comment,
                        ImageIndex = index,
                        SelectedImageIndex = index,
                        ToolTipText = PrepareToolTip(fb.Comment)
                    };

                    treeLib.Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Syncs the "Recent" root folder with the buffer entries that pass the current filter: an
        /// existing folder is emptied and removed when nothing matches, a missing one is created
        /// only when something matches, then each entry is added as a child.
        /// </summary>
        private void UpdateRecentFB()
        {
            var recent = recentFbBuffer.ApplyFilter(Filter);
            TreeNode recentNode = TreeHelper.FindNodeByText(treeView.Nodes, "Recent");

            if (recentNode != null)
            {
                recentNode.Nodes.Clear();
                if (recent.Count == 0)
                {
                    treeView.Nodes.Remove(recentNode);
                    return;
                }
            }
            else
            {
                if (recent.Count == 0)
                {
                    return;
                }
                recentNode = new TreeNode("Recent")
                {
                    Tag = string.Empty,
                    Name = "Recent",
                    ImageIndex = 0,
                    SelectedImageIndex = 0,
                    ToolTipText = "Recently used POU"
                };

                treeView.Nodes.Add(recentNode);
            }

            foreach (RecentlyUsedFB fb in recent)
            {
                recentNode.Nodes.Add(fb.ToNode());
            }
        }

        /// <summary>
        /// Adds the dragged node to the buffer unless already present, using RecentlyUsedFB's
        /// explicit conversion from TreeNode, then refreshes the folder at once.
        /// </summary>
        private void AddToRecentFB(TreeNode node)
        {
            recentFbBuffer.EnqueueIfNotContains((RecentlyUsedFB)node);
            UpdateRecentFB();
        }

        /// <summary>
        /// Picks an imageList index: 7 (AddOperator icon) for operations, 6 (AddFunc) for
        /// sub-programs, 5 (AddFB) for function blocks, 8 (AddVar) otherwise; checks run in that
        /// order, so an item flagged as operation gets 7 whatever its other flags.
        /// </summary>
        private static int GetIconIndex(FBItem fbItem)
        {
            if (fbItem.IsOperation)
            {
                return 7;
            }
            if (fbItem.IsSubProgram)
            {
                return 6;
            }
            return fbItem.IsFunctionBlock ? 5 : 8;
        }
        
        /// <summary>
        /// With the default color the icon follows the library type (0 blue for All and Project, 1
        /// green for ExternalLibrary, 2 red for GallerexLibrary, 4 plain folder for InternalLibrary
        /// and unknown types); otherwise the color string is converted by FolderColorsHelper and
        /// its numeric value used as the image index.
        /// </summary>
        private static int GetIconIndex(FBLibrary fbLib)
        {
            if (fbLib.IsDefaultColor)
            {
                switch (fbLib.Type)
                {
                    case FBLibraryType.All:
                        return 0;
                    case FBLibraryType.Project:
                        return 0;
                    case FBLibraryType.GallerexLibrary:
                        return 2;
                    case FBLibraryType.InternalLibrary:
                        return 4;
                    case FBLibraryType.ExternalLibrary:
                        return 1;
                    default:
                        return 4;
                }
            }
            return (int) FolderColorsHelper.String2Color(fbLib.Color);
        }

        /// <summary>
        /// Stores a snapshot of the current tree's expansion under the filter it was built with,
        /// replacing any earlier snapshot for that key.
        /// </summary>
        private void PrepareExpandedHistory()
        {
            if (treeHistory.ContainsKey(prevFilter))
            {
                treeHistory[prevFilter] = new FBTreeHistory(treeView);
                return;
            }
            treeHistory.Add(prevFilter, new FBTreeHistory(treeView));
        }

        /// <summary>
        /// Looks for a snapshot with sub-folders in this order: one saved for the new filter, then
        /// the one just saved for the previous filter, then one found by FindCompatibleFilter. For
        /// example, going from no filter to "AB" for the first time finds no "AB" entry and reuses
        /// the "*" snapshot. When nothing ends up selected, SelectFirstCompatible picks a node.
        /// </summary>
        private void ApplyExpandedHistory()
        {
            string filter = Filter;
            if (string.IsNullOrEmpty(filter))
            {
                filter = "*";
            }
            if (treeView.Nodes.Count > 0)
            {
                FBTreeHistory history = null;
                if (treeHistory.ContainsKey(filter) && treeHistory[filter].HasSubFolders)
                {
                    history = treeHistory[filter];
                }
                if (history == null && treeHistory.ContainsKey(prevFilter) && treeHistory[prevFilter].HasSubFolders)
                {
                    history = treeHistory[prevFilter];
                }
                if (history == null)
                {
                    string compatibleFilter = FindCompatibleFilter(filter);
                    if (treeHistory.ContainsKey(compatibleFilter) && treeHistory[compatibleFilter].HasSubFolders)
                    {
                        history = treeHistory[compatibleFilter];
                    }
                }
                if (history != null)
                {
                    ExpandFolders(history);
                }
                if (treeView.SelectedNode == null)
                {
                    SelectFirstCompatible();
                }
            }
            // Recorded even when the tree has no nodes, so the next PrepareExpandedHistory files
            // under this filter.
            prevFilter = filter;
        }

        /// <summary>
        /// Scans history keys that begin with filter, ignoring case, and keeps a key only when it
        /// is shorter than the current result, which starts as filter itself.
        /// </summary>
        private string FindCompatibleFilter(string filter)
        {
            string result = filter;
            foreach (KeyValuePair<string, FBTreeHistory> pair in treeHistory)
            {
                if (pair.Key.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    if (result.Length > pair.Key.Length)
                    {
                        result = pair.Key;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Selects the first child of the first expanded root folder that has children; leaves the
        /// selection empty if there is none.
        /// </summary>
        private void SelectFirstCompatible()
        {
            foreach (TreeNode node in treeView.Nodes)
            {
                if (node.IsExpanded && node.Nodes.Count != 0)
                {
                    treeView.SelectedNode = node.Nodes[0];
                    break;
                }
            }
        }

        /// <summary>
        /// Applies a snapshot by finding each saved root folder by text and restoring it
        /// recursively; folders absent from the rebuilt tree are skipped.
        /// </summary>
        private void ExpandFolders(FBTreeHistory history)
        {
            foreach (FBTreeHistory.ExpandedFolder folder in history.SubFolders)
            {
                TreeNode node = TreeHelper.FindNodeByText(treeView.Nodes, folder.Name);
                if (node != null)
                {
                    ExpandFolders(node, folder);
                }
            }
        }

        /// <summary>
        /// Expands the node and restores selection either on the folder itself or on the child
        /// whose key matches the saved name, then recurses into saved sub-folders found by text.
        /// Each match reassigns SelectedNode, so the last one reached wins.
        /// </summary>
        private void ExpandFolders(TreeNode treeNode, FBTreeHistory.ExpandedFolder folder)
        {
            if (treeNode == null || folder == null)
            {
                return;
            }
            treeNode.Expand();
            if (folder.IsSelected)
            {
                treeView.SelectedNode = treeNode;
            }
            else
            {
                if (folder.HasSelectedNode && treeNode.Nodes.ContainsKey(folder.SelectedNode))
                {
                    treeView.SelectedNode = treeNode.Nodes[folder.SelectedNode];
                }
            }
            if (folder.HasSubFolders)
            {
                foreach (var child in folder.SubFolders)
                {
                    var node = TreeHelper.FindNodeByText(treeNode.Nodes, child.Name);
                    if (node != null)
                    {
                        ExpandFolders(node, child);
                    }
                }
            }
        }

        public void EnableDebugging(bool enable)
        {
            isDebugging = enable;
        }

        /// <summary>
        /// Unlike SelectBlocks, removal here does not depend on Project being set, only on
        /// ProgrammingModel.
        /// </summary>
        public void RemoveListeners()
        {
            if (ProgrammingModel == null)
            {
                return;
            }
            WeakEventManagerBase<LibrariesWeakEventManager, global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel>.RemoveListener(ProgrammingModel, this);
            WeakEventManagerBase<ProgramsWeakEventManager, global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel>.RemoveListener(ProgrammingModel, this);
        }

        #endregion

        #region TreeView Handlers

        /// <summary>
        /// Starts a drag only for block nodes (non-empty Tag) and not while debugging. The name is
        /// written followed by a '\0' terminator into a stream stored under dragFBFormat;
        /// DoDragDrop blocks until the drop ends, after which the block is added to the recent list
        /// whatever the drop's result. If anything throws, a drag with no allowed effects is
        /// started instead.
        /// </summary>
        private void TreeViewItemDrag(object sender, ItemDragEventArgs e)
        {
            if (isDebugging)
            {
                return;
            }

            var node = e.Item as TreeNode;
            if (node == null || string.IsNullOrEmpty((string)node.Tag))
            {
                return;
            }

            var analytic = new DataObject();
            try
            {
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write((string)node.Tag);
                    writer.Write('\0');
                    // Flush pushes the writer's buffered text into the MemoryStream before the
                    // stream is handed to the data object.
                    writer.Flush();
                    analytic.SetData(dragFBFormat.Name, stream);
                    DoDragDrop(analytic, DragDropEffects.All);
                    AddToRecentFB(node);
                }
            }
            catch
            {
                DoDragDrop(analytic, DragDropEffects.None);
            }
        }

        /// <summary>
        /// Refuses every drop over the tree even though AllowDrop is set, so dragging a block back
        /// onto the list shows no drop effect.
        /// </summary>
        private void DragOverTreeView(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// components owns the two image lists and the tooltip created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Closing on handle destruction keeps the shared find window from outliving the tree it
        /// searches.
        /// </summary>
        public void OnHandleDestroyed(object sender, EventArgs e)
        {
            CloseFindModeless();
        }

        #endregion

        #region IWeakEventListener implementation

        /// <summary>
        /// Library changes always rebuild. Program events rebuild only for the listed WParam codes;
        /// other codes, and arguments that are not DatabaseEventArgs, are ignored but still
        /// reported as handled. Any other manager type returns false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(LibrariesWeakEventManager))
            {
                SelectBlocks();
                return true;
            }
            if (managerType == typeof(ProgramsWeakEventManager))
            {
                var dbe = e as DatabaseEventArgs;
                if (dbe != null)
                {
                    switch (dbe.WParam)
                    {
                        case 0x20001:
                        case 0x20002:
                        case 0x20003:
                        case 0x20004:
                        case 0x2000A:
                        case 0x50007:
                        case 0x70001:
                        case 0x70002:
                        case 0x70003:
                        case 0x80001:
                            SelectBlocks();
                            break;
                    }
                }
                return true;
            }

            return false;
        }

        #endregion

        #region UI Hangler

        /// <summary>
        /// Any double click, including on folders, goes through ShowBlockInfo, which ignores nodes
        /// with an empty Tag.
        /// </summary>
        private void TreeViewDoubleClick(object sender, MouseEventArgs e)
        {
            ShowBlockInfo();
        }

        private void OnFindClick(object sender, EventArgs e)
        {
            FindObject();
        }

        private void OnControlResize(object sender, EventArgs e)
        {
            ResizeFilter();
        }

        private void OnSizeButtonClicked(object sender, EventArgs e)
        {
            isFilterVisible = !isFilterVisible;
            ResizeFilter(true);
        }

        /// <summary>
        /// Places the filter strip 20 px from the control's right edge: expanded it is 156 wide, so
        /// a 200 px control puts it at 24, with the text holder at 48 and 108 wide to fill it;
        /// collapsed it is 24 wide, so only the show/hide button at 0 fits while the find button at
        /// 24 and the zero-width text box fall outside it. needUpdate also swaps the arrow image
        /// and repaints at once.
        /// </summary>
        private void ResizeFilter(bool needUpdate = false)
        {
            panelFilter.Width = isFilterVisible ? 156 : 24;
            panelFilter.Left = Width - panelFilter.Width - 20;
            buttonFind.Left = 24;
            panelTextHolder.Left = 48;
            panelTextHolder.Width = isFilterVisible ? 108 : 0;
            textBoxFilter.Left = 1;
            textBoxFilter.Top = 2;
            textBoxFilter.Width = isFilterVisible ? 106 : 0;
            if (needUpdate)
            {
                buttonShowHide.ImageIndex = isFilterVisible ? 0 : 1;
                panelFilter.Invalidate();
                panelFilter.Update();
            }
        }

        /// <summary>
        /// Clears the placeholder when focus arrives; TextChanged is detached around the change so
        /// clearing it does not trigger a rebuild.
        /// </summary>
        private void OnFilterGotFocus(object sender, EventArgs e)
        {
            if (string.Compare(DefFilterText, textBoxFilter.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return;
            }
            textBoxFilter.TextChanged -= OnFilterChanged;
            textBoxFilter.Text = string.Empty;
            textBoxFilter.TextChanged += OnFilterChanged;
            textBoxFilter.ForeColor = RealFilterColor;
        }

        /// <summary>
        /// Restores the placeholder in gray when left empty, again without a rebuild; otherwise the
        /// color shows whether the text equals the placeholder.
        /// </summary>
        private void OnFilterLostFocus(object sender, EventArgs e)
        {
            string filter = textBoxFilter.Text;
            if (string.IsNullOrEmpty(filter))
            {
                textBoxFilter.TextChanged -= OnFilterChanged;
                textBoxFilter.Text = DefFilterText;
                textBoxFilter.TextChanged += OnFilterChanged;
                textBoxFilter.ForeColor = DefFilterColor;
            }
            else
            {
                if (string.Compare(DefFilterText, filter, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    textBoxFilter.ForeColor = DefFilterColor;
                }
                else
                {
                    textBoxFilter.ForeColor = RealFilterColor;
                }
            }
        }

        /// <summary>
        /// Each text change recomputes the filter and rebuilds the whole tree.
        /// </summary>
        private void OnFilterChanged(object sender, EventArgs e)
        {
            ApplyFilter();
            SelectBlocks();
        }

        /// <summary>
        /// Normalizes the text: the placeholder becomes empty, otherwise it is trimmed and
        /// upper-cased, so "  ab " gives "AB" and "   " gives empty. IsFilterEmpty follows from the
        /// result and lets FillTreeFolder skip name matching.
        /// </summary>
        private void ApplyFilter()
        {
            string filter = textBoxFilter.Text;
            if (string.Compare(DefFilterText, filter, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                filter = string.Empty;
            }
            else if (!string.IsNullOrEmpty(filter))
            {
                filter = filter.Trim();
                if (!string.IsNullOrEmpty(filter))
                {
                    filter = filter.ToUpper();
                }
            }
            Filter = filter;
            IsFilterEmpty = string.IsNullOrEmpty(filter);
        }

        /// <summary>
        /// Set by ApplyFilter, first during construction when the placeholder text is assigned.
        /// </summary>
        public string Filter
        {
            get; protected set;
        }

        public bool IsFilterEmpty
        {
            get; protected set;
        }

        #endregion

        #region BlockInfo

        /// <summary>
        /// Looks the name up across all libraries with FBUtil.FindFunctionBlock and raises the info
        /// request through ProgrammingModel; does nothing without libraries or when no block
        /// matches.
        /// </summary>
        public void ShowBlockInfo(string name)
        {
            if (FBDictionary == null)
            {
                return;
            }

            var fb =  FBUtil.FindFunctionBlock(FBDictionary, name);
            if (fb == null)
            {
                return;
            }
            ProgrammingModel.FireShowFBInfo(fb);
        }

        /// <summary>
        /// Uses the selected node's Tag, so folders and the "Recent" root, whose Tags are empty,
        /// are ignored.
        /// </summary>
        public void ShowBlockInfo()
        {
            var node = treeView.SelectedNode;
            if (node == null)
            {
                return;
            }
            var nodeTag = node.Tag as string;
            if (string.IsNullOrWhiteSpace(nodeTag))
            {
                return;
            }
            ShowBlockInfo(nodeTag);
        }

        #endregion

        #region Tree-View drawing

        /// <summary>
        /// When the tree lacks focus the selected node is painted by hand with a gray background,
        /// focus rectangle and highlight text so the selection stays visible; every other case
        /// falls back to default drawing.
        /// </summary>
        private void DrawTreeNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node == null || e.Node.TreeView == null)
            {
                return;
            }
            if (!e.Node.TreeView.Focused && e.Node == e.Node.TreeView.SelectedNode)
            {
                var font = e.Node.NodeFont ?? e.Node.TreeView.Font;
                e.Graphics.FillRectangle(Brushes.Gray, e.Bounds);
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, SystemColors.HighlightText, SystemColors.Highlight);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, SystemColors.HighlightText, TextFormatFlags.Default);
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        #endregion

        /// <summary>
        /// Marks the key handled only when KeyProcessing acted on it.
        /// </summary>
        private void KeyDownTreeView(object sender, KeyEventArgs e)
        {
            if (KeyProcessing(e.KeyCode, e.Modifiers))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shortcuts handled here skip the base preview processing.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (KeyProcessing(e.KeyCode, e.Modifiers))
            {
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Modifiers must match exactly: Ctrl+F opens find and Shift+Space shows block info, while
        /// for example Ctrl+Shift+F matches neither.
        /// </summary>
        private bool KeyProcessing(Keys keyCode, Keys modifiers)
        {
            if (modifiers == Keys.Control && keyCode == Keys.F)
            {
                FindObject();
                return true;
            }
            if (modifiers == Keys.Shift && keyCode == Keys.Space)
            {
                ShowBlockInfo();
                return true;
            }
            return false;
        }

        #region Find object function

        /// <summary>
        /// Does nothing when no window exists or it is not visible; in the latter case the
        /// reference stays in the field.
        /// </summary>
        public static void CloseFindModeless()
        {
            if (findModelessWindow == null || !findModelessWindow.IsVisible)
            {
                return;
            }
            findModelessWindow.Close();
            findModelessWindow = null;
        }

        /// <summary>
        /// Replaces any open find window with a new modeless one, pre-filled with the selected
        /// node's text and wired to the three search callbacks below.
        /// </summary>
        public void FindObject()
        {
            if (treeView == null)
            {
                return;
            }
            CloseFindModeless();
            var model = new BaseFindModel(
                OnFindFB, 
                OnFindNextFB, 
                OnFindPrevFB,
                treeView.SelectedNode == null ? string.Empty : treeView.SelectedNode.Text,
                true);
            findModelessWindow = SimpleFindWindow.ShowModelModeless(model);
        }

        /// <summary>
        /// Searches with TreeHelper.FindNodeByPredicate and selects the hit; Application.DoEvents
        /// then processes pending window messages before control returns to the find window. Empty
        /// or whitespace patterns do nothing.
        /// </summary>
        private void OnFindFB(string pattern)
        {
            if (!PreparePattern(ref pattern))
            {
                return;
            }
            var selectNode = TreeHelper.FindNodeByPredicate(treeView, tn => IsSutable(pattern, tn));
            if (selectNode == null)
            {
                return;
            }
            treeView.SelectedNode = selectNode;
            Application.DoEvents();
        }

        /// <summary>
        /// Same flow as OnFindFB using TreeHelper's next-node search.
        /// </summary>
        private void OnFindNextFB(string pattern)
        {
            if (!PreparePattern(ref pattern))
            {
                return;
            }
            var selectNode = TreeHelper.FindNextNodeByPredicate(treeView, tn => IsSutable(pattern, tn));
            if (selectNode == null)
            {
                return;
            }
            treeView.SelectedNode = selectNode;
            Application.DoEvents();
        }

        /// <summary>
        /// Same flow as OnFindFB using TreeHelper's previous-node search.
        /// </summary>
        private void OnFindPrevFB(string pattern)
        {
            if (!PreparePattern(ref pattern))
            {
                return;
            }
            var selectNode = TreeHelper.FindPrevNodeByPredicate(treeView, tn => IsSutable(pattern, tn));
            if (selectNode == null)
            {
                return;
            }
            treeView.SelectedNode = selectNode;
            Application.DoEvents();
        }

        /// <summary>
        /// A node matches when its text (the comment, for block nodes) or its Tag (the block name)
        /// contains the pattern, ignoring case.
        /// </summary>
        private static bool IsSutable(string pattern, TreeNode tn)
        {
            if (tn == null)
            {
                return false;
            }
            var name = tn.Text;
            if (!string.IsNullOrEmpty(name) && name.IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) != -1)
            {
                return true;
            }
            var tag = tn.Tag as string;
            return !string.IsNullOrEmpty(tag) && tag.IndexOf(pattern, StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Rejects null or whitespace-only patterns and trims the rest in place.
        /// </summary>
        private static bool PreparePattern(ref string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                return false;
            }
            pattern = pattern.Trim();
            return !string.IsNullOrEmpty(pattern);
        }

        #endregion

        #region IHelpService implementation

        /// <summary>
        /// Built by ProgrammingModel.PrintHelpKeyForIEC from the selection's symbol.
        /// </summary>
        public string HelpKey
        {
            get
            {
                return global::SyreLio.GmasIEC61131Programming.Model.ProgrammingModel.PrintHelpKeyForIEC(GetSymbol());
            }
        }

        /// <summary>
        /// Takes the selected block's name up to the first space and upper-cases it, so a Tag "abc
        /// def" yields "ABC"; a folder or no selection gives FunctionsAndFunctionBlocks.
        /// </summary>
        private string GetSymbol()
        {
            var node = treeView.SelectedNode;
            if (node == null)
            {
                return FunctionsAndFunctionBlocks;
            }
            var nodeTag = node.Tag as string;
            if (string.IsNullOrWhiteSpace(nodeTag))
            {
                return FunctionsAndFunctionBlocks;
            }
            var spaceIndex = nodeTag.IndexOf(' ');
            if (spaceIndex != -1)
            {
                nodeTag = nodeTag.Substring(0, spaceIndex);
            }
            return nodeTag.ToUpperInvariant();
        }
        #endregion

        /// <summary>
        /// GetNodeAt matches anywhere on the row, so the bounds check selects a node only when the
        /// press lands on its label; any right click then opens the context menu. The tree fills
        /// the control from (0,0), so its mouse coordinates equal the control's and PointToScreen
        /// on this control gives the matching screen point.
        /// </summary>
        private void MouseDownTreeView(object sender, MouseEventArgs e)
        {
            var node = treeView.GetNodeAt(e.X, e.Y);
            if (node != null)
            {
                if (node.Bounds.Contains(e.X, e.Y))
                {
                    treeView.SelectedNode = node;
                }
            }

            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(this, PointToScreen(e.Location), treeView);
            }
        }

        #region IContextMenuOwner

        /// <summary>
        /// Creates an empty strip and looks up the command that fills and shows it; ShowContextMenu
        /// does nothing if that lookup returned null.
        /// </summary>
        private void InitializeContextMenu()
        {
            ContextMenuObject = new ContextMenuStrip();
            ContextMenuCommand = Controller.Command.CommandRepository.Instance.GetCommand(typeof(ShowContextMenuFunctionBlocksIECCommand));
        }

        public System.Windows.Input.ICommand ContextMenuCommand
        {
            get; set;
        }

        public ContextMenuStrip ContextMenuObject
        {
            get; set;
        }

        /// <summary>
        /// Parameters go to the command by position: menu strip, project, context, then owner and
        /// point when given; the overloads differ only in how many trailing items they pass.
        /// </summary>
        public void ShowContextMenu(Control owner, Point point, object context)
        {
            var param = new object[] { ContextMenuObject, Project, context, owner, point };
            ShowContextMenu(param);
        }

        public void ShowContextMenu(Point point, object context)
        {
            var param = new object[] { ContextMenuObject, Project, context, point };
            ShowContextMenu(param);
        }

        public void ShowContextMenu(object context)
        {
            var param = new object[] { ContextMenuObject, Project, context };
            ShowContextMenu(param);
        }

        /// <summary>
        /// Runs the command only if it exists and CanExecute accepts the array.
        /// </summary>
        private void ShowContextMenu(object[] parameter)
        {
            if (ContextMenuCommand == null || !ContextMenuCommand.CanExecute(parameter))
            {
                return;
            }
            ContextMenuCommand.Execute(parameter);
        }

        #endregion
    }
}
