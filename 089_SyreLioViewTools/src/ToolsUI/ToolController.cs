using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Tools.View.ToolsUI
{
    /// <summary>
    /// Hosts a tool's content; the heights of its centre and bottom tool areas are set by the view
    /// that places it.
    /// </summary>
    public class ToolController : ContentControl
    {
        public static readonly DependencyProperty CenterToolsHeightProperty =
            DependencyProperty.Register("CenterToolsHeight", typeof(GridLength), typeof(ToolController),
                new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public static readonly DependencyProperty BottomToolsHeightProperty =
            DependencyProperty.Register("BottomToolsHeight", typeof(GridLength), typeof(ToolController),
                new FrameworkPropertyMetadata(GridLength.Auto));

        public GridLength CenterToolsHeight
        {
            get { return (GridLength)GetValue(CenterToolsHeightProperty); }
            set { SetValue(CenterToolsHeightProperty, value); }
        }

        public GridLength BottomToolsHeight
        {
            get { return (GridLength)GetValue(BottomToolsHeightProperty); }
            set { SetValue(BottomToolsHeightProperty, value); }
        }
    }
}
