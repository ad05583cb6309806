using SyreLio.GmasScriptManager.Model.Commands;
using System;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// One move in the command list, stored as positions only. Both indexes refer to the list as it
    /// was around that single move.
    /// </summary>
    public class ScriptCommandIndexes
    {
        /// <summary>
        /// The old Index of the command
        /// </summary>
        public int OldIndex { get; set; }

        /// <summary>
        /// The new Index of the command
        /// </summary>
        public int NewIndex { get; set; }
    }
}
