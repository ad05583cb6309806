namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines operations with ProjectModel container.
    /// </summary>
    public interface IProjectModelContainer
    {
        /// <summary>
        /// Gets or sets Project Model.
        /// </summary>
        ProjectModel Project { get; set; }
    }
}
