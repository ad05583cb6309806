namespace SyreLio.Recorder.Model
{
    /// <summary>What a chart shows.</summary>
    public enum ChartType
    {
        Recording,
        Time,
        TimeBased,
        SCOPE,
        XY,
        Scatter,
        Bode,
        Nichols,
        NICHOLS = Nichols,
        Polar,
        Waves
    }

    /// <summary>How dense a chart's grid lines are.</summary>
    public enum GridDensityEnum
    {
        Regular,
        High,
        Dense,
        VeryDense
    }

    /// <summary>The zoom or move last applied to a chart.</summary>
    public enum ZoomType
    {
        None,
        InX,
        InY,
        InXY,
        XAxisZoom,
        ZoomToCursors,
        FullMinMax,
        MoveLeft,
        MoveRight
    }

    /// <summary>How a chart's axis range is chosen.</summary>
    public enum AxisScaleSize
    {
        Fine,
        FitOfRange,
        ScaleToAllSignal
    }

    /// <summary>The chart cursors.</summary>
    public enum CursorType
    {
        Left,
        Right,
        TimeCursor,
        ValueCursor
    }
}
