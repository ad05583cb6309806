namespace SyreLio.Core.UI.Selection
{
    /// <summary>
    /// Sets selection mode for a control.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Only one item allowed to be selected.
        /// </summary>
        Single,


        /// <summary>
        /// Multiple items allowed to be selected, in this mode when mutliple items are selected, the new selected item becomes the current item.
        /// </summary>
        MultipleWithCurrent,


        /// <summary>
        /// Multiple items allowed to be selected.
        /// </summary>
        Multiple
    } ;
}
