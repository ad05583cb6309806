/*
 * Exposes a TreeView's selected item as a SelectedItem property that binds two-way by default. The
 * tree's SelectedItemChanged writes each new selection into the property, so a binding source
 * receives selections made in the tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class TreeViewSelectionBehavior : Behavior<TreeView>
	{
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeViewSelectionBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}
		
		private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
	        // In the other direction only a TreeViewItem value is applied, by setting its
	        // IsSelected; a data object set from the binding source is ignored.
	        var item = e.NewValue as TreeViewItem;
			if (item != null)
            {
				item.SetValue(TreeViewItem.IsSelectedProperty, true);
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			if (AssociatedObject != null)
				AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			if (AssociatedObject != null)
				AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
		}

		private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			SelectedItem = e.NewValue;
		}
	}
}
