namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Provides ability to get Active project from any element.
    /// </summary>
    public interface IActiveProjectOwner
    {
        /// <summary>
        /// May be null when no project is active.
        /// </summary>
        ProjectModel ActiveProject { get; }
    }
}
