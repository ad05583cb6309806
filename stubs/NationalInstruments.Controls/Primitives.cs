// Stand-in for the NationalInstruments graph building blocks (NationalInstruments.Controls.Primitives):
// the plot area, the axis base, plots that carry a renderer, grid lines and divisions. They keep
// their settings; nothing is drawn beyond plain WPF elements.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NationalInstruments.Controls.Rendering;

namespace NationalInstruments.Controls.Primitives
{
    /// <summary>The region of a graph inside its margins; extra elements (overlays) are added to it.</summary>
    public class PlotArea : Grid
    {
        public void AddChild(UIElement child)
        {
            Children.Add(child);
        }
    }

    /// <summary>Base of the graph's axes.</summary>
    public abstract class Scale : FrameworkElement
    {
        public Orientation Orientation { get; set; }
        public object Label { get; set; }
        public DataTemplate LabelTemplate { get; set; }
        public GridLines MajorGridLines { get; set; }
        public RangeDivisions MajorDivisions { get; set; }
        public RangeDivisions MinorDivisions { get; set; }
        public double BaselineStrokeThickness { get; set; } = 1;
    }

    /// <summary>A plot drawn by a renderer.</summary>
    public abstract class RenderablePlot : DependencyObject
    {
        public PlotRenderer Renderer { get; set; }
    }

    public class GridLines : FrameworkElement
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Brush), typeof(GridLines), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(
            "StrokeDashArray", typeof(DoubleCollection), typeof(GridLines), new PropertyMetadata(null));

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public DoubleCollection StrokeDashArray
        {
            get { return (DoubleCollection)GetValue(StrokeDashArrayProperty); }
            set { SetValue(StrokeDashArrayProperty, value); }
        }
    }

    public class RangeDivisions : DependencyObject
    {
        public Visibility TickVisibility { get; set; } = Visibility.Visible;
    }
}
