/*
 * Numbers DataGrid rows by writing each row's 1-based index into its header while the attached
 * DisplayRowNumber flag is true. Turning the flag on subscribes two handlers: one labels each row
 * as it loads, the other relabels the rows found by VisualHelper whenever the generator's items
 * change. Turning it off subscribes nothing; each handler removes itself the next time it fires
 * and finds the flag false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SyreLio.Core.UI.WPF.AttachProperties
{
    /// <summary>
    /// 显示DataGrid的行索引的附加属性
    /// </summary>
    public class DataGridRowIndexAttach
    {
        public static DependencyProperty DisplayRowNumberProperty =
            DependencyProperty.RegisterAttached(
                "DisplayRowNumber", typeof(bool), typeof(DataGridRowIndexAttach),
                new FrameworkPropertyMetadata(false, OnDisplayRowNumberChanged));

        public static bool GetDisplayRowNumber(DependencyObject target)
        {
            return (bool)target.GetValue(DisplayRowNumberProperty);
        }

        public static void SetDisplayRowNumber(
            DependencyObject target, bool value)
        {
            target.SetValue(DisplayRowNumberProperty, value);
        }

        private static void OnDisplayRowNumberChanged(
            DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = target as DataGrid;

            if ((bool)e.NewValue)
            {
                // Declared as null first so the lambda can refer to its own variable and
                // unsubscribe itself.
                EventHandler<DataGridRowEventArgs> loadedRowHandler = null;
                loadedRowHandler = (sender, rowEventArgs) =>
                {
                    if (!GetDisplayRowNumber(dataGrid))
                    {
                        dataGrid.LoadingRow -= loadedRowHandler;
                        return;
                    }
                    // GetIndex is zero-based, so the row at index 0 shows 1.
                    rowEventArgs.Row.Header = rowEventArgs.Row.GetIndex() + 1;
                };
                dataGrid.LoadingRow += loadedRowHandler;

                ItemsChangedEventHandler itemsChangedHandler = null;
                itemsChangedHandler = (sender, ea) =>
                {
                    if (!GetDisplayRowNumber(dataGrid))
                    {
                        dataGrid.ItemContainerGenerator.ItemsChanged -= itemsChangedHandler;
                        return;
                    }
                    // Rows already loaded keep their old headers when items are added or removed,
                    // so every generated row is renumbered here.
                    VisualHelper.GetVisualChildCollection<DataGridRow>(dataGrid).ForEach(
                        d => d.Header = d.GetIndex() + 1);
                };
                dataGrid.ItemContainerGenerator.ItemsChanged += itemsChangedHandler;
            }
        }
    }
}
