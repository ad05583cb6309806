namespace SyreLio.Settings.Model
{
    /// <summary>
    /// Represents a drive command within drive command defines file. 
    /// </summary>
    public class CommandReferenceObject
    {
        /// The key of the drive command in the defines .
        public string Key { get; set; }
       /// A description of what the command refers to.
        public string Description { get; set; }
        /// An optional link displaying this command documentation  
        public string HelpLink { get; set; }
    }
}
