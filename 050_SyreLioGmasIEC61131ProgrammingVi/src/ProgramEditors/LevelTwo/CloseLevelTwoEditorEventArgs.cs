using System;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    /// <summary>
    /// Arguments for CloseLevelTwoEditorEvent.
    /// </summary>
    public class CloseLevelTwoEditorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the CloseLevelTwoEditorEventArgs class.
        /// </summary>
        /// <param name="name">Name for the editor.</param>
        public CloseLevelTwoEditorEventArgs(string name)
        {
            // The name is fixed at construction and cannot be changed by handlers, because the
            // setter is private.
            Name = name;
        }

        /// <summary>
        /// Gets the name for the editor.
        /// </summary>
        public string Name { get; private set; }
    }
}
