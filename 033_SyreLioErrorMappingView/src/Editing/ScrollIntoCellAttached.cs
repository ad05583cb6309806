/*
 * Scrolls a DataGrid to the cell that holds a given CellData whenever the attached IsCurrent value
 * on that grid changes. The change callback searches the grid's ItemsSource, which is either a
 * Dimension2 whose items each support IndexOf or a flat Dimension1. It turns the match into a
 * column and row index and passes them to DataGridUtils.SetCellIntoScroll.
 */
using System.Windows;
using System.Windows.Controls;

using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.View.Editing
{
    public class ScrollIntoCellAttached
    {
        public static readonly DependencyProperty IsCurrentProperty =
          DependencyProperty.RegisterAttached("IsCurrent",
                                              typeof(CellData),
                                              typeof(ScrollIntoCellAttached),
                                              new UIPropertyMetadata(null, OnIsCurrentChanged));

        public static CellData GetIsCurrent(DependencyObject obj)
        {
            return (CellData)obj.GetValue(IsCurrentProperty);
        }

        public static void SetIsCurrent(DependencyObject obj, CellData value)
        {
            obj.SetValue(IsCurrentProperty, value);
        }


        private static void OnIsCurrentChanged(DependencyObject target,
        DependencyPropertyChangedEventArgs e)
        {
            // No scroll is attempted while the grid is not visible.
            var dataGrid = target as DataGrid;
            if (dataGrid.IsVisible)
            {
                var cellData = e.NewValue as CellData;
                int currentRow = -1;
                int currentCol = -1;
                var d2 = dataGrid.ItemsSource as Dimension2;
                if (cellData != null && d2 != null)
                {
                    // The outer index becomes the column and the position inside that item becomes
                    // the row; the loop keeps the last match, so if the same CellData sits in two
                    // items the later one wins.
                    for (int i = 0; i < d2.Count; i++)
                    {
                        if (d2[i].IndexOf(cellData) > -1)
                        {
                            currentRow = d2[i].IndexOf(cellData);
                            currentCol = i;
                        }
                    }
                }

                // A flat source counts as a single row: the index in it becomes the column and the
                // row is 0.
                if (d2 == null)
                {
                    var d1 = dataGrid.ItemsSource as Dimension1;
                    if (d1 != null)
                    {
                        currentCol = d1.IndexOf(cellData);
                        currentRow = 0;
                    }
                }

                // A -1 in either index means no match was found, and nothing scrolls.
                if (currentCol > -1 && currentRow > -1)
                    SyreLio.Core.UI.WPF.DataGridUtils.SetCellIntoScroll(dataGrid, currentCol, currentRow);
            }
        }
    }
}
