/*
 * Marks data that can report or set a swapped state.
 */
namespace SyreLio.Tools.Model
{
    public interface ISwapData
    {
        bool IsSwapped { get; set; }
    }
}
