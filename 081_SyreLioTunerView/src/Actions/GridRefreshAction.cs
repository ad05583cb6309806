/*
 * Trigger action that moves keyboard focus to the first-column cell of the DataGrid's selected
 * row.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Tuner.View.Actions
{
    public class GridRefreshAction : TriggerAction<DataGrid>
    {
        protected override void Invoke(object o)
        {
            DataGrid grd = this.AssociatedObject;
            // A SelectedIndex of -1 means no selection, so nothing is focused.
            if (grd.SelectedIndex > -1)
            { 
                // ContainerFromIndex returns null when no row container has been generated for
                // that index, for example a virtualized off-screen row, so focus is set only for
                // realized rows.
                DataGridRow row = (DataGridRow)grd.ItemContainerGenerator.ContainerFromIndex(grd.SelectedIndex);
            
                if (row != null)
                {
                    DataGridCell c = (DataGridCell)grd.Columns[0].GetCellContent(row).Parent;

                    c.Focus();
                }
            }
        }
    }
}
