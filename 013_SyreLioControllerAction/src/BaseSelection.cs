/*
 * Holds a selected object together with the provider it came from, both set at construction and
 * changeable later.
 */
namespace SyreLio.Controller.Action
{
    public class BaseSelection : ISelection
    {
        public BaseSelection(ISelectionProvider selectionProvider, object selectedObject)
        {
            SelectionProvider = selectionProvider;
            SelectedObject = selectedObject;
        }

        public ISelectionProvider SelectionProvider { get; set; }

        public object SelectedObject { get; set; }
    }
}
