namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines object with variables.
    /// </summary>
    public interface IVariableContainer : IProjectContainer
    {
        /// <summary>
        /// Gets or sets Variable.
        /// </summary>
        VariableModel Variable { get; set; }
    }
}
