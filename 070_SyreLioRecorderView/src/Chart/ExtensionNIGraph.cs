/*
 * Extends the National Instruments Graph so that a bound collection of signal objects drives its
 * plots, its Y axes and an optional Nichols grid overlay. Setting ActualPlots rebuilds one line
 * plot per item, and if the collection raises change notifications, later adds, removes and resets
 * are mirrored into Plots. When AxisScaleJoint is false, each item also gets its own vertical axis
 * bound to the item's SignalRange, and the first vertical axis is set aside until the axes are
 * joined again. When ChartType is NICHOLS, a canvas of dashed polylines and dB labels is laid over
 * the plot area, and every element is positioned through multi-bindings on the plot area size and
 * the axis ranges. Styling and visibility come from bindings to each item or to ChartData paths in
 * the DataContext held at the time each element is built.
 */
using SyreLio.Recorder.Model;
using SyreLio.Recorder.View.Converters;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Controls.Rendering;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SyreLio.Recorder.View.Chart
{
    public partial class ExtensionNIGraph : Graph, INotifyPropertyChanged
    {
        #region Fields & Properties

        // Nichols related fields.
        private Canvas canvasNichols;
        /// <summary>
        /// The first vertical axis found when separate axes are first built; it is removed while
        /// per-plot axes exist and reinserted by ClearYAxes, which also resets this field to null
        /// so the next RefreshYAxes captures it again.
        /// </summary>
        private AxisDouble defaultYAxis;
        /// <summary>
        /// The axis index arithmetic in the Remove handler and ClearYAxes relies on this count: it
        /// assumes horizontal axes come first, so per-plot Y axes start at this index.
        /// </summary>
        private const int numberOfXAxes = 1;

        /// <summary>
        /// Exposes the protected PlotArea; PlotArea_SizeChanged raises a change notification under
        /// this name so bound listeners re-read it.
        /// </summary>
        public PlotArea ActualPlotArea
        {
            get { return this.PlotArea; }
        }

        /// <summary>
        /// The source collection of signal items; each item becomes one Plot in Plots, in the same
        /// order, and in separate-axis mode one Y axis as well.
        /// </summary>
        public IEnumerable ActualPlots
        {
            get { return (IEnumerable)GetValue(ActualPlotsProperty); }
            set { SetValue(ActualPlotsProperty, value); }
        }

        public ChartType ChartType
        {
            get { return (ChartType)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }

        /// <summary>
        /// True means all plots share the default Y axis; false gives every item its own axis and
        /// widens the left margin by 75 per plot.
        /// </summary>
        public bool AxisScaleJoint
        {
            get { return (bool)GetValue(AxisScaleJointProperty); }
            set { this.SetValue(AxisScaleJointProperty, value); }
        }

        /// <summary>
        /// Bound on ResetGraphHistoryAction instances by AddAxisEventTrigger, which reuses this
        /// property on the action rather than on the graph.
        /// </summary>
        public  bool IsDuringZoom
        {
            get { return (bool)GetValue(IsDuringZoomProperty); }
            set { SetValue(IsDuringZoomProperty, value); }
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty ActualPlotsProperty = DependencyProperty.Register(
            "ActualPlots", 
            typeof(IEnumerable), 
            typeof(ExtensionNIGraph),
            new PropertyMetadata(null, OnActualPlotsChange));

        public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register(
            "ChartType",
            typeof(ChartType), 
            typeof(ExtensionNIGraph),
            new PropertyMetadata(ChartType.Time, OnChartTypeChanged));

        public static readonly DependencyProperty AxisScaleJointProperty = DependencyProperty.Register(
            "AxisScaleJoint", 
            typeof(bool), 
            typeof(ExtensionNIGraph), 
            new PropertyMetadata(true, OnAxisScaleJointChange));

        public static readonly DependencyProperty IsDuringZoomProperty = DependencyProperty.Register(
            "IsDuringZoom",
            typeof(bool),
            typeof(ExtensionNIGraph),
            new PropertyMetadata(false));
        #endregion

        #region Event Handlers

        /// <summary>
        /// Moves the collection-changed subscription from the old collection to the new one, so
        /// that only the current collection drives incremental updates. It then rebuilds every plot
        /// and raises "Plots". Y axes are not touched here.
        /// </summary>
        private static void OnActualPlotsChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var graph = sender as ExtensionNIGraph;
            if (graph == null)
                return;

            if (e.OldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= graph.ActualPlots_CollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged)
            {
                (e.NewValue as INotifyCollectionChanged).CollectionChanged += graph.ActualPlots_CollectionChanged;
            }

            graph.RefreshPlots(graph.ActualPlots);
            graph.OnPropertyChanged("Plots");
        }

        /// <summary>
        /// Leaving NICHOLS only hides the canvas, so it is kept for reuse. Entering NICHOLS creates
        /// it on first use. The second null check is needed because CreateNicholsGridData returns
        /// without a canvas while PlotArea is null; in that case OnPlotAreaChanged builds it later.
        /// </summary>
        private static void OnChartTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var graph = sender as ExtensionNIGraph;
            if (graph == null)
                return;

            // Clear or Create the nichols grid, according to the new value.
            ChartType oldValue;
            // TryParse on the boxed value's text converts it back to ChartType; a value that does
            // not parse leaves the canvas as it is.
            if (Enum.TryParse(e.OldValue.ToString(), out oldValue) && oldValue == ChartType.NICHOLS && graph.canvasNichols != null)
            {
                graph.canvasNichols.Visibility = Visibility.Hidden;
            }

            ChartType newValue;
            if (Enum.TryParse(e.NewValue.ToString(), out newValue) && newValue == ChartType.NICHOLS)
            {
                if (graph.canvasNichols == null)
                {
                    graph.CreateNicholsGridData();
                }

                if (graph.canvasNichols != null)
                {
                    graph.canvasNichols.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// When switching to separate axes, existing plots are kept and get new axes. When
        /// switching to joined axes, the default axis is restored first and the plots are then
        /// rebuilt, so none of them keeps a VerticalScale pointing at a removed axis.
        /// </summary>
        private static void OnAxisScaleJointChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var graph = sender as ExtensionNIGraph;
            if (graph == null)
                return;

            if (!graph.AxisScaleJoint)
            {
                graph.RefreshYAxes(graph.ActualPlots);
            }
            else
            {
                graph.ClearYAxes();
                graph.RefreshPlots(graph.ActualPlots);
            }

            graph.UpdatePlotAreaMargin();
        }

        /// <summary>
        /// Keeps a 50-pixel left margin with joined axes; otherwise each plot's axis takes 75
        /// pixels. For example, three plots with separate axes give a left margin of 225 and right,
        /// top and bottom of 10, 7 and 40.
        /// </summary>
        private void UpdatePlotAreaMargin()
        {
            double distanceLeft = 50;
            if (!AxisScaleJoint && Plots.Count > 0)
            {
                distanceLeft = 75 * Plots.Count;
            }

            PlotAreaMargin = new Thickness(distanceLeft, 7, 10, 40);
        }

        /// <summary>
        /// Mirrors collection changes into Plots and, in separate-axis mode, into Axes. Other
        /// actions, such as Replace and Move, only lead to the margin update at the end.
        /// </summary>
        private void ActualPlots_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New plots are appended at the end of Plots. They must exist before
                    // RefreshYAxes runs, because it assigns each new axis to the plot at the
                    // item's index.
                    this.UpdatePlots(e.NewItems);
                    if (!AxisScaleJoint)
                    {
                        RefreshYAxes(e.NewItems);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        // Each removed item's plot and its axis are found by position: the plot at
                        // the item's former index and the axis one slot further on, past the
                        // horizontal axis.
                        RemovePlotAt(e.OldStartingIndex + i);

                        // We have t find the next yAxis in order to delete it
                        // If Next is vertical then delete it
                        int nextAxisIndex = e.OldStartingIndex + i + numberOfXAxes;
                        // For example, removing the item at index 2 targets Axes[3]. It is removed
                        // only if vertical, after its bindings and triggers are cleared so it
                        // stops tracking SignalRange and the DataContext.
                        if (!AxisScaleJoint && Axes[nextAxisIndex].Orientation == Orientation.Vertical)
                        {
                            this.ClearAxis(Axes[nextAxisIndex] as AxisDouble);
                            Axes.RemoveAt(nextAxisIndex);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A reset rebuilds everything from the current ActualPlots; clearing the Y
                    // axes first lets RefreshYAxes capture and remove the default axis again.
                    ClearPlots();
                    if (!AxisScaleJoint)
                    {
                        ClearYAxes();
                    }

                    this.UpdatePlots(this.ActualPlots);
                    if (!AxisScaleJoint)
                    {
                        RefreshYAxes(this.ActualPlots);
                    }
                    break;
            }

            UpdatePlotAreaMargin();
        }

        /// <summary>
        /// Full rebuild: clears every plot (detaching renderers), then creates one plot per item in
        /// enumeration order.
        /// </summary>
        private void RefreshPlots(IEnumerable items)
        {
            ClearPlots();
            UpdatePlots(items);
        }

        private void UpdatePlots(IEnumerable items)
        {
            if (items != null)
            {
                // The let clause only calls CreatePlot once per item; a null items value adds
                // nothing.
                foreach (Plot plot in from object item in items let plot = CreatePlot(item) select plot)
                {
                    this.Plots.Add(plot);
                }
            }
        }

        /// <summary>
        /// An index at or past the end of Plots is ignored. Otherwise the renderer is detached
        /// before the plot leaves the collection.
        /// </summary>
        private void RemovePlotAt(int index)
        {
            if (this.Plots.Count <= index)
                return;

            //Dispose the Renderer with Graph.
            (this.Plots[index] as RenderablePlot).Renderer = null;
            // Later plots shift down by one, so indices stay aligned with ActualPlots after the
            // source collection removes its item.
            this.Plots.RemoveAt(index);
        }

        /// <summary>
        /// Detaches each plot's renderer before emptying the collection, the same way RemovePlotAt
        /// does for a single plot.
        /// </summary>
        private void ClearPlots()
        {
            foreach (Plot plot in Plots)
            {
                //Dispose the Renderer with Graph.
                (plot as RenderablePlot).Renderer = null;
            }

            Plots.Clear();
        }

        /// <summary>
        /// Appends one new vertical axis per item and links it to that item's plot. The default
        /// axis is captured only while the field is null, so repeated calls keep the same one. It
        /// is then removed from Axes, leaving the horizontal axis followed by the per-item axes.
        /// </summary>
        private void RefreshYAxes(IEnumerable items)
        {
            // If the 1st Y-axis is empty, use it as an original one.
            if (defaultYAxis == null)
            {
                this.defaultYAxis = Axes.Where(a => a.Orientation == Orientation.Vertical).FirstOrDefault() as AxisDouble;
            }

            // Add new y axes for each signal
            if (items != null)
            {
                foreach (object item in items)
                {
                    AxisDouble axis = this.CreateYAxis(item);
                    this.Axes.Add(axis);

                    // Associate the new axis to the respective plot.
                    if (ActualPlots is IList)
                    {
                        // The plot is found by the item's position in ActualPlots. Items not in an
                        // IList, or with no matching plot yet, get an axis but no plot linked to
                        // it.
                        int indexOfPlot = (ActualPlots as IList).IndexOf(item);
                        if (indexOfPlot >= 0 && indexOfPlot < this.Plots.Count)
                        {
                            this.Plots[indexOfPlot].VerticalScale = axis;
                        }
                    }
                }
            }

            // Remove default Y-axis
            if (defaultYAxis != null && Axes.Contains(defaultYAxis))
            {
                Axes.Remove(defaultYAxis);
            }
        }

        /// <summary>
        /// Undoes RefreshYAxes: restores the default axis, unlinks every plot from its axis, and
        /// strips the per-plot vertical axes.
        /// </summary>
        private void ClearYAxes()
        {
            // Add back default Y-axis if necessary
            if (defaultYAxis != null && !Axes.Contains(defaultYAxis))
            {
                // Index 1 places the default axis right after the single horizontal axis, which
                // the loop below depends on to skip it.
                Axes.Insert(1, defaultYAxis);
            }

            this.defaultYAxis = null;

            // Clear the specific plot axis.
            foreach (Plot plot in Plots)
            {
                // Without this, plots would keep referring to axes about to be removed.
                plot.VerticalScale = null;
            }

            // Remove all vertical axes besides the first one (first does not have a specific plot)
            for (int i = numberOfXAxes + 1; i < Axes.Count; ++i)
            {
                // Starting at index 2 skips the horizontal axis and the restored default.
                // Decrementing i after each removal re-examines the slot the next axis moves into.
                // For example, [X, D, A1, A2] removes A1 at 2, then A2 at 2 again.
                if (Axes[i].Orientation == Orientation.Vertical)
                {
                    this.ClearAxis(Axes[i] as AxisDouble);
                    Axes.RemoveAt(i);
                    i--;
                }
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Builds a line plot whose colour, thickness and dash pattern follow the item's LineColor,
        /// LineSize and LineType one-way through converters. The item must expose those properties
        /// for the bindings to resolve.
        /// </summary>
        private Plot CreatePlot(object bindingSource)
        {
            // Create Plot and Plot Renderer
            var plot = new Plot();
            plot.Renderer = new LinePlotRenderer();

            // Bind plotting properties
            this.Bind("LineColor", bindingSource, plot.Renderer, LinePlotRenderer.StrokeProperty, new ColorToBrushConverter(), BindingMode.OneWay);
            this.Bind("LineSize", bindingSource, plot.Renderer, LinePlotRenderer.StrokeThicknessProperty, new LineWidthToThicknessConverter(), BindingMode.OneWay);
            this.Bind("LineType", bindingSource, plot.Renderer, LinePlotRenderer.StrokeDashArrayProperty, new LineStyleGallerexToDashArrayConverter(), BindingMode.OneWay);

            return plot;
        }


        /// <summary>
        /// Builds a vertical axis for one item. The label content is the item itself, shown through
        /// the resource template of that name when the control's own resources define it. No range
        /// adjuster is used, and the range is bound two-way to the item's SignalRange, so zooming
        /// the axis writes the new range back to the item.
        /// </summary>
        private AxisDouble CreateYAxis(object bindingSource)
        {
            // Create axis and its properties
            var axis = new AxisDouble();

            var majorGridLines = this.CreateMajorGridLines();
            var majorDivisions = this.CreateMajorDivisions();
            var minorDivisons = this.CreateMinorDivisions();

            // Bind properties to the data context "bindingSource" (ChartSignal)
            axis.Label = bindingSource;
            axis.Orientation = Orientation.Vertical;
            axis.Adjuster = RangeAdjuster.None;
            axis.MajorGridLines = majorGridLines;
            axis.MajorDivisions = majorDivisions;
            axis.MinorDivisions = minorDivisons;
            axis.BaselineStrokeThickness = 0;

            if (Resources.Contains("YAxisLableDataTemplate"))
            {
                axis.LabelTemplate = Resources["YAxisLableDataTemplate"] as DataTemplate;
            }

            this.Bind("SignalRange", bindingSource, axis, AxisDouble.RangeProperty, null, BindingMode.TwoWay);
            // The source is the DataContext object at creation time, not the property, so a later
            // DataContext change does not reach existing axes.
            this.Bind("ChartData.ChartVolatile.IsYAxisVisible", this.DataContext, axis, Scale.VisibilityProperty, new System.Windows.Controls.BooleanToVisibilityConverter(), BindingMode.TwoWay);
            // Attaches the zoom-history trigger so range changes on this axis reach
            // ResetGraphHistoryAction.
            this.AddAxisEventTrigger(axis);

            return axis;
        }

        /// <summary>
        /// Gray major grid lines whose visibility follows the chart type and whose dash pattern
        /// follows the chosen grid line style, both read from the DataContext held at creation.
        /// </summary>
        private GridLines CreateMajorGridLines()
        {
            var majorGridLines = new GridLines();
            majorGridLines.Stroke = Brushes.Gray;
            this.Bind("ChartData.ChartPersistent.ChartType", this.DataContext, majorGridLines, GridLines.VisibilityProperty, new GridLinesVisibilityConverter(), BindingMode.OneWay);
            this.Bind("ChartData.ChartVolatile.GridLineStyle", this.DataContext, majorGridLines, GridLines.StrokeDashArrayProperty, new LineStyleGallerexToDashArrayConverter(), BindingMode.OneWay);

            return majorGridLines;
        }

        private RangeDivisions CreateMajorDivisions()
        {
            // Major divisions keep their ticks; their count is left to the axis.
            return new RangeDivisions();
        }

        /// <summary>
        /// Minor divisions stay on the axis but draw no ticks.
        /// </summary>
        private RangeDivisions CreateMinorDivisions()
        {
            var minorDivisons = new RangeDivisions();
            minorDivisons.TickVisibility = Visibility.Hidden;

            return minorDivisons;
        }

        /// <summary>
        /// A label showing the item's Name in its line colour, never wider than the graph itself.
        /// </summary>
        private Label CreateLabel(object bindingSource)
        {
            var label = new Label();
            this.Bind("Name", bindingSource, label, Label.ContentProperty, null, BindingMode.OneWay);
            this.Bind("LineColor", bindingSource, label, Label.ForegroundProperty, new ColorToBrushConverter(), BindingMode.OneWay);
            this.Bind("ActualWidth", this, label, Label.MaxWidthProperty, null, BindingMode.OneWay);

            return label;
        }

        /// <summary>
        /// Fires a ResetGraphHistoryAction aimed at this graph whenever the axis raises
        /// RangeChanged. The action's IsDuringZoom value is fed one-way from
        /// ChartData.ChartVolatile.IsDuringZoom in the current DataContext.
        /// </summary>
        private void AddAxisEventTrigger(AxisDouble axis)
        {
            var reloadGraphHistoryAction = new ResetGraphHistoryAction { TargetObject = this };
            this.Bind("ChartData.ChartVolatile.IsDuringZoom", this.DataContext, reloadGraphHistoryAction, ExtensionNIGraph.IsDuringZoomProperty, null, BindingMode.OneWay);

            var rangeChangedEvent = new System.Windows.Interactivity.EventTrigger { EventName = "RangeChanged" };
            rangeChangedEvent.Actions.Add(reloadGraphHistoryAction);
            
            System.Windows.Interactivity.TriggerCollection triggerCollection = Interaction.GetTriggers(axis);
            triggerCollection.Add(rangeChangedEvent);
        }

        /// <summary>
        /// Detaches a removed axis from its bindings and triggers so it no longer writes ranges
        /// back or fires history actions. A null axis, such as one that is not an AxisDouble, is
        /// skipped.
        /// </summary>
        private void ClearAxis(AxisDouble axis)
        {
            if (axis == null)
                return;

            BindingOperations.ClearAllBindings(axis);
            Interaction.GetTriggers(axis).Clear();
        }

        #endregion

        #region Set UIElement Properties

        /// <summary>
        /// When the template supplies a new plot area, the Nichols canvas is rebuilt inside it if
        /// the chart is in NICHOLS mode. The size-changed handler is also moved, so only the
        /// current plot area raises ActualPlotArea notifications.
        /// </summary>
        protected override void OnPlotAreaChanged(PlotArea oldPlotArea, PlotArea newPlotArea)
        {
            base.OnPlotAreaChanged(oldPlotArea, newPlotArea);

            if (ChartType == ChartType.NICHOLS)
            {
                CreateNicholsGridData();
                if (canvasNichols != null)
                {
                    canvasNichols.Visibility = Visibility.Visible;
                }
            }

            if (oldPlotArea != null)
            {
                oldPlotArea.SizeChanged -= PlotArea_SizeChanged;
            }

            if (newPlotArea != null)
            {
                newPlotArea.SizeChanged += PlotArea_SizeChanged;
            }
        }

        private void PlotArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Listeners of ActualPlotArea (its size sets how many divisions fit) are told.
            OnPropertyChanged("ActualPlotArea");
        }

        #endregion

        #region Nichols Graph

        /// <summary>
        /// Builds the Nichols overlay canvas, sized by binding to the plot area. It draws dashed
        /// segments from the flat x,y array in GallerexChartUtils and adds the dB labels. The first
        /// horizontal and first vertical axes found supply the ranges for every element.
        /// </summary>
        private void CreateNicholsGridData()
        {
            if (PlotArea == null)
                return;

            canvasNichols = new Canvas();

           Bind("ActualWidth", this.PlotArea, canvasNichols, Canvas.WidthProperty, null, BindingMode.OneWay);
           Bind("ActualHeight", this.PlotArea, canvasNichols, Canvas.HeightProperty, null, BindingMode.OneWay);

            AxisDouble xAxis = Axes.Where(a => a.Orientation == Orientation.Horizontal).FirstOrDefault() as AxisDouble;
            AxisDouble yAxis = Axes.Where(a => a.Orientation == Orientation.Vertical).FirstOrDefault() as AxisDouble;

            int startRange = 0;
            // The array is read as pairs. A pair equal to (-720, -99) right after position k ends
            // the current segment, which runs from startRange up to k.
            for (int k = 0; k < GallerexChartUtils.NicholsGridData.Length - 2; k += 2)
            {
                bool isEndOfRange = GallerexChartUtils.NicholsGridData[k + 2] == -720 && GallerexChartUtils.NicholsGridData[k + 3] == -99;
                if (isEndOfRange)
                {
                    try
                    {
                        // The tuple holds startRange and k - startRange and is handed to the
                        // points converter as its parameter. For example, a marker at indices 10
                        // and 11 (k = 8) gives (0, 8).
                        Polyline l = CreatePloyline(xAxis, yAxis, new Tuple<int, int>(startRange, k - startRange));
                        
                        canvasNichols.Children.Add(l);

                        // The next segment starts just past the marker. Adding 2 here plus the
                        // loop's own 2 moves k to that same start, 12 in the example above.
                        startRange = k + 4;
                        k += 2;
                    }
                    catch
                    {
                        // Any exception while building a segment stops further segments, but the
                        // labels below are still added.
                        break;
                    }
                }
            }

            // Each label's point, in chart units, is converted to canvas coordinates by the Left
            // and Top converters.
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "-20 dB",  new Point(-357, -17)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "-12 dB", new Point(-357, -7)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "-6 dB", new Point(-350, 2)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "-3 dB", new Point(-350, 10)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "-1 dB", new Point(-350, 20)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "0 dB", new Point(-280, 39)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "0.25 dB", new Point(-200, 33)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "0.5 dB", new Point(-190, 27)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "1 dB", new Point(-186, 20)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "3 dB", new Point(-186, 12)));
            canvasNichols.Children.Add(CreateTextBlock(xAxis, yAxis, "6 dB", new Point(-186, 8)));
            PlotArea.AddChild(canvasNichols);
        }

        /// <summary>
        /// Returns a gray dashed polyline whose points are recomputed whenever the plot area size
        /// or either axis range changes. The five bindings reach the converter in list order, so
        /// the converter's value indices depend on this order.
        /// </summary>
        private Polyline CreatePloyline(AxisDouble xAxis, AxisDouble yAxis, Tuple<int, int> range)
        {
            var polyLine = new Polyline();
            
            // bindingObj1 - PlotArea ActualHeight
            // bindingObj2 - PlotArea ActualWidth
            // bindingObj3 - XAxis    Range Property
            // bindingObj4 - YAxis    Range Property
            // bindingObj5 - Graph Control Instance
            var bindingObj1 = new Binding("ActualHeight") { Source = PlotArea };
            var bindingObj2 = new Binding("ActualWidth") { Source = PlotArea };
            var bindingObj3 = new Binding("Range") { Source = xAxis};
            var bindingObj4 = new Binding("Range") { Source = yAxis};
            // A binding with no path passes the graph object itself to the converter.
            var bindingObj5 = new Binding { Source = this };

            var bindList = new System.Collections.Generic.List<Binding>();
            bindList.Add(bindingObj1);
            bindList.Add(bindingObj2);
            bindList.Add(bindingObj3);
            bindList.Add(bindingObj4);
            bindList.Add(bindingObj5);

            this.MultiBind(bindList, polyLine, Polyline.PointsProperty, new PloylinePointsConverter(), range);
            
            polyLine.Stroke = Brushes.Gray;
            polyLine.StrokeDashArray = new DoubleCollection(new double[] { 2, 2 });
            return polyLine;
        }

        /// <summary>
        /// A black Arial label placed on the canvas by two multi-bindings sharing the same five
        /// sources. The point is given as the parameter to both the Left and Top converters.
        /// </summary>
        private TextBlock CreateTextBlock(AxisDouble xAxis, AxisDouble yAxis, string text, Point point)
        {
            var textBlock = new TextBlock();
            textBlock.FontFamily = new FontFamily("Arial");
            textBlock.Foreground = Brushes.Black;
            textBlock.Text = text;
            
            // bindingObj1 - PlotArea ActualHeight
            // bindingObj2 - PlotArea ActualWidth
            // bindingObj3 - XAxis   Range Property
            // bindingObj4 - YAxis    Range Property
            // bindingObj5 - Graph Control Instance
            var bindingObj1 = new Binding("ActualHeight") { Source = PlotArea };
            var bindingObj2 = new Binding("ActualWidth") { Source = PlotArea };
            var bindingObj3 = new Binding("Range") { Source = xAxis };
            var bindingObj4 = new Binding("Range") { Source = yAxis };
            var bindingObj5 = new Binding { Source = this };

            var bindList = new System.Collections.Generic.List<Binding>();
            bindList.Add(bindingObj1);
            bindList.Add(bindingObj2);
            bindList.Add(bindingObj3);
            bindList.Add(bindingObj4);
            bindList.Add(bindingObj5);

            this.MultiBind(bindList, textBlock,Canvas.LeftProperty, new TextBlockLeftCanvasConverter(), point);
            this.MultiBind(bindList, textBlock, Canvas.TopProperty, new TextBlockTopCanvasConverter(), point);
            
            return textBlock;
        }

        /// <summary>
        /// Maps a chart point (dx, dy) to pixels in the transformed plot area. X1AXIS is the
        /// negated pixel offset of x = -360 from the left edge, so retPointX comes out as that
        /// offset plus (dx + 360) scaled by pixels per unit. Y1AXIS is the pixel offset of y = 40
        /// from the top, and heightOf1dB holds the pixel height of 80 units. For example, with a
        /// width of 720, a height of 400, x from -360 to 0 and y from -40 to 40, the point (-180,
        /// 0) maps to (360, 200). The int casts truncate intermediate pixel values.
        /// </summary>
        public static Point GetPointNichols(ExtensionNIGraph graph, double parentHeight, double parentWidth, Range<Double> rangeX, Range<Double> rangeY, double dx, double dy)
        {
            Rect parentNewSizeRect = graph.RenderTransform.TransformBounds(new Rect(0, 0, parentWidth, parentHeight));
            int Y1AXIS = (int)(parentNewSizeRect.Height * (rangeY.Maximum - 40) / (rangeY.Maximum - rangeY.Minimum));
            int X1AXIS = (int)(parentNewSizeRect.Width * (360 + rangeX.Minimum) / (-rangeX.Minimum + rangeX.Maximum));
            int heightOf1dB = (int)(parentNewSizeRect.Height * 80 / (rangeY.Maximum - rangeY.Minimum));
            int widthOf90 = (int)(parentNewSizeRect.Width * 360 / (rangeX.Maximum - rangeX.Minimum));

            double dxTemp = 360 + dx;//vY
            double dyTemp = 40 - dy;//vF
            double dPixelOffsetX = (double)widthOf90;
            double dPixelOffsetY = (double)heightOf1dB;
            double retPointX = parentNewSizeRect.X - X1AXIS + (int)(dxTemp * dPixelOffsetX / 360);
            double retPointY = parentNewSizeRect.Y + Y1AXIS + (int)(dyTemp * dPixelOffsetY / 80);
            return new Point(retPointX, retPointY);
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// The explicit Source fixes the binding to the object passed in. Mode defaults to TwoWay
        /// unless a caller supplies another.
        /// </summary>
        private void Bind(string path, object source, DependencyObject target, DependencyProperty dp, IValueConverter converter = null, BindingMode mode = BindingMode.TwoWay)
        {
            Binding binding = new Binding(path) { Source = source, Mode = mode };
            if (converter != null)
            {
                binding.Converter = converter;
            }

            BindingOperations.SetBinding(target, dp, binding);
        }

        /// <summary>
        /// Combines the given bindings, in list order, into one MultiBinding on the target
        /// property. A null converter or parameter leaves that MultiBinding setting at its default.
        /// </summary>
        private void MultiBind(List<Binding> bindList, DependencyObject target, DependencyProperty dp, IMultiValueConverter converter = null, object converterParam = null)
        {
            MultiBinding multiBinding = new MultiBinding();
            if (converter != null)
            {
                multiBinding.Converter = converter;
            }

            if (converterParam != null)
            {
                multiBinding.ConverterParameter = converterParam;
            }

            foreach (Binding bind in bindList)
            {
                multiBinding.Bindings.Add(bind);
            }

            BindingOperations.SetBinding(target, dp, multiBinding);
            return;
        }

        #endregion
 
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name. It is used for "Plots" after a plot rebuild
        /// and for "ActualPlotArea" after a plot area resize.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
