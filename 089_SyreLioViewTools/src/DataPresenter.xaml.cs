using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Tools.Model;
using SyreLio.View.Model;

namespace SyreLio.View.Tools
{
    /// <summary>
    /// Interaction logic for DataPresenter.xaml
    /// </summary>
    public partial class DataPresenter : UserControl
    {
        public DataPresenter()
        {
            InitializeComponent();
            // Hands the grid's Delete command to the Delete event, so the host decides what gets
            // removed.
            dataTree.CommandBindings.Add(new CommandBinding(DataGrid.DeleteCommand, OnDelete));
            // WPF bindings format with en-US unless Language is set. This makes numbers follow the
            // user's culture.
            Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            
        }
      
        private void OnDelete(object s, ExecutedRoutedEventArgs e)
        {
            // With no subscribers, the delete command does nothing.
            if (Delete != null)
            {
                Delete(this, e);
            }
        }

        public event EventHandler<ExecutedRoutedEventArgs> Delete;
        
        /// <summary>
        /// Handlers attach straight to the inner grid, so their sender is dataTree, not this
        /// control.
        /// </summary>
        public event EventHandler<DataGridCellEditEndingEventArgs> CellEditEnding
        {
            add
            {
                dataTree.CellEditEnding += value;
            }
            remove
            {
                dataTree.CellEditEnding -= value;
            }
        }

        public Object Results = new Object();

        /// <summary>
        /// The grid's selected rows go to the grid model, which keeps the data units among them
        /// for Delete.
        /// </summary>
        private void dataTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ModbusGridTreeModel)DataContext).ChangeSelectedItems.Execute(dataTree.SelectedItems);
        }

        /// <summary>
        /// A value cell's edit works on a copy of the row, the one the write action sends; a header
        /// row has no value to edit.
        /// </summary>
        private void dataTree_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = !(((TreeNode)e.Row.Item).Tag is IModbusDataUnit);
            if (!e.Cancel)
            {
                ((ModbusGridTreeModel)DataContext).CopyEditedItem.Execute(null);
            }
        }

        private void dataTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The node's Tag must be an IChildrenContainer. The expander state is mirrored into its
        /// IsExpanded.
        /// </summary>
        private void RowExpander_Checked(object sender, EventArgs e)
        {
            IChildrenContainer itm;
            var expander = sender as RowExpander;
            var node = expander.DataContext as TreeNode;
            itm = node.Tag as IChildrenContainer;
            itm.IsExpanded = true;
        }
        private void RowExpander_UnChecked(object sender, EventArgs e)
        {
            var expander = sender as RowExpander;
            var node = expander.DataContext as TreeNode;
            var itm = node.Tag as IChildrenContainer;
            itm.IsExpanded = false;

        }
    }
}
