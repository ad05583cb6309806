namespace SyreLio.Core.UI.ToolContainer
{
    /// <summary>
    /// Arrangement of the tools shown side by side in a toolset or a tab page. ToolsLayoutCount
    /// gives how many tools each arrangement holds.
    /// </summary>
    public enum ToolLayout
    {
        None,
        Simple,
        OneTool,
        TwoTools,
        Center,
        OnlyMainPanel,
        MainAndTopRightPanel,
        MainAndBothRightPanel,
        HorizontalTools,
        OneColumn,
        Row,
        Column,
        FirstRow,
        FirstColumn,
        TwoThirdRow,
        TwoThirdColumn,
        Layout_Single,
        Layout_Dual_Horizontal,
        Layout_Dual_Vertical,
        DoubleHorizontal,
        DoubleVertical,
        TripleHorizontalSplittedBottom,
        TripleHorizontalSplittedTop,
        TripleVerticalSplittedLeft,
        TripleVerticalSplittedRight,
        QuadroHorizontalFixed,
        QuadroVerticalFixed
    }
}
