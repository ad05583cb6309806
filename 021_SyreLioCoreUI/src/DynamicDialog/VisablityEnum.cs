namespace SyreLio.Core.UI.DynamicDialog
{
    /// <summary>
    /// Two states only; there is no collapsed state.
    /// </summary>
    public enum VisablityEnum
    {
        /// <summary>
        /// visible
        /// </summary>
        Visible,
        /// <summary>
        /// hidden
        /// </summary>
        Hidden,
    }
}
