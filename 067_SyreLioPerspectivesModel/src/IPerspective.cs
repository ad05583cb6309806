using System;
using SyreLio.Core.UI.ToolContainer;

namespace SyreLio.Perspectives.Model
{
    /// <summary>
    /// A graphical layout of tool docking sites and splitter positions, as the toolsets,
    /// the ribbons and the settings see it.
    /// </summary>
    public interface IPerspective
    {
        ToolLayout ToolLayout { get; set; }

        bool FixedSplitter { get; set; }

        bool Default { get; set; }

        double VerticalSplitterPosition { get; set; }

        double LeftSplitterPosition { get; set; }

        double TopSplitterPosition { get; set; }

        double RightSplitterPosition { get; set; }

        double BottomSplitterPosition { get; set; }

        double HorizontalSplitterPosition { get; set; }

        /// <summary>
        /// The number of tools the current layout holds.
        /// </summary>
        int MaxToolCount { get; }

        /// <summary>
        /// The tool model names, one per pane.
        /// </summary>
        PerspectiveToolsList Tools { get; set; }

        event LayoutDelegate LayoutChanged;

        event EventHandler ToolsChanged;

        void AssignTool(int index, string toolModelName);

        void CopyFrom(IPerspective other);

        void OnToolsChanged(EventArgs e);
    }
}
