namespace SyreLio.EtherCAT.StaticUtility
{
    /// <summary>
    /// returned an error
    /// </summary>
    public enum ReturnedAnError
    {
        /// <summary>
        /// Empty is zero, so a default value means no answer has been given yet.
        /// </summary>
        Empty = 0,
        No,
        Yes,
        YesAll,
    }
}
