using System.Windows.Forms;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Core.Base.Interfaces
{
    /// <summary>
    /// Add custom data to the event (e.key)
    /// </summary>
    public class EditorKeyDownData
    {
        /// <summary>
        /// Subscribers get the editor and its raw key event together as one Prism payload.
        /// </summary>
        public IEditor Editor { get; set; }
        public KeyEventArgs Args { get; set; }
    }

    /// <summary>
    /// Notifies a key press in an editor
    /// </summary>
    public class EditorKeyDown : CompositePresentationEvent<EditorKeyDownData>
    {
    }
}
