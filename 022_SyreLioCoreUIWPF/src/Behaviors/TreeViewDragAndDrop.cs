/*
 * Adds drag and drop inside a TreeView through IDragSource and IDropTarget objects. A left press
 * records the start point. A move with the button held past the system drag distance starts a Link
 * drag of the selected item if it implements IDragSource. The drop target is the DataContext of
 * the TreeViewItem under the pointer, and its CanDrop decides the effect; Drop is called only when
 * that effect is not None.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class TreeViewDragAndDrop : Behavior<TreeView>
	{
		private Point _startPoint;
		private bool _isDragging;

		public TreeViewDragAndDrop()
		{
			_isDragging = false;
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			if (AssociatedObject != null)
			{
				AssociatedObject.DragEnter += AssociatedObject_DragEnter;
				AssociatedObject.Drop += AssociatedObject_Drop;
				AssociatedObject.DragOver += AssociatedObject_DragOver;
				AssociatedObject.DragLeave += AssociatedObject_DragLeave;

				AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
				AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			if (AssociatedObject != null)
			{
				AssociatedObject.DragEnter -= AssociatedObject_DragEnter;
				AssociatedObject.Drop -= AssociatedObject_Drop;
				AssociatedObject.DragOver -= AssociatedObject_DragOver;
				AssociatedObject.DragLeave -= AssociatedObject_DragLeave;

				AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
				AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;
			}
		}

		private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton != MouseButtonState.Pressed)
				return;
			// The position is taken relative to the root element, which is the same reference used
			// for _startPoint.
			if (!IsMovementBigEnough(e.GetPosition(null)))
				return;

			// DoDragDrop blocks until the drop or the cancel, so _isDragging is true only while
			// the drag is running.
			_isDragging = true;
			var selectedItem = AssociatedObject.SelectedItem as IDragSource;
			if (selectedItem != null)
			{
				// The tree's current SelectedItem is dragged, not the item under the start point.
				DragDrop.DoDragDrop(AssociatedObject, AssociatedObject.SelectedItem, DragDropEffects.Link);
			}
			_isDragging = false;
		}

		private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_startPoint = e.GetPosition(null);
		}

		private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
		{
		}

		private void AssociatedObject_DragOver(object sender, DragEventArgs e)
		{
			DragDropEffects effect = DragDropEffects.None;

			var target = GetDropTarget((UIElement)e.OriginalSource);
			if (target != null)
			{
				var source = GetDragSource(e.Data);
				effect = target.CanDrop(source);
			}
			// Effects stay None when no item or target is under the pointer, and Handled stops the
			// event from routing further.
			e.Effects = effect;
			e.Handled = true;
		}

		private void AssociatedObject_Drop(object sender, DragEventArgs e)
		{
			var target = GetDropTarget((UIElement)e.OriginalSource);
			var source = GetDragSource(e.Data);
			if (target != null && source != null) 
			{
				if (target.CanDrop(source) != DragDropEffects.None) 
					target.Drop(source, e.Effects);
            }			
		}

		private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
		{
		}

		private IDragSource GetDragSource(IDataObject dataObject)
		{
			string[] formats = dataObject.GetFormats();
			IDragSource source = null;
			foreach (var format in formats)
			{
				// The first format whose data is an IDragSource wins; null is returned when no
				// format holds one.
				source = dataObject.GetData(format) as IDragSource;
				if (source != null)
					break;
			}
			return source;
		}

		private IDropTarget GetDropTarget(UIElement uiElement)
		{
			IDropTarget target = null;

			// The search walks up from the hit element to its enclosing TreeViewItem, so a drop on
			// an item's text or icon targets that item.
			TreeViewItem treeViewItem = VisualHelper.FindVisualParent<TreeViewItem>(uiElement);

			if (treeViewItem != null)
			{
				target = treeViewItem.DataContext as IDropTarget;
			}
			return target;
		}

		private bool IsMovementBigEnough(Point currentPosition)
		{
			// Either axis alone is enough: with a minimum of 4 pixels, a move of 5 to the right
			// and 0 down starts a drag.
			return Math.Abs(currentPosition.X - _startPoint.X) >= SystemParameters.MinimumHorizontalDragDistance ||
				Math.Abs(currentPosition.Y - _startPoint.Y) >= SystemParameters.MinimumVerticalDragDistance;
		}
	}
}
