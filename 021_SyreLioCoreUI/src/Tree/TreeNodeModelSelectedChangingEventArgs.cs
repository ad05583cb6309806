using System;

namespace SyreLio.Core.UI.Tree
{
    // this class will contain information about a single selectedItemChanged event that occured
    public class TreeNodeModelSelectedChangingEventArgs : EventArgs
    {
        /// <summary>
        /// Set to true by a handler to veto the pending selection of NewSelectedNode.
        /// </summary>
        public bool Cancel { get; set; }

        public TreeNodeModel NewSelectedNode { get; set; }
    }
}
