/*
 * Makes Tab pressed while editing the last displayed column of a DataGrid move to the next row and
 * start editing there. If the current row is the last one, it first adds a row through
 * AddRowCommand. EditStarting sets _monitorForTab when an edit begins in that column,
 * CellEnitEnding clears it, and the PreviewKeyDown handler acts only while it is set. OnAttached
 * subscribes the three handlers and OnDetaching removes them and resets the flag.
 */
using SyreLio.Core.UI.WPF.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.AutomatedIdentification.View.Behaviors
{
    class TabInDataGridBehavior : Behavior<DataGrid>
    {
        #region Dependency Properties

        /// <summary>
        /// Optional; when it is null or CanExecute(null) is false, Tab on the last row moves
        /// nowhere new and the grid handles the key itself.
        /// </summary>
        public static readonly DependencyProperty AddRowCommandProperty =
            DependencyProperty.Register("AddRowCommand", typeof(ICommand), typeof(TabInDataGridBehavior), new PropertyMetadata(null));
        public ICommand AddRowCommand
        {
            get
            {
                return (ICommand)GetValue(AddRowCommandProperty);
            }
            set
            {
                SetValue(AddRowCommandProperty, value);
            }
        }

        #endregion Dependency Properties

        #region Fields

        /// <summary>
        /// True only between the start of an edit in the last displayed column and the end of that
        /// cell edit.
        /// </summary>
        private bool _monitorForTab;

        #endregion Fields

        #region Behavior Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.BeginningEdit += new System.EventHandler<DataGridBeginningEditEventArgs>(EditStarting);
            AssociatedObject.CellEditEnding += new System.EventHandler<DataGridCellEditEndingEventArgs>(CellEnitEnding);
            // Using the preview event lets this handler see Tab before the grid's own key handling
            // and replace it by marking the event handled.
            AssociatedObject.PreviewKeyDown += new KeyEventHandler(KeyDown);
        }

        private void EditStarting(object sender, DataGridBeginningEditEventArgs e)
        {
            //check if the current column is the last column to show
            if (e.Column.DisplayIndex == this.AssociatedObject.Columns.Count - 1)
            {
                _monitorForTab = true;
            }
        }

        private void CellEnitEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            _monitorForTab = false;
        }

        private void KeyDown(object sender, KeyEventArgs e)
        {
            if (_monitorForTab == true && e.Key == Key.Tab)
            {
                //commit pending edits on grid
                AssociatedObject.CommitEdit(DataGridEditingUnit.Row, false);

                //get current row
                var row = (DataGridRow)AssociatedObject.ItemContainerGenerator.ContainerFromItem(AssociatedObject.CurrentItem);
                // Without a container for the current item nothing else happens, and Tab is left
                // to the grid.
                if (row != null)
                {
                    //get current row index
                    int index = row.GetIndex() + 1;
                    //last row, add row
                    if (index == AssociatedObject.Items.Count && this.AddRowCommand != null && this.AddRowCommand.CanExecute(null))
                    {
                        // Example: the current row has index 4 in a 5-item grid, so index is 5,
                        // which equals Items.Count, and a row is added; UpdateLayout then lets the
                        // generator create the new row's container.
                        this.AddRowCommand.Execute(null);
                        AssociatedObject.UpdateLayout();
                    }
                    //get next row container
                    var nextRow = (DataGridRow)this.AssociatedObject.ItemContainerGenerator.ContainerFromIndex(index);
                    // A virtualized row may have no container yet, and scrolling it into view
                    // creates one. The index < Count check skips this when no row was added past
                    // the end.
                    if (nextRow == null && index < AssociatedObject.Items.Count)
                    {
                        //try bringing into view to create UI container
                        AssociatedObject.ScrollIntoView(AssociatedObject.Items[index]);
                        nextRow = (DataGridRow)this.AssociatedObject.ItemContainerGenerator.ContainerFromIndex(index);
                    }
                    if (nextRow != null)
                    {
                        //get first cell container
                        DataGridCellsPresenter cellsPresenter = VisualUtils.GetVisualChild<DataGridCellsPresenter>(nextRow);
                        // The row's cells presenter may not exist until layout runs, so
                        // UpdateLayout is forced before the second lookup.
                        if (cellsPresenter == null)
                        {
                            AssociatedObject.UpdateLayout();
                            cellsPresenter =
                               VisualUtils.GetVisualChild<DataGridCellsPresenter>(nextRow);
                        }
                        if (cellsPresenter != null)
                        {
                            // Clearing first leaves the next row as the only selected item.
                            AssociatedObject.SelectedItems.Clear();
                            nextRow.IsSelected = true;
                            // The cell at generator index 1 of the next row becomes the current
                            // cell and the one put into edit mode.
                            var cell = (DataGridCell)cellsPresenter.ItemContainerGenerator.ContainerFromIndex(1);
                            AssociatedObject.CurrentItem = cellsPresenter.ItemContainerGenerator.ItemFromContainer(cell);
                            AssociatedObject.CurrentCell = new DataGridCellInfo(cell);
                            //put grid in edit mode
                            AssociatedObject.BeginEdit();
                            // Marking the key handled suppresses the grid's default Tab move. If
                            // any container lookup above failed, the key is left unhandled.
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.BeginningEdit -= EditStarting;
            AssociatedObject.CellEditEnding -= CellEnitEnding;
            AssociatedObject.PreviewKeyDown -= KeyDown;
            // Resetting the flag makes a later re-attach start with Tab monitoring off.
            _monitorForTab = false;
        }

        #endregion Behavior Methods
    }
}
