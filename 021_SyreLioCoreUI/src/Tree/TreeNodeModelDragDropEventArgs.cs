/*
 * Describes a drag of one tree node onto another. Handlers can veto the drop through Cancel and
 * report the allowed effect in Effects.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace SyreLio.Core.UI.Tree
{
    public class TreeNodeModelDragDropEventArgs : CancelEventArgs
    {
        
        public TreeNodeModel DragNodeModel { get; private set; }
        
        public TreeNodeModel DropNodeModel { get; private set; }

        /// <summary>
        /// Stays at its default, None, unless a handler assigns it.
        /// </summary>
        public DragDropEffects Effects { get; set; }

        public TreeNodeModelDragDropEventArgs( TreeNodeModel drag, TreeNodeModel drop, bool cancel) : base( cancel )
		{

            DragNodeModel = drag;
            DropNodeModel = drop;
		}

        public TreeNodeModelDragDropEventArgs(TreeNodeModel drag, TreeNodeModel drop) : this(drag, drop, false)
		{
            DragNodeModel = drag;
            DropNodeModel = drop;
		}
    }
}
