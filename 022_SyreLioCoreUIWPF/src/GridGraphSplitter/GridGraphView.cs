/*
 * Six layout choices: split, grid only or graph only, each horizontal or vertical.
 */
namespace SyreLio.Core.UI.WPF.GridGraphSplitter
{
    public enum GridGraphView
    {
        SplitHorizontal,
        GridHorizontal,
        GraphHorizontal,
        SplitVertical,
        GridVertical,
        GraphVertical
    }
}
