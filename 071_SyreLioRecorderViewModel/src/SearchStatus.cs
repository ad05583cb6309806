/*
 * Defines a two-value enumeration, Search or Unsearch, for a search state.
 */
namespace SyreLio.Recorder.ViewModel
{
    public enum SearchStatus
    {
        Search,
        Unsearch
    }
}
