using SyreLio.GmasScriptManager.Model.Commands;
using System;

namespace SyreLio.GmasScriptManager.Model.UndoCommands
{
    /// <summary>
    /// Pairs a deleted command with the list position it had when removed. Undo uses that position
    /// to reinsert it.
    /// </summary>
    public class ScriptCommandWhithzIndex
    {
        /// <summary>
        /// The selcted command
        /// </summary>
        public ScriptCommand Command { get; set; }

        /// <summary>
        /// The selscted Index in the Command list
        /// </summary>
        public int Index { get; set; }
    }
}
