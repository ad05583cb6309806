/*
 * Gives a TreeView a bindable SelectedItem. The tree's SelectedItemChanged copies its selection
 * into the property. When the property is changed from outside, the code walks the generated
 * TreeViewItem containers and selects the one whose DataContext matches. It reads each container's
 * non-public ItemsHost panel by reflection, so only items whose containers exist can be found.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class TreeViewBehavior : Behavior<TreeView>
	{
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeViewBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

	    public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #region internals
        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var behavior = sender as TreeViewBehavior;
            if (behavior == null)
            {
                return;
            }

            var treeView = behavior.AssociatedObject;
            if (treeView == null)
            {
                return;
            }

            // The method stops here when the tree already shows the new value, as it does when the
            // change came from the tree's own handler, and this avoids a second walk.
            if (treeView.SelectedItem != null && treeView.SelectedItem.Equals(e.NewValue))
            {
                return;
            }

            //unselect all previous selected items
            if (e.NewValue == null)
            {
                // Only top-level entries that are themselves TreeViewItem elements are cleared;
                // data items in Items are skipped by OfType.
                foreach (var item in treeView.Items.OfType<TreeViewItem>())
                {
                    item.SetValue(TreeViewItem.IsSelectedProperty, false);
                }
            }

            // A TreeViewItem value is selected directly; any other value is treated as a data item
            // and searched for among the generated containers.
            var value = e.NewValue as TreeViewItem;
            if (value != null)
            {
                value.SetValue(TreeViewItem.IsSelectedProperty, true);
            }
            else
            {
                var itemsHost = treeView.GetType().GetProperty("ItemsHost", BindingFlags.NonPublic | BindingFlags.Instance);
                if (itemsHost == null)
                {
                    return;
                }

                var panel = itemsHost.GetValue(treeView, null) as Panel;
                if (panel == null)
                {
                    return;
                }

                foreach (var item in panel.Children.OfType<TreeViewItem>())
                {
                    // The walk stops at the first top-level branch that contains the value.
                    if (WalkTreeViewItem(item, e.NewValue))
                        break;
                }
            }
        }

        public static bool WalkTreeViewItem(TreeViewItem treeViewItem, object selectedValue)
        {
            // The match uses reference equality on DataContext, so an equal but distinct object is
            // not found. The first match in depth-first order is selected and focused.
            if (treeViewItem.DataContext == selectedValue)
            {
                treeViewItem.SetValue(TreeViewItem.IsSelectedProperty, true);
                treeViewItem.Focus();
                return true;
            }
            else
            {
                // When the property or its panel is missing, this branch reports no match instead
                // of failing.
                var itemsHost = treeViewItem.GetType().GetProperty("ItemsHost", BindingFlags.NonPublic | BindingFlags.Instance);
                if (itemsHost == null)
                {
                    return false;
                }

                var panel = itemsHost.GetValue(treeViewItem, null) as Panel;
                if (panel == null)
                {
                    return false;
                }


                foreach (var item in panel.Children.OfType<TreeViewItem>())
                {
                    if (WalkTreeViewItem(item, selectedValue))
                        return true;
                }
                return false;
            }
        }
        #endregion


        protected override void OnAttached()
        {
            AssociatedObject.SelectedItemChanged += AssociatedObject_SelectedItemChanged;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectedItemChanged -= AssociatedObject_SelectedItemChanged;
            base.OnDetaching();
        }

        void AssociatedObject_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The tree's selection is copied outward. The resulting OnSelectedItemChanged returns
            // early, because the tree already holds that item.
            SelectedItem = AssociatedObject.SelectedItem;
        }
	}
}
