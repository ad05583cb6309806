using System;

namespace SyreLio.Core.Programs
{
    /// <summary>
    /// Asks to search the program files for a text, e.g. the word at the editor caret.
    /// </summary>
    public class FindEventArgs : EventArgs
    {
        public string Text { get; set; }
    }
}
