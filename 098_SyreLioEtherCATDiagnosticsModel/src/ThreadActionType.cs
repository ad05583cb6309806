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
        PI,
        // The view model's tabs and the worker thread name the same passes by these names.
        MasterDiagnosticTab = DiagnosticAndStatistics,
        ProcessImage = PI,
        PDORead = PI
    }
}
