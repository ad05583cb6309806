namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// An item of the command tree: a command or a category of commands.
    /// </summary>
    public interface IScriptCommandItem
    {
        /// <summary>
        /// Gets or sets the name shown in the tree (the items are sorted by it).
        /// </summary>
        string Name { get; set; }
    }
}
