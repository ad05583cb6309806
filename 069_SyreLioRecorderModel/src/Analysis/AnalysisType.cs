namespace SyreLio.Recorder.Model.Analysis
{
    /// <summary>
    /// The kinds of analysis the recorder runs on signals. The callers spell several kinds in more
    /// than one way; each spelling is kept as an alias of the one kind it names.
    /// </summary>
    public enum AnalysisType
    {
        Fft,
        FFT = Fft,
        FFT_Imp,
        Statistic,
        Statistics = Statistic,
        Step,
        StepAnalysis = Step,
        StepAnalyze = Step,
        Add,
        AddSubtract = Add,
        AddAndSubtract = Add,
        Abs,
        Average,
        Max,
        Min,
        Diff,
        Differential = Diff,
        Integral,
        Integrate = Integral,
        Multiply,
        MultiplyDivide = Multiply,
        Divide,
        Mask,
        SetResetMask = Mask,
        ExtractBlock,
        ExtractBits = ExtractBlock,
        GetBit,
        Calculus,
        Compare,
        Compare_Not,
        ScaleOffsetFilter,
        Vector,
        FrequencyResponse,
        FrequencyAnalysis = FrequencyResponse,
        TimeToFollow,
        SRSCaptureTimeToFollow,
        IsValid,
        Pivot,
        RestoreDefaultAllInputPanel
    }
}
