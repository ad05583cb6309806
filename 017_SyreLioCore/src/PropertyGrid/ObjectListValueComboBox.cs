/*
 * Combo box that edits one element of an array held by the tree node in its data context, with the
 * element chosen by Index. Setting Index binds SelectedValue and Text two-way to that element and
 * to its DisplayName. A selection change looks the element up again through the node's Tag. When a
 * previous selection existed it calls ChangeValue(false) on the element, then raises a Value
 * change notification on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
    public class ObjectListValueComboBox : ComboBox
    {

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(ObjectListValueComboBox), new UIPropertyMetadata(-1, IndexChanged));

        public ObjectListValueComboBox()
        {

        }
        static ObjectListValueComboBox()
        {
            // Overriding SelectedItem's metadata for this type only adds SelectedChanged as its
            // callback; the default stays null.
            SelectedItemProperty.OverrideMetadata(typeof(ObjectListValueComboBox), new FrameworkPropertyMetadata(null, SelectedChanged));
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        private static void SelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var combo = d as ObjectListValueComboBox;
            var collection = ((PropertyGridModels.ArrayListPropItem)((UI.WPF.TreeGrid.Tree.TreeNode)combo.DataContext).Tag).Value;

            if (combo.Index >= collection.Length) return;

            var itemToSet = collection.GetValue(combo.Index) as SyreLio.Core.PropertyGrid.PropertyGridModels.ListItemModel;

            if (e.OldValue != null)
                itemToSet.ChangeValue(false);

            itemToSet.OnPropertyChanged("Value");
        }

        private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var combo = d as ObjectListValueComboBox;

            // Index 2 gives the path Tag.Value[2] relative to the data context; LostFocus delays
            // writing back until focus leaves the box.
            Binding bind = new Binding("Tag.Value[" + e.NewValue + "]");
            bind.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            bind.Mode = BindingMode.TwoWay;
            combo.SetBinding(ComboBox.SelectedValueProperty, bind);

            Binding bindText = new Binding("Tag.Value[" + e.NewValue + "].DisplayName");
            bindText.Mode = BindingMode.TwoWay;
            bindText.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            combo.SetBinding(ComboBox.TextProperty, bindText);

        }
    }
}
