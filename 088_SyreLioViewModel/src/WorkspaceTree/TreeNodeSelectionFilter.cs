using System;
using System.Collections.Generic;
using SyreLio.Core.UI.Tree;

namespace SyreLio.View.Model.WorkspaceTree
{
    /// <summary>
    /// this filter is responsible for filtering the tree nodes that may be selected 
    /// </summary>
    public class TreeNodeSelectionFilter : ITreeNodeSelectionFilter
    {
        private List<TreeNodeType> _allowedTypes;

        public List<TreeNodeType> AllowedTypes { get { return _allowedTypes; } set { _allowedTypes = value; } }

        /// <summary>
        /// returns if a tree node with nodeType is allowed to be selected
        /// </summary>
        public bool AcceptSelection(TreeNodeType treeNodeType)
        {
            // A null list means no restriction at all, while an empty list rejects every node
            // type.
            if (_allowedTypes == null)
            {
                return true;
            }

            // Only the node type decides acceptance; the target name and node passed to the
            // overloads below are ignored.
            return _allowedTypes.Contains(treeNodeType);
        }

        /// <summary>
        /// returns if a tree node with nodeType is allowed to be selected.
        /// </summary>
        public bool AcceptSelection(TreeNodeType nodeType, string targetName = null)
        {
            // Delegates to the type-only check, so targetName has no effect on the result.
            return this.AcceptSelection(nodeType);
        }

        /// <summary>
        /// returns if a tree node with nodeType is allowed to be selected.
        /// </summary>
        public bool AcceptSelection(TreeNodeType nodeType, string targetName = null, TreeNodeModel node = null)
        {
            // Delegates to the type-only check, so neither targetName nor node affects the result.
            return this.AcceptSelection(nodeType);
        }
    }
}
