using SyreLio.GmasScriptManager.Model.Commands;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// A junction command with the counter to restore. The stored value is swapped with the live
    /// one on each undo or redo.
    /// </summary>
    public class JunctionCommandWhithOldCounter
    {
        /// <summary>
        /// The Junction Command
        /// </summary>
        public JunctionCommand JunctionCommand { get; set; }

        /// <summary>
        /// The old command Counter.
        /// </summary>
        public int OldCommandCounter { get; set; }

    }
}
