namespace SyreLio.EtherCATDiagnostics.Model
{
    /// <summary>
    /// Selects which kind of data a worker pass gathers; DiagnosticAndStatistics covers both.
    /// </summary>
    public enum ThreadActionType
    {
        None,
        Diagnostic,
        Statistics,
        DiagnosticAndStatistics,
        PI
    }
}
