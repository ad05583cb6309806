/*
 * Declares a parameterless, void-returning delegate type for event tree load notifications.
 */
namespace SyreLio.Workspace.ViewModel
{
    public delegate void EventTreeLoaded();
}
