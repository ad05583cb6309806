/*
 * Turns horizontal scrolling on a ScrollViewer on and off as a bound width changes. When both page
 * columns are squeezed to their minimums, the sensor-parameter grid is held at its minimum width
 * and scrolled. OnAttached and the property-changed callbacks copy the viewer and the three bound
 * layout objects into static fields, and GridWidthChanged reads only those fields. Because the
 * fields are static, they hold whatever the most recently attached or bound instance supplied. A
 * width change has no effect until all four are set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Tuner.View.Behaviors
{
    internal class BehaviorsFeedbackScroll : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty ColumnDefinitionPropertyGrigProperty = DependencyProperty.Register("ColumnDefinitionPropertyGrig", typeof(ColumnDefinition), typeof(BehaviorsFeedbackScroll), new UIPropertyMetadata(null, new PropertyChangedCallback(ColumnDefinitionPropertyGrigChanged)));
        public static readonly DependencyProperty ColumnDefinitionTreesProperty = DependencyProperty.Register("ColumnDefinitionTrees", typeof(ColumnDefinition), typeof(BehaviorsFeedbackScroll), new UIPropertyMetadata(null, new PropertyChangedCallback(ColumnDefinitionTreesChanged)));
        public static readonly DependencyProperty SensorParameterGridProperty = DependencyProperty.Register("SensorParameterGrid", typeof(Grid), typeof(BehaviorsFeedbackScroll), new UIPropertyMetadata(null, new PropertyChangedCallback(SensorParameterGridChanged)));
        public static readonly DependencyProperty GridWidthProperty = DependencyProperty.Register("GridWidth", typeof(double), typeof(BehaviorsFeedbackScroll), new UIPropertyMetadata(0.0, new PropertyChangedCallback(GridWidthChanged)));

        /// <summary>
        /// Shared by every instance. They are written by OnAttached and the change callbacks and
        /// read by GridWidthChanged.
        /// </summary>
        public static ScrollViewer scrollViewer;
        public static ColumnDefinition TreesColumnDefinition;
        public static ColumnDefinition PropertyGrigColumnDefinition;
        public static Grid GridSensorParameter;

        public ColumnDefinition ColumnDefinitionPropertyGrig
        {
            get { return (ColumnDefinition)GetValue(ColumnDefinitionPropertyGrigProperty); }
            set { SetValue(ColumnDefinitionPropertyGrigProperty, value); }
        }
        public ColumnDefinition ColumnDefinitionTrees
        {
            get { return (ColumnDefinition)GetValue(ColumnDefinitionTreesProperty); }
            set { SetValue(ColumnDefinitionTreesProperty, value); }
        }

        public Grid SensorParameterGrid
        {
            get { return (Grid)GetValue(SensorParameterGridProperty); }
            set { SetValue(SensorParameterGridProperty, value); }
        }

        public double GridWidth
        {
            get { return (double)GetValue(GridWidthProperty); }
            set { SetValue(GridWidthProperty, value); }
        }

        /// <summary>
        /// Only a non-null ColumnDefinition replaces the stored one, so a binding that turns null
        /// leaves the previous column in the static field. The two callbacks below follow the same
        /// rule.
        /// </summary>
        private static void ColumnDefinitionPropertyGrigChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ColumnDefinition)
            {
                PropertyGrigColumnDefinition = ((ColumnDefinition)e.NewValue);
            }
        }

        private static void ColumnDefinitionTreesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ColumnDefinition)
            {
                TreesColumnDefinition = ((ColumnDefinition)e.NewValue);
            }
        }

        private static void SensorParameterGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Grid)
            {
                GridSensorParameter = ((Grid)e.NewValue);
            }
        }

        /// <summary>
        /// Runs only when GridWidth changes. Column resizes alone don't recompute the scroll state
        /// until the next width update.
        /// </summary>
        private static void GridWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Double)
            {
                if (TreesColumnDefinition != null && PropertyGrigColumnDefinition != null && GridSensorParameter != null && scrollViewer != null)
                {
                    // Scrolling is enabled only when all of these hold: both columns are at or
                    // below their minimum widths, the new width is nonzero and at most 665, and
                    // the property-grid column has a nonzero ActualWidth. Width 600 with the trees
                    // column at ActualWidth 200 / MinWidth 200 and the property column at 150 /
                    // 150 enables it. Width 700, or a trees column at 250, falls to the else
                    // branch.
                    if (TreesColumnDefinition.ActualWidth <= TreesColumnDefinition.MinWidth && ((double)e.NewValue) != 0
                        && ((double)e.NewValue) <= 665
                        && PropertyGrigColumnDefinition.ActualWidth <= PropertyGrigColumnDefinition.MinWidth && PropertyGrigColumnDefinition.ActualWidth != 0)
                    {
                        // Capping MaxWidth at MinWidth fixes the grid at its minimum width, so
                        // content beyond the viewport is reached through the horizontal scroll
                        // bar.
                        GridSensorParameter.MaxWidth = GridSensorParameter.MinWidth;
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    }
                    else
                    {
                        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        // Infinity lifts the cap, so the grid again takes whatever width the
                        // layout gives it.
                        GridSensorParameter.MaxWidth = double.PositiveInfinity;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the attached viewer in the shared static field that GridWidthChanged uses.
        /// </summary>
        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                scrollViewer = AssociatedObject;
            }
        }
    }
}
