namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// The status of the GMAS controller after reset
    /// </summary>
    public enum ResetGmasStatus
    {
        /// <summary>
        /// Zero is the default value, so an uninitialised status reads as a failed recovery.
        /// </summary>
        FailedToRecover = 0,
        TryingToReconnectAfterReset,
        RecoveredFromReset,
        ResetNotExecute,
        MMCLibFailed
    }
}
