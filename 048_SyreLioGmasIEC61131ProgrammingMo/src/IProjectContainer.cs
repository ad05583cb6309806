namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines operations with ProjectModel container.
    /// </summary>
    public interface IProjectContainer : IProjectModelContainer
    {
        /// <summary>
        /// Gets or sets database client handle.
        /// </summary>
        uint DatabaseClient { get; set; }

        /// <summary>
        /// Gets or sets database handle of opened project.
        /// </summary>
        uint DatabaseProject { get; set; }
    }
}
