using System.Collections.Generic;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// Represents the drive commands, used for providing drive commands information,
    /// and help links.
    /// </summary>
    public class DriveCommandReferenceModel
    {
        /// <summary>
        /// Null until assigned; the setter replaces the whole dictionary rather than merging into
        /// it.
        /// </summary>
        private Dictionary<string, CommandReferenceObject> _commandReference;

        public Dictionary<string, CommandReferenceObject> CommandReference
        {
            get { return _commandReference; }
            set { _commandReference = value; }
        }
    }
}
