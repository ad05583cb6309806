/*
 * Lists the four horizontal text alignments a dynamic dialog can use.
 */
namespace SyreLio.Core.UI.DynamicDialog
{
    public enum WPFHorizontalTextAligmentEnum
    {
        Center,
        Justify,
        Left,
        Right
    }
}
