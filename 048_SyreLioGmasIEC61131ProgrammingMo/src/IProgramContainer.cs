namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines operations with ProgramModel container.
    /// </summary>
    public interface IProgramContainer : IProjectContainer
    {
        /// <summary>
        /// Gets or sets Program Model.
        /// </summary>
        ProgramModel Program { get; set; }
    }
}
