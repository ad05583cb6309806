using System;

namespace SyreLio.Core.UI.Tree
{
    /// <summary>
    /// Interface for tree builder
    /// </summary>
    public interface ITreeBuilder
    {
        /// <summary>
        /// The tree root
        /// </summary>
        TreeNodeModel Root { get; }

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
    }
}
