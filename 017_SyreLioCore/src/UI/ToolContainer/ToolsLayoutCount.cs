/*
 * Maps each tool layout to the number of tools it can hold: two for the double layouts, three for
 * the triple ones and four for the quadro ones.
 */
namespace SyreLio.Core.UI.ToolContainer
{
    public class ToolsLayoutCount
    {
        public static int GetMaxToolcount(ToolLayout layout)
        {
            switch (layout)
            {
                case ToolLayout.DoubleHorizontal:
                case ToolLayout.DoubleVertical:
                    return 2;
                case ToolLayout.TripleHorizontalSplittedBottom:
                case ToolLayout.TripleHorizontalSplittedTop:
                case ToolLayout.TripleVerticalSplittedLeft:
                case ToolLayout.TripleVerticalSplittedRight:
                    return 3;
                case ToolLayout.QuadroHorizontalFixed:
                case ToolLayout.QuadroVerticalFixed:
                    return 4;
                // Any other layout, including values outside those listed, holds a single tool.
                default:
                    return 1;
            }
        }

    }
}
