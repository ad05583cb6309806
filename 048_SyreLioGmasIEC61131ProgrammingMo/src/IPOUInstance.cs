namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines POU instance model.
    /// </summary>
    public interface IPOUInstance : IPOUContainer
    {
        /// <summary>
        /// Gets or sets instance path.
        /// </summary>
        string InstancePath { get; set; }

        /// <summary>
        /// Gets instance name.
        /// </summary>
        string InstanceName { get; }

        /// <summary>
        /// Gets instance parent path.
        /// </summary>
        string InstanceParent { get; }
    }
}
