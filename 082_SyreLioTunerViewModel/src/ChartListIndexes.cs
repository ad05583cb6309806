namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Places of the Bode charts in a page recorder's chart list: magnitude above, phase below.
    /// </summary>
    public enum BodeChartType
    {
        Upper = 0,
        Lower = 1
    }

    /// <summary>
    /// Place of the single Nichols chart in a page recorder's chart list.
    /// </summary>
    public enum NichoslChartType
    {
        Curve = 0
    }
}
