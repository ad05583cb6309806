namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// Where the recorder runs: as a tool of its own or inside another tool.
    /// </summary>
    public enum RecorderToolMode
    {
        Tool,
        Ngp,
        Connect,
        XY,
        TableEditor
    }

    /// <summary>
    /// The recorder's views, each with its own display name.
    /// </summary>
    public enum RecorderToolType
    {
        Tool,
        RecorderView,
        SetupTab,
        DesignTab
    }
}
