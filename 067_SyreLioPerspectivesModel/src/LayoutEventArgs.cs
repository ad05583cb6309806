using System;
using SyreLio.Core.UI.ToolContainer;

namespace SyreLio.Perspectives.Model
{
    /// <summary>
    /// Raised by a perspective when its tool layout changes.
    /// </summary>
    public delegate void LayoutDelegate(object sender, LayoutEventArgs args);

    /// <summary>
    /// Carries the new layout of the perspective.
    /// </summary>
    public class LayoutEventArgs : EventArgs
    {
        public ToolLayout Layout { get; set; }
    }
}
