/*
 * Rebuilds the columns of the Table2Dimension's Grid2Dimension from its Data: one CellDataColumn
 * per cell of the first row, each bound by index to that position of the row item. It runs only
 * when Data is non-null and has at least one row. While columns are added, ItemsSource is detached
 * and the grid width is collapsed; both are restored at the end.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Data;
using SyreLio.ErrorMapping.View.Editing;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.View.Action
{
    public class CreateColumnAction : TriggerAction<Table2Dimension>
    {
        protected override void Invoke(object parameter)
        {
            if (AssociatedObject.Data != null)
            {
                // This is reset whenever Data exists, even when Data turns out to be empty.
                AssociatedObject.IsDataChanged = false;
                if (AssociatedObject.Data.Count > 0)
                {
                    // Clear columns if not empty
                    if (AssociatedObject.Grid2Dimension.Columns != null && AssociatedObject.Grid2Dimension.Columns.Count > 0)
                    {
                        AssociatedObject.Grid2Dimension.Columns.Clear();
                    }

                    var itemsSource = AssociatedObject.Data;
                    // The source is kept in itemsSource and reattached only after every column
                    // exists.
                    AssociatedObject.Grid2Dimension.ItemsSource = null;

                    double gridWidth = AssociatedObject.Grid2Dimension.Width;

                    if (AssociatedObject.Data[0].Count > 0)
                    {
                        // Width is only zeroed when the first row has cells, but it is set back to
                        // gridWidth in every non-empty case.
                        AssociatedObject.Grid2Dimension.Width = 0;
                        CellDataColumn colFirst = new CellDataColumn();
                        // An indexer path such as "[0]" binds the column to element 0 of each row
                        // item, and PropertyChanged writes edits back immediately.
                        Binding binding = new Binding(string.Format("[{0}]", 0))
                                              {
                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                              };
                        colFirst.DataContextBinding = binding;
                        // Headers of Data[0] name every column; the headers of the other rows are
                        // never read.
                        colFirst.Header = AssociatedObject.Data[0].Headers[0].ToString();
                        colFirst.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        colFirst.MinWidth = 40;
                        colFirst.DisplayIndex = 0;
                        AssociatedObject.Grid2Dimension.Columns.Add(colFirst);
                    }
                    
                    // The other columns start at a fixed width of 40, while the first is
                    // star-sized. For example, 3 cells give columns bound to [0], [1] and [2].
                    for (int j = 1; j < AssociatedObject.Data[0].Count; j++)
                    {
                        CellDataColumn col = new CellDataColumn();
                        Binding binding = new Binding(string.Format("[{0}]", j))
                                              {
                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                              };
                        col.DataContextBinding = binding;
                        
                        col.Header = AssociatedObject.Data[0].Headers[j].ToString();
                        col.Width = 40;
                        col.MinWidth = 40;
                        col.DisplayIndex = j;
                        AssociatedObject.Grid2Dimension.Columns.Add(col);
                    }

                    // Every width, including the first column's star width, is then switched to
                    // Auto.
                    for (int j = 0; j < AssociatedObject.Data[0].Count; j++)
                    {
                        AssociatedObject.Grid2Dimension.Columns[j].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                    }

                    //Initialize again
                    AssociatedObject.Grid2Dimension.Width = gridWidth;
                    AssociatedObject.Grid2Dimension.ItemsSource = itemsSource;
                }
            }

        }
    }
}
