/*
 * Supplies the row a ShowEditTable edits when it clones an item: a new FilterRow is created, and
 * the view model copies the original row's parameters into it.
 */
using System.Windows;
using SyreLio.Core.UI.WPF.ShowEditTable;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for EditSchedulingItems.xaml
    /// </summary>
    public partial class EditSchedulingItems
    {
        public EditSchedulingItems()
        {
            InitializeComponent();
        }

        private void ShowEditTable_CreateClonedRowForEdit(object sender, CloneEventArgs e)
        {
            e.ClonedItem = new FilterRow();

            // The clone starts empty, so the view model taken from DataContext must fill it before
            // the table edits it.
            var dc = DataContext as EditSchedulingItemsViewModel;
            dc.CloneParameters(e.OriginalItem as FilterRow, e.ClonedItem as FilterRow);
        }
    }
}
