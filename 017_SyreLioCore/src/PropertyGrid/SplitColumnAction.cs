/*
 * Resizes the DataGrid column of the cell attached to a GridSplitter by the horizontal drag
 * distance, so dragging 15 pixels right on a 100-wide column makes it 115.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Controls.Primitives;

namespace SyreLio.Core.PropertyGrid
{
    public class SplitColumnAction : TriggerAction<GridSplitter>
    {
        protected override void Invoke(object parameter)
        {
            DragDeltaEventArgs e = parameter as DragDeltaEventArgs;
            DataGridCell cell = (DataGridCell)AssociatedObject.GetValue(CellSplitter.CellProperty);
            if (e == null || cell == null) return;

            GridSplitter splitter = AssociatedObject;
            if (splitter != null)
            {
                cell.Column.Width = (DataGridLength)(cell.Column.ActualWidth + e.HorizontalChange);
            }
        }
    }
}
