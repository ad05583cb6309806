namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines operations with POU container.
    /// </summary>
    public interface IPOUContainer : IProjectContainer
    {
        /// <summary>
        /// Gets or sets POU model container.
        /// </summary>
        IProjectContainer POU { get; set; }
    }
}
