namespace SyreLio.Recorder.Action.AnalysisActions
{
    /// <summary>
    /// The operation numbers that <see cref="AnalysisBaseAction"/> passes to CalculateVector:
    /// 1 is the X axis of the first collection, 2 a signal of the first collection, 3 the X axis of
    /// the second collection, 4 a signal of the second collection. The names say what each analysis
    /// does with them (the first collection is the "old"/multiplied side, the second the
    /// "current"/divided side).
    /// </summary>
    public enum OperationCode
    {
        X = 1,
        XOld = 1,
        Y = 2,
        YOld = 2,
        XCurr = 3,
        DivX = 3,
        YCurr = 4,
        DivY = 4
    }
}
