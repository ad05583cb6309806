/*
 * Declares one test that says whether a node may be selected.
 */
namespace SyreLio.Core.UI.Tree
{
    public interface ITreeNodeSelectionFilter
    {
        bool AcceptSelection(TreeNodeType nodeType,
                             string targetName = null,
                             TreeNodeModel node = null);
    }
}
