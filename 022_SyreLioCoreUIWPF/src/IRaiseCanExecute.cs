/*
 * Lets callers ask an object to refresh its can-execute state.
 */
namespace SyreLio.Core.UI.WPF
{
    public interface IRaiseCanExecute
    {
        void RaiseCanExecute();
    }
}
