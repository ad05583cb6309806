/*
 * Event argument types for tree nodes: a node with a boolean flag, a standalone boolean value, and
 * an expand/collapse variant.
 */
using System;

namespace SyreLio.Core.UI.Tree
{
    public class TreeNodeModelEventArgs : EventArgs
    {

        public TreeNodeModel NodeModel { get; private set; }

        public bool Selected { get; private set; }

        /// <summary>
        /// Unlike EventArgs.Empty, each read builds a new instance with a null node and Selected
        /// set to false.
        /// </summary>
        public static TreeNodeModelEventArgs Empty
        {
            get { return new TreeNodeModelEventArgs(); }
        }

        public TreeNodeModelEventArgs( TreeNodeModel node, bool selected )
		{
			NodeModel = node;
			Selected = selected;
		}

		public TreeNodeModelEventArgs( TreeNodeModel node ) : this( node, false )
		{
		}

		public TreeNodeModelEventArgs() : this( null, false )
		{
		}
    }


    public class BooleanEventArgs : EventArgs
    {
        public BooleanEventArgs()
        {
        }

        public BooleanEventArgs(bool argValue)
        {
            this.Value = argValue;
        }

        public bool Value { get; set; }
    }

    public class TreeNodeModelExpandEventArgs : TreeNodeModelEventArgs
    {
        public bool ApplyToAll { get; private set; }

        /// <summary>
        /// The expand flag is stored in the inherited Selected property, so handlers read Selected
        /// as expand (true) or collapse (false). The shorter constructor sets ApplyToAll to false.
        /// </summary>
        public TreeNodeModelExpandEventArgs(TreeNodeModel model, bool expand, bool all) : base ( model, expand )
		{
			ApplyToAll = all;
		}
		
		public TreeNodeModelExpandEventArgs(TreeNodeModel model, bool expand) : this (model, expand, false)
		{
		}
    }
}
