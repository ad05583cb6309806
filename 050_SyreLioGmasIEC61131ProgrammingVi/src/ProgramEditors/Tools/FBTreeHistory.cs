namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// FBTree history object
    /// </summary>
    public class FBTreeHistory
    {
        /// <summary>
        /// Represent expanded folder in the my settings.
        /// </summary>
        public class ExpandedFolder
        {
            // Constructor.
            public ExpandedFolder(TreeNode treeNode)
            {
                // The whole expanded subtree below this node is captured at construction time;
                // later changes to the tree are not reflected.
                this.Initialize(treeNode);
            }

            // Initialize from treeview.
            public void Initialize(TreeNode treeNode)
            {
                this.Name = treeNode.Name;
                this.IsSelected = treeNode.IsSelected;
                // The list is always recreated, so calling Initialize again replaces the earlier
                // snapshot instead of merging into it.
                this.SubFolders = new List<ExpandedFolder>();
                foreach (TreeNode node in treeNode.Nodes)
                {
                    // If more than one child reports IsSelected, the last one in node order wins.
                    if (node.IsSelected)
                    {
                        this.SelectedNode = node.Name;
                    }

                    // Only expanded children that have children of their own are recorded; leaves
                    // and collapsed folders are dropped, so the snapshot holds just the folders to
                    // re-open.
                    if (node.Nodes.Count > 0 && node.IsExpanded)
                    {
                        this.SubFolders.Add(new ExpandedFolder(node));
                    }
                }
            }

            /// <summary>
            /// The folder Name
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The is selected
            /// </summary>
            public bool IsSelected { get; set; }

            /// <summary>
            /// The selected node.
            /// </summary>
            public string SelectedNode { get; set; }

            /// <summary>
            /// Has selected node
            /// </summary>
            public bool HasSelectedNode
            {
                get
                {
                    return !string.IsNullOrEmpty(this.SelectedNode);
                }
            }

            /// <summary>
            /// List of sub folders
            /// </summary>
            public List<ExpandedFolder> SubFolders { get; set; }

            /// <summary>
            /// Has the sub folders
            /// </summary>
            public bool HasSubFolders
            {
                get
                {
                    // A null list set through the public setter counts as having no sub folders.
                    return this.SubFolders != null ? this.SubFolders.Count > 0 : false;
                }
            }
        }

        /// <summary>
        /// With no tree view this gives an empty history whose SubFolders list is non-null.
        /// </summary>
        public FBTreeHistory()
            : this(null)
        {
        }

        public FBTreeHistory(TreeView treeView)
        {
            this.Initialize(treeView);
        }

        // Initialize with the tree view.
        public void Initialize(TreeView treeView)
        {
            this.SubFolders = new List<ExpandedFolder>();
            // SubFolders is assigned before the null check, so HasSubFolders is false rather than
            // null-dependent when no tree is given.
            if (treeView == null)
            {
                return;
            }

            foreach (TreeNode node in treeView.Nodes)
            {
                // Collapsed root nodes are skipped entirely, together with anything expanded
                // beneath them.
                if (node.IsExpanded)
                {
                    this.SubFolders.Add(new ExpandedFolder(node));
                }
            }
        }

        /// <summary>
        /// List of sub folders
        /// </summary>
        public List<ExpandedFolder> SubFolders { get; set; }

        /// <summary>
        /// Has the sub folders
        /// </summary>
        public bool HasSubFolders 
        { 
            get
            {
                return this.SubFolders != null ? this.SubFolders.Count > 0 : false;
            }
        }
    }
}
