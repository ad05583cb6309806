/*
 * Binds a check box's IsChecked to the IsChecked of one element of its data context, picked by
 * Index; each change of Index replaces that binding with a new one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
    public class ObjectListValueCheckBox : CheckBox
    {

        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(ObjectListValueCheckBox), new UIPropertyMetadata(-1, IndexChanged));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var combo = d as ObjectListValueCheckBox;

            // Index 3 yields the path [3].IsChecked; PropertyChanged writes each toggle back at
            // once rather than waiting for focus to leave.
            Binding bindIsSelected = new Binding("[" + e.NewValue + "].IsChecked");
            bindIsSelected.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            combo.SetBinding(CheckBox.IsCheckedProperty, bindIsSelected);

        }
    }
}
