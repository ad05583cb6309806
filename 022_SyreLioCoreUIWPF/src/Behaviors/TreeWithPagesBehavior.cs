/*
 * Takes over click selection in a page tree. A left press on an item whose Header is a navigable
 * IPageModel selects that item only if the item is enabled and the current page allows leaving.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class TreeWithPagesBehavior : Behavior<TreeView>
	{
		protected override void OnAttached()
		{
			AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
			base.OnAttached();
		}

		protected override void OnDetaching()
		{
			AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
			base.OnDetaching();
		}

		void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			TreeViewItem tvi = VisualHelper.FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);
			if (tvi == null)
			{
				return;
			}

			// Presses on items with other headers, or on non-navigable pages, return unhandled and
			// keep the TreeView's normal behavior.
			IPageModel item = tvi.Header as IPageModel;
			if (item == null || !item.Navigable)
			{
				return;
			}

			var selectedItem = this.AssociatedObject.SelectedItem as IPageModel;
			// Selects only when the item is enabled and there is no current page or the current
			// page agrees to be left.
			if (tvi.IsEnabled && (selectedItem == null || selectedItem.CanLeavePage()))
			{
				tvi.IsSelected = true;
			}
			// The press is marked handled even when selection is refused, so the TreeView does not
			// select the item by itself.
			e.Handled = true;
		}
	}
}
