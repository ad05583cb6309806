/*
 * WPF binding helpers for a tree-based property grid whose rows can be elements of array
 * properties. A multi-value converter turns a tree row into an element index. A checkbox uses that
 * index to bind its check state to one element of the array, then tells the owning array item that
 * the value changed. A converter packs bool arrays into an int bitmask; it must convert forward
 * before converting back, because the array length is remembered between calls. Attached
 * properties refresh the grid's collection when a row's visibility changes, and carry a cell
 * reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;

namespace SyreLio.Core.PropertyGrid
{
    public class ArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects values[0] to be the TreeList and values[1] the TreeListItem. If either is
            // missing or of another type, the input array itself is returned.
            if (values[0] != null && values[0] != DependencyProperty.UnsetValue && values[1] != null && values[1] != DependencyProperty.UnsetValue)
            {
                TreeListItem item = values[1] as TreeListItem;
                TreeList tree = values[0] as TreeList;

                if (tree == null || item == null)
                    return values;
                else if (item.Node.Index == -1)
                    return tree.Items.IndexOf(item.Node) - tree.Items.IndexOf(item.Node.Parent) - 1;
                else
                    return item.Node.Index;
            }
            else
                return values;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    
    public class BoolArrayCheckBox : CheckBox
    {
        public static readonly DependencyProperty PropItemProperty =
                     DependencyProperty.Register("PropItem", typeof(ArrayPropItem<bool>), typeof(BoolArrayCheckBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IndexProperty =
                     DependencyProperty.Register("Index", typeof(int), typeof(BoolArrayCheckBox), new UIPropertyMetadata(-1, IndexChanged));
        

        public ArrayPropItem<bool> PropItem
        {
            get { return (ArrayPropItem<bool>)GetValue(PropItemProperty); }
            set { SetValue(PropItemProperty, value); }
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BoolArrayCheckBox cb = d as BoolArrayCheckBox;
            // The path "[n]" has no explicit source, so it indexes into the checkbox's
            // DataContext. For example, Index 3 binds to element [3].
            Binding b = new Binding("[" + e.NewValue + "]");
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            b.Mode = BindingMode.TwoWay;
            // Removing the handler before adding it keeps exactly one subscription, however often
            // Index changes.
            cb.Click -= CheckedChanged;
            cb.Click += CheckedChanged;
            cb.SetBinding(CheckBox.IsCheckedProperty, b);
        }

        private static void CheckedChanged(object sender, RoutedEventArgs e)
        {
            BoolArrayCheckBox cb = sender as BoolArrayCheckBox;

            if (cb.PropItem != null)
            {
                cb.PropItem.OnPropertyChanged("Value");
                ArrayPropItem<bool> parent = cb.PropItem;
                // The old value is taken to be the inverse of the new one, because a click toggles
                // the box.
                parent.OnValueChanged(!cb.IsChecked, cb.IsChecked);
            }
        }
    }
    
    public class BoolArrayToIntConverter : IValueConverter
    {
        /// <summary>
        /// Set by Convert and reused by ConvertBack, so this converter instance holds state between
        /// calls. Before any Convert it is 0, and ConvertBack then yields an empty array.
        /// </summary>
        private int _length;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool[] arr = value as bool[];
            if (arr != null)
            {
                _length = arr.Length;
                BitHelper32 ret = new BitHelper32(0);
                
                for (int i = 0; i < _length; i++)
                {
                    // Bit i mirrors arr[i]. For example, [true, false, true] gives 0b101 = 5.
                    if (arr[i])
                        ret.SetBit(i);
                    else
                        ret.ClearBit(i);
                }
                return ret.Value;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool[] arr = new bool[_length];
            // A null value yields an array of _length elements, all false.
            if (value != null)
            {
                BitHelper32 b = new BitHelper32(System.Convert.ToInt32(value));
                for (int i = 0; i < _length; i++)
                {
                    arr[i] = b.IsBitSet(i);
                }
            }
            return arr;
        }
    }
    
    public static class DataGridRowAttachedProperties
    {

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(DataGridRowAttachedProperties), new UIPropertyMetadata(true, IsVisibleChanged));
        

        private static void IsVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs arg)
        {
            // Only TreeListItem rows with a node trigger a refresh; other elements ignore the
            // change.
            var item = o as TreeListItem;
            if (item != null)
            {
                if (item.Node != null)
                {
                    var node = item.Node;

                    if (node != null)
                    {
                        var propGridModel = node.Tree.Model as PropertyGridModel;

                        // Deferred at DataBind priority so the refresh runs after the current
                        // property change has finished, not during it.
                        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() =>
                        {
                            propGridModel.GetCollection().Refresh();
                        }));
                    }
                }
            }
        }
                
        public static object GetIsVisible(DependencyObject obj)
        {
            return obj.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(DependencyObject obj, object value)
        {
            obj.SetValue(IsVisibleProperty, value);
        }
    }

    /// <summary>
    /// Attached property that lets any element hold a reference to a DataGridCell; the default is
    /// null.
    /// </summary>
    public class CellSplitter
    {
        public static readonly DependencyProperty CellProperty =
            DependencyProperty.RegisterAttached("Cell", typeof(DataGridCell), typeof(CellSplitter), new UIPropertyMetadata(null));

        public static DataGridCell GetCell(DependencyObject obj)
        {
            return (DataGridCell)obj.GetValue(CellProperty);
        }

        public static void SetCell(DependencyObject obj, DataGridCell value)
        {
            obj.SetValue(CellProperty, value);
        }
    }
}
