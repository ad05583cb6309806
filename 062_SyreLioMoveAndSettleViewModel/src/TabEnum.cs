/*
 * Two tab values; Settings comes first, so it is zero and the default.
 */
namespace SyreLio.MoveAndSettle.ViewModel
{
    public enum TabEnum
    {
        Settings,
        Experiment
    }
}
