/*
 * Pairs a selected object with the provider it was taken from.
 */
namespace SyreLio.Controller.Action
{
    public interface ISelection
    {
        ISelectionProvider SelectionProvider { get; set; }

        object SelectedObject { get; set; }
    }

}
