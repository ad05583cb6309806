namespace SyreLio.Tools.Model
{
    /// <summary>
    /// EventArgs class that used by DisplayNameChangedEvent
    /// </summary>
    public class DisplayNameEventArgs : System.EventArgs
    {
        /// <summary>
        /// Carries the new display name; nothing here forbids null or empty.
        /// </summary>
        public string DisplayName;
    }
}
