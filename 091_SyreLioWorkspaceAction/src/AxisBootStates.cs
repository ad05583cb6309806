namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// The axis status in case the responses to the scan command is Empty.
    /// </summary>
    public enum AxisBootStates
    {
        /// <summary>
        /// Zero is the default value, so an unset state reads as possibly in boot mode.
        /// </summary>
        MaybeInBootMode = 0,
        BootMode
    }
}
