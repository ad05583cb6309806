using System;

namespace SyreLio.View.Model.WorkspaceTree
{
    /// <summary>
    /// Event argument for WorkspaceTreeCtrl events.
    /// </summary>
    public class WorkspaceTreeModelEventArgs : EventArgs
    {
        /// <summary>
        /// Initiates a new instance of the class.
        /// </summary>
        public WorkspaceTreeModelEventArgs()
        {
            // The parameterless form carries no node, so handlers must allow NodeModel to be null.
            this.NodeModel = null;
        }

        /// <summary>
        /// Initiates a new instance of the class with a given selected node.
        /// </summary>
        /// <param name="node">The selected node.</param>
        public WorkspaceTreeModelEventArgs(WorkspaceTreeNodeViewModel node)
        {
            this.NodeModel = node;
        }

        /// <summary>
        /// Set only by the constructors; handlers cannot replace the node.
        /// </summary>
        public WorkspaceTreeNodeViewModel NodeModel { get; private set; }
    }
}
