/*
 * A provider exposes a selected object that callers can read and replace.
 */
namespace SyreLio.Controller.Action
{
    public interface ISelectionProvider 
    {
        object SelectedObject { get; set; }
    }
}
