/*
 * Keeps editing in a DataGrid keyboard-driven: when a cell enters edit mode, keyboard focus moves
 * into the first ExponentTextBox found in it, and Return commits the current edit and opens the
 * same column in the next row for editing. OnAttached subscribes both handlers and OnDetaching
 * removes them, so the grid keeps no handler after detaching.
 */
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.ErrorMapping.View.Editing.Behaviors
{
   public class FocusCellBehavior : Behavior<DataGrid>
   {
      protected override void OnAttached()
      {
         base.OnAttached();
         AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
         AssociatedObject.PreparingCellForEdit += AssociatedObject_PreparingCellForEdit;
      }

      protected override void OnDetaching()
      {
         base.OnDetaching();
         AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
         AssociatedObject.PreparingCellForEdit -= AssociatedObject_PreparingCellForEdit;
      }

      private void AssociatedObject_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
      {
         var presenter = e.Row.GetVisualChild<DataGridCellsPresenter>();
         if (presenter != null)
         {
            var cell = (DataGridCell)(presenter.ItemContainerGenerator.ContainerFromIndex(e.Column.DisplayIndex));
            var list = cell.GetChildOfType<ExponentTextBox>();
            if (list != null && list.Count > 0)
            {
               var tb = list[0];
               // Focus is only given to an editable box, so read-only cells keep the grid's
               // default focus.
               if (tb != null && tb.Focusable && !tb.IsReadOnly)
               {
                  Keyboard.Focus(tb);
               }
            }
         }
      }

      private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         switch (e.Key)
         {
            case Key.Return:
               var currentContainer = (DataGridRow)(AssociatedObject.ItemContainerGenerator.ContainerFromItem(AssociatedObject.CurrentItem));
               if (currentContainer != null)
               {
                  // Index of the row below, for example current row 3 gives 4; on the last row the
                  // check fails and Return falls through to the grid's default handling.
                  var currentRowIndex = currentContainer.GetIndex() + 1;
                  if (currentRowIndex < AssociatedObject.Items.Count)
                  {
                     // Null when the next row has no generated container, such as when it is
                     // virtualized, in which case nothing is done here.
                     var container = (DataGridRow)(AssociatedObject.ItemContainerGenerator.ContainerFromIndex(currentRowIndex));
                     if (container != null)
                     {
                        var presenter = container.GetVisualChild<DataGridCellsPresenter>();
                        if (presenter != null)
                        {
                           var cell = (DataGridCell)(presenter.ItemContainerGenerator.ContainerFromIndex(AssociatedObject.CurrentColumn.DisplayIndex));

                           // Clears selection in the grid's own selection unit so only the new row
                           // or cell stays selected.
                           if (AssociatedObject.SelectionUnit == DataGridSelectionUnit.FullRow)
                           {
                              AssociatedObject.SelectedItems.Clear();
                              container.IsSelected = true;
                           }
                           else
                           {
                              AssociatedObject.SelectedCells.Clear();
                              cell.IsSelected = true;
                           }
                           // The pending edit is committed before the current item changes, and
                           // BeginEdit then raises PreparingCellForEdit, whose handler above
                           // focuses the new cell's text box.
                           AssociatedObject.CommitEdit();
                           AssociatedObject.CurrentItem = presenter.ItemContainerGenerator.ItemFromContainer(cell);
                           AssociatedObject.BeginEdit();
                           // Marking the key handled stops the grid's own Return processing from
                           // moving the current cell a second time.
                           e.Handled = true;
                        }
                     }
                  }
               }
               break;
         }
      }
   }
}
