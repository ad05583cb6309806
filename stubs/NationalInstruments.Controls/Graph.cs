// Stand-in for the NationalInstruments graph controls (NationalInstruments.Controls): a graph that
// keeps its plots and axes and lays out its plot area inside PlotAreaMargin, a double axis that
// keeps its range and raises RangeChanged, plots, and a cursor that keeps its data position.
// Nothing is drawn beyond plain WPF elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NationalInstruments.Controls.Primitives;

namespace NationalInstruments.Controls
{
    public class Graph : Control
    {
        public static readonly DependencyProperty PlotAreaMarginProperty = DependencyProperty.Register(
            "PlotAreaMargin", typeof(Thickness), typeof(Graph), new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsMeasure));

        private PlotArea _plotArea;

        public Graph()
        {
            Plots = new ObservableCollection<Plot>();
            Axes = new ObservableCollection<Scale>();
            PlotArea = new PlotArea();
        }

        public ObservableCollection<Plot> Plots { get; }

        public ObservableCollection<Scale> Axes { get; }

        public Thickness PlotAreaMargin
        {
            get { return (Thickness)GetValue(PlotAreaMarginProperty); }
            set { SetValue(PlotAreaMarginProperty, value); }
        }

        public PlotArea PlotArea
        {
            get { return _plotArea; }
            private set
            {
                var old = _plotArea;
                if (old != null)
                {
                    RemoveVisualChild(old);
                    RemoveLogicalChild(old);
                }
                _plotArea = value;
                AddVisualChild(value);
                AddLogicalChild(value);
                OnPlotAreaChanged(old, value);
            }
        }

        protected virtual void OnPlotAreaChanged(PlotArea oldPlotArea, PlotArea newPlotArea)
        {
        }

        /// <summary>Drops the zoom steps the user made on the graph; the stand-in graph does not zoom by itself, so it keeps none.</summary>
        public void ResetZoomHistory()
        {
        }

        protected override IEnumerator LogicalChildren => new object[] { _plotArea }.GetEnumerator();

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException(nameof(index));
            return _plotArea;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var margin = PlotAreaMargin;
            _plotArea.Measure(new Size(Math.Max(0, constraint.Width - margin.Left - margin.Right), Math.Max(0, constraint.Height - margin.Top - margin.Bottom)));
            return new Size(_plotArea.DesiredSize.Width + margin.Left + margin.Right, _plotArea.DesiredSize.Height + margin.Top + margin.Bottom);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var margin = PlotAreaMargin;
            _plotArea.Arrange(new Rect(margin.Left, margin.Top,
                Math.Max(0, arrangeBounds.Width - margin.Left - margin.Right), Math.Max(0, arrangeBounds.Height - margin.Top - margin.Bottom)));
            return arrangeBounds;
        }
    }

    public class Plot : RenderablePlot
    {
        /// <summary>The axis the plot's values are drawn against; null for the graph's default vertical axis.</summary>
        public Scale VerticalScale { get; set; }
    }

    public class AxisDouble : Scale
    {
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register(
            "Range", typeof(Range<double>), typeof(AxisDouble),
            new FrameworkPropertyMetadata(new Range<double>(0, 10), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeChanged));

        public event RoutedPropertyChangedEventHandler<Range<double>> RangeChanged;

        public Range<double> Range
        {
            get { return (Range<double>)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        public RangeAdjuster Adjuster { get; set; }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisDouble)d;
            axis.RangeChanged?.Invoke(axis, new RoutedPropertyChangedEventArgs<Range<double>>((Range<double>)e.OldValue, (Range<double>)e.NewValue));
        }
    }

    /// <summary>A cursor at a data position (x, y) of the graph it sits in.</summary>
    public class Cursor : FrameworkElement
    {
        private readonly double[] _position = new double[2];

        public void SetDataPosition(IList<double> position)
        {
            if (position == null || position.Count < 2) throw new ArgumentException("A position needs an x and a y value.", nameof(position));
            _position[0] = position[0];
            _position[1] = position[1];
        }

        /// <summary>Moves the cursor along the searched dimension only; the other coordinate stays.</summary>
        public void SetDataPosition(IList<double> position, SearchDimensions searchDimensions)
        {
            if (position == null || position.Count < 1) throw new ArgumentException("A position needs an x value.", nameof(position));
            _position[0] = position[0];
        }

        /// <summary>The position as fractions (0 to 1) of the ranges of the graph's first horizontal and vertical axes; NaN where there is none.</summary>
        public Point GetRelativePosition()
        {
            var graph = FindGraph();
            var axes = graph == null ? Enumerable.Empty<AxisDouble>() : graph.Axes.OfType<AxisDouble>();
            return new Point(
                Relative(_position[0], axes.FirstOrDefault(a => a.Orientation == Orientation.Horizontal)),
                Relative(_position[1], axes.FirstOrDefault(a => a.Orientation == Orientation.Vertical)));
        }

        private static double Relative(double value, AxisDouble axis)
        {
            if (axis == null) return double.NaN;
            var range = axis.Range;
            return (value - range.Minimum) / (range.Maximum - range.Minimum);
        }

        private Graph FindGraph()
        {
            DependencyObject current = this;
            while (current != null && !(current is Graph))
            {
                current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null);
            }
            return current as Graph;
        }
    }
}
