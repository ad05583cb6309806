namespace SyreLio.Target.Model.Parameters
{
    /// <summary>
    /// Values of TargetParameters.RuntimeStatus: whether the controller's program runtime is
    /// stopped or running.
    /// </summary>
    public enum RuntimeStatuses
    {
        Stopped = 0,
        Running = 1
    }
}
