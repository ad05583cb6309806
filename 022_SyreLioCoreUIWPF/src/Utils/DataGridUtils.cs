using System.Windows.Controls;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Helpers that move a DataGrid's view to one of its cells.
    /// </summary>
    public static class DataGridUtils
    {
        /// <summary>
        /// Scrolls the grid so the cell at the given column and row index is shown. A row outside
        /// the grid's items scrolls nothing; a column outside its columns brings the row alone.
        /// </summary>
        public static void SetCellIntoScroll(DataGrid dataGrid, int column, int row)
        {
            if (dataGrid == null || row < 0 || row >= dataGrid.Items.Count)
            {
                return;
            }

            object item = dataGrid.Items[row];
            if (column >= 0 && column < dataGrid.Columns.Count)
            {
                dataGrid.ScrollIntoView(item, dataGrid.Columns[column]);
            }
            else
            {
                dataGrid.ScrollIntoView(item);
            }
        }
    }
}
