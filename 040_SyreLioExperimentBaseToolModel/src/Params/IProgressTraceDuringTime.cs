namespace SyreLio.ExperimentBaseTool.Model.Params
{
    /// <summary>
    /// A progress whose time is followed while its movement runs: the running time is set as it
    /// grows, before the measured time is known.
    /// </summary>
    public interface IProgressTraceDuringTime
    {
        double? DuringMovementTime { get; set; }
    }
}
