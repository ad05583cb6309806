/*
 * Declares a callback that receives the arguments for a pending selection change.
 */
namespace SyreLio.Core.UI.Tree
{
    public delegate void TreeNodeModelSelectedChangingHandler(TreeNodeModelSelectedChangingEventArgs args);
}
