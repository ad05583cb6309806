/*
 * Attaches to a PropertyGridUC and, whenever its ActualWidth changes, resets the width of the
 * first column of the DataGrid found inside it. The grid is looked up on Loaded, and the width
 * listener is added on attach, re-added on Loaded, and removed on Unloaded and on detach.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using SyreLio.Core.UI.WPF.Utils;
using SyreLio.Core.PropertyGrid;
using System.ComponentModel;

namespace SyreLio.View.Tools.SystemConfiguration.Behaviors
{
	public class FixedSizeBehavior : Behavior<PropertyGridUC>
	{
		private DataGrid innerGrid;
		/// <summary>
		/// Descriptor for ActualWidthProperty, used to add and remove the width listener.
		/// </summary>
		private DependencyPropertyDescriptor widthDescriptor;

		#region implementation

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Loaded += AssociatedObject_Loaded;
			AssociatedObject.Unloaded += AssociatedObject_Unloaded;
			widthDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(PropertyGridUC));
			widthDescriptor.AddValueChanged(this.AssociatedObject, ActualWidthChanged);
		}

		void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
		{
			innerGrid = VisualUtils.FindVisualChild<DataGrid>(this.AssociatedObject);
			// Removing before adding keeps a single registration when Loaded follows attach or
			// fires again.
			widthDescriptor.RemoveValueChanged(this.AssociatedObject, ActualWidthChanged);
			widthDescriptor.AddValueChanged(this.AssociatedObject, ActualWidthChanged);
		}

		private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
		{
			widthDescriptor.RemoveValueChanged(this.AssociatedObject, ActualWidthChanged);
		}

		private void ActualWidthChanged(object s, EventArgs e)
		{
			// Stays null until Loaded finds a DataGrid.
			if (innerGrid != null)
			{
				// Switching to Star and back to Auto makes the column re-measure, since assigning
				// Auto alone would set an unchanged value.
				innerGrid.Columns[0].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
				innerGrid.Columns[0].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			}
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Loaded -= AssociatedObject_Loaded;
			AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
			widthDescriptor.RemoveValueChanged(this.AssociatedObject, ActualWidthChanged);
			base.OnDetaching();
		}

		#endregion implementation
	}
}
