/*
 * Declares a callback that receives the newly selected tree node.
 */
namespace SyreLio.Core.UI.Tree
{
    public delegate void TreeNodeModelSelectedChanged(TreeNodeModel selectedNode);
}
