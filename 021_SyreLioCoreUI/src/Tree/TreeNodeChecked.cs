/*
 * Declares a callback that receives the node whose check state changed.
 */
namespace SyreLio.Core.UI.Tree
{
    public delegate void TreeNodeChecked(TreeNodeModel selectedNode);
}
