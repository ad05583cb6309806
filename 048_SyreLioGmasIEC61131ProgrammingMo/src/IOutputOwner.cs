namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines owner of the build and runtime output handles.
    /// </summary>
    public interface IOutputOwner
    {
        /// <summary>
        /// Gets Handle of Agapi Build output (W5) or NULL.
        /// </summary>
        nint OutputBuildHandle { get; }

        /// <summary>
        /// Gets Handle of  Agapi Runtime output(W5) or NULL.
        /// </summary>
        nint OutputRuntimeHandle { get; }
    }
}
