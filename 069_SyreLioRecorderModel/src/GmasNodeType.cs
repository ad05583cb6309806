namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// The kind of GMAS node a <see cref="GmasNodeDescription"/> stands for.
    /// </summary>
    public enum GmasNodeType
    {
        Global,
        Groups,
        Group,
        Axes,
        Axis,
        GeneralMasters,
        IOs
    }
}
