/*
 * Tree nodes that expose image names for a left and a right decoration.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Tree
{
    public interface IDecoratedTreeNodeModel
    {
        string LeftImageName { get; }
        string RightImageName { get; }
    }
}
