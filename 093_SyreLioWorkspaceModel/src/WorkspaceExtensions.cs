namespace SyreLio.Workspace.Model
{
    /// <summary>
    /// WorkspaceUtils helpers written on the string they work on.
    /// </summary>
    public static class WorkspaceExtensions
    {
        /// <summary>
        /// "G1.ax" with parent "G1" gives "ax"; see WorkspaceUtils.GetAxisNameWithoutGmasPrefix.
        /// </summary>
        public static string GetAxisNameWithoutGmasPrefix(this string name, string parentGmasName)
        {
            return WorkspaceUtils.GetAxisNameWithoutGmasPrefix(name, parentGmasName);
        }
    }
}
