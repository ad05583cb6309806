using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Selection;

namespace SyreLio.Core.UI.Tree
{
    /// <summary>
    /// Tree view contract; its selection is provided for TreeNodeModel items through
    /// ISelectionProvider.
    /// </summary>
    public interface ITreeModel : ISelectionProvider<TreeNodeModel>
    { 
        /// <summary>
        /// Property names to sort nodes by; the getter only, so callers change the list itself.
        /// </summary>
        List<string> SortProperties { get; }

        /// <summary>
        /// The tree root
        /// </summary>
        TreeNodeModel Root { get; }

 

        /// <summary>
        /// Shows check boxes on nodes; works together with CheckNode.
        /// </summary>
        bool ShowCheckBoxes { get; set; }

        bool ShowTree { get; set; }
        
        /// <summary>
        /// Get if the given node can be select
        /// </summary>
        /// <param name="node"></param>
        bool CanSelectNode(TreeNodeModel node, bool select);

        /// <summary>
        /// Pass the list of selected nodes to the view model for more information about this selection
        /// </summary>        
        void ApplySelection(IList<TreeNodeModel> selectedNodes, TreeNodeModel selected);

        /// <summary>
        /// Returns whether the node's selection state was changed to the requested value.
        /// </summary>
        bool SelectNode(TreeNodeModel node, bool select);
        
        /// <summary>
        /// Returns whether the node's check state was changed to the requested value.
        /// </summary>
        bool CheckNode(TreeNodeModel node, bool check);


        /// <summary>
        /// Looks up a node by its directory string instead of its text.
        /// </summary>
        TreeNodeModel FindNodeModelByDirectory(string nodeDirectory);

        /// <summary>
        /// Selection model that the tree uses; it can be replaced at run time.
        /// </summary>
        ISelectionModel TreeSelectionModel { get; set; }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        TreeNodeModel this[string text] { get; }


        /// <summary>
        /// Print tree structure, for debug only
        /// </summary>
        void PrintTree();

        /// <summary>
        /// Build tree
        /// </summary>
        void BuildTree();

        /// <summary>
        /// Refresh a node
        /// </summary>
        /// <param name="node"></param>
        void RefreshNode(TreeNodeModel node);

        /// <summary>
        /// Allow drag and drop between nodes
        /// </summary>
        bool AllowDragDrop { get; set; }

        /// <summary>
        /// Can drag the given node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        bool CanDragNode(TreeNodeModel node);

        /// <summary>
        /// Can drop the given node on another node
        /// </summary>
        bool CanDropNode(TreeNodeModel dragNode, TreeNodeModel dropNode);

        /// <summary>
        /// Drag dropped a node on another note
        /// </summary>        
        void DropNode(TreeNodeModel dragNode, TreeNodeModel dropNode);

        /// <summary>
        /// Called when a node is double-clicked.
        /// </summary>
        void DoubleClickNode(TreeNodeModel node);
        
        
        /// <summary>
        /// Allow selection by right mouse button
        /// </summary>
        bool AllowRightButtonSelection { get; set; }


        /// <summary>
        /// Turns highlighting of the selection on or off.
        /// </summary>
        bool AllowHighlightSelection { get; set; }

        /// <summary>
        /// Context-menu entries for the tree; an observable collection, so the view follows changes
        /// to it.
        /// </summary>
        ObservableCollection<MenuItemModel> ContextMenuList { get; set; }

        
        /// <summary>
        /// The key is passed as an IntPtr; returns whether the key press was handled.
        /// </summary>
        bool OnKeyDown(TreeNodeModel node, IntPtr keyChar);


        /// <summary>
        /// Point is System.Drawing.Point, in pixels; returns whether the right-button press was
        /// handled.
        /// </summary>
        bool OnRightButtonDown(TreeNodeModel node, Point point);

        #region Events

        /// <summary>
        /// event raised when tree node added 
        /// </summary>
        event EventHandler<TreeNodeModelEventArgs> TreeNodeAdded;

        /// <summary>
        /// event raised when tree node removed
        /// </summary>
        event EventHandler<TreeNodeModelEventArgs> TreeNodeRemoved;
        
        /// <summary>
        /// event raised when tree node changed
        /// </summary>
        event EventHandler<TreeNodeModelEventArgs> TreeNodeChanged;

        /// <summary>
        /// event raised when tree changed
        /// </summary>
        event EventHandler TreeChanged;


        /// <summary>
        /// Event raised when a tree node selection changed
        /// </summary>
        event EventHandler<TreeNodeModelEventArgs> TreeNodeSelectionChanged;
        
        /// <summary>
        /// Event raise when a tree node selection about to change
        /// </summary>
        event EventHandler<TreeNodeModelCancelEventArgs> TreeNodeSelectionChanging;

        /// <summary>
        /// Event raised when tree expand all
        /// </summary>
        event EventHandler TreeExpandAll;

        /// <summary>
        /// Event raised when ask if node allow drop on another node
        /// </summary>
        event EventHandler<BooleanEventArgs> AllowDrop;


        /// <summary>
        /// Event raised when a tree node expanding about to change
        /// </summary>
        event EventHandler<TreeNodeModelExpandEventArgs> TreeNodeExpanded;

        /// <summary>
        /// Event raised when drag started
        /// </summary>
        event EventHandler<TreeNodeModelCancelEventArgs> TreeNodeBeginDrag;

        /// <summary>
        /// Event raised during drag
        /// </summary>
        event EventHandler<TreeNodeModelDragDropEventArgs> TreeNodeDragOver;

        /// <summary>
        /// Event raised when drop completed
        /// </summary>
        event EventHandler<TreeNodeModelDragDropEventArgs> TreeNodeDrop;
        #endregion
    }
}
