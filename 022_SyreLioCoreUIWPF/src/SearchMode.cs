/*
 * Two search timing choices: Instant, or Delayed.
 */
namespace SyreLio.Core.UI.WPF
{
    public enum SearchMode
    {
        Instant,
        Delayed,
    }
}
