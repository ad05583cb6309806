/*
 * Panel that lays out its visible children in one or two columns, row by row, with configurable
 * spacing. Measuring gives each child an equal share of the available size, and uses the viewport
 * of an enclosing ScrollViewer when a side is unbounded. Arranging collects the visible children
 * and gives a single one the whole area; otherwise it splits the area into equal columns and rows.
 * Changing ColumnsCount, RowSpacing or ColumnSpacing invalidates both measure and arrange.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.Utils;

namespace SyreLio.Core.WPF
{
    public class OneTwoColumnsWrapPanel : Panel
    {

        public static readonly DependencyProperty RowSpacingProperty =
            DependencyProperty.Register("RowSpacing", typeof(double),
            typeof(OneTwoColumnsWrapPanel),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ColumnSpacingProperty =
            DependencyProperty.Register("ColumnSpacing", typeof(double),
            typeof(OneTwoColumnsWrapPanel),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// ArrangeOverride has branches for the values 1 and 2.
        /// </summary>
        public static readonly DependencyProperty ColumnsCountProperty =
            DependencyProperty.Register("ColumnsCount", typeof(int),
            typeof(OneTwoColumnsWrapPanel),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double RowSpacing
        {
            get { return (double)GetValue(RowSpacingProperty); }
            set { SetValue(RowSpacingProperty, value); }
        }

        public double ColumnSpacing
        {
            get { return (double)GetValue(ColumnSpacingProperty); }
            set { SetValue(ColumnSpacingProperty, value); }
        }

        public int ColumnsCount
        {
            get { return (int) GetValue(ColumnsCountProperty); }
            set { SetValue(ColumnsCountProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Each child is offered the constraint divided by the count of all children, hidden
            // ones included: a 400 by 300 constraint with 4 children offers 100 by 75 to each.
            Size desiredSize = new Size(constraint.Width/InternalChildren.Count, constraint.Height/InternalChildren.Count);
            // An unbounded side, as inside a ScrollViewer, would give an infinite share, so the
            // viewport of the parent ScrollViewer is divided instead when one is found.
            if (double.IsInfinity(constraint.Width) || double.IsInfinity(constraint.Height))
            {
                ScrollViewer parentScrollViewer = VisualUtils.FindParent<ScrollViewer>(this);
                if (parentScrollViewer != null)
                {
                    desiredSize = new Size(parentScrollViewer.ViewportWidth/InternalChildren.Count,
                        parentScrollViewer.ViewportHeight/InternalChildren.Count);
                }
            }
            for (int i = 0; i < VisualChildrenCount; i++)
            {
                UIElement child = this.Children[i];
                child.Measure(desiredSize);
            }
            return DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Only visible children get a slot; collapsed and hidden ones are not arranged.
            List<int> indeces = new List<int>();
            for (int i = 0; i < VisualChildrenCount; i++)
            {
                if (Children[i].Visibility == Visibility.Visible)
                {
                    indeces.Add(i);
                }
            }

            // A single visible child fills the whole area, with its MaxWidth capped to that width.
            if (indeces.Count == 1)
            {
                UIElement child = Children[indeces[0]];
                Rect rect = new Rect(0, 0, arrangeSize.Width, arrangeSize.Height);
                
                if (child is FrameworkElement)
                {
                    (child as FrameworkElement).MaxWidth = arrangeSize.Width;
                }
                child.Arrange(rect);
            }
            else
            {
                // The row count is the visible count divided by ColumnsCount, rounded up. For
                // example, 5 children in 2 columns on a 600 by 300 area give 3 rows, with columns
                // 300 wide and rows 100 high.
                int rowsCount = (int) System.Math.Ceiling(indeces.Count/(float) ColumnsCount);
                double columnWidth = arrangeSize.Width/ColumnsCount;
                double rowHeight = arrangeSize.Height/rowsCount;
                double actualYPos = 0;
                if (ColumnsCount == 2)
                {
                    for (int i = 0; i < indeces.Count; i++)
                    {
                        UIElement child = Children[indeces[i]];
                        // Capping MaxWidth at the column width keeps a wide child within its
                        // column.
                        if (child is FrameworkElement)
                        {
                            (child as FrameworkElement).MaxWidth = columnWidth;
                        }
                        // Even positions go in the left column at x 0, and odd ones at columnWidth
                        // plus ColumnSpacing. The row moves down by rowHeight plus RowSpacing only
                        // after a right cell is placed, so in the example above the fifth child
                        // sits alone at y 200 plus twice RowSpacing.
                        if (i%2 == 0)
                        {
                            Rect rect = new Rect(0, actualYPos, columnWidth, rowHeight);
                            child.Arrange(rect);
                        }
                        else
                        {
                            Rect rect = new Rect(columnWidth + ColumnSpacing, actualYPos, columnWidth, rowHeight);
                            child.Arrange(rect);
                            actualYPos += rowHeight;
                            actualYPos += RowSpacing;
                        }
                    }
                }
                else if (ColumnsCount == 1)
                {
                    // One rectangle is reused and only its Y changes, so each child sits one row
                    // plus RowSpacing below the previous one.
                    Rect rect = new Rect(0, actualYPos, columnWidth, rowHeight);

                    for (int i = 0; i < indeces.Count; i++)
                    {
                        UIElement child = Children[indeces[i]];
                        if (child is FrameworkElement)
                        {
                            (child as FrameworkElement).MaxWidth = columnWidth;
                        }
                        rect.Y = actualYPos;
                        child.Arrange(rect);
                        actualYPos += rowHeight;
                        actualYPos += RowSpacing;
                    }
                }
            }
            // FrameworkElement's ArrangeOverride returns arrangeSize unchanged, so the panel
            // reports the whole area as used.
            return base.ArrangeOverride(arrangeSize);
        }
    }
}
