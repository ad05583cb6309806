namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// The sample range the statistic and step analyses use: the whole signal or the span between
    /// the two cursors. Each spelling the callers use is kept as an alias of the one mode it names.
    /// </summary>
    public enum StatisticMode
    {
        ActivationAndWholeSignal,
        FullSignal = ActivationAndWholeSignal,
        ActivationAndCursors,
        BetwwenCursors = ActivationAndCursors
    }
}
