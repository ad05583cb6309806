/*
 * Carries the node whose selection is about to change and whether it is being selected (true) or
 * unselected (false). Handlers can set the inherited Cancel flag to veto the change.
 */
using System.ComponentModel;

namespace SyreLio.Core.UI.Tree
{
    public class TreeNodeModelCancelEventArgs : CancelEventArgs
    {

        public TreeNodeModel NodeModel { get; private set; }

        public bool Selected { get; private set; }

        public TreeNodeModelCancelEventArgs( TreeNodeModel node, bool selected, bool cancel) : base (cancel)
		{
			NodeModel = node;
			Selected = selected;
		}

		public TreeNodeModelCancelEventArgs(TreeNodeModel node, bool selected)
            : this(node, selected, false)
		{
		}

		public TreeNodeModelCancelEventArgs() : this(null, false)
		{
		}
    }
}
