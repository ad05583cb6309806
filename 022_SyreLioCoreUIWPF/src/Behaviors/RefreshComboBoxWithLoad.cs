/*
 * Keeps a ComboBox's bound SelectedValue displayed when its items arrive after the value. On Load,
 * when the item generator reports changes, and when the ItemsSource collection raises
 * CollectionChanged, the SelectedValue binding is pushed to the control again so it can match an
 * item that is now present. The _oldcol field tracks the single collection currently subscribed,
 * so each path that re-subscribes first removes the old handler; Unloaded and OnDetaching remove
 * the handlers.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
	public class RefreshComboBoxWithLoad : Behavior<ComboBox>
	{
		/// <summary>
		/// The ItemsSource collection whose CollectionChanged is subscribed, or null when the
		/// source is absent or does not implement INotifyCollectionChanged.
		/// </summary>
		private INotifyCollectionChanged _oldcol;

		protected override void OnAttached()
		{
			base.OnAttached();
			this.AssociatedObject.Loaded += Load;
			this.AssociatedObject.Unloaded += AssociatedObject_Unloaded;
		}

		void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
		{		
			if (_oldcol != null)
				_oldcol.CollectionChanged -= NotifyCollectionChanged;
			this.AssociatedObject.ItemContainerGenerator.ItemsChanged -= ItemsChanged;
		}

		void Load(object sender, RoutedEventArgs erout)
		{
			if (this.AssociatedObject != null)
			{
				if (this.AssociatedObject.SelectedValue != null)
				{
					// A non-null SelectedValue with no matched item means the value was set before
					// a matching item existed; UpdateTarget re-reads the source value so the
					// selector can look it up again.
					if (this.AssociatedObject.SelectedItem == null || this.AssociatedObject.SelectedIndex == -1)
					{
						var b = BindingOperations.GetBindingExpression(AssociatedObject, Selector.SelectedValueProperty);
						if (b != null)
							b.UpdateTarget();
					}
				}
			}

			// Unloaded removes this handler, so each Load adds it again.
			this.AssociatedObject.ItemContainerGenerator.ItemsChanged += ItemsChanged;

			// The handler is removed from the previous collection before the current ItemsSource
			// is taken, so a replaced or reloaded source does not end up holding two handlers from
			// this behavior.
			if (_oldcol != null)
			{
				_oldcol.CollectionChanged -= NotifyCollectionChanged;
				if (this.AssociatedObject.ItemsSource != null)
				{
					INotifyCollectionChanged col = this.AssociatedObject.ItemsSource as INotifyCollectionChanged;
					if (col != null)
					{
						_oldcol = col;
						col.CollectionChanged += NotifyCollectionChanged;
					}
					else
					{
						_oldcol = null;
					}
				}
				else
				{
					_oldcol = null;
				}
			}
			else
			{

				if (this.AssociatedObject.ItemsSource != null)
				{
					INotifyCollectionChanged col = this.AssociatedObject.ItemsSource as INotifyCollectionChanged;
					if (col != null)
					{
						_oldcol = col;
						col.CollectionChanged += NotifyCollectionChanged;
					}
				}
			}
		}

		void ItemsChanged(object sender, ItemsChangedEventArgs ea)
		{
			// Collection tracking is refreshed only while the control is loaded, because Unloaded
			// has dropped the subscription; the binding refresh below runs either way.
			if (this.AssociatedObject.IsLoaded)
			{
				if (_oldcol != null)
				{
					_oldcol.CollectionChanged -= NotifyCollectionChanged;
					if (this.AssociatedObject.ItemsSource != null)
					{
						INotifyCollectionChanged col = this.AssociatedObject.ItemsSource as INotifyCollectionChanged;
						if (col != null)
						{
							_oldcol = col;
							col.CollectionChanged += NotifyCollectionChanged;
						}
						else
						{
							_oldcol = null;
						}
					}
					else
					{
						_oldcol = null;
					}
				}
				else if (this.AssociatedObject.ItemsSource != null)
				{
					INotifyCollectionChanged col = this.AssociatedObject.ItemsSource as INotifyCollectionChanged;
					if (col != null)
					{
						_oldcol = col;
						col.CollectionChanged += NotifyCollectionChanged;
					}
				}
			}
			BindingExpression b = BindingOperations.GetBindingExpression(AssociatedObject, Selector.SelectedValueProperty);
			if (b != null)
				b.UpdateTarget();
		}

		void NotifyCollectionChanged(object sender1, NotifyCollectionChangedEventArgs e1)
		{
			if (this.AssociatedObject != null)
			{
				if (this.AssociatedObject.SelectedValue != null)
				{
					if (this.AssociatedObject.SelectedItem == null || this.AssociatedObject.SelectedIndex == -1)
					{
						var b = BindingOperations.GetBindingExpression(AssociatedObject, Selector.SelectedValueProperty);
						if (b != null)
							b.UpdateTarget();
					}
				}
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			if (_oldcol != null)
				_oldcol.CollectionChanged -= NotifyCollectionChanged;
			this.AssociatedObject.Loaded -= Load;
			this.AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
			this.AssociatedObject.ItemContainerGenerator.ItemsChanged -= ItemsChanged;
		}
	}
}
