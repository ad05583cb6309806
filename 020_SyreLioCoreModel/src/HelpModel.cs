using System.Collections.Generic;

namespace SyreLio.Core.Model
{
    /// <summary>
    /// Where the help pages are and which page each help key opens: a page is HelpFolder +
    /// DefaultPath, followed by "#!" and the topic that HelpTopic maps the key to.
    /// </summary>
    public class HelpModel
    {
        private string _helpFolder = string.Empty;
        public string HelpFolder
        {
            get { return _helpFolder; }
            set { _helpFolder = value; }
        }

        private string _defaultPath = string.Empty;
        public string DefaultPath
        {
            get { return _defaultPath; }
            set { _defaultPath = value; }
        }

        /// <summary>
        /// Help key to topic; never null, so a key can always be looked up.
        /// </summary>
        private Dictionary<string, string> _helpTopic = new Dictionary<string, string>();
        public Dictionary<string, string> HelpTopic
        {
            get { return _helpTopic; }
            set { _helpTopic = value ?? new Dictionary<string, string>(); }
        }
    }
}
