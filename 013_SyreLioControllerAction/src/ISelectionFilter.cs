/*
 * A filter answers whether a given selection is accepted.
 */
namespace SyreLio.Controller.Action
{
    public interface ISelectionFilter
    {
        bool Accept(ISelection selection);
    }
}
